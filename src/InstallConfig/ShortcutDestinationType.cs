namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// Where a shortcut goes.
    /// </summary>
    public enum ShortcutDestinationType
    {
        UserStartup,
        UserAllPrograms,
        UserPrograms,
        AllUsersDesktop
    }
}
