namespace IXVEVO.InstallConfig.CSI
{
    /// <summary>
    /// The product's program-group title and the instance ID its Add/Remove Programs key defaults to.
    /// </summary>
    public class ProductInfo
    {
        public string ProgramGroupTitle { get; set; }
        public string InstanceID { get; set; }
    }
}
