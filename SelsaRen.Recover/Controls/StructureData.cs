/*
 * Wizard page with two check boxes for recovering table structure and row data. Initialize loads
 * them from the project, and ValidateAndSaveData writes them back but refuses the page when both
 * are cleared.
 */
using System.Windows.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Recover.Properties;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Structure/data page: whether the tables' structure, their data or both are recovered.
    /// </summary>
    public class StructureData : WizardBase
    {
        private readonly CheckBox m_structure = new CheckBox { Text = GuiStrings.RecoverStructure, Dock = DockStyle.Top, Name = "chkStructure" };
        private readonly CheckBox m_data = new CheckBox { Text = GuiStrings.RecoverData, Dock = DockStyle.Top, Name = "chkData" };

        public StructureData()
        {
            // With Top docking, the control added last sits highest, so structure appears above
            // data.
            Controls.Add(m_data);
            Controls.Add(m_structure);
        }

        public override string HeaderText { get { return GuiStrings.SelectStructureData; } }

        public override bool ValidateAndSaveData()
        {
            // At least one box must be checked; when the page is refused, the project keeps its
            // earlier values.
            if (!m_structure.Checked && !m_data.Checked)
            {
                MetroMessage.Warning(this, GuiStrings.SelectStructureOrData, MessageBoxButtons.OK);
                return false;
            }
            Model.Project.RecoverStructure = m_structure.Checked;
            Model.Project.RecoverData = m_data.Checked;
            return true;
        }

        protected override void Initialize()
        {
            m_structure.Checked = Model.Project.RecoverStructure;
            m_data.Checked = Model.Project.RecoverData;
        }
    }
}
