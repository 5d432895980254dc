namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Null tests that read as a property of the object.
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }

        public static bool IsNotNull(this object obj)
        {
            return obj != null;
        }
    }
}
