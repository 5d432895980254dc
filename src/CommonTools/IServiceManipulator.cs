namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Starts and stops a named service, answering whether it succeeded.
    /// </summary>
    public interface IServiceManipulator
    {
        bool StartService(string serviceName);
        bool StopService(string serviceName);
    }
}
