using System;
using System.Windows.Forms;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Forms;

namespace SelsaRen.Recover.Controls
{
    public partial class Wizard : DevExpress.XtraEditors.XtraUserControl
    {

        /// <summary>
        /// Raised when protected operation is performed and elevation is needed
        /// </summary>
        public event Action OnElevationRestart;

        /// <summary>
        /// Raised when trial is updated
        /// </summary>
        public event Action<bool> OnTrialUpdate;

        /// <summary>
        /// Gets the wizard model
        /// </summary>
        public WizardModel Model { get; private set; }

        /// <summary>
        /// Gets whether wizard workflow is in progress
        /// </summary>
        public bool WizardInProgress => Model?.ShowPrev ?? false;

        /// <summary>
        /// Constructor
        /// </summary>
        public Wizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the wizard
        /// </summary>
        public void Initialize(MainForm form, RecoverProject project, bool runNow)
        {
            // Every step control is registered with the model before any handler is wired, so the
            // model knows all pages before it can ask for one to be shown.
            Model = new WizardModel(form, project, runNow);
            Model.AddControl(WizardStep.Login, usrLogin);
            Model.AddControl(WizardStep.AdditionalSources, additionalSourcesPrompt);
            Model.AddControl(WizardStep.Datasources, datasourceSelection);
            Model.AddControl(WizardStep.TableSelection, tables);
            Model.AddControl(WizardStep.TimeRange, timeRange);
            Model.AddControl(WizardStep.OutputFile, outputFile);
            Model.AddControl(WizardStep.RecoveryAction, recoveryAction);
            Model.AddControl(WizardStep.StructureDataPrompt, structureData);
            Model.AddControl(WizardStep.RecoveryResults, processRecovery);
            // Handlers are attached before InitializeWizard so any page or header change it raises
            // on start reaches this control.
            Model.OnDisplayPage += DisplayPage;
            Model.OnHeaderUpdate += HeaderUpdate;
            // The login control reports whether the server is local, which decides whether the
            // Next button shows the shield.
            usrLogin.OnUpdateUAC += UpdateUAC;
            Model.InitializeWizard();
        }

        /// <summary>
        /// Occures when Cancel button is clicked
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Model.Cancel();
        }

        /// <summary>
        /// Occures when Next button is clicked
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            // A false result from GoNext is taken to mean the step needs elevated rights, so the
            // host is asked to restart elevated instead of the wizard moving on.
            if (!Model.GoNext())
            {
                OnElevationRestart?.Invoke();
            }
        }

        /// <summary>
        /// Occures when Prev button is clicked
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            Model.GoPrevious();
        }

        /// <summary>
        /// Displays the page depending on the model step
        /// </summary>
        private void DisplayPage()
        {
            // Buttons, trial state and header are refreshed before the page switches, so the new
            // page never appears with the previous step's navigation.
            UpdateWizard();

            // Pages are chosen by step, not by their order in the frame, so reordering the frame's
            // pages does not change the flow. A step with no case leaves the current page showing.
            switch (Model.CurrentStep)
            {
                case WizardStep.Login:
                    navigationFrame.SelectedPage = npLogin;
                    break;
                case WizardStep.AdditionalSources:
                    navigationFrame.SelectedPage = npAdditionalSource;
                    break;
                case WizardStep.Datasources:
                    navigationFrame.SelectedPage = npDataSources;
                    break;
                case WizardStep.TableSelection:
                    navigationFrame.SelectedPage = npTables;
                    break;
                case WizardStep.TimeRange:
                    navigationFrame.SelectedPage = npTimeRange;
                    break;
                case WizardStep.OutputFile:
                    navigationFrame.SelectedPage = npOutputFile;
                    break;
                case WizardStep.RecoveryAction:
                    navigationFrame.SelectedPage = npAction;
                    break;
                case WizardStep.StructureDataPrompt:
                    navigationFrame.SelectedPage = npStructureData;
                    break;
                case WizardStep.RecoveryResults:
                    navigationFrame.SelectedPage = npProcessRecovery;
                    break;
            }
        }

        /// <summary>
        /// Updates the ttile with the status message
        /// </summary>
        private void HeaderUpdate()
        {
            lblTitle.Text = Model.HeaderText;
            // A null or empty header hides the whole title row, giving its height to the page
            // area.
            layoutTitle.Visibility = string.IsNullOrEmpty(lblTitle.Text) ?
                DevExpress.XtraLayout.Utils.LayoutVisibility.Never :
                DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
        }

        /// <summary>
        /// Updates the UAC based on the DB server location
        /// </summary>
        /// <param name="isServerLocal">Whether or not the Db is local (Server name check)</param>
        private void UpdateUAC(bool isServerLocal)
        {
            // A null image removes the shield when no elevation is needed, so the icon clears
            // after the server changes.
            btnNext.Image = RecoverCommon.ElevationNeeded(isServerLocal) ?
                Common.Win32.UAC.GetShieldIcon().ToBitmap() : null;
        }

        /// <summary>
        /// Updates the wizard
        /// </summary>
        private void UpdateWizard()
        {
            layoutPrev.Visibility = Model.ShowPrev ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always :
                DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutNext.Visibility = Model.ShowNext ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always :
                DevExpress.XtraLayout.Utils.LayoutVisibility.Never; 
            // Trial state is resent on every page display, not only when it changes.
            OnTrialUpdate?.Invoke(Model.Project.IsTrial);
            HeaderUpdate(); 
        }
    }
}
