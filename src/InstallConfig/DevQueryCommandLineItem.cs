namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// A value from the device query to add to a program's command line after its parameter.
    /// </summary>
    public class DevQueryCommandLineItem
    {
        public string DeviceQueryItemName { get; set; }
        public string CommandLineParameter { get; set; }
        public bool ValueRequiresQuotes { get; set; }
    }
}
