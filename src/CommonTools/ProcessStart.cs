using System.Diagnostics;
using System.IO;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Starts a program in the PDU's data folder. A command found in that folder runs from there,
    /// any other is found by the system. Start throws when the program cannot be started.
    /// </summary>
    public class ProcessStart : IProcessStart
    {
        private string m_path;
        private string m_command;
        private string m_arguments;
        private Process m_process;

        public void Setup(string path, string command, string arguments)
        {
            m_path = path;
            m_command = command;
            m_arguments = arguments;
        }

        public void Start()
        {
            var startInfo = new ProcessStartInfo(m_command, m_arguments) { UseShellExecute = false };
            if (!string.IsNullOrEmpty(m_path))
            {
                startInfo.WorkingDirectory = m_path;
                string localCommand = Path.Combine(m_path, m_command);
                if (File.Exists(localCommand))
                {
                    startInfo.FileName = Path.GetFullPath(localCommand);
                }
            }
            m_process = Process.Start(startInfo);
        }

        public void WaitForCompletion()
        {
            m_process.WaitForExit();
        }

        public int GetReturnValue()
        {
            return m_process.ExitCode;
        }
    }
}
