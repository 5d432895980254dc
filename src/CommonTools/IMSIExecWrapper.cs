using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Runs msiexec with a command line in the given folder. A non-zero testReturnErrorCodeValue
    /// stands for msiexec's exit code.
    /// </summary>
    public interface IMSIExecWrapper
    {
        MSIReturnStatusType MSIExecAction(string path, string command, int testReturnErrorCodeValue, bool retryOn1638Error);
    }
}
