/*
 * Deserializes the installer's XML file with XmlSerializer into the configuration the rest of the
 * installer reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IXVEVO.PDUObjects.CSI;

namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// The installer's configuration, read from its XML file.
    /// </summary>
    public class InstallerConfig : IInstallerConfig
    {
        /// <summary>
        /// Each language is an LCID element; like Strings below, an absent list stays the empty
        /// list set here rather than null.
        /// </summary>
        [XmlArrayItem("LCID")]
        public List<int> SupportedLanguages { get; set; } = new List<int>();

        public ProductInfo ProductInfo { get; set; } = new ProductInfo();

        public InstallationInfo InstallationInfo { get; set; } = new InstallationInfo();

        [XmlArrayItem("String")]
        public List<LocalizedString> Strings { get; set; } = new List<LocalizedString>();

        public List<SWInstallPDU> SWInstallPDUList { get; set; } = new List<SWInstallPDU>();

        public static InstallerConfig Load(string path)
        {
            // A missing file or malformed XML throws here; there is no fallback configuration.
            using (var reader = File.OpenRead(path))
            {
                return (InstallerConfig)new XmlSerializer(typeof(InstallerConfig)).Deserialize(reader);
            }
        }
    }
}
