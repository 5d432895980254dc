namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Arguments the installer was given to pass on to the programs it starts.
    /// </summary>
    public interface IInstallData
    {
        string InstallDataArguments { get; }
    }
}
