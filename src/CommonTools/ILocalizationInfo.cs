using System.Collections.Generic;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// The languages the installer supports, given as LCIDs, and the one it runs in.
    /// </summary>
    public interface ILocalizationInfo
    {
        List<int> SupportedLanguages { get; set; }
        int LCID { get; }
    }
}
