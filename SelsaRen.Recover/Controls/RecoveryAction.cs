/*
 * A wizard step lets the user either save a recovery script to a file or recover into a new
 * database on a SQL Server, checks that choice, and stores it on Model.Project. Initialize fills
 * the file path and login editor from the project and suggests a database name, then
 * rbtSaveScript_CheckedChanged enables only the inputs of the chosen option. ValidateAndSaveData
 * runs either ValidateScript or ValidateDatabase and writes to the project only after that check
 * passes. Database checking runs in a fixed order: login input, connection, name characters, then
 * a server query for a clash, stopping at the first failure.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;

using SelsaRen.Common.Db;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Properties;

namespace SelsaRen.Recover.Controls
{
    public class RecoveryAction : WizardBase
    {
        #region Members
        /// <summary>
        /// Characters refused in a database name by CheckDatabaseName, each tested as a plain
        /// substring anywhere in the name.
        /// </summary>
        private string[] m_invalidChars = { "[", "]" };
        #endregion Members

        #region Designer members
        private IContainer components;
        private LayoutControl lcMain;
        private LayoutControlGroup layoutControlGroup1;
        private CheckEdit rbtRecoverToNew;
        private CheckEdit rbtSaveScript;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem2;
        private ButtonEdit txtFile;
        private LayoutControlItem layoutOutputFile;
        private EmptySpaceItem emptySpaceItem1;
        private SqlServerDatasourceEditor usrLogin;
        private LayoutControlItem layoutControlItem3;
        private EmptySpaceItem emptySpaceItem3;
        private EmptySpaceItem emptySpaceItem2;
        private TextEdit txtDatabase;
        private LayoutControlItem layoutDatabase;
        private PictureEdit peTipDatabase;
        private PictureEdit peTipScript;
        private LayoutControlItem layoutControlItem5;
        private LayoutControlItem layoutControlItem4;
        private EmptySpaceItem emptySpaceItem4;
        private EmptySpaceItem emptySpaceItem5;
        private ToolTipController toolTipController;
        private EmptySpaceItem emptySpaceItem6;
        private EmptySpaceItem emptySpaceItem7;
        private EmptySpaceItem emptySpaceItem8;
        #endregion Designer members

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the RecoveryAction class.
        /// </summary>
        public RecoveryAction()
        {
            InitializeComponent();
            ApplyUILanguage();

            usrLogin.IsServerOnly = true;
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the header of the step
        /// </summary>
        public override string HeaderText
        {
            get
            {
                return GuiStrings.SelectRecoveryAction;
            }
        }
        #endregion Properties

        #region WizardBase methods
        /// <summary>
        /// Initializes the user control
        /// </summary>
        protected override void Initialize()
        {
            // FormatOutputPath is called before OutputScriptPath is read, so the text box shows
            // the path as it stands after that call.
            Model.Project.FormatOutputPath();
            txtFile.Text = Model.Project.OutputScriptPath;

            usrLogin.Initialize(Model.Project.RecoverySession, true, true);
            // Suggests a fresh name from a non-negative random integer, for example
            // "DrasaNia_1804289383". This makes it unlikely the name already exists on the server,
            // but CheckDatabaseAlreadyExists still checks it.
            txtDatabase.Text = string.Format("DrasaNia_{0}", (new Random()).Next());

            // The handler ignores its sender and arguments, so calling it directly here brings the
            // enabled state of the inputs in line with the radio selection when the step is first
            // shown.
            rbtSaveScript_CheckedChanged(this, null);
        }

        /// <summary>
        /// Validates and saves all entered data in the underlying Model
        /// </summary>
        /// <returns>Returns true if all entered data is correct, otherwise - returns false</returns>
        public override bool ValidateAndSaveData()
        {
            // Only the selected branch is validated and saved; when its check fails the method
            // returns before touching Model.Project, leaving the previous values in place.
            if (rbtSaveScript.Checked)
            {
                if (!ValidateScript())
                {
                    return false;
                }
                Model.Project.RecoveryAction = OutputType.CreateScript;
                Model.Project.OutputScriptPath = txtFile.Text;
            }
            else
            {
                if (!ValidateDatabase())
                {
                    return false;
                }
                Model.Project.RecoveryAction = OutputType.RecoverToDatabase;
                // DatabaseName is assigned after Clone, so the session keeps the name typed on
                // this step whatever Clone copied from the login editor.
                Model.Project.RecoverySession.Clone(usrLogin);
                Model.Project.RecoverySession.DatabaseName = txtDatabase.Text;
            }

            return true;
        }
        #endregion WizardBase methods

        #region Public methods
        /// <summary>
        /// The cheap local check on the login fields runs before anything contacts the server, and
        /// the existence query is reached only once the connection check has passed. The first
        /// false result ends the chain.
        /// </summary>
        public bool ValidateDatabase()
        {
            if (!usrLogin.ValidateUserInput(false))
            {
                return false;
            }

            if (!usrLogin.CheckConnection())
            {
                return false;
            }

            if (!CheckDatabaseName(txtDatabase.Text))
            {
                return false;
            }

            return CheckDatabaseAlreadyExists();
        }
        #endregion

        #region Private methods
        private void ApplyUILanguage()
        {
            peTipScript.ToolTipTitle = GuiStrings.TipHeaderSaveScript;
            peTipScript.ToolTip = GuiStrings.TipBodySaveScript;

            peTipDatabase.ToolTipTitle = GuiStrings.TipHeaderSaveToDatabase;
            peTipDatabase.ToolTip = GuiStrings.TipBodySaveToDatabase;
        }

        /// <summary>
        /// Check if database name alreadyexists in current object
        /// </summary>
        private bool CheckDatabaseAlreadyExists()
        {
            try
            {
                // The query uses the settings from the same login editor that just passed
                // CheckConnection.
                var database = new Database(usrLogin);

                // Fetches every database name on the server; the match against the typed name is
                // done in C# rather than in SQL.
                const string query = "select name as name from master..sysdatabases ";
                DataTable tableDatabaseNames = database.ExecuteQuery(query);
                DataColumn columnName = tableDatabaseNames.Columns["name"];
                foreach (DataRow rowDatabaseNames in tableDatabaseNames.Rows)
                {
                    // Like the server, the comparison ignores case, so "Recovery" and "recovery"
                    // count as the same name here.
                    if (string.Compare(rowDatabaseNames[columnName].ToString(), txtDatabase.Text, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        MetroMessage.Warning(this, GuiStrings.DatabaseNameErrorValidationMessage, MessageBoxButtons.OK);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while querying the server blocks the step and shows its message.
                MetroMessage.Exception(this, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if current database name contains invalid characters
        /// </summary>
        private bool CheckDatabaseName(string databaseName)
        {
            // Trim is applied only for this test, so "   " counts as empty, while "  Sales" passes
            // and is saved with its spaces.
            if (string.IsNullOrEmpty(databaseName.Trim()))
            {
                MetroMessage.Warning(this, GuiStrings.EmptyDatabaseWarning, MessageBoxButtons.OK);
                return false;
            }

            // For example, "Sales[1]" fails on "[", and that character is put into the warning
            // text; the loop stops at the first forbidden character found.
            foreach (var forbiddenChar in m_invalidChars)
            {
                if(databaseName.Contains(forbiddenChar))
                {
                    MetroMessage.Warning(this, string.Format(GuiStrings.InvalidCharsDatabaseName, forbiddenChar), MessageBoxButtons.OK);
                    return false;
                }
            }
            return true;
        }

        private void rbtSaveScript_CheckedChanged(object sender, EventArgs e)
        {
            bool saveScript = rbtSaveScript.Checked;

            txtFile.Enabled = saveScript;

            // The chained assignment disables both the login editor and the database box while the
            // script option is selected, and enables them otherwise.
            usrLogin.Enabled = txtDatabase.Enabled = !saveScript;
        }

        private void txtFile_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                // Path.GetDirectoryName and Path.GetFileName can throw on a malformed path; the
                // empty catch then leaves the dialog at its default folder and name.
                try
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(txtFile.Text);
                    dialog.FileName = Path.GetFileName(txtFile.Text);
                }
                catch
                {
                }

                dialog.Filter = GuiStrings.SqlFileSqlSql;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    txtFile.Text = dialog.FileName;
                }
            }
        }

        private bool ValidateScript()
        {
            try
            {
                var fileInfo = new FileInfo(txtFile.Text);
                // An existing file needs confirmation; No and Cancel both return false and keep
                // the user on this step.
                if (fileInfo.Exists)
                {
                    if (MetroMessage.Question(this,
                        string.Format(GuiStrings.OverwriteFileMessage, fileInfo.Name),
                        MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
                    {
                        return false;
                    }
                }
                else if (!fileInfo.Directory.Exists)
                {
                    // Reached when the file does not exist and its folder is missing as well, so
                    // the script could not be written there.
                    MetroMessage.Warning(this, GuiStrings.InvalidFilePathWarning, MessageBoxButtons.OK);
                    return false;
                }
            }
            catch
            {
                // Any exception from building FileInfo or reading its folder, such as an empty or
                // malformed path, is shown as the same invalid-path warning.
                MetroMessage.Warning(this, GuiStrings.InvalidFilePathWarning, MessageBoxButtons.OK);
                return false;
            }
            return true;
        }
        #endregion Private methods

        #region Designer methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the controls added to lcMain are
            // disposed through the base class.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. rbtSaveScript starts checked, and both radio edits share
        /// RadioGroupIndex 1, so switching to the database option always changes rbtSaveScript and
        /// fires the one handler that is wired.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            SerializableAppearanceObject serializableAppearanceObject1 = new SerializableAppearanceObject();
            SerializableAppearanceObject serializableAppearanceObject2 = new SerializableAppearanceObject();
            SerializableAppearanceObject serializableAppearanceObject3 = new SerializableAppearanceObject();
            SerializableAppearanceObject serializableAppearanceObject4 = new SerializableAppearanceObject();
            this.lcMain = new LayoutControl();
            this.peTipDatabase = new PictureEdit();
            this.toolTipController = new ToolTipController(this.components);
            this.peTipScript = new PictureEdit();
            this.txtDatabase = new TextEdit();
            this.usrLogin = new SqlServerDatasourceEditor();
            this.txtFile = new ButtonEdit();
            this.rbtRecoverToNew = new CheckEdit();
            this.rbtSaveScript = new CheckEdit();
            this.layoutControlGroup1 = new LayoutControlGroup();
            this.layoutControlItem1 = new LayoutControlItem();
            this.layoutControlItem2 = new LayoutControlItem();
            this.layoutOutputFile = new LayoutControlItem();
            this.layoutControlItem3 = new LayoutControlItem();
            this.emptySpaceItem1 = new EmptySpaceItem();
            this.emptySpaceItem3 = new EmptySpaceItem();
            this.emptySpaceItem2 = new EmptySpaceItem();
            this.layoutDatabase = new LayoutControlItem();
            this.layoutControlItem4 = new LayoutControlItem();
            this.emptySpaceItem4 = new EmptySpaceItem();
            this.layoutControlItem5 = new LayoutControlItem();
            this.emptySpaceItem5 = new EmptySpaceItem();
            this.emptySpaceItem6 = new EmptySpaceItem();
            this.emptySpaceItem7 = new EmptySpaceItem();
            this.emptySpaceItem8 = new EmptySpaceItem();
            ((ISupportInitialize)(this.lcMain)).BeginInit();
            this.lcMain.SuspendLayout();
            ((ISupportInitialize)(this.peTipDatabase.Properties)).BeginInit();
            ((ISupportInitialize)(this.peTipScript.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtDatabase.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtFile.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbtRecoverToNew.Properties)).BeginInit();
            ((ISupportInitialize)(this.rbtSaveScript.Properties)).BeginInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((ISupportInitialize)(this.layoutOutputFile)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((ISupportInitialize)(this.layoutDatabase)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem8)).BeginInit();
            this.SuspendLayout();
            // 
            // lcMain
            // 
            this.lcMain.AllowCustomization = false;
            this.lcMain.Controls.Add(this.peTipDatabase);
            this.lcMain.Controls.Add(this.peTipScript);
            this.lcMain.Controls.Add(this.txtDatabase);
            this.lcMain.Controls.Add(this.usrLogin);
            this.lcMain.Controls.Add(this.txtFile);
            this.lcMain.Controls.Add(this.rbtRecoverToNew);
            this.lcMain.Controls.Add(this.rbtSaveScript);
            this.lcMain.Dock = DockStyle.Fill;
            this.lcMain.Location = new Point(0, 0);
            this.lcMain.Name = "lcMain";
            this.lcMain.Root = this.layoutControlGroup1;
            this.lcMain.Size = new Size(572, 327);
            this.lcMain.TabIndex = 0;
            this.lcMain.Text = "layoutControl1";
            // 
            // peTipDatabase
            // 
            this.peTipDatabase.EditValue = Resources.ToolTip;
            this.peTipDatabase.Location = new Point(169, 79);
            this.peTipDatabase.Name = "peTipDatabase";
            this.peTipDatabase.Properties.AllowFocused = false;
            this.peTipDatabase.Properties.Appearance.BackColor = Color.Transparent;
            this.peTipDatabase.Properties.Appearance.Options.UseBackColor = true;
            this.peTipDatabase.Properties.BorderStyle = BorderStyles.NoBorder;
            this.peTipDatabase.Properties.PictureAlignment = ContentAlignment.MiddleLeft;
            this.peTipDatabase.Properties.ReadOnly = true;
            this.peTipDatabase.Properties.ShowMenu = false;
            this.peTipDatabase.Properties.ShowZoomSubMenu = DefaultBoolean.False;
            this.peTipDatabase.Size = new Size(22, 23);
            this.peTipDatabase.StyleController = this.lcMain;
            this.peTipDatabase.TabIndex = 23;
            this.peTipDatabase.ToolTipController = this.toolTipController;
            // 
            // toolTipController
            // 
            this.toolTipController.InitialDelay = 50;
            this.toolTipController.ToolTipStyle = ToolTipStyle.Windows7;
            this.toolTipController.ToolTipType = ToolTipType.SuperTip;
            // 
            // peTipScript
            // 
            this.peTipScript.EditValue = Resources.ToolTip;
            this.peTipScript.Location = new Point(165, 10);
            this.peTipScript.Name = "peTipScript";
            this.peTipScript.Properties.AllowFocused = false;
            this.peTipScript.Properties.Appearance.BackColor = Color.Transparent;
            this.peTipScript.Properties.Appearance.Options.UseBackColor = true;
            this.peTipScript.Properties.BorderStyle = BorderStyles.NoBorder;
            this.peTipScript.Properties.PictureAlignment = ContentAlignment.MiddleLeft;
            this.peTipScript.Properties.ReadOnly = true;
            this.peTipScript.Properties.ShowMenu = false;
            this.peTipScript.Properties.ShowZoomSubMenu = DefaultBoolean.False;
            this.peTipScript.Size = new Size(25, 23);
            this.peTipScript.StyleController = this.lcMain;
            this.peTipScript.TabIndex = 22;
            this.peTipScript.ToolTipController = this.toolTipController;
            // 
            // txtDatabase
            // 
            this.txtDatabase.Location = new Point(112, 232);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new Size(345, 20);
            this.txtDatabase.StyleController = this.lcMain;
            this.txtDatabase.TabIndex = 21;
            // 
            // usrLogin
            // 
            this.usrLogin.Appearance.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.usrLogin.Appearance.Options.UseFont = true;
            this.usrLogin.AuthenticationFieldEnabled = true;
            this.usrLogin.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.usrLogin.BackupFiles = new string[0];
            this.usrLogin.DatabaseFieldEnabled = true;
            this.usrLogin.ExecutionTimeout = 7200;
            this.usrLogin.IsServerOnly = true;
            this.usrLogin.Location = new Point(32, 104);
            this.usrLogin.Margin = new Padding(18, 3, 0, 3);
            this.usrLogin.Name = "usrLogin";
            this.usrLogin.RememberPasswordVisible = true;
            this.usrLogin.ServerFieldEnabled = true;
            this.usrLogin.ShowOptionsLink = true;
            this.usrLogin.ShowSystemDatabases = true;
            this.usrLogin.Size = new Size(451, 124);
            this.usrLogin.SnapshotFilename = "";
            this.usrLogin.TabIndex = 20;
            this.usrLogin.Timeout = 15U;
            // 
            // txtFile
            // 
            this.txtFile.Location = new Point(112, 35);
            this.txtFile.Name = "txtFile";
            this.txtFile.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, Resources.Folder_Open, new KeyShortcut(Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, true)});
            this.txtFile.Size = new Size(371, 22);
            this.txtFile.StyleController = this.lcMain;
            this.txtFile.TabIndex = 18;
            this.txtFile.ButtonClick += new ButtonPressedEventHandler(this.txtFile_ButtonClick);
            // 
            // rbtRecoverToNew
            // 
            this.rbtRecoverToNew.AutoSizeInLayoutControl = true;
            this.rbtRecoverToNew.Location = new Point(12, 81);
            this.rbtRecoverToNew.Name = "rbtRecoverToNew";
            this.rbtRecoverToNew.Properties.Caption = "Recover to a new database";
            this.rbtRecoverToNew.Properties.CheckStyle = CheckStyles.Radio;
            this.rbtRecoverToNew.Properties.RadioGroupIndex = 1;
            this.rbtRecoverToNew.Size = new Size(155, 19);
            this.rbtRecoverToNew.StyleController = this.lcMain;
            this.rbtRecoverToNew.TabIndex = 17;
            this.rbtRecoverToNew.TabStop = false;
            // 
            // rbtSaveScript
            // 
            this.rbtSaveScript.AutoSizeInLayoutControl = true;
            this.rbtSaveScript.EditValue = true;
            this.rbtSaveScript.Location = new Point(12, 12);
            this.rbtSaveScript.Name = "rbtSaveScript";
            this.rbtSaveScript.Properties.Caption = "Save recovery script to file";
            this.rbtSaveScript.Properties.CheckStyle = CheckStyles.Radio;
            this.rbtSaveScript.Properties.RadioGroupIndex = 1;
            this.rbtSaveScript.Size = new Size(151, 19);
            this.rbtSaveScript.StyleController = this.lcMain;
            this.rbtSaveScript.TabIndex = 16;
            this.rbtSaveScript.CheckedChanged += new EventHandler(this.rbtSaveScript_CheckedChanged);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutOutputFile,
            this.layoutControlItem3,
            this.emptySpaceItem1,
            this.emptySpaceItem3,
            this.emptySpaceItem2,
            this.layoutDatabase,
            this.layoutControlItem4,
            this.emptySpaceItem4,
            this.layoutControlItem5,
            this.emptySpaceItem5,
            this.emptySpaceItem6,
            this.emptySpaceItem7,
            this.emptySpaceItem8});
            this.layoutControlGroup1.Location = new Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new Size(572, 327);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.rbtSaveScript;
            this.layoutControlItem1.Location = new Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new Size(155, 23);
            this.layoutControlItem1.TextSize = new Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.rbtRecoverToNew;
            this.layoutControlItem2.Location = new Point(0, 69);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new Size(159, 23);
            this.layoutControlItem2.TextSize = new Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutOutputFile
            // 
            this.layoutOutputFile.Control = this.txtFile;
            this.layoutOutputFile.Location = new Point(20, 23);
            this.layoutOutputFile.Name = "layoutOutputFile";
            this.layoutOutputFile.Size = new Size(455, 26);
            this.layoutOutputFile.Text = "Output file:";
            this.layoutOutputFile.TextSize = new Size(77, 13);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.usrLogin;
            this.layoutControlItem3.Location = new Point(20, 92);
            this.layoutControlItem3.MaxSize = new Size(455, 0);
            this.layoutControlItem3.MinSize = new Size(455, 128);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new Size(455, 128);
            this.layoutControlItem3.SizeConstraintsType = SizeConstraintsType.Custom;
            this.layoutControlItem3.TextSize = new Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new Point(0, 92);
            this.emptySpaceItem1.MaxSize = new Size(20, 0);
            this.emptySpaceItem1.MinSize = new Size(20, 10);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new Size(20, 152);
            this.emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            this.emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new Point(0, 244);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new Size(475, 63);
            this.emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new Point(0, 23);
            this.emptySpaceItem2.MaxSize = new Size(20, 0);
            this.emptySpaceItem2.MinSize = new Size(20, 10);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new Size(20, 26);
            this.emptySpaceItem2.SizeConstraintsType = SizeConstraintsType.Custom;
            this.emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // layoutDatabase
            // 
            this.layoutDatabase.BestFitWeight = 120;
            this.layoutDatabase.Control = this.txtDatabase;
            this.layoutDatabase.Location = new Point(20, 220);
            this.layoutDatabase.Name = "layoutDatabase";
            this.layoutDatabase.Size = new Size(429, 24);
            this.layoutDatabase.Text = "Database:         ";
            this.layoutDatabase.TextSize = new Size(77, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.peTipScript;
            this.layoutControlItem4.Location = new Point(155, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem4.Size = new Size(25, 23);
            this.layoutControlItem4.TextSize = new Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new Point(180, 0);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new Size(295, 23);
            this.emptySpaceItem4.TextSize = new Size(0, 0);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.peTipDatabase;
            this.layoutControlItem5.Location = new Point(159, 69);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem5.Size = new Size(22, 23);
            this.layoutControlItem5.TextSize = new Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new Point(181, 69);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new Size(294, 23);
            this.emptySpaceItem5.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new Point(0, 49);
            this.emptySpaceItem6.MaxSize = new Size(0, 20);
            this.emptySpaceItem6.MinSize = new Size(10, 20);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new Size(475, 20);
            this.emptySpaceItem6.SizeConstraintsType = SizeConstraintsType.Custom;
            this.emptySpaceItem6.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new Point(449, 220);
            this.emptySpaceItem7.MaxSize = new Size(26, 0);
            this.emptySpaceItem7.MinSize = new Size(26, 10);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new Size(26, 24);
            this.emptySpaceItem7.SizeConstraintsType = SizeConstraintsType.Custom;
            this.emptySpaceItem7.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem8
            // 
            this.emptySpaceItem8.AllowHotTrack = false;
            this.emptySpaceItem8.Location = new Point(475, 0);
            this.emptySpaceItem8.Name = "emptySpaceItem8";
            this.emptySpaceItem8.Size = new Size(77, 307);
            this.emptySpaceItem8.TextSize = new Size(0, 0);
            // 
            // RecoveryAction
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lcMain);
            this.Name = "RecoveryAction";
            this.Size = new Size(572, 327);
            ((ISupportInitialize)(this.lcMain)).EndInit();
            this.lcMain.ResumeLayout(false);
            ((ISupportInitialize)(this.peTipDatabase.Properties)).EndInit();
            ((ISupportInitialize)(this.peTipScript.Properties)).EndInit();
            ((ISupportInitialize)(this.txtDatabase.Properties)).EndInit();
            ((ISupportInitialize)(this.txtFile.Properties)).EndInit();
            ((ISupportInitialize)(this.rbtRecoverToNew.Properties)).EndInit();
            ((ISupportInitialize)(this.rbtSaveScript.Properties)).EndInit();
            ((ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((ISupportInitialize)(this.layoutOutputFile)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((ISupportInitialize)(this.layoutDatabase)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem8)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Designer methods
    }
}
