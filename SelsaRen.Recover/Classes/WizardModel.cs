/*
 * Drives the recovery wizard. The recovery type picks a fixed list of steps, an index tracks the
 * current one, and each step is shown by a WizardBase control registered with AddControl. GoNext
 * validates the page being left, running login, data source and output checks; it may install the
 * remote agent before the final page and skips a step when no additional sources exist. GoPrevious
 * mirrors that skip. Controls for every step must be added before InitializeWizard, because the
 * current control is looked up by step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelsaRen.Log;
using SelsaRen.Recover.Controls;
using SelsaRen.Recover.Forms;

namespace SelsaRen.Recover.Classes
{
    public class WizardModel
    {
        /// <summary>
        /// Holds one control per step; AddControl replaces an earlier control for the same step.
        /// </summary>
        private Dictionary<WizardStep, WizardBase> m_controls = new Dictionary<WizardStep, WizardBase>();
        /// <summary>
        /// An index into m_wizardSteps, not a WizardStep value.
        /// </summary>
        private int m_currentStep;
        private bool m_runNow;
        private List<WizardStep> m_wizardSteps;

        public WizardModel(MainForm owner, RecoverProject project, bool runNow)
        {
            this.TableNames = new List<TableName>();

            ParentForm = owner;
            this.Project = project;
            m_runNow = runNow;
            // Each new wizard sets this shared static flag back to true.
            RecoverCommon.ResetBackupLocation = true;
            InitializeWizardSteps();
        }

        public event Action OnDisplayPage;

        public event Action OnHeaderUpdate;

        public bool AdditionalSourcesAvailable { get; set; }

        public WizardStep CurrentStep
        {
            // Needs a non-empty step list, but the list for an unrecognised recovery type is
            // empty.
            get { return m_wizardSteps[m_currentStep]; }
        }

        public string HeaderText
        {
            get { return this.CurrentControl.HeaderText; }
        }

        public MainForm ParentForm
        {
            get; private set;
        }

        public RecoverProject Project { get; private set; }

        public bool ShowNext
        {
            get { return this.CurrentControl.ShowNext; }
        }

        public bool ShowPrev
        {
            // Hidden on the first step and on the results page, so the results page cannot be left
            // backwards.
            get { return m_currentStep > 0 && CurrentStep != WizardStep.RecoveryResults; }
        }

        public List<TableName> TableNames { get; private set; }

        private WizardBase CurrentControl
        {
            get { return m_controls[CurrentStep]; }
        }

        public void AddControl(WizardStep step, WizardBase control)
        {
            m_controls[step] = control;
        }

        public void Cancel()
        {
            Project.CloseAllConnections();
        }

        /// <summary>
        /// Returns false only when the login step reports that elevation is needed. Every other
        /// outcome returns true, whether or not the page advanced: the last step, a failed
        /// validation and a failed agent install all return true.
        /// </summary>
        public bool GoNext()
        {
            if (m_currentStep >= m_wizardSteps.Count - 1)
            {
                return true;
            }

            bool elevationNeeded;
            if (!ValidateCurrentStep(out elevationNeeded))
            {
                return (!elevationNeeded);
            }

            // True when the page after the current one is the last. For example, index 5 of the
            // seven DataDelete steps leads to RecoveryResults; backup recoveries skip the agent
            // check here.
            if (m_wizardSteps.Count == m_currentStep + 2)
            {
                // last page is about to be shown
                if (Project.RecoveryType != RecoverType.DataFromBackup && !SscInstaller.Instance.CheckAndInstallSsc(Project.Database, ParentForm))
                    return true;
            }

            // With no additional sources, the step after AdditionalSources is skipped too. In the
            // DataDelete and DataDrop lists, index 1 jumps to index 3, TimeRange, passing over
            // Datasources.
            if (CurrentStep == WizardStep.AdditionalSources && !AdditionalSourcesAvailable)
            {
                m_currentStep++;
            }

            m_currentStep++;

            // The new page's control receives the model before the form is told to display it.
            CurrentControl.InitializeModel(this);
            if (OnDisplayPage != null)
            {
                OnDisplayPage();
            }

            return true;
        }

        /// <summary>
        /// Moves back without validation and without calling InitializeModel on the page it returns
        /// to.
        /// </summary>
        public void GoPrevious()
        {
            if (m_currentStep == 0)
            {
                return;
            }

            if (Project.RecoveryType == RecoverType.DataDelete || Project.RecoveryType == RecoverType.DataDrop)
            {
                // Mirrors the forward skip: from TimeRange with no additional sources, Datasources
                // is passed over and AdditionalSources is shown.
                if (CurrentStep == WizardStep.TimeRange && !AdditionalSourcesAvailable)
                {
                    // skip additional sources
                    m_currentStep--;
                }
            }

            m_currentStep--;
            if (OnDisplayPage != null)
            {
                OnDisplayPage();
            }
        }

        public void HeaderUpdate()
        {
            if (OnHeaderUpdate != null)
            {
                OnHeaderUpdate();
            }
        }

        public void InitializeWizard()
        {
            // Shows the first step. Call it once, after every control is added and the handlers
            // are attached.
            CurrentControl.InitializeModel(this);
            if (OnDisplayPage != null)
            {
                OnDisplayPage();
            }
        }

        /// <summary>
        /// Checks the backup tables.
        /// Checks if the backup files are valid. If they are invalid displays message and returns false. Loads the tables at the end
        /// </summary>
        /// <returns></returns>
        private bool CheckAndLoadBackupTables()
        {
            // Only these two exception types become messages and a false result; any other
            // exception propagates to the caller.
            try
            {
                LoadOfflineTables();
            }
            catch (UnknownFileFormatException exc)
            {
                SelsaRen.Common.UI.Forms.MetroMessage.Exception(ParentForm, exc);
                return false;
            }
            catch (LogException)
            {
                SelsaRen.Common.UI.Forms.MetroMessage.Warning(ParentForm, SelsaRen.Recover.Properties.GuiStrings.BackupCorrupted, MessageBoxButtons.OK);
                return false;
            }

            return true;
        }

        private bool CheckCurrentStep()
        {
            return m_currentStep >= 0 && m_currentStep < m_wizardSteps.Count;
        }

        /// <summary>
        /// Checks if output database version is >= input server version
        /// </summary>
        /// <returns></returns>
        private bool CheckOutputDatabaseVersions()
        {
            SelsaRen.Common.Db.Database target = null;
            SelsaRen.Common.Db.Database source = null;

            try
            {
                // The target session is copied from the recovery session with its database name
                // cleared, so it connects at server level to read the server version.
                SelsaRen.Common.Db.CurrentSession targetSession = new SelsaRen.Common.Db.CurrentSession();

                targetSession.Clone(Project.RecoverySession);
                targetSession.DatabaseName = "";
                target = new SelsaRen.Common.Db.Database(targetSession);

                source = new SelsaRen.Common.Db.Database(Project.Session);

                target.Connect();
                source.Connect();

                // False when the target server is older than the source server; any connection
                // error also gives false, so the user is asked to confirm.
                if (target.ServerVersion < source.ServerVersion)
                    return false;

                return true;
            }
            catch { return false; }
            finally
            {
                // Each connection is closed if it was created, even when the other one failed to
                // connect.
                if (target != null)
                {
                    target.CloseConnection();
                }

                if (source != null)
                {
                    source.CloseConnection();
                }
            }
        }

        private void InitializeWizardSteps()
        {
            m_currentStep = 0;
            // DataFromBackup starts at Datasources with no Login step, so its tables come from
            // backup files instead of a live database.
            switch (Project.RecoveryType)
            {
                case RecoverType.DataDelete:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Login,
                        WizardStep.AdditionalSources,
                        WizardStep.Datasources,
                        WizardStep.TimeRange,
                        WizardStep.TableSelection,
                        WizardStep.RecoveryAction,
                        WizardStep.RecoveryResults
                    };
                    break;

                case RecoverType.DataDrop:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Login,
                        WizardStep.AdditionalSources,
                        WizardStep.Datasources,
                        WizardStep.TimeRange,
                        WizardStep.RecoveryAction,
                        WizardStep.StructureDataPrompt,
                        WizardStep.RecoveryResults
                    };
                    break;

                case RecoverType.DataTruncate:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Login,
                        WizardStep.TableSelection,
                        WizardStep.RecoveryAction,
                        WizardStep.RecoveryResults
                    };
                    break;

                case RecoverType.LostBlobs:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Login,
                        WizardStep.OutputFile,
                        WizardStep.RecoveryResults
                    };
                    break;

                case RecoverType.ActiveBlobs:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Login,
                        WizardStep.OutputFile,
                        WizardStep.RecoveryResults
                    };
                    break;

                case RecoverType.DataFromBackup:
                    m_wizardSteps = new List<WizardStep>
                    {
                        WizardStep.Datasources,
                        WizardStep.TableSelection,
                        WizardStep.RecoveryAction,
                        WizardStep.StructureDataPrompt,
                        WizardStep.RecoveryResults
                    };
                    break;

                default:

                    m_wizardSteps = new List<WizardStep>();
                    break;
            }
        }

        private void LoadOfflineTables()
        {
            // Builds an offline database from the selected sources only. The list is cleared
            // before filling, so a null result leaves it empty.
            OfflineDatabase dbOffline = SelsaRen.Log.Engine.CreateOfflineDatabase(
                RecoverCommon.ExtractSelectedItems<SelsaRen.Engine.SourceProperties>(Project.Sources).AsReadOnly());
            TableNames.Clear();

            if (dbOffline != null)
            {
                foreach (SelsaRen.Engine.ITable table in dbOffline.Tables)
                {
                    // System tables are left out, and each entry is created with both flags false.
                    if (false == table.IsSystemTable)
                    {
                        TableNames.Add(new TableName(
                            table.Id,
                            table.SchemaName,
                            table.Name, false, false));
                    }
                }
            }
        }

        private void LoadTables()
        {
            // Replaces the list with the live database's user tables, or leaves it empty when
            // there is no database.
            TableNames.Clear();
            if (Project.Database != null)
            {
                TableNames.AddRange(Project.Database.UserTableNames);
            }
        }

        /// <summary>
        /// Validates the current step
        /// </summary>
        /// <returns>True if current step is valid and false otherwise</returns>
        private bool ValidateCurrentStep(out bool elevationNeeded)
        {
            elevationNeeded = false;

            if (!CheckCurrentStep())
            {
                return false;
            }

            // The control's own validation and save run first, so the step-specific checks below
            // only see saved data.
            if (!CurrentControl.ValidateAndSaveData())
            {
                return false;
            }

            // Steps not listed here, such as TimeRange or TableSelection, pass once the control
            // has validated.
            switch (CurrentStep)
            {
                case WizardStep.Login:
                    return ValidateLogin(out elevationNeeded);

                case WizardStep.AdditionalSources:
                    return true;

                case WizardStep.Datasources:
                    return ValidateDatasources();

                case WizardStep.RecoveryAction:
                    return ValidateRecoveryAction();

                default:
                    return true;
            }
        }

        private bool ValidateDatasources()
        {
            // Only backup recoveries load tables here; other types load them from the live
            // database at login.
            if (Project.RecoveryType == RecoverType.DataFromBackup && !CheckAndLoadBackupTables())
            {
                return false;
            }
            return true;
        }

        private bool ValidateLogin(out bool elevationNeeded)
        {
            // The checks run in order and stop at the first failure: SQL Azure, a version below
            // 90, creating the project database, installing the agent, local elevation and
            // activation. Tables load only after all of them pass.
            elevationNeeded = false;

            if (RecoverCommon.IsSqlAzure(Project.Session))
            {
                SelsaRen.Common.UI.Forms.MetroMessage.Warning(ParentForm, SelsaRen.Recover.Properties.GuiStrings.AzureWarning, System.Windows.Forms.MessageBoxButtons.OK);
                return false;
            }

            if (!RecoverCommon.IsDatabaseVersion90OrMore(Project.Session))
            {
                OldVersionForm.ShowWarning(ParentForm);
                return false;
            }

            if (!Project.CreateDatabase())
            {
                return false;
            }

            //Always have valid SSC agent and host
            if (!SscInstaller.Instance.CheckAndInstallSsc(Project.Database, ParentForm))
            {
                return false;
            }

            if (RecoverCommon.ElevationNeeded(Project.Database.IsServerLocal))
            {
                // The session is stored in the options before elevation is reported, just as it is
                // on success below.
                RecoverCommon.RootOptions.LastUsedSession.Clone(Project.Session);
                elevationNeeded = true;
                return false;
            }

            if (!RecoverCommon.ShowEvaluation(ParentForm, Project))
            {
                return false;
            }

            // The session is stored in the root options, so the next SaveOptions writes this login
            // to the options file.
            RecoverCommon.RootOptions.LastUsedSession.Clone(Project.Session);

            LoadTables();

            return true;
        }

        private bool ValidateRecoveryAction()
        {
            // Script output skips the server version comparison.
            if (Project.RecoveryAction == OutputType.CreateScript)
            {
                return true;
            }

            // Check output DB version is not prior to original DB version
            if (!(CheckOutputDatabaseVersions()))
            {
                // A version mismatch only warns; answering Yes continues with the recovery.
                if (SelsaRen.Common.UI.Forms.MetroMessage.Question(ParentForm,
                                                                  SelsaRen.Recover.Properties.GuiStrings.RecoverToDBIncompatibleServerVersions,
                                                                  MessageBoxButtons.YesNo) == DialogResult.No)
                    return false;
            }

            return true;
        }
    }
}
