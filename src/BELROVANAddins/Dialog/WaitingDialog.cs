using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BELROVANAddins.Dialog
{
    /// <summary>
    /// A small modal window that shows a text while a piece of work runs on a thread of its own.
    /// </summary>
    public class WaitingDialog : Form
    {
        public WaitingDialog(string text)
        {
            Text = text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(280, 70);
            Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }

        /// <summary>
        /// Returns when the work has ended and the window is closed.
        /// </summary>
        public static void Show(IWin32Window owner, Action<WaitingDialog> work, string text)
        {
            using (WaitingDialog dialog = new WaitingDialog(text))
            {
                dialog.Shown += (s, e) => new Thread(() =>
                {
                    try
                    {
                        work(dialog);
                    }
                    finally
                    {
                        dialog.BeginInvoke((Action)dialog.Close);
                    }
                }) { IsBackground = true }.Start();
                dialog.ShowDialog(owner);
            }
        }
    }
}
