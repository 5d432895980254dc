namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// How the printer is connected to this computer.
    /// </summary>
    public enum DeviceConnectionType
    {
        USB,
        Network,
        Wireless
    }
}
