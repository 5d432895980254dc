namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// The setup program and arguments that uninstall the product, and its manufacturer.
    /// </summary>
    public class InstallationInfo
    {
        public string PreloadExeString { get; set; }
        public string UninstallArgsString { get; set; }
        public string Manufacturer { get; set; }
    }
}
