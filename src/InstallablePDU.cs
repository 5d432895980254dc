using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// An installable unit: its data folder and the actions each install phase runs for it.
    /// </summary>
    public class InstallablePDU
    {
        private string m_pduDataPath;

        public string PDUName { get; set; }

        /// <summary>
        /// The PDU's data folder. It ends with a separator, so that a file name can be appended.
        /// </summary>
        public string PDUDataPath
        {
            get { return m_pduDataPath; }
            set
            {
                m_pduDataPath = string.IsNullOrEmpty(value) || value.EndsWith(Path.DirectorySeparatorChar) ? value : value + Path.DirectorySeparatorChar;
            }
        }

        public bool IsCritical { get; set; }

        /// <summary>
        /// The names of the PDUs that must be installed before this one.
        /// </summary>
        [XmlArrayItem("PDUName")]
        public List<string> DependsOnPDUs { get; set; } = new List<string>();

        public List<PDUEngineActionItem> PrepareToInstallActions { get; set; }
        public List<PDUEngineActionItem> InstallActions { get; set; }
        public List<PDUEngineActionItem> CleanupActions { get; set; }
        public List<PDUEngineActionItem> UninstallActions { get; set; }
    }
}
