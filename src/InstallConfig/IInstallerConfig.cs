/*
 * Read-only view of the loaded configuration taken by StringLookup and the engines: they cannot
 * replace its lists, though they can change their contents.
 */
using System.Collections.Generic;
using IXVEVO.PDUObjects.CSI;

namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// What the installer's XML configuration holds.
    /// </summary>
    public interface IInstallerConfig
    {
        List<int> SupportedLanguages { get; }
        ProductInfo ProductInfo { get; }
        InstallationInfo InstallationInfo { get; }
        List<LocalizedString> Strings { get; }
        List<SWInstallPDU> SWInstallPDUList { get; }
    }
}
