/*
 * Selects which PDUEngineActionItem fields apply and which label its ToString builds; MSIExec,
 * valued zero, is the default.
 */
namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// What a configured action does.
    /// </summary>
    public enum PDUEngineActionType
    {
        MSIExec,
        ProcessStart,
        Test,
        CopyFiles,
        DeleteFiles,
        CreateARP,
        DeleteARP,
        CreateShortcut,
        DeleteShortcut,
        InstallToolbarCheck,
        Service,
        DeviceQuery
    }
}
