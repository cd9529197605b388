namespace SelsaRen.Recover.Controls
{
    partial class  Wizard
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lcMain = new DevExpress.XtraLayout.LayoutControl();
            lblTitle = new DevExpress.XtraEditors.LabelControl();
            navigationFrame = new DevExpress.XtraBars.Navigation.NavigationFrame();
            npLogin = new DevExpress.XtraBars.Navigation.NavigationPage();
            usrLogin = new Login();
            npAdditionalSource = new DevExpress.XtraBars.Navigation.NavigationPage();
            additionalSourcesPrompt = new AdditionalSourcesPrompt();
            npDataSources = new DevExpress.XtraBars.Navigation.NavigationPage();
            datasourceSelection = new DatasourceSelection();
            npTimeRange = new DevExpress.XtraBars.Navigation.NavigationPage();
            timeRange = new TimeRange();
            npTables = new DevExpress.XtraBars.Navigation.NavigationPage();
            tables = new Tables();
            npAction = new DevExpress.XtraBars.Navigation.NavigationPage();
            recoveryAction = new RecoveryAction();
            npOutputFile = new DevExpress.XtraBars.Navigation.NavigationPage();
            outputFile = new OutputFile();
            npStructureData = new DevExpress.XtraBars.Navigation.NavigationPage();
            structureData = new StructureData();
            npProcessRecovery = new DevExpress.XtraBars.Navigation.NavigationPage();
            processRecovery = new ProcessRecovery();
            btnPrev = new DevExpress.XtraEditors.SimpleButton();
            btnNext = new DevExpress.XtraEditors.SimpleButton();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutPrev = new DevExpress.XtraLayout.LayoutControlItem();
            layoutNext = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutTitle = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)lcMain).BeginInit();
            lcMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)navigationFrame).BeginInit();
            navigationFrame.SuspendLayout();
            npLogin.SuspendLayout();
            npAdditionalSource.SuspendLayout();
            npDataSources.SuspendLayout();
            npTimeRange.SuspendLayout();
            npTables.SuspendLayout();
            npAction.SuspendLayout();
            npOutputFile.SuspendLayout();
            npStructureData.SuspendLayout();
            npProcessRecovery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutPrev).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutNext).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutTitle).BeginInit();
            SuspendLayout();
            // 
            // lcMain
            // 
            lcMain.AllowCustomization = false;
            lcMain.Controls.Add(lblTitle);
            lcMain.Controls.Add(navigationFrame);
            lcMain.Controls.Add(btnPrev);
            lcMain.Controls.Add(btnNext);
            lcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            lcMain.Location = new System.Drawing.Point(0, 0);
            lcMain.Name = "lcMain";
            lcMain.Root = layoutControlGroup1;
            lcMain.Size = new System.Drawing.Size(743, 454);
            lcMain.TabIndex = 1;
            lcMain.Text = "layoutControl1";
            // 
            // lblTitle
            // 
            lblTitle.Appearance.FontSizeDelta = 3;
            lblTitle.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblTitle.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            lblTitle.Location = new System.Drawing.Point(22, 22);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new System.Drawing.Size(201, 18);
            lblTitle.StyleController = lcMain;
            lblTitle.TabIndex = 9;
            lblTitle.Text = "Select the database to recover";
            // 
            // navigationFrame
            // 
            navigationFrame.Controls.Add(npLogin);
            navigationFrame.Controls.Add(npAdditionalSource);
            navigationFrame.Controls.Add(npDataSources);
            navigationFrame.Controls.Add(npTimeRange);
            navigationFrame.Controls.Add(npTables);
            navigationFrame.Controls.Add(npAction);
            navigationFrame.Controls.Add(npOutputFile);
            navigationFrame.Controls.Add(npStructureData);
            navigationFrame.Controls.Add(npProcessRecovery);
            navigationFrame.Location = new System.Drawing.Point(12, 54);
            navigationFrame.Name = "navigationFrame";
            navigationFrame.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] { npLogin, npAdditionalSource, npDataSources, npTimeRange, npTables, npAction, npOutputFile, npStructureData, npProcessRecovery });
            navigationFrame.SelectedPage = npLogin;
            navigationFrame.Size = new System.Drawing.Size(719, 362);
            navigationFrame.TabIndex = 7;
            navigationFrame.TransitionAnimationProperties.FrameCount = 50;
            // 
            // npLogin
            // 
            npLogin.Caption = "npLogin";
            npLogin.Controls.Add(usrLogin);
            npLogin.Name = "npLogin";
            npLogin.Size = new System.Drawing.Size(719, 362);
            // 
            // usrLogin
            // 
            usrLogin.Dock = System.Windows.Forms.DockStyle.Fill;
            usrLogin.Location = new System.Drawing.Point(0, 0);
            usrLogin.Name = "usrLogin";
            usrLogin.Size = new System.Drawing.Size(719, 362);
            usrLogin.TabIndex = 0;
            // 
            // npAdditionalSource
            // 
            npAdditionalSource.Caption = "npAdditionalSource";
            npAdditionalSource.Controls.Add(additionalSourcesPrompt);
            npAdditionalSource.Name = "npAdditionalSource";
            npAdditionalSource.Size = new System.Drawing.Size(719, 362);
            // 
            // additionalSourcesPrompt
            // 
            additionalSourcesPrompt.Dock = System.Windows.Forms.DockStyle.Fill;
            additionalSourcesPrompt.Location = new System.Drawing.Point(0, 0);
            additionalSourcesPrompt.Name = "additionalSourcesPrompt";
            additionalSourcesPrompt.Size = new System.Drawing.Size(719, 362);
            additionalSourcesPrompt.TabIndex = 0;
            // 
            // npDataSources
            // 
            npDataSources.Caption = "npDataSources";
            npDataSources.Controls.Add(datasourceSelection);
            npDataSources.Name = "npDataSources";
            npDataSources.Size = new System.Drawing.Size(719, 362);
            // 
            // datasourceSelection
            // 
            datasourceSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            datasourceSelection.Location = new System.Drawing.Point(0, 0);
            datasourceSelection.Name = "datasourceSelection";
            datasourceSelection.Size = new System.Drawing.Size(719, 362);
            datasourceSelection.TabIndex = 0;
            // 
            // npTimeRange
            // 
            npTimeRange.Caption = "npTimeRange";
            npTimeRange.Controls.Add(timeRange);
            npTimeRange.Name = "npTimeRange";
            npTimeRange.Size = new System.Drawing.Size(719, 362);
            // 
            // timeRange
            // 
            timeRange.Dock = System.Windows.Forms.DockStyle.Fill;
            timeRange.Location = new System.Drawing.Point(0, 0);
            timeRange.Name = "timeRange";
            timeRange.Size = new System.Drawing.Size(719, 362);
            timeRange.TabIndex = 0;
            // 
            // npTables
            // 
            npTables.Caption = "npTables";
            npTables.Controls.Add(tables);
            npTables.Name = "npTables";
            npTables.Size = new System.Drawing.Size(719, 362);
            // 
            // tables
            // 
            tables.Dock = System.Windows.Forms.DockStyle.Fill;
            tables.Location = new System.Drawing.Point(0, 0);
            tables.Name = "tables";
            tables.Size = new System.Drawing.Size(719, 362);
            tables.TabIndex = 0;
            // 
            // npAction
            // 
            npAction.Caption = "npAction";
            npAction.Controls.Add(recoveryAction);
            npAction.Name = "npAction";
            npAction.Size = new System.Drawing.Size(719, 362);
            // 
            // recoveryAction
            // 
            recoveryAction.Dock = System.Windows.Forms.DockStyle.Fill;
            recoveryAction.Location = new System.Drawing.Point(0, 0);
            recoveryAction.Name = "recoveryAction";
            recoveryAction.Size = new System.Drawing.Size(719, 362);
            recoveryAction.TabIndex = 0;
            // 
            // npOutputFile
            // 
            npOutputFile.Caption = "npOutputFile";
            npOutputFile.Controls.Add(outputFile);
            npOutputFile.Name = "npOutputFile";
            npOutputFile.Size = new System.Drawing.Size(719, 362);
            // 
            // outputFile
            // 
            outputFile.Dock = System.Windows.Forms.DockStyle.Fill;
            outputFile.Location = new System.Drawing.Point(0, 0);
            outputFile.Name = "outputFile";
            outputFile.Size = new System.Drawing.Size(719, 362);
            outputFile.TabIndex = 0;
            // 
            // npStructureData
            // 
            npStructureData.Caption = "npStructureData";
            npStructureData.Controls.Add(structureData);
            npStructureData.Name = "npStructureData";
            npStructureData.Size = new System.Drawing.Size(719, 362);
            // 
            // structureData
            // 
            structureData.Dock = System.Windows.Forms.DockStyle.Fill;
            structureData.Location = new System.Drawing.Point(0, 0);
            structureData.Name = "structureData";
            structureData.Size = new System.Drawing.Size(719, 362);
            structureData.TabIndex = 0;
            // 
            // npProcessRecovery
            // 
            npProcessRecovery.Caption = "npProcessRecovery";
            npProcessRecovery.Controls.Add(processRecovery);
            npProcessRecovery.Name = "npProcessRecovery";
            npProcessRecovery.Size = new System.Drawing.Size(719, 362);
            // 
            // processRecovery
            // 
            processRecovery.Dock = System.Windows.Forms.DockStyle.Fill;
            processRecovery.Location = new System.Drawing.Point(0, 0);
            processRecovery.Name = "processRecovery";
            processRecovery.ProgressUpdate = null;
            processRecovery.Size = new System.Drawing.Size(719, 362);
            processRecovery.TabIndex = 0;
            // 
            // btnPrev
            // 
            btnPrev.Location = new System.Drawing.Point(577, 420);
            btnPrev.Name = "btnPrev";
            btnPrev.Size = new System.Drawing.Size(75, 22);
            btnPrev.StyleController = lcMain;
            btnPrev.TabIndex = 6;
            btnPrev.Text = "< Prev";
            btnPrev.Click += btnPrev_Click;
            // 
            // btnNext
            // 
            btnNext.Location = new System.Drawing.Point(656, 420);
            btnNext.Name = "btnNext";
            btnNext.Size = new System.Drawing.Size(75, 22);
            btnNext.StyleController = lcMain;
            btnNext.TabIndex = 5;
            btnNext.Text = "Next >";
            btnNext.Click += btnNext_Click;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutPrev, layoutNext, emptySpaceItem2, layoutControlItem4, layoutTitle });
            layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Size = new System.Drawing.Size(743, 454);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutPrev
            // 
            layoutPrev.Control = btnPrev;
            layoutPrev.Location = new System.Drawing.Point(565, 408);
            layoutPrev.MaxSize = new System.Drawing.Size(79, 26);
            layoutPrev.MinSize = new System.Drawing.Size(79, 26);
            layoutPrev.Name = "layoutPrev";
            layoutPrev.Size = new System.Drawing.Size(79, 26);
            layoutPrev.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutPrev.TextSize = new System.Drawing.Size(0, 0);
            layoutPrev.TextVisible = false;
            // 
            // layoutNext
            // 
            layoutNext.Control = btnNext;
            layoutNext.Location = new System.Drawing.Point(644, 408);
            layoutNext.MaxSize = new System.Drawing.Size(79, 26);
            layoutNext.MinSize = new System.Drawing.Size(79, 26);
            layoutNext.Name = "layoutNext";
            layoutNext.Size = new System.Drawing.Size(79, 26);
            layoutNext.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutNext.TextSize = new System.Drawing.Size(0, 0);
            layoutNext.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(0, 408);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(565, 26);
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = navigationFrame;
            layoutControlItem4.Location = new System.Drawing.Point(0, 42);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new System.Drawing.Size(723, 366);
            layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // layoutTitle
            // 
            layoutTitle.Control = lblTitle;
            layoutTitle.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            layoutTitle.Location = new System.Drawing.Point(0, 0);
            layoutTitle.Name = "layoutTitle";
            layoutTitle.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            layoutTitle.Size = new System.Drawing.Size(723, 42);
            layoutTitle.TextSize = new System.Drawing.Size(0, 0);
            layoutTitle.TextVisible = false;
            // 
            // Wizard
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(lcMain);
            Name = "Wizard";
            Size = new System.Drawing.Size(743, 454);
            ((System.ComponentModel.ISupportInitialize)lcMain).EndInit();
            lcMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)navigationFrame).EndInit();
            navigationFrame.ResumeLayout(false);
            npLogin.ResumeLayout(false);
            npAdditionalSource.ResumeLayout(false);
            npDataSources.ResumeLayout(false);
            npTimeRange.ResumeLayout(false);
            npTables.ResumeLayout(false);
            npAction.ResumeLayout(false);
            npOutputFile.ResumeLayout(false);
            npStructureData.ResumeLayout(false);
            npProcessRecovery.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutPrev).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutNext).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutTitle).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private DevExpress.XtraLayout.LayoutControl lcMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton btnPrev;
        private DevExpress.XtraEditors.SimpleButton btnNext;
        private DevExpress.XtraLayout.LayoutControlItem layoutNext;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutPrev;
        private DevExpress.XtraBars.Navigation.NavigationFrame navigationFrame;
        private DevExpress.XtraBars.Navigation.NavigationPage npLogin;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private Login usrLogin;
        private DevExpress.XtraBars.Navigation.NavigationPage npAdditionalSource;
        private AdditionalSourcesPrompt additionalSourcesPrompt;
        private DevExpress.XtraBars.Navigation.NavigationPage npDataSources;
        private DatasourceSelection datasourceSelection;
        private DevExpress.XtraBars.Navigation.NavigationPage npTimeRange;
        private TimeRange timeRange;
        private DevExpress.XtraBars.Navigation.NavigationPage npTables;
        private Tables tables;
        private DevExpress.XtraBars.Navigation.NavigationPage npAction;
        private RecoveryAction recoveryAction;
        private DevExpress.XtraBars.Navigation.NavigationPage npOutputFile;
        private OutputFile outputFile;
        private DevExpress.XtraBars.Navigation.NavigationPage npStructureData;
        private StructureData structureData;
        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraLayout.LayoutControlItem layoutTitle;
        private DevExpress.XtraBars.Navigation.NavigationPage npProcessRecovery;
        private ProcessRecovery processRecovery;
    }
}
