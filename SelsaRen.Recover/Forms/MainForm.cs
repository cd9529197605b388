/*
 * This is the main ribbon window of the recovery application. Ribbon buttons start a recovery
 * wizard of a chosen kind, open help and support topics, or show modal dialogs. Recovery runs
 * through StartRecovery: it may ask before replacing a running wizard, and it presses the matching
 * check button through UpdateSelectedButton, which also records m_currentRecoverType. Backup
 * recovery must first pass an evaluation check; the hosted Wizard is then shown and initialized.
 * The wizard raises events back to toggle the trial label or request an elevated restart, and
 * options are saved when the form closes.
 */
namespace SelsaRen.Recover.Forms
{
    #region usings

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using SelsaRen.Common;
    using SelsaRen.Common.Compress.Zip;
    using SelsaRen.Common.Misc;
    using SelsaRen.Common.UI.Forms;
    using SelsaRen.Common.UpdaterService;
    using SelsaRen.Common.Win32.Mapi2;
    using SelsaRen.Recover.Classes;
    using SelsaRen.Recover.Controls;
    using SelsaRen.Recover.Properties;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.Skins.XtraForm;
    using DevExpress.Skins;
    using DevExpress.LookAndFeel;
    using SelsaRen.Activation;
    using System.Drawing;
    using SelsaRen.Activation.UI;

    #endregion

    public class MainForm : RibbonForm
    {
        #region Fields

        /// <summary>
        /// Recipient handed to Mapi2.ShowMail when the user sends logs.
        /// </summary>
        private const string BUGS_EMAIL = "bugs@support.example";
        /// <summary>
        /// The recovery kind whose ribbon button is shown pressed. Only UpdateSelectedButton writes
        /// it, and StartRecovery reads it to restore the selection when a switch is declined or
        /// fails the evaluation check.
        /// </summary>
        private RecoverType m_currentRecoverType;

        private System.ComponentModel.IContainer components;
        private RibbonControl ribbon;
        private RibbonPage rpHome;
        private RibbonPageGroup rpgHome;
        private RibbonStatusBar ribbonStatusBar;
        private RibbonPageGroup rpgExport;
        private RibbonPage rpResources;
        private RibbonPage ribbonPage1;
        private RibbonPageGroup rpgSupport;
        private RibbonPageGroup rpgAbout;
        private RibbonPageGroup rpgPurchaseAndUpgrade;
        private BarButtonItem btnHelp;
        private BarButtonItem btnSendLogs;
        private BarButtonItem btnSupportCenter;
        private BarButtonItem btnProductPage;
        private BarButtonItem btnAbout;
        private BarButtonItem btnContactUs;
        private BarButtonItem btnActivate;
        private BarButtonItem btnGetUpdates;
        private BarButtonItem btnDataRecoveryDelete;
        private BarButtonItem btnDataRecoveryTruncate;
        private BarButtonItem btnDataRecoveryDrop;
        private BarButtonItem btnDropBlob;
        private BarButtonItem btnActiveBlob;
        private BarButtonItem btnOtherDatabaseBackup;
        private BarButtonItem btnApplicationOptions;
        private RibbonPageGroup rpgTools;
        /// <summary>
        /// Hosts the recovery steps. It stays hidden until StartRecovery first shows it, and its
        /// two events drive the trial label and elevated restart.
        /// </summary>
        private Wizard wizardControl;
        /// <summary>
        /// Status-bar label that the designer hides; WizardControl_OnTrialUpdate shows or hides it,
        /// and the constructor replaces the designer caption with GuiStrings.TrialWarning.
        /// </summary>
        private BarStaticItem lblTrial;

        #endregion


        /// <summary>
        /// Border painter installed by CreateFormBorderPainter, differing from its base only in the
        /// icon it hands over.
        /// </summary>
        public class MainRibbonFormPainter : RibbonFormPainter
        {
            public MainRibbonFormPainter(RibbonForm f, UserLookAndFeel lookAndFeel)
                : base(f, lookAndFeel)
            {
            }

