using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Writes and removes the product's Add/Remove Programs entry. DeleteARP answers
    /// FinishedFailWarning when the key is not there.
    /// </summary>
    public interface IRegistryManipulator
    {
        ReturnStatusType CreateARP(string key, string displayName, string setupExe, string uninstallArgs, string publisher);
        ReturnStatusType DeleteARP(string key);
    }
}
