// Replaces the Tracer class of the microsensys.DevTools library, which can't be had: the program's log file.
using System;
using System.IO;

namespace microsensys.DevTools
{
    /// <summary>
    /// The program's log: one text file named after the app in the user's temp folder.
    /// Before Initialize and after Dispose, WriteLine writes nothing.
    /// </summary>
    public static class Tracer
    {
        private static readonly object s_Lock = new object();
        private static StreamWriter s_Writer;

        /// <summary>
        /// Opens the log file of the given app, appending to what it holds.
        /// </summary>
        public static void Initialize(string _appName)
        {
            lock (s_Lock)
            {
                if (s_Writer != null) s_Writer.Dispose();
                FileStream stream = new FileStream(Path.Combine(Path.GetTempPath(), _appName + ".log"),
                                                   FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                s_Writer = new StreamWriter(stream);
                s_Writer.AutoFlush = true;
            }
        }

        /// <summary>
        /// Appends one time-stamped line. Safe from any thread.
        /// </summary>
        public static void WriteLine(string _line)
        {
            lock (s_Lock)
            {
                if (s_Writer == null) return;
                s_Writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + _line);
            }
        }

        /// <summary>
        /// Closes the log file.
        /// </summary>
        public static void Dispose()
        {
            lock (s_Lock)
            {
                if (s_Writer != null) s_Writer.Dispose();
                s_Writer = null;
            }
        }
    }
}
