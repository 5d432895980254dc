/*
 * Answers requests for installable PDUs by returning the SWInstallPDUList of the installer config
 * given at construction, which is the only state the provider keeps.
 */
using System.Collections.Generic;
using IXVEVO.InstallConfig.CSI;

namespace IXVEVO.PDUObjects.CSI
{
    /// <summary>
    /// Hands the software engine the installer config's SWInstallPDUList.
    /// </summary>
    public class PDUProvider : IPDUProvider
    {
        private readonly IInstallerConfig m_installerConfig;

        public PDUProvider(IInstallerConfig installerConfig)
        {
            m_installerConfig = installerConfig;
        }

        public IEnumerable<InstallablePDU> GetPDUList()
        {
            return m_installerConfig.SWInstallPDUList;
        }
    }
}
