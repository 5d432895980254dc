namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Starts a program and reports its exit code.
    /// </summary>
    public interface IProcessStart
    {
        void Setup(string path, string command, string arguments);
        void Start();
        void WaitForCompletion();
        int GetReturnValue();
    }
}
