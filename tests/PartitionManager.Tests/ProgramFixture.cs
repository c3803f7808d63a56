using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PartitionManager.Tests
{
    /// <summary>
    /// The program as its user starts it: the login window, logged in to the stand-in server.
    /// </summary>
    public sealed class ProgramFixture
    {
        public const string ServerName = "localhost";
        public const string Login = "pmadmin";
        public const string Password = "standin";

        public ProgramFixture()
        {
            TestUi.Run(() => LogIn(ServerName, Login, Password));
            TestUi.TakeMessages();
        }

        /// <summary>
        /// Types into a new login window and presses Login. The window stays open.
        /// </summary>
        public static FormRemoteLogin LogIn(string pServerName, string pLogin, string pPassword)
        {
            var lForm = new FormRemoteLogin();
            lForm.Show();
            TestUi.Find<TextBox>(lForm, "textBoxServerName").Text = pServerName;
            TestUi.Find<TextBox>(lForm, "textBoxLogin").Text = pLogin;
            TestUi.Find<TextBox>(lForm, "textBoxPassword").Text = pPassword;
            TestUi.Find<Button>(lForm, "buttonLogin").PerformClick();
            return lForm;
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
