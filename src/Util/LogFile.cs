using System;
using System.IO;

namespace Util
{
    /// <summary>
    /// Writes the program's log files, one a day, into the Log folder beside the program.
    /// </summary>
    public static class LogFile
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Adds a line to the day's log.
        /// </summary>
        public static void WriteLogMessage(string message)
        {
            Write("Log_", message);
        }

        /// <summary>
        /// Adds a line to the day's error log.
        /// </summary>
        public static void WriteErrorLogMessage(string message)
        {
            Write("Error_", message);
        }

        private static void Write(string prefix, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, prefix + DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
            }
        }
    }
}
