namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// The engine phase a progress event belongs to.
    /// </summary>
    public enum StatusEventType
    {
        PrepareToInstall,
        Install,
        PostInstall,
        CleanUp,
        UnInstall
    }
}
