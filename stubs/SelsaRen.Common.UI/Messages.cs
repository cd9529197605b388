// Stand-in for the maker's SelsaRen.Common.UI.Forms message and progress dialogs, written from
// this repository's callers over plain WinForms.
using System;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Ssc.Installer;

namespace SelsaRen.Common.UI.Forms
{
    public static class MetroMessage
    {
        private const string CAPTION = "SelsaRen";

        public static DialogResult Question(IWin32Window owner, string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, CAPTION, buttons, MessageBoxIcon.Question);
        }

        public static DialogResult Warning(IWin32Window owner, string text, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, CAPTION, buttons, MessageBoxIcon.Warning);
        }

        public static DialogResult Info(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult Exception(IWin32Window owner, Exception exception)
        {
            return MessageBox.Show(owner, exception.Message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Runs the agent installer while a progress window is shown.
    /// </summary>
    public static class ProgressForm
    {
        public static DialogResult ShowProgress(IWin32Window owner, AgentInstaller installer, bool cancelable)
        {
            using (var form = new Form { Text = "Installing the engine agent", Width = 360, Height = 110, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ControlBox = cancelable })
            {
                form.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Fill });
                bool installed = false;
                form.Shown += delegate
                {
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        installed = installer.CheckAndStartAgent();
                        form.BeginInvoke((Action)form.Close);
                    });
                };
                form.ShowDialog(owner);
                return installed ? DialogResult.OK : DialogResult.Cancel;
            }
        }
    }
}
