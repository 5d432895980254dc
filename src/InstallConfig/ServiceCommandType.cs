namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// What a Service action does to its service.
    /// </summary>
    public enum ServiceCommandType
    {
        Start,
        Stop
    }
}
