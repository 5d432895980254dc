namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Holds the install-data arguments its creator gives it.
    /// </summary>
    public class InstallData : IInstallData
    {
        public InstallData(string installDataArguments)
        {
            InstallDataArguments = installDataArguments;
        }

        public string InstallDataArguments { get; }
    }
}
