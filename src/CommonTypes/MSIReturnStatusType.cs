namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// What an msiexec run answered.
    /// </summary>
    public enum MSIReturnStatusType
    {
        Success,
        SuccessRebootRequired,
        Error
    }
}
