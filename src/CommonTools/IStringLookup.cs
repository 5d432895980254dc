namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Finds the installer's localized strings.
    /// </summary>
    public interface IStringLookup
    {
        string GetString(string key);
    }
}
