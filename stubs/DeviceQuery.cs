// Stand-in for the query of the printer, which cannot be had here. It answers with the data it
// was given, or with a query that did not complete when it was given none.
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    public class DeviceQuery : IDeviceQuery
    {
        private readonly DeviceQueryData m_deviceQueryData;

        public DeviceQuery(DeviceQueryData deviceQueryData)
        {
            m_deviceQueryData = deviceQueryData;
        }

        public DeviceQueryData GetDeviceQueryData(string printerFriendlyName)
        {
            return m_deviceQueryData ?? new DeviceQueryData { IsQueryComplete = false };
        }
    }
}
