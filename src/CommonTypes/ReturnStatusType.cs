namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// The state of an engine phase or action, as returned to the installer and sent with progress events.
    /// </summary>
    public enum ReturnStatusType
    {
        Started,
        Working,
        FinishedSuccess,
        FinishedFailWarning,
        FinishedFailError
    }
}
