/*
 * Starts one STA thread that runs a message loop with a hidden host form. Run sends test code to
 * that thread with Invoke and rethrows any exception on the calling thread with its original stack
 * trace. A 50 ms timer on the same thread finds visible message box forms, reads their buttons and
 * text through private fields, records the text, and sets DialogResult to close them: YesNoAnswer
 * for Yes/No boxes and OK for all others. TakeMessages returns the recorded texts and clears them
 * under the same lock. The static constructor finishes before any member is used, so the loop is
 * always running first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace PartitionManager.Tests
{
    /// <summary>
    /// One thread with a message loop on which every test's forms live, as in the program. A timer
    /// on it answers the message boxes the program shows (under Mono they are forms in
    /// Application.OpenForms) and records their text.
    /// </summary>
    internal static class TestUi
    {
        /// <summary>
        /// Assembly.GetType returns null when no such nested type exists, and then no form ever
        /// matches.
        /// </summary>
        private static readonly Type MessageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
        private static readonly List<string> ShownMessages = new List<string>();
        private static Form _host;

        /// <summary>
        /// What a Yes/No message box is answered.
        /// </summary>
        public static DialogResult YesNoAnswer = DialogResult.No;

        static TestUi()
        {
            var lReady = new ManualResetEventSlim();
            Form lHost = null;
            var lThread = new Thread(() =>
            {
                lHost = new Form();
                // Reading Handle creates the window, which Invoke needs before it can marshal
                // calls to this thread.
                var lHandle = lHost.Handle;
                var lTimer = new System.Windows.Forms.Timer { Interval = 50 };
                lTimer.Tick += (s, e) => AnswerMessageBoxes();
                lTimer.Start();
                // The caller is released once the handle and timer exist; Invoke calls posted
                // before Application.Run starts wait in the queue until the loop begins.
                lReady.Set();
                Application.Run();
            }) { IsBackground = true };
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            lReady.Wait();
            _host = lHost;
        }

        public static void Run(Action pAction)
        {
            Exception lError = null;
            // Invoke blocks until the action finishes; catching inside keeps the action's own
            // exception rather than the one Invoke would raise.
            _host.Invoke((Action)(() =>
            {
                try { pAction(); }
                catch (Exception ex) { lError = ex; }
            }));
            // ExceptionDispatchInfo rethrows with the action's stack trace, so xUnit reports where
            // the failure happened.
            if (lError != null) { ExceptionDispatchInfo.Capture(lError).Throw(); }
        }

        /// <summary>
        /// The texts of the message boxes answered since the last call.
        /// </summary>
        public static List<string> TakeMessages()
        {
            lock (ShownMessages)
            {
                var lMessages = new List<string>(ShownMessages);
                ShownMessages.Clear();
                return lMessages;
            }
        }

        public static T Find<T>(Control pParent, string pName) where T : Control
        {
            // The search covers all descendants, and the first match is taken; no match or a wrong
            // type throws.
            return (T)pParent.Controls.Find(pName, true)[0];
        }

        private static void AnswerMessageBoxes()
        {
            // The forms are copied into a list first, because closing a message box changes
            // OpenForms during the loop.
            foreach (Form lForm in new ArrayList(Application.OpenForms))
            {
                if (lForm.GetType() != MessageBoxForm || !lForm.Visible) { continue; }
                var lButtons = (MessageBoxButtons)MessageBoxForm.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lForm);
                var lText = (string)MessageBoxForm.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lForm);
                Action lAnswer = () =>
                {
                    // A later tick can reach a box that was answered but not yet closed; this
                    // check records and answers each box once.
                    if (lForm.DialogResult != DialogResult.None) { return; }
                    lock (ShownMessages) { ShownMessages.Add(lText); }
                    lForm.DialogResult = lButtons == MessageBoxButtons.YesNo ? YesNoAnswer : DialogResult.OK;
                };
                // A box owned by another thread is answered through BeginInvoke, so the timer does
                // not wait on that thread.
                if (lForm.InvokeRequired) { lForm.BeginInvoke(lAnswer); } else { lAnswer(); }
            }
        }
    }
}
