/*
 * Dialog for the application options. Its controls are bound to RecoverOptionsViewModel or to the
 * view model's Options object, so each edit changes that working object at once and leaves the
 * live options alone. A close with OK copies Options into RecoverCommon.RootOptions; Cancel or
 * closing the window leaves the root options as they were.
 */
using System;
using System.Windows.Forms;
using SelsaRen.Recover.Classes;

namespace SelsaRen.Recover.Forms
{
    /// <summary>
    /// Application options, edited on a copy through RecoverOptionsViewModel; OK puts them into
    /// RecoverCommon.RootOptions.
    /// </summary>
    public class OptionsForm : Form
    {
        private readonly RecoverOptionsViewModel m_viewModel = new RecoverOptionsViewModel();
        private readonly TableLayoutPanel m_layout = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };

        public OptionsForm()
        {
            Text = "Application options";
            Width = 560;
            Height = 220;
            StartPosition = FormStartPosition.CenterParent;
            var loadSources = new CheckBox { Name = "chkLoadAdditionalSources", Text = "Load the backup history of the database as additional sources", AutoSize = true };
            // The binding looks up the property by this exact string at run time, so it must match
            // the view model's property name as spelt.
            loadSources.DataBindings.Add("Checked", m_viewModel, "LoadAddtionalSources");
            m_layout.Controls.Add(loadSources);
            m_layout.SetColumnSpan(loadSources, 2);
            // The intermediary folder binds to the view model itself, and the other two folders
            // bind to its Options object.
            AddFolder("Intermediary folder:", "txtIntermediaryFolder", m_viewModel, "IntermediaryFolder");
            AddFolder("Script folder:", "txtScriptFolder", m_viewModel.Options, "OutputScriptPath");
            AddFolder("BLOB folder:", "txtBlobFolder", m_viewModel.Options, "OutputBlobScriptPath");

            var ok = new Button { Name = "btnOk", Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // Right-to-left flow puts the first control, Cancel, at the right edge, with OK to its
            // left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(m_layout);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            FormClosing += delegate
            {
                // The button has already set DialogResult when FormClosing runs, so only an OK
                // close copies the options.
                if (DialogResult == DialogResult.OK)
                    m_viewModel.Options.CopyTo(RecoverCommon.RootOptions);
            };
        }

        private void AddFolder(string caption, string name, object source, string property)
        {
            var text = new TextBox { Name = name, Dock = DockStyle.Fill };
            // OnPropertyChanged writes every keystroke to the source, so the value is current even
            // if the box never loses focus before OK.
            text.DataBindings.Add("Text", source, property, false, DataSourceUpdateMode.OnPropertyChanged);
            m_layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            m_layout.Controls.Add(text);
        }
    }
}
