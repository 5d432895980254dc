namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Creates and deletes shell links. levels is how many folders above the link belong to the
    /// product.
    /// </summary>
    public interface IShortcut
    {
        bool CreateShortcut(string folder, string linkName, string exe, string parameters, string description);
        bool DeleteShortcut(string folder, string linkName, int levels);
    }
}
