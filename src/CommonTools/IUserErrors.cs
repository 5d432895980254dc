using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Collects the errors to show the user, each with the key of its message string.
    /// </summary>
    public interface IUserErrors
    {
        void SetError(UserError error, string key);
    }
}
