/*
 * Formats every log entry as one line of local time with milliseconds, level, caller name and
 * message, and writes it to the TextWriter it was given, which it neither flushes nor closes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Writes each log line with its time, level and the name of the method that logged it.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly TextWriter m_writer;

        public Logger(TextWriter writer)
        {
            m_writer = writer;
        }

        public void LogInfo(string message, [CallerMemberName] string caller = "")
        {
            Write("INFO", message, caller);
        }

        public void LogWarning(string message, [CallerMemberName] string caller = "")
        {
            Write("WARNING", message, caller);
        }

        public void LogError(string message, [CallerMemberName] string caller = "")
        {
            Write("ERROR", message, caller);
        }

        /// <summary>
        /// All three levels share this format and differ only in the INFO, WARNING or ERROR word.
        /// </summary>
        private void Write(string level, string message, string caller)
        {
            m_writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + caller + ": " + message);
        }
    }
}
