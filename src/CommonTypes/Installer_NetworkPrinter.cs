namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// A printer found on the network.
    /// </summary>
    public class Installer_NetworkPrinter
    {
    }
}
