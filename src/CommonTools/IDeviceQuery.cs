using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Asks the printer for its model, serial number and firmware.
    /// </summary>
    public interface IDeviceQuery
    {
        DeviceQueryData GetDeviceQueryData(string printerFriendlyName);
    }
}
