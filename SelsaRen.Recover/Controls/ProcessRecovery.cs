using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using SelsaRen.Common.Db;
using SelsaRen.Common.Editor;
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Properties;
using DevExpress.Utils;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Wizard page used to show recovery result - recovered objects and generated script
    /// </summary>
    public partial class ProcessRecovery : WizardBase, IProgressInfo
    {
        #region Fields

        private string m_headerText;

        /// <summary>
        /// Object which controls the recovery operation
        /// </summary>
        private RecoveryController m_recoveryController;

        #endregion        

        #region Constructor

        public ProcessRecovery()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public override string HeaderText
        {
            get 
            { 
                return m_headerText; 
            }
        }

        public IProgressUpdate ProgressUpdate { get; set; }

        public override bool ShowNext
        {
            get
            {
                // This is the last step, so there is never a Next button.
                return false;
            }
        }

        #endregion

        #region Methods

        public void CancelWork()
        {
            // Throws if StartWork has not created the controller yet, since m_recoveryController
            // is only assigned there.
            m_recoveryController.Cancel();
        }

        /// <summary>
        /// Returns one step caption; backup extraction uses the extraction caption, all other types
        /// the recovery caption.
        /// </summary>
        public List<string> InitializeSteps()
        {
            // If we are recovering data from backup, we have only one step
            if (Model.Project.RecoveryType == RecoverType.DataFromBackup)
                return new List<string> { GuiStrings.ExtractingData };

            return new List<string> { GuiStrings.RecoveringData };
        }

        /// <summary>
        /// Start recovery or extraction of data
        /// </summary>
        /// <returns></returns>
        public bool StartWork()
        {
            try
            {
                // The step is started with 1000 units before the controller exists; controller
                // progress values are passed straight to SetProgress on this scale.
                ProgressUpdate.StartStep(1000);

                // Initialize recovery controller
                m_recoveryController = new RecoveryController(Model.Project);

                // Listen for the change in progress
                m_recoveryController.OnUpdateProgress += Controller_OnUpdateProgress;

                // Start processing
                return m_recoveryController.Process();
            }
            catch (Exception e)
            {
                Logger.Exception(e);

                // If we are trying to recover from backup, or extract objects from backup, but backup file is corrupted
                // we will show some different the exception message
                if (Model.Project.RecoveryType == RecoverType.DataFromBackup && e is Engine.EngineException)
                {
                    // Only an EngineException during backup extraction is turned into a reported
                    // error with a false result; every other exception is rethrown after logging.
                    ProgressUpdate.ReportError(String.Format("{0}\n{1}", GuiStrings.BackupCorrupted, e.Message));

                    return false;
                }

                // If the exception is not "backup corrupted", we have to throw it so its handled by the log component
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                if (m_recoveryController != null)
                {
                    m_recoveryController.Dispose();
                    m_recoveryController = null;
                }

                // Force GC to release all the files and references to active SQL connections
                // in order to make them reusable immediately
                GC.Collect();
                // Runs only when the designer container exists; the controller is disposed first
                // so its finalizers can run during this wait before the base dispose.
                GC.WaitForPendingFinalizers();
            }
            base.Dispose(disposing);
        }

        protected override void Initialize()
        {
            // Not any header for the next step when data recovery (finished - recovered data)
            m_headerText = "";

            // Set the text to the label
            switch (Model.Project.RecoveryType)
            {
                case RecoverType.LostBlobs:
                case RecoverType.ActiveBlobs:
                    // Both blob types report blob counts instead of row counts, with a matching
                    // icon.
                    layoutItemsRecovered.Text = GuiStrings.TotalBLOBsFound;
                    layoutItemsRecovered.Image = Resources.Image;
                    break;

                default:
                    layoutItemsRecovered.Text = GuiStrings.TotalRowsFound;
                    layoutItemsRecovered.Image = Resources.dbTable;
                    break;
            }

            // Show LCI ObjectsRecovered only if recovery type is DataDrop, DataFromBackup
            layoutObjectsRecovered.Visibility = (Model.Project.RecoveryType == RecoverType.DataDrop ||
                Model.Project.RecoveryType == RecoverType.DataFromBackup) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Start the data recovery
            Process();
        }

        /// <summary>
        /// Update progress
        /// </summary>
        /// <param name="progress"></param>
        void Controller_OnUpdateProgress(int progress)
        {
            // Progress events can arrive before the host assigns ProgressUpdate; they are dropped
            // rather than failing.
            if (ProgressUpdate == null)
                return;

            ProgressUpdate.SetProgress(progress);
        }

        private void llblFile_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            try
            {         
                // The session is not available when extracting data from backup
                IDatabaseInfo databaseInfo = null; 
                // Session stays null for backup extraction, so the editor is opened without a
                // database connection.
                if(Model.Project.RecoveryType != RecoverType.DataFromBackup)
                    databaseInfo = Model.Project.Session;

                string customArguments = String.Format("\"{0}\" {1}", RecoverCommon.RootOptions.OtherEditorString, RecoverCommon.RootOptions.OtherEditorArguments);
                // If the editor cannot be shown for any reason, the handler falls back to opening
                // the folder link instead.
                Editors.ShowEditor(Parent, databaseInfo, Model.Project.OutputScriptPath, Model.Project.OutputScriptPath, true, RecoverCommon.RootOptions.CurrentEditorType, customArguments);
            }
            catch
            {
                // Show the folder
                llblFolder_HyperlinkClick(sender, e);
            }
        }
        private void llblFolder_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            try
            {
                string pathToOpen;
                if (Model.Project.RecoveryType == RecoverType.ActiveBlobs || Model.Project.RecoveryType == RecoverType.LostBlobs)
                    pathToOpen = Model.Project.OutputScriptPath;
                else
                    pathToOpen = System.IO.Path.GetDirectoryName(Model.Project.OutputScriptPath);

                // For blob recovery OutputScriptPath is itself opened as a folder; for scripts the
                // containing directory is opened. Any failure, including a missing path, is
                // swallowed so the click does nothing.
                System.Diagnostics.Process.Start(pathToOpen);
            }
            catch { }
        }

        private void OnFinish(bool success)
        {
            // The error log link shows only when recovering into a database and execution errors
            // were recorded; the file name is set regardless, possibly from a null path.
            layoutErrors.Visibility = Model.Project.RecoveryAction == OutputType.RecoverToDatabase && Model.Project.HasExecutionErrors ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            llblError.Text = System.IO.Path.GetFileName(Model.Project.ErrorFilePath);

            // Update the statistics, DB objects and recovered rows/blobs, will show the total 
            UpdateStatistics();

            // Hide progress
            layoutProgress.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Depending on the recovery action (create script or recover to database), 
            // we will show different controls
            bool createScript = Model.Project.RecoveryAction == OutputType.CreateScript;
            // The script and folder links exist only for the create-script action; for recovery to
            // database the whole group stays hidden.
            lcgScript.Visibility = createScript ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Depending type of output, we will show different controls 
            bool isBlobRecovery = Model.Project.RecoveryType == RecoverType.ActiveBlobs || Model.Project.RecoveryType == RecoverType.LostBlobs;
            // Blob recovery produces a folder of values rather than a script file, so only the
            // folder link is kept.
            layoutScript.Visibility = !isBlobRecovery ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Set the text only if we are creating script - in this case option "recover to database" is hidden
            if (createScript)
            {
                layoutScript.Text = GuiStrings.ViewScript;
                layoutFolder.Text = GuiStrings.OpenFolder;

                string scriptPath = Model.Project.OutputScriptPath;
                llblFile.Text = System.IO.Path.GetFileName(scriptPath);
                // For blobs the full output path is shown because it is the folder itself.
                llblFolder.Text = isBlobRecovery ? scriptPath : System.IO.Path.GetDirectoryName(scriptPath);
            }

            // Depending on the recovery type (objects or data from backup), show descriptive text
            string typeUsed = (Model.Project.RecoveryType == RecoverType.DataFromBackup || Model.Project.RecoveryType == RecoverType.ActiveBlobs) ? GuiStrings.Extraction : GuiStrings.Recovery;
            // Completed and Canceled are format strings taking the operation name; backup
            // extraction and active blobs read as extraction, the rest as recovery.
            m_headerText = string.Format(success ? GuiStrings.Completed : GuiStrings.Canceled, typeUsed);

            // The header text must be set before HeaderUpdate so the wizard shows the final state.
            Model.ParentForm.ProgressFinished();
            Model.HeaderUpdate();
        }

        /// <summary>
        /// Start objects recovery
        /// </summary>
        private void Process()        
        {
            // Disable all controls on the form and start save
            Model.ParentForm.DisableAllControls();
            // Handlers are attached before StartProcessing so the first progress and finish events
            // are not missed. Each call adds them again, so Process must run once per instance.
            progress.OnProgressUpdate += UpdateStatistics;

            // Handle when the recovery is finished - to update the UI
            progress.OnFinish += OnFinish;

            layoutProgress.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            lcgScript.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            
            // Start processing
            progress.StartProcessing(this, true);
        }

        private void UpdateStatistics()
        {
            // N0 with the current culture adds group separators, e.g. 1234567 becomes "1,234,567"
            // in en-US.
            lblObjectCount.Text = Model.Project.ObjectsRecovered.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);            
            lblDataCount.Text = Model.Project.RowsRecovered.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
        }
        private void llblError_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            // The error log is opened only when a path is set; a failure to start it is not caught
            // here.
            if (!String.IsNullOrWhiteSpace(Model.Project.ErrorFilePath))
                System.Diagnostics.Process.Start(Model.Project.ErrorFilePath);
        }
        #endregion
    }
}
