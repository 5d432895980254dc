// Stand-in for Windows Installer (msiexec), which cannot be had here. It records each msiexec
// command line in a file and answers as msiexec would for the exit code: 0, or the
// testReturnErrorCodeValue when that is not 0.
using System;
using System.IO;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    public class MSIExecWrapper : IMSIExecWrapper
    {
        private readonly string m_logFile;

        public MSIExecWrapper(string logFile)
        {
            m_logFile = logFile;
        }

        public MSIReturnStatusType MSIExecAction(string path, string command, int testReturnErrorCodeValue, bool retryOn1638Error)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_logFile)));
            File.AppendAllText(m_logFile, path + "> msiexec.exe " + command + Environment.NewLine);
            switch (testReturnErrorCodeValue)
            {
                case 0:
                    return MSIReturnStatusType.Success;
                case 3010:
                    return MSIReturnStatusType.SuccessRebootRequired;
                default:
                    return MSIReturnStatusType.Error;
            }
        }
    }
}
