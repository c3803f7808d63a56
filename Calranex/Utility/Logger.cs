using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Calranex.Utility
{
    /// <summary>
    /// The program's log: one text file a day in the Logs folder of the program's install
    /// directory. Each line can also go to the console and the debugger output, and be shown to
    /// the user in a message box.
    /// </summary>
    public static class Logger
    {
        private static readonly object LockLogFile = new object();
        private static StreamWriter _logFile;

        /// <summary>
        /// Names the program in the log file's name and, as pAuditComponent, in the server's audit
        /// records.
        /// </summary>
        public static string ApplicationName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);

        /// <summary>
        /// pDebugOnly marks lines that are written only by a debug build. pShowMessageBox shows the
        /// text to the user as well. The last two flags are passed as false by every caller.
        /// </summary>
        public static void Log(string pMessage, bool pLogToFile = true, bool pLogToConsole = true,
            bool pLogToDebugOutput = false, bool pDebugOnly = false, bool pShowMessageBox = false,
            bool pReserved1 = false, bool pReserved2 = false)
        {
#if !DEBUG
            if (pDebugOnly) { return; }
#endif
            string lLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, pMessage);

            if (pLogToFile)
            {
                lock (LockLogFile)
                {
                    try
                    {
                        if (_logFile == null)
                        {
                            string lFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                            Directory.CreateDirectory(lFolder);
                            _logFile = new StreamWriter(Path.Combine(lFolder,
                                string.Format("{0}_{1:yyyyMMdd}.log", ApplicationName, DateTime.Now)), true) { AutoFlush = true };
                        }
                        _logFile.WriteLine(lLine);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("(error) writing to log file: " + ex.Message);
                    }
                }
            }
            if (pLogToConsole) { Console.WriteLine(lLine); }
            if (pLogToDebugOutput) { Debug.WriteLine(lLine); }
            if (pShowMessageBox) { MessageBox.Show(pMessage); }
        }

        /// <summary>
        /// Closes the log file. A later line opens it again.
        /// </summary>
        public static void StopLogging()
        {
            lock (LockLogFile)
            {
                if (_logFile == null) { return; }
                _logFile.Dispose();
                _logFile = null;
            }
        }
    }
}
