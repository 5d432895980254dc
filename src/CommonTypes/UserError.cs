namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// The errors the installer shows the user at the end of a run.
    /// </summary>
    public enum UserError
    {
        SI_POSTINSTALL_REBOOT
    }
}
