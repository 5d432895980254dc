/*
 * Wraps System.IO copy and delete calls so that any exception is logged as an error under the
 * calling method's name and answered with false instead of thrown. Only DeleteDir with
 * throwOnError lets the exception through.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Copies and deletes files and folders. A failure is logged and answered with false.
    /// </summary>
    public class FileManipulator : IFileManipulator
    {
        private readonly ILogger m_logger;

        public FileManipulator(ILogger logger)
        {
            m_logger = logger;
        }

        public bool Copy(string sourceFile, string toFile)
        {
            return Try(() =>
            {
                // File.Copy needs the target folder to exist; GetFullPath makes a bare name like
                // "a.txt" resolve to the current folder rather than an empty string, which
                // CreateDirectory rejects.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(toFile)));
                File.Copy(sourceFile, toFile, true);
            });
        }

        /// <summary>
        /// Copies the files of sourceDir whose names match the include pattern into toDir.
        /// </summary>
        public bool Copy(string sourceDir, string toDir, string include)
        {
            return Try(() =>
            {
                Directory.CreateDirectory(toDir);
                // Only the top level of sourceDir is searched: with include "*.dll", a file in a
                // subfolder is not copied; existing targets are overwritten.
                foreach (string file in Directory.GetFiles(sourceDir, include))
                {
                    File.Copy(file, Path.Combine(toDir, Path.GetFileName(file)), true);
                }
            });
        }

        public bool DeleteFile(string file)
        {
            // File.Delete does not throw for an absent file, so that case answers true.
            return Try(() => File.Delete(file));
        }

        /// <summary>
        /// Deletes the folder and all it holds.
        /// </summary>
        public bool DeleteDir(string dir, bool throwOnError)
        {
            if (throwOnError)
            {
                Directory.Delete(dir, true);
                return true;
            }
            return Try(() => Directory.Delete(dir, true));
        }

        public bool DeleteDirIfEmpty(string dir)
        {
            // A missing or non-empty folder answers false without a log entry.
            if (!Directory.Exists(dir) || Directory.EnumerateFileSystemEntries(dir).Any())
            {
                return false;
            }
            return Try(() => Directory.Delete(dir));
        }

        public bool Exists(string file)
        {
            return File.Exists(file);
        }

        /// <summary>
        /// CallerMemberName fills caller with the public method that called Try, such as Copy or
        /// DeleteFile, so the log names that method and not the lambda.
        /// </summary>
        private bool Try(Action action, [CallerMemberName] string caller = "")
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                m_logger.LogError(e.Message, caller);
                return false;
            }
        }
    }
}
