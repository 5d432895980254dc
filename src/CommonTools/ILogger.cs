using System.Runtime.CompilerServices;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Writes the installer's log. The calling method's name is filled in by the compiler.
    /// </summary>
    public interface ILogger
    {
        void LogInfo(string message, [CallerMemberName] string caller = "");
        void LogWarning(string message, [CallerMemberName] string caller = "");
        void LogError(string message, [CallerMemberName] string caller = "");
    }
}
