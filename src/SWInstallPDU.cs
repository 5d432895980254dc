using System.Collections.Generic;
using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// A software PDU, installed only when the user selected it.
    /// </summary>
    public class SWInstallPDU : InstallablePDU
    {
        public bool IsSelected { get; set; }
        public List<PDUEngineActionItem> PostInstallActions { get; set; }
    }
}
