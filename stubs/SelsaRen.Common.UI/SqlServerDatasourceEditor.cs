// Stand-in for the maker's SelsaRen.Common.UI.Controls.SqlServerDatasourceEditor: server,
// authentication, login, password and database of a SQL Server connection, over plain WinForms.
using System;
using System.Windows.Forms;
using SelsaRen.Common.Db;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Common.UI.Controls
{
    public class SqlServerDatasourceEditor : DevExpress.XtraEditors.XtraUserControl, IDatabaseInfo
    {
        private readonly TextBox m_server = new TextBox { Name = "txtServer" };
        private readonly ComboBox m_authentication = new ComboBox { Name = "cbAuthentication", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox m_login = new TextBox { Name = "txtLogin" };
        private readonly TextBox m_password = new TextBox { Name = "txtPassword", UseSystemPasswordChar = true };
        private readonly TextBox m_database = new TextBox { Name = "txtDatabase" };
        private readonly TableLayoutPanel m_layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
        private readonly Label m_databaseLabel;
        private bool m_isServerOnly;

        public SqlServerDatasourceEditor()
        {
            m_authentication.Items.AddRange(new object[] { "Windows authentication", "SQL Server authentication" });
            m_authentication.SelectedIndex = 0;
            m_authentication.SelectedIndexChanged += delegate { m_login.Enabled = m_password.Enabled = !TrustedConnection; };
            m_login.Enabled = m_password.Enabled = false;
            AddRow("Server:", m_server);
            AddRow("Authentication:", m_authentication);
            AddRow("User name:", m_login);
            AddRow("Password:", m_password);
            m_databaseLabel = AddRow("Database:", m_database);
            Controls.Add(m_layout);
        }

        public string ServerName { get { return m_server.Text.Trim(); } }
        public bool TrustedConnection { get { return m_authentication.SelectedIndex == 0; } }
        public string Login { get { return m_login.Text; } }
        public string Password { get { return m_password.Text; } }
        public string DatabaseName { get { return IsServerOnly ? null : m_database.Text.Trim(); } }

        /// <summary>
        /// Hides the database field: only a server is chosen.
        /// </summary>
        public bool IsServerOnly
        {
            get { return m_isServerOnly; }
            set { m_isServerOnly = value; m_database.Visible = m_databaseLabel.Visible = !value; }
        }

        public bool ServerFieldEnabled { get { return m_server.Enabled; } set { m_server.Enabled = value; } }
        public bool AuthenticationFieldEnabled { get { return m_authentication.Enabled; } set { m_authentication.Enabled = value; } }
        public bool DatabaseFieldEnabled { get { return m_database.Enabled; } set { m_database.Enabled = value; } }
        public bool RememberPasswordVisible { get; set; }
        public bool ShowOptionsLink { get; set; }
        public bool ShowSystemDatabases { get; set; }
        public string[] BackupFiles { get; set; }
        public string SnapshotFilename { get; set; }
        public int ExecutionTimeout { get; set; }
        public uint Timeout { get; set; }

        /// <summary>
        /// Fills the fields from the session.
        /// </summary>
        public void Initialize(CurrentSession session, bool serverFieldEnabled, bool authenticationFieldEnabled)
        {
            m_server.Text = session.ServerName;
            m_authentication.SelectedIndex = session.TrustedConnection ? 0 : 1;
            m_login.Text = session.Login;
            m_password.Text = session.Password;
            m_database.Text = session.DatabaseName;
            ServerFieldEnabled = serverFieldEnabled;
            AuthenticationFieldEnabled = authenticationFieldEnabled;
        }

        /// <summary>
        /// A server is needed, a login for SQL Server authentication, and a database unless only a
        /// server is chosen; silent leaves out the message.
        /// </summary>
        public bool ValidateUserInput(bool silent)
        {
            string missing = ServerName.Length == 0 ? "server" : !TrustedConnection && Login.Length == 0 ? "user name" : !IsServerOnly && DatabaseName.Length == 0 ? "database" : null;
            if (missing != null && !silent)
                MetroMessage.Warning(this, "Please specify the " + missing + ".", MessageBoxButtons.OK);
            return missing == null;
        }

        /// <summary>
        /// Connects once; a refused connection is shown to the user.
        /// </summary>
        public bool CheckConnection()
        {
            var database = new Database(this);
            try
            {
                database.Connect();
                return true;
            }
            catch (Exception e)
            {
                MetroMessage.Exception(this, e);
                return false;
            }
            finally
            {
                database.CloseConnection();
            }
        }

        private Label AddRow(string caption, Control field)
        {
            var label = new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left };
            field.Dock = DockStyle.Fill;
            m_layout.Controls.Add(label);
            m_layout.Controls.Add(field);
            return label;
        }
    }
}
