namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// The port a network printer is installed on.
    /// </summary>
    public class Installer_NetworkPrinterPort
    {
        public string PortName { get; set; }
    }
}
