using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Calranex.Utility;

namespace PartitionManager.Tests
{
    /// <summary>
    /// The program's window in a process of its own, started from the folder that holds the
    /// program's files, as the user starts it: "help" presses Help; "exit Yes|No" logs in, presses
    /// Exit and answers its question. It prints the message boxes shown and, as the process ends,
    /// what is still open.
    /// </summary>
    internal static class ChildProgram
    {
        public static int Main(string[] pArgs)
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Console.WriteLine("exiting " + OpenParts());
            TestUi.Run(() =>
            {
                var lForm = new FormRemoteLogin();
                lForm.Show();
                if (pArgs[0] == "exit")
                {
                    TestUi.YesNoAnswer = (DialogResult)Enum.Parse(typeof(DialogResult), pArgs[1]);
                    lForm = ProgramFixture.LogIn(ProgramFixture.ServerName, ProgramFixture.Login, ProgramFixture.Password);
                }
                TestUi.Find<Button>(lForm, pArgs[0] == "exit" ? "buttonExit" : "buttonHelp").PerformClick();
            });
            Console.WriteLine("messages: " + string.Join(" | ", TestUi.TakeMessages()));
            Console.WriteLine("returned " + OpenParts());
            return 3;
        }

        public static string OpenParts()
        {
            var lLogFile = typeof(Logger).GetField("_logFile", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return string.Format("settings={0} server={1} log={2}",
                SettingsAccessDatabaseFunctions.OleDbConnection == null ? "None" : SettingsAccessDatabaseFunctions.OleDbConnection.State.ToString(),
                GlobalItems.CurrentConnectionServer.CxnDbConnection == null ? "None" : GlobalItems.CurrentConnectionServer.CxnDbConnection.State.ToString(),
                lLogFile == null ? "Closed" : "Open");
        }

        /// <summary>
        /// Runs this assembly with mono and gives back its exit code and output.
        /// </summary>
        public static int Start(out string pOutput, params string[] pArgs)
        {
            var lStart = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PartitionManager.Tests.exe") + "\" " + string.Join(" ", pArgs))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetTempPath()
            };
            using (var lProcess = Process.Start(lStart))
            {
                pOutput = lProcess.StandardOutput.ReadToEnd();
                lProcess.WaitForExit();
                return lProcess.ExitCode;
            }
        }
    }
}
