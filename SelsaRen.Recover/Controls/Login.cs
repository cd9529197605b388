using System;
using System.Windows.Forms;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Engine.Communication;
using SelsaRen.Recover.Properties;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Login page: the server and the database to recover, saved into the project's session.
    /// </summary>
    public class Login : WizardBase
    {
        private readonly SqlServerDatasourceEditor m_editor = new SqlServerDatasourceEditor { Dock = DockStyle.Top, Name = "editor" };

        public Login()
        {
            Controls.Add(m_editor);
        }

        /// <summary>
        /// Raised with whether the server is on this machine.
        /// </summary>
        public event Action<bool> OnUpdateUAC;

        public override string HeaderText { get { return GuiStrings.SelectDatabase; } }

        public override bool ValidateAndSaveData()
        {
            if (!m_editor.ValidateUserInput(false) || !m_editor.CheckConnection())
                return false;
            Model.Project.Session.Clone(m_editor);
            OnUpdateUAC?.Invoke(new SqlServerName(m_editor.ServerName, null).IsLocalServer);
            return true;
        }

        protected override void Initialize()
        {
            m_editor.Initialize(Model.Project.Session, true, true);
            OnUpdateUAC?.Invoke(new SqlServerName(Model.Project.Session.ServerName, null).IsLocalServer);
        }
    }
}
