using System;

namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// What a query of the printer answered. The values are only meaningful when the query
    /// completed and was successful.
    /// </summary>
    public class DeviceQueryData
    {
        public bool IsQueryComplete { get; set; }
        public bool WasQuerySuccessful { get; set; }
        public string MakeAndModel { get; set; }
        public string ProductNumber { get; set; }
        public string MakeAndModelBase { get; set; }
        public string MakeAndModelFirmwareDownload { get; set; }
        public string SerialNumber { get; set; }
        public string ServiceID { get; set; }
        public DateTime? FwRevision { get; set; }
    }
}