            protected override Icon GetIcon()
            {
                // Gives the painter no icon, even though InitializeComponent still assigns the
                // form an Icon from resources.
                return null;
            }
        }

        #region Constructors
        
        /// <summary>
        /// With a null recoverType the form opens with the wizard hidden; with a value, that
        /// recovery starts at once from inside the constructor.
        /// </summary>
        public MainForm(RecoverType? recoverType)
        {
            // Must come first, since every control touched below is created here.
            this.InitializeComponent();

            lblTrial.Caption = GuiStrings.TrialWarning;

            // Both handlers are attached before StartRecovery, so a wizard started from the
            // constructor can already update the trial label or ask for a restart.
            wizardControl.OnTrialUpdate += WizardControl_OnTrialUpdate;
            wizardControl.OnElevationRestart += WizardControl_OnElevationRestart;

            // Perform requested recovery
            if (recoverType != null)
                StartRecovery((RecoverType)recoverType);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Disables all available controls
        /// </summary>
        public void DisableAllControls()
        {
            // Only the three groups on the Home page are switched off; every button on the
            // Resources page stays usable.
            rpgTools.Enabled = false;
            rpgHome.Enabled = false;
            rpgExport.Enabled = false;
        }

        /// <summary>
        /// Signalizes to all controls that a progress bar has finished and that they can proceed
        /// </summary>
        public void ProgressFinished()
        {
            // Re-enables exactly the three groups that DisableAllControls switched off.
            rpgTools.Enabled = true;
            rpgHome.Enabled = true;
            rpgExport.Enabled = true;
        }

        protected override FormPainter CreateFormBorderPainter()
        {
            // RibbonForm calls this to obtain its border painter, which is how
            // MainRibbonFormPainter comes into use.
            return new MainRibbonFormPainter(this, DevExpress.LookAndFeel.UserLookAndFeel.Default);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Copies each file lying directly in clientDir, without subfolders, into one archive in
        /// the application data folder and returns its path. It returns null when the folder is
        /// missing or empty. Files that fail to open or read are skipped, so the archive can hold
        /// fewer entries than the folder, even none.
        /// </summary>
        private static string ZipClientLogs(string clientDir)
        {
            // No archive is made when there are no logs, so the caller opens the folder instead.
            if (!Directory.Exists(clientDir) || Directory.GetFiles(clientDir).Length == 0)
                return null;

            // store logs to zip in AppData
            string zipFileName = Path.Combine(RecoverCommon.DrasaNiaAppDataFolder, "DrasaNiaClientLogs.zip");

            // delete the file if already exists
            try
            {
                // The old archive is removed first because the stream below uses OpenOrCreate,
                // which writes over an existing file without truncating it.
                File.Delete(zipFileName);
            }
            catch (IOException)
            {
                // best effort
            }
            catch (UnauthorizedAccessException)
            {
                // best effort            
            }

            ZipOutputStream zip = new ZipOutputStream(new FileStream(zipFileName, FileMode.OpenOrCreate, FileAccess.Write));
            zip.SetLevel(5);

            // Saved so the process working directory can be put back after the loop, which opens
            // each log by its bare file name relative to clientDir.
            string currentDirectory = Directory.GetCurrentDirectory();
            // switch current working directory to zip just filename
            Directory.SetCurrentDirectory(clientDir);

            // The folder is listed again here, so the files zipped can differ from those seen by
            // the emptiness check if the folder changes in between.
            foreach (string logFile in Directory.GetFiles(clientDir))
            {
                try
                {
                    // FileShare.ReadWrite allows reading a log that another writer still holds
                    // open for writing.
                    FileStream fileStream = File.Open(Path.GetFileName(logFile), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    byte[] bytes = new byte[fileStream.Length];
                    // read all bytes
                    fileStream.Read(bytes, 0, (int)fileStream.Length);

                    // Entries carry only the file name, so the archive is flat.
                    ZipEntry zipEntry = new ZipEntry(Path.GetFileName(logFile));
                    zip.PutNextEntry(zipEntry);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();

                    fileStream.Close();
                }
                catch (IOException)
                {
                    // best effort
                }
                catch (UnauthorizedAccessException)
                {
                    // best effort
                }
            }

            // Finish completes the archive before Close releases the underlying file stream.
            zip.Finish();
            zip.Close();

            // switch back
            Directory.SetCurrentDirectory(currentDirectory);

            // The path is returned even when every file was skipped; an archive with no entries
            // still has a non-zero length.
            return zipFileName;
        }

        #endregion

        #region Event Handling

        private void btnAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Stays null when there is no model or the lookup throws, and AboutForm.Show then
            // receives null.
            ActivationManager activationManager = null;
            try
            {
                if (wizardControl.Model != null)
                {
                    RecoverProject backupProject = wizardControl.Model.Project;
                    activationManager = RecoverCommon.GetActivationManager(backupProject?.Database);
                }
            }
            catch
            {
                activationManager = null;
            }

            // The server instance name is passed only when model, project and database all exist.
            if (wizardControl.Model != null && wizardControl.Model.Project != null && wizardControl.Model.Project.Database != null)
            {
                AboutForm.Show(this, activationManager, null, wizardControl.Model.Project.Database.ServerInstanceName);
            }
            else
            {
                AboutForm.Show(this, activationManager, null);
            }
        }

        private void btnActivate_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (ServerActivationForm activationForm = new ServerActivationForm())
            {
                activationForm.ShowDialog(this);
            }
        }

        private void btnActiveBlob_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.ActiveBlobs);
        }

