/*
 * Fixed-size modal dialog with a single message and an OK button; ShowWarning shows it over the
 * main window and disposes it once it closes.
 */
using System.Windows.Forms;

namespace SelsaRen.Recover.Forms
{
    /// <summary>
    /// Tells that the server is older than SQL Server 2005, which cannot be recovered from.
    /// </summary>
    public class OldVersionForm : Form
    {
        public OldVersionForm()
        {
            Text = "Unsupported SQL Server version";
            Width = 420;
            Height = 140;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The label fills the space the bottom-docked button leaves, and AcceptButton makes
            // Enter close the dialog as OK.
            Controls.Add(new Label { Text = "SQL Server versions older than SQL Server 2005 are not supported.", Dock = DockStyle.Fill, Padding = new Padding(8) });
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public static void ShowWarning(MainForm owner)
        {
            using (var form = new OldVersionForm())
                form.ShowDialog(owner);
        }
    }
}
