using System;
using System.Windows.Forms;

namespace PartitionManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any control or form is created, or Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // Only exceptions that escape the login window's message loop land in the catch
                // below; closing the window normally skips it and falls through to "Exiting".
                Application.Run(new FormRemoteLogin());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Dang!");
                Console.WriteLine(ex.ToString());
                //We're going to rely on the GUI to inform the user, just exit the program
            }
            Console.WriteLine("Exiting");            
        }
    }
}
