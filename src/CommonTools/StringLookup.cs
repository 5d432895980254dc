using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Looks up the installer config's strings in the language the installer runs in.
    /// </summary>
    public class StringLookup : IStringLookup
    {
        private readonly IInstallerConfig m_installerConfig;
        private readonly ILocalizationInfo m_localizationInfo;

        public StringLookup(IInstallerConfig installerConfig, ILocalizationInfo localizationInfo)
        {
            m_installerConfig = installerConfig;
            m_localizationInfo = localizationInfo;
        }

        /// <summary>
        /// Answers null when the config holds no string for the key in that language.
        /// </summary>
        public string GetString(string key)
        {
            int lcid = m_localizationInfo.LCID;
            foreach (LocalizedString localizedString in m_installerConfig.Strings)
            {
                if (localizedString.Key == key && localizedString.LCID == lcid)
                {
                    return localizedString.Value;
                }
            }
            return null;
        }
    }
}