        private void btnApplicationOptions_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (OptionsForm options = new OptionsForm())
            {
                options.ShowDialog(this);
            }
        }

        private void btnContactUs_ItemClick(object sender, ItemClickEventArgs e)
        {
            Help.ShowHelp(this, HelpTopics.ContactUs);
        }

        private void btnDataRecoveryDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.DataDelete);
        }

        private void btnDataRecoveryDrop_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.DataDrop);
        }

        private void btnDataRecoveryTruncate_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.DataTruncate);
        }

        private void btnDropBlob_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.LostBlobs);
        }

        private void btnGetUpdates_ItemClick(object sender, ItemClickEventArgs e)
        {
            AutoUpdater.CheckForUpdates(this);
        }

        private void btnHelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            Help.ShowHelp(this, HelpTopics.HelpFileLink);
        }

        private void btnOtherDatabaseBackup_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartRecovery(RecoverType.DataFromBackup);
        }

        private void btnProductPage_ItemClick(object sender, ItemClickEventArgs e)
        {
            Help.ShowHelp(this, HelpTopics.ProductPageLink);
        }

        private void btnSendLogs_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The subject is built as product name, a space, the formatted version, then " Logs".
            string subject = ProductInfo.Instance.ProductName + " " + ProductInfo.Instance.FormatVersion + " Logs";

            // zip current logs
            string logsZip = ZipClientLogs(RecoverCommon.DrasaNiaLogFolder);

            // If so, send them with email client
            const int maxLogFileSize = 5242880; //5MB
            // Stays 0 when ZipClientLogs returned null, so the next check treats "no archive" like
            // an empty one.
            long logZipFileSize = 0;

            if (!string.IsNullOrEmpty(logsZip))
            {
                FileInfo logsInfo = new FileInfo(logsZip);
                logZipFileSize = logsInfo.Length;
            }

            //if there are no logs or log files are over 5MB log folder will be opened
            if (logZipFileSize == 0)
            {
                Process.Start(RecoverCommon.DrasaNiaLogFolder);
                return;
            }

            // The limit is 5242880 bytes (5 × 1024 × 1024). An archive of 6,000,000 bytes takes
            // this branch: the log folder is opened and no mail is composed.
            if (logZipFileSize > maxLogFileSize)
            {
                Process.Start(RecoverCommon.DrasaNiaLogFolder);
                return;
            }

            //there is no trouble with log files lenght
            string errorMessage = Mapi2.ShowMail(BUGS_EMAIL, subject, String.Empty, new[] { logsZip });

            //if error
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // A non-empty string from ShowMail counts as failure. The warning is shown first,
                // then the folder is opened as the fallback.
                MetroMessage.Warning(this, errorMessage, MessageBoxButtons.OK);
                Process.Start(RecoverCommon.DrasaNiaLogFolder);
            }
        }

        private void btnSupportCenter_ItemClick(object sender, ItemClickEventArgs e)
        {
            Help.ShowHelp(this, HelpTopics.SupportCenter);
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, including the Close that follows a successful elevated restart.
            RecoverCommon.SaveOptions();
        }

        private void MainForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel after showing help stops the form's default help-button handling from
            // also running.
            if (!e.Cancel)
            {
                ShowHelpTopic();
                e.Cancel = true;
            }
        }

        private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Marking the event handled stops it from reaching any other handler.
            if (!hlpevent.Handled)
            {
                ShowHelpTopic();
                hlpevent.Handled = true;
            }
        }

        private void ShowHelpTopic()
        {
            Help.ShowHelp(this, HelpTopics.HelpFileLink);
        }

        /// <summary>
        /// Each call builds a fresh RecoverProject, so switching type discards the running wizard's
        /// project once the user agrees.
        /// </summary>
        private void StartRecovery(RecoverType type)
        {
            // Check if a wizard is already in progress
            if (wizardControl.WizardInProgress)
            {
                // Clicking a check button toggles its pressed state. The running wizard's button
                // is therefore pressed again before asking, so answering No leaves the ribbon
                // matching the wizard still in progress.
                UpdateSelectedButton(m_currentRecoverType);
                if (MetroMessage.Question(this, GuiStrings.WizardInProgressCancel, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return;
            }

            // Kept so a failed evaluation can put the earlier button back.
            RecoverType previousType = m_currentRecoverType;
            // The selection moves to the new type before the evaluation dialog runs.
            UpdateSelectedButton(type);

            // Create a blank model
            RecoverProject newProject = new RecoverProject(type);
            // Only backup recovery goes through the evaluation check. A false result stops before
            // the wizard is made visible or reinitialized, so a wizard already started stays and
            // its button is selected again.
            if (type == RecoverType.DataFromBackup && !RecoverCommon.ShowEvaluation(this, newProject))
            {
                // With no model yet, no wizard has started, so the new type's button simply stays
                // pressed.
                if (wizardControl.Model != null)
                    UpdateSelectedButton(previousType);
                return;
            }

            //make sure everything works if previos wizard was closed
            wizardControl.Visible = true;

            // Initialize wizard
            wizardControl.Initialize(this, newProject, false);
        }

        private void UpdateSelectedButton(RecoverType type)
        {
            // A known type leaves exactly one of the six buttons pressed; for example,
            // DataTruncate presses only btnDataRecoveryTruncate. A type matching none of the six
            // releases all of them.
            m_currentRecoverType = type;
            btnDataRecoveryDelete.Down = type == RecoverType.DataDelete;
            btnDataRecoveryDrop.Down = type == RecoverType.DataDrop;
            btnDataRecoveryTruncate.Down = type == RecoverType.DataTruncate;
            btnDropBlob.Down = type == RecoverType.LostBlobs;
            btnActiveBlob.Down = type == RecoverType.ActiveBlobs;
            btnOtherDatabaseBackup.Down = type == RecoverType.DataFromBackup;
        }

        private void WizardControl_OnElevationRestart()
        {
            // Stays null when the wizard has no project; either way it is handed to
            // RestartGuiElevated.
            RecoverType? recoverType = null;
            if (wizardControl.Model != null && wizardControl.Model.Project != null)
            {
                recoverType = wizardControl.Model.Project.RecoveryType;
            }
            if (RecoverCommon.RestartGuiElevated(recoverType))
            {
                // This window closes only when RestartGuiElevated reports success; otherwise it
                // stays open as it was.
                Close();
            }
        }

        private void WizardControl_OnTrialUpdate(bool showTrial)
        {
            // The label is shown or removed outright rather than disabled.
            lblTrial.Visibility = showTrial ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        #endregion

        #region Designer

        /// <summary>
        /// Builds a Home page (Recover, Extract and Tools groups) and a Resources page (Support,
        /// About, Purchase and upgrade), plus a status bar holding the trial label and a
        /// fill-docked wizard. It wires every button's ItemClick and the form's help and close
        /// events. The six recovery buttons use the Check style, which UpdateSelectedButton relies
        /// on through Down.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ribbon = new RibbonControl();
            this.btnHelp = new BarButtonItem();
            this.btnSendLogs = new BarButtonItem();
            this.btnSupportCenter = new BarButtonItem();
            this.btnProductPage = new BarButtonItem();
            this.btnAbout = new BarButtonItem();
            this.btnContactUs = new BarButtonItem();
            this.btnActivate = new BarButtonItem();
            this.btnGetUpdates = new BarButtonItem();
            this.btnDataRecoveryDelete = new BarButtonItem();
            this.btnDataRecoveryTruncate = new BarButtonItem();
            this.btnDataRecoveryDrop = new BarButtonItem();
            this.btnDropBlob = new BarButtonItem();
            this.btnActiveBlob = new BarButtonItem();
            this.btnOtherDatabaseBackup = new BarButtonItem();
            this.btnApplicationOptions = new BarButtonItem();
            this.lblTrial = new BarStaticItem();
            this.rpHome = new RibbonPage();
            this.rpgHome = new RibbonPageGroup();
            this.rpgExport = new RibbonPageGroup();
            this.rpgTools = new RibbonPageGroup();
            this.rpResources = new RibbonPage();
            this.rpgSupport = new RibbonPageGroup();
            this.rpgAbout = new RibbonPageGroup();
            this.rpgPurchaseAndUpgrade = new RibbonPageGroup();
            this.ribbonStatusBar = new RibbonStatusBar();
            this.ribbonPage1 = new RibbonPage();
            this.wizardControl = new Wizard();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbon
            // 
            this.ribbon.AllowMinimizeRibbon = false;
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.Items.AddRange(new BarItem[] {
                this.ribbon.ExpandCollapseItem,
                this.btnHelp,
                this.btnSendLogs,
                this.btnSupportCenter,
                this.btnProductPage,
                this.btnAbout,
                this.btnContactUs,
                this.btnActivate,
                this.btnGetUpdates,
                this.btnDataRecoveryDelete,
                this.btnDataRecoveryTruncate,
                this.btnDataRecoveryDrop,
                this.btnDropBlob,
                this.btnActiveBlob,
                this.btnOtherDatabaseBackup,
                this.btnApplicationOptions,
                this.lblTrial});
            this.ribbon.Location = new Point(0, 0);
            this.ribbon.MaxItemId = 22;
            this.ribbon.Name = "ribbon";
            this.ribbon.Pages.AddRange(new RibbonPage[] {
                this.rpHome,
                this.rpResources});
            this.ribbon.RibbonStyle = RibbonControlStyle.MacOffice;
            this.ribbon.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbon.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbon.ShowToolbarCustomizeItem = false;
            this.ribbon.Size = new Size(698, 147);
            this.ribbon.StatusBar = this.ribbonStatusBar;
            this.ribbon.Toolbar.ShowCustomizeItem = false;
            this.ribbon.ToolbarLocation = RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // btnHelp
            // 
            this.btnHelp.Caption = "Help";
            this.btnHelp.Glyph = Resources.Help;
            this.btnHelp.Id = 1;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.RibbonStyle = RibbonItemStyles.Large;
            this.btnHelp.ItemClick += new ItemClickEventHandler(this.btnHelp_ItemClick);
            // 
            // btnSendLogs
            // 
            this.btnSendLogs.Caption = "Send logs";
            this.btnSendLogs.Glyph = Resources.Send_Logs;
            this.btnSendLogs.Id = 2;
            this.btnSendLogs.Name = "btnSendLogs";
            this.btnSendLogs.RibbonStyle = RibbonItemStyles.Large;
            this.btnSendLogs.ItemClick += new ItemClickEventHandler(this.btnSendLogs_ItemClick);
            // 
            // btnSupportCenter
            // 
            this.btnSupportCenter.Caption = "Support center";
            this.btnSupportCenter.Glyph = Resources.Support_Center;
            this.btnSupportCenter.Id = 3;
            this.btnSupportCenter.Name = "btnSupportCenter";
            this.btnSupportCenter.RibbonStyle = RibbonItemStyles.Large;
            this.btnSupportCenter.ItemClick += new ItemClickEventHandler(this.btnSupportCenter_ItemClick);
            // 
            // btnProductPage
            // 
            this.btnProductPage.Caption = "Product page";
            this.btnProductPage.Glyph = Resources.Product_Page;
            this.btnProductPage.Id = 4;
            this.btnProductPage.Name = "btnProductPage";
            this.btnProductPage.RibbonStyle = RibbonItemStyles.Large;
            this.btnProductPage.ItemClick += new ItemClickEventHandler(this.btnProductPage_ItemClick);
            // 
            // btnAbout
            // 
            this.btnAbout.Caption = "About";
            this.btnAbout.Glyph = Resources.About;
            this.btnAbout.Id = 5;
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.RibbonStyle = RibbonItemStyles.Large;
            this.btnAbout.ItemClick += new ItemClickEventHandler(this.btnAbout_ItemClick);
            // 
            // btnContactUs
            // 
            this.btnContactUs.Caption = "Contact us";
            this.btnContactUs.Glyph = Resources.Contact_Us;
            this.btnContactUs.Id = 6;
            this.btnContactUs.Name = "btnContactUs";
            this.btnContactUs.RibbonStyle = RibbonItemStyles.Large;
            this.btnContactUs.ItemClick += new ItemClickEventHandler(this.btnContactUs_ItemClick);
            // 
            // btnActivate
            // 
            this.btnActivate.Caption = "Activate";
            this.btnActivate.Glyph = Resources.Activation;
            this.btnActivate.Id = 7;
            this.btnActivate.Name = "btnActivate";
            this.btnActivate.RibbonStyle = RibbonItemStyles.Large;
            this.btnActivate.ItemClick += new ItemClickEventHandler(this.btnActivate_ItemClick);
            // 
            // btnGetUpdates
            // 
            this.btnGetUpdates.Caption = "Get updates";
            this.btnGetUpdates.Glyph = Resources.Update;
            this.btnGetUpdates.Id = 8;
            this.btnGetUpdates.Name = "btnGetUpdates";
            this.btnGetUpdates.RibbonStyle = RibbonItemStyles.Large;
            this.btnGetUpdates.ItemClick += new ItemClickEventHandler(this.btnGetUpdates_ItemClick);
            // 
            // btnDataRecoveryDelete
            // 
            this.btnDataRecoveryDelete.ButtonStyle = BarButtonStyle.Check;
            this.btnDataRecoveryDelete.Caption = "Deleted data";
            this.btnDataRecoveryDelete.Glyph = Resources.dbTable_Delete;
            this.btnDataRecoveryDelete.Id = 9;
            this.btnDataRecoveryDelete.Name = "btnDataRecoveryDelete";
            this.btnDataRecoveryDelete.RibbonStyle = RibbonItemStyles.Large;
            this.btnDataRecoveryDelete.ItemClick += new ItemClickEventHandler(this.btnDataRecoveryDelete_ItemClick);
            // 
            // btnDataRecoveryTruncate
            // 
            this.btnDataRecoveryTruncate.ButtonStyle = BarButtonStyle.Check;
            this.btnDataRecoveryTruncate.Caption = "Truncated data";
            this.btnDataRecoveryTruncate.Glyph = Resources.dbTable_Error;
            this.btnDataRecoveryTruncate.Id = 10;
            this.btnDataRecoveryTruncate.Name = "btnDataRecoveryTruncate";
            this.btnDataRecoveryTruncate.RibbonStyle = RibbonItemStyles.Large;
            this.btnDataRecoveryTruncate.ItemClick += new ItemClickEventHandler(this.btnDataRecoveryTruncate_ItemClick);
            // 
            // btnDataRecoveryDrop
            // 
            this.btnDataRecoveryDrop.ButtonStyle = BarButtonStyle.Check;
            this.btnDataRecoveryDrop.Caption = "Dropped table";
            this.btnDataRecoveryDrop.Glyph = Resources.dbTable_Permission;
            this.btnDataRecoveryDrop.Id = 11;
            this.btnDataRecoveryDrop.Name = "btnDataRecoveryDrop";
            this.btnDataRecoveryDrop.RibbonStyle = RibbonItemStyles.Large;
            this.btnDataRecoveryDrop.ItemClick += new ItemClickEventHandler(this.btnDataRecoveryDrop_ItemClick);
            // 
            // btnDropBlob
            // 
            this.btnDropBlob.ButtonStyle = BarButtonStyle.Check;
            this.btnDropBlob.Caption = "Deleted blobs";
            this.btnDropBlob.Glyph = Resources.Image_Permission;
            this.btnDropBlob.Id = 12;
            this.btnDropBlob.Name = "btnDropBlob";
            this.btnDropBlob.RibbonStyle = RibbonItemStyles.Large;
            this.btnDropBlob.ItemClick += new ItemClickEventHandler(this.btnDropBlob_ItemClick);
            // 
            // btnActiveBlob
            // 
            this.btnActiveBlob.ButtonStyle = BarButtonStyle.Check;
            this.btnActiveBlob.Caption = "Blobs";
            this.btnActiveBlob.Glyph = Resources.Image_Tick;
            this.btnActiveBlob.Id = 13;
            this.btnActiveBlob.Name = "btnActiveBlob";
            this.btnActiveBlob.RibbonStyle = RibbonItemStyles.Large;
            this.btnActiveBlob.ItemClick += new ItemClickEventHandler(this.btnActiveBlob_ItemClick);
            // 
            // btnOtherDatabaseBackup
            // 
            this.btnOtherDatabaseBackup.ButtonStyle = BarButtonStyle.Check;
            this.btnOtherDatabaseBackup.Caption = "Data from backup";
            this.btnOtherDatabaseBackup.Glyph = Resources.Database_Backup;
            this.btnOtherDatabaseBackup.Id = 14;
            this.btnOtherDatabaseBackup.Name = "btnOtherDatabaseBackup";
            this.btnOtherDatabaseBackup.RibbonStyle = RibbonItemStyles.Large;
            this.btnOtherDatabaseBackup.ItemClick += new ItemClickEventHandler(this.btnOtherDatabaseBackup_ItemClick);
            // 
            // btnApplicationOptions
            // 
            this.btnApplicationOptions.Caption = "Application options";
            this.btnApplicationOptions.Glyph = Resources.Tools;
            this.btnApplicationOptions.Id = 15;
            this.btnApplicationOptions.Name = "btnApplicationOptions";
            this.btnApplicationOptions.RibbonStyle = RibbonItemStyles.Large;
            this.btnApplicationOptions.ItemClick += new ItemClickEventHandler(this.btnApplicationOptions_ItemClick);
            // 
            // lblTrial
            // 
            this.lblTrial.Caption = "Trial version: Only details of every 10th row will be available";
            this.lblTrial.Glyph = Resources.Warning_small;
            this.lblTrial.Id = 19;
            this.lblTrial.Name = "lblTrial";
            this.lblTrial.TextAlignment = StringAlignment.Near;
            this.lblTrial.Visibility = BarItemVisibility.Never;
            // 
            // rpHome
            // 
            this.rpHome.Groups.AddRange(new RibbonPageGroup[] {
                this.rpgHome,
                this.rpgExport,
                this.rpgTools});
            this.rpHome.Name = "rpHome";
            this.rpHome.Text = "Home";
            // 
            // rpgHome
            // 
            this.rpgHome.ItemLinks.Add(this.btnDataRecoveryDelete);
            this.rpgHome.ItemLinks.Add(this.btnDataRecoveryTruncate);
            this.rpgHome.ItemLinks.Add(this.btnDataRecoveryDrop);
            this.rpgHome.ItemLinks.Add(this.btnDropBlob);
            this.rpgHome.Name = "rpgHome";
            this.rpgHome.ShowCaptionButton = false;
            this.rpgHome.Text = "Recover";
            // 
            // rpgExport
            // 
            this.rpgExport.ItemLinks.Add(this.btnActiveBlob);
            this.rpgExport.ItemLinks.Add(this.btnOtherDatabaseBackup);
            this.rpgExport.Name = "rpgExport";
            this.rpgExport.ShowCaptionButton = false;
            this.rpgExport.Text = "Extract";
            // 
            // rpgTools
            // 
            this.rpgTools.ItemLinks.Add(this.btnApplicationOptions);
            this.rpgTools.Name = "rpgTools";
            this.rpgTools.ShowCaptionButton = false;
            this.rpgTools.Text = "Tools";
            // 
            // rpResources
            // 
            this.rpResources.Groups.AddRange(new RibbonPageGroup[] {
                this.rpgSupport,
                this.rpgAbout,
                this.rpgPurchaseAndUpgrade});
            this.rpResources.Name = "rpResources";
            this.rpResources.Text = "Resources";
            // 
            // rpgSupport
            // 
            this.rpgSupport.ItemLinks.Add(this.btnHelp);
            this.rpgSupport.ItemLinks.Add(this.btnSendLogs);
            this.rpgSupport.ItemLinks.Add(this.btnSupportCenter);
            this.rpgSupport.ItemLinks.Add(this.btnProductPage);
            this.rpgSupport.Name = "rpgSupport";
            this.rpgSupport.ShowCaptionButton = false;
            this.rpgSupport.Text = "Support";
            // 
            // rpgAbout
            // 
            this.rpgAbout.AllowTextClipping = false;
            this.rpgAbout.ItemLinks.Add(this.btnAbout);
            this.rpgAbout.Name = "rpgAbout";
            this.rpgAbout.ShowCaptionButton = false;
            this.rpgAbout.Text = "About";
            // 
            // rpgPurchaseAndUpgrade
            // 
            this.rpgPurchaseAndUpgrade.ItemLinks.Add(this.btnContactUs);
            this.rpgPurchaseAndUpgrade.ItemLinks.Add(this.btnActivate);
            this.rpgPurchaseAndUpgrade.ItemLinks.Add(this.btnGetUpdates);
            this.rpgPurchaseAndUpgrade.Name = "rpgPurchaseAndUpgrade";
            this.rpgPurchaseAndUpgrade.ShowCaptionButton = false;
            this.rpgPurchaseAndUpgrade.Text = "Purchase and upgrade";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.ItemLinks.Add(this.lblTrial);
            this.ribbonStatusBar.Location = new Point(0, 526);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbon;
            this.ribbonStatusBar.Size = new Size(698, 23);
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "Resources";
            // 
            // wizardControl
            // 
            this.wizardControl.Dock = DockStyle.Fill;
            this.wizardControl.Location = new Point(0, 147);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Size = new Size(698, 379);
            this.wizardControl.TabIndex = 5;
            this.wizardControl.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(698, 549);
            this.Controls.Add(this.wizardControl);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.ribbon);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(700, 550);
            this.Name = "MainForm";
            this.Ribbon = this.ribbon;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "SelsaRen Recover";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.MainForm_HelpButtonClicked);
            this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);
            this.HelpRequested += new HelpEventHandler(this.MainForm_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
