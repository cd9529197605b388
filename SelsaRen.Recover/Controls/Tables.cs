/*
 * Wizard page that lists Model.TableNames with check boxes and stores the ids of the checked
 * tables in the project. Initialize rebuilds the list on each visit and checks the tables already
 * selected, so going back to the page keeps the choice.
 */
using System.Windows.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Log;
using SelsaRen.Recover.Properties;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Table selection page: the tables of Model.TableNames whose rows are recovered.
    /// </summary>
    public class Tables : WizardBase
    {
        private readonly CheckedListBox m_tables = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "lstTables" };

        public Tables()
        {
            Controls.Add(m_tables);
        }

        public override string HeaderText { get { return GuiStrings.SelectTables; } }

        public override bool ValidateAndSaveData()
        {
            // An empty choice is refused, and SelectedTables stays as it was.
            if (m_tables.CheckedItems.Count == 0)
            {
                MetroMessage.Warning(this, GuiStrings.SelectTable, MessageBoxButtons.OK);
                return false;
            }
            // Cleared first, so tables unchecked since an earlier visit drop out.
            Model.Project.SelectedTables.Clear();
            foreach (TableName table in m_tables.CheckedItems)
                Model.Project.SelectedTables.Add(table.Id);
            return true;
        }

        protected override void Initialize()
        {
            m_tables.Items.Clear();
            foreach (TableName table in Model.TableNames)
                m_tables.Items.Add(table, Model.Project.SelectedTables.Contains(table.Id));
        }
    }
}
