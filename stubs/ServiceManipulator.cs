// Stand-in for the Windows service manager, which cannot be had here. It keeps which named
// services run; stopping one that does not run fails, as it does on Windows.
using System.Collections.Generic;

namespace IXVEVO.CommonTools.CSI
{
    public class ServiceManipulator : IServiceManipulator
    {
        private readonly HashSet<string> m_runningServices;

        public ServiceManipulator(params string[] runningServices)
        {
            m_runningServices = new HashSet<string>(runningServices);
        }

        public bool StartService(string serviceName)
        {
            m_runningServices.Add(serviceName);
            return true;
        }

        public bool StopService(string serviceName)
        {
            return m_runningServices.Remove(serviceName);
        }
    }
}
