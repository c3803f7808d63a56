/*
 * Keeps process-wide shared objects and the application's exit and help routines. One connection
 * server and one ODBC database functions object are created once and shared through static fields.
 * FinalExit optionally asks the user to confirm, then closes the settings database, stops logging,
 * releases the server connection, and ends the process. OpenHelpFile finds the help page beside
 * the executable and opens it with the shell.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using Calranex.Unity.Connection;
using Calranex.Utility;
using System.Diagnostics;

namespace PartitionManager
{
    public static class GlobalItems
    {
        // Initialize system variables
        internal static ConnectionServer CurrentConnectionServer = new ConnectionServer();
        internal static ServerDatabaseFunctionsOdbc ServerDatabaseFunctions = 
            new ServerDatabaseFunctionsOdbc();

        internal static void FinalExit(bool pAskToExit)
        {
            // Answering No returns before any cleanup, so the application keeps running untouched.
            if (pAskToExit && MessageBox.Show("Are you sure you want to exit?", 
                "Exit application?", MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            SettingsAccessDatabaseFunctions.CloseDatabase();
            Logger.StopLogging();

            // The connection may never have been opened, so it is closed only when present.
            if (CurrentConnectionServer.CxnDbConnection != null)
            {
                CurrentConnectionServer.CxnDbConnection.Close();
                CurrentConnectionServer.CxnDbConnection.Dispose();
            }

            // Exit code 0 ends the whole process, so this call never returns.
            Environment.Exit(0);
        }

        internal static void OpenHelpFile()
        {
            // The DirectoryInfo is turned into its folder path by string concatenation.
            string mHelpFile = Directory.GetParent(Application.ExecutablePath) + 
            "\\Help\\PartitionManager.htm";
            if (File.Exists(mHelpFile))
            {
                // Only these three exception types are reported; any other launch failure
                // propagates to the caller.
                try
                {
                    Process.Start(mHelpFile);
                }
                catch (FileNotFoundException)
                {
                    MessageBox.Show("Error launching help file, file not found: " + mHelpFile);
                }
                catch (ObjectDisposedException e)
                {
                    MessageBox.Show("Error launching help file, object disposed: " + e.Message);
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    MessageBox.Show("Error launching help file, Win32Exception: " + e.Message);
                }
            }
            else
                MessageBox.Show("Help file not found under install directory");
        }
    }
}
