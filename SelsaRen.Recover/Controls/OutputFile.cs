/*
 * Wizard page for the folder that BLOB recoveries write their files into. Initialize fills in a
 * default from the project's naming rule, and the browse button edits the text box.
 * ValidateAndSaveData creates the folder, stores it as the project's output path and sets the
 * action to CreateScript.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Properties;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Output page of the BLOB recoveries: the folder that receives the BLOB files.
    /// </summary>
    public class OutputFile : WizardBase
    {
        private readonly TextBox m_folder = new TextBox { Dock = DockStyle.Top, Name = "txtFolder" };
        private readonly Button m_browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };

        public OutputFile()
        {
            // The row panel takes the text box's height; the text box fills whatever the
            // right-docked button leaves.
            var row = new Panel { Dock = DockStyle.Top, Height = m_folder.Height };
            row.Controls.Add(m_folder);
            row.Controls.Add(m_browse);
            m_folder.Dock = DockStyle.Fill;
            Controls.Add(row);
            m_browse.Click += delegate
            {
                // The dialog opens at the typed path and only writes back when OK is pressed.
                using (var dialog = new FolderBrowserDialog { SelectedPath = m_folder.Text })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        m_folder.Text = dialog.SelectedPath;
            };
        }

        public override string HeaderText { get { return GuiStrings.SelectOutputFolder; } }

        public override bool ValidateAndSaveData()
        {
            string folder = m_folder.Text.Trim();
            if (folder.Length == 0)
            {
                MetroMessage.Warning(this, GuiStrings.SpecifyOutputFolder, MessageBoxButtons.OK);
                return false;
            }
            try
            {
                // Creates the folder along with any missing parent folders, and an existing folder
                // is accepted. Any failure, such as an illegal path or missing access rights,
                // shows the same warning.
                Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                MetroMessage.Warning(this, GuiStrings.InvalidFilePathWarning, MessageBoxButtons.OK);
                return false;
            }
            Model.Project.OutputScriptPath = folder;
            // BLOB output always goes to files, so the action is fixed to CreateScript.
            Model.Project.RecoveryAction = OutputType.CreateScript;
            return true;
        }

        protected override void Initialize()
        {
            // Keeps a path the project already holds; otherwise the default folder name is built.
            Model.Project.FormatOutputPath();
            m_folder.Text = Model.Project.OutputScriptPath;
        }
    }
}
