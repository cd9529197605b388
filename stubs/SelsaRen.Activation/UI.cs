// Stand-in for the maker's licensing forms (SelsaRen.Activation.UI). The licence server they talk
// to always refuses (see ActivationManager.cs), so they show and keep the evaluation state.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SelsaRen.Activation.UI
{
    public static class AboutForm
    {
        public static void Show(IWin32Window owner, ActivationManager manager, Image productImage)
        {
            Show(owner, manager, productImage, null);
        }

        /// <summary>
        /// Shows the product, its version and its activation state on the server.
        /// </summary>
        public static void Show(IWin32Window owner, ActivationManager manager, Image productImage, string serverInstanceName)
        {
            AssemblyName product = (Assembly.GetEntryAssembly() ?? typeof(AboutForm).Assembly).GetName();
            string state = manager != null && manager.State == ActivationState.Registered ? "activated" : "evaluation";
            string text = string.Format("{0} {1}{2}Licence: {3}{4}", Application.ProductName, product.Version,
                Environment.NewLine, state, serverInstanceName == null ? "" : " on " + serverInstanceName);
            MessageBox.Show(owner, text, "About " + Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Takes an activation key for a server and hands it to the licence server.
    /// </summary>
    public class ServerActivationForm : Form
    {
        private readonly TextBox m_server = new TextBox { Dock = DockStyle.Top, Text = Environment.MachineName };
        private readonly TextBox m_key = new TextBox { Dock = DockStyle.Top };
        private readonly Button m_activate = new Button { Text = "Activate", Dock = DockStyle.Bottom };

        public ServerActivationForm()
        {
            Text = "Activate";
            Width = 400;
            Height = 180;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(m_key);
            Controls.Add(new Label { Text = "Activation key:", Dock = DockStyle.Top });
            Controls.Add(m_server);
            Controls.Add(new Label { Text = "Server:", Dock = DockStyle.Top });
            Controls.Add(m_activate);
            m_activate.Click += delegate { Activate(m_server.Text, m_key.Text); };
        }

        private void Activate(string server, string key)
        {
            ActivationManager manager = Recover2018ActivationManager.Instance(server);
            manager.WriteActivationInformation(key);
            if (manager.LicenseIsValid)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            MessageBox.Show(this, "The activation was refused: the key is not valid.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    public static class ActivationNoticeForm
    {
        /// <summary>
        /// Tells that the product runs in evaluation on the server: Continue goes on in
        /// evaluation (OK), Activate opens the activation, Cancel stops.
        /// </summary>
        public static DialogResult CheckActivation(Form owner, ActivationManager manager, Image productImage, string serverInstanceName)
        {
            string text = string.Format("{0} is not activated on {1} and runs in evaluation mode: only every 10th row is recovered.",
                Application.ProductName, serverInstanceName);
            DialogResult result;
            do
            {
                using (var notice = new Form { Text = "Evaluation", Width = 460, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
                {
                    var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
                    buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true });
                    buttons.Controls.Add(new Button { Text = "Activate...", DialogResult = DialogResult.Retry, AutoSize = true });
                    buttons.Controls.Add(new Button { Text = "Continue evaluation", DialogResult = DialogResult.OK, AutoSize = true });
                    notice.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(8) });
                    notice.Controls.Add(buttons);
                    result = notice.ShowDialog(owner);
                }
                if (result == DialogResult.Retry)
                    using (var activation = new ServerActivationForm())
                        activation.ShowDialog(owner);
            }
            while (result == DialogResult.Retry);
            return result;
        }
    }
}
