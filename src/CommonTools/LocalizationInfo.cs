using System.Collections.Generic;
using System.Globalization;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// The installer runs in the user's UI language when it is supported, else in the first
    /// supported one.
    /// </summary>
    public class LocalizationInfo : ILocalizationInfo
    {
        public List<int> SupportedLanguages { get; set; }

        public int LCID
        {
            get
            {
                int uiLanguage = CultureInfo.CurrentUICulture.LCID;
                if (SupportedLanguages.Count == 0 || SupportedLanguages.Contains(uiLanguage))
                {
                    return uiLanguage;
                }
                return SupportedLanguages[0];
            }
        }
    }
}
