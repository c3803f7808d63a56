using System;
using System.Windows.Forms;

namespace Calranex.Utility
{
    /// <summary>
    /// Small modal progress window shown while work runs in the background. The worker closes it
    /// (through Invoke from its own thread), which ends ShowDialog with OK; only the Cancel button
    /// ends it with Cancel.
    /// </summary>
    public partial class FrmSplashScreen : Form
    {
        private const int WmClose = 0x0010;
        private bool _cancelClicked;

        public FrmSplashScreen()
        {
            InitializeComponent();
            // CancelButton gives the button DialogResult Cancel, and under Mono that closes the window
            // before the Click below can mark it as cancelled.
            buttonCancel.DialogResult = DialogResult.None;
            // Made at once, so that a worker finishing before the window shows still finds a handle
            // to Invoke on.
            CreateHandle();
        }

        public string SplashLabelText
        {
            get { return labelSplash.Text; }
            set { labelSplash.Text = value; }
        }

        /// <summary>
        /// Windows Forms drops the window's handle when a modal showing ends; it is made again at
        /// once, so that the next worker finds a handle to Invoke on.
        /// </summary>
        public new DialogResult ShowDialog(IWin32Window pOwner)
        {
            var lResult = base.ShowDialog(pOwner);
            if (!IsDisposed) { CreateHandle(); }
            return lResult;
        }

        protected override void WndProc(ref Message m)
        {
            // A worker that ends after Cancel closes a window no longer shown; it stays for the
            // next use.
            if (m.Msg == WmClose && !Modal) { return; }
            base.WndProc(ref m);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Close() on a modal window would report Cancel.
            DialogResult = _cancelClicked ? DialogResult.Cancel : DialogResult.OK;
            _cancelClicked = false;
            base.OnFormClosing(e);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _cancelClicked = true;
            Close();
        }
    }
}
