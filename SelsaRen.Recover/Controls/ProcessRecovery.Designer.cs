namespace SelsaRen.Recover.Controls
{
    partial class ProcessRecovery
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
            this.llblError = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.lblDataCount = new DevExpress.XtraEditors.LabelControl();
            this.lblObjectCount = new DevExpress.XtraEditors.LabelControl();
            this.progress = new SelsaRen.Common.UI.Controls.InlineProgress();
            this.llblFolder = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.llblFile = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.lcgMain = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lcgScript = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutScript = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutFolder = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutErrors = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemsRecovered = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutObjectsRecovered = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutProgress = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.processToFileViewModelBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
            this.layoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lcgMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutErrors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemsRecovered)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutObjectsRecovered)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.processToFileViewModelBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl
            // 
            this.layoutControl.AllowCustomization = false;
            this.layoutControl.Controls.Add(this.llblError);
            this.layoutControl.Controls.Add(this.lblDataCount);
            this.layoutControl.Controls.Add(this.lblObjectCount);
            this.layoutControl.Controls.Add(this.progress);
            this.layoutControl.Controls.Add(this.llblFolder);
            this.layoutControl.Controls.Add(this.llblFile);
            this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl.Location = new System.Drawing.Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1017, 99, 886, 785);
            this.layoutControl.Root = this.lcgMain;
            this.layoutControl.Size = new System.Drawing.Size(625, 369);
            this.layoutControl.TabIndex = 15;
            this.layoutControl.Text = "layoutControl1";
            // 
            // llblError
            // 
            this.llblError.Cursor = System.Windows.Forms.Cursors.Hand;
            this.llblError.Location = new System.Drawing.Point(130, 300);
            this.llblError.Name = "llblError";
            this.llblError.Size = new System.Drawing.Size(17, 24);
            this.llblError.StyleController = this.layoutControl;
            this.llblError.TabIndex = 22;
            this.llblError.Text = "abc";
            this.llblError.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.llblError_HyperlinkClick);
            // 
            // lblDataCount
            // 
            this.lblDataCount.Location = new System.Drawing.Point(180, 148);
            this.lblDataCount.Name = "lblDataCount";
            this.lblDataCount.Size = new System.Drawing.Size(382, 32);
            this.lblDataCount.StyleController = this.layoutControl;
            this.lblDataCount.TabIndex = 21;
            this.lblDataCount.Text = "0";
            // 
            // lblObjectCount
            // 
            this.lblObjectCount.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblObjectCount.Location = new System.Drawing.Point(180, 92);
            this.lblObjectCount.Name = "lblObjectCount";
            this.lblObjectCount.Size = new System.Drawing.Size(382, 32);
            this.lblObjectCount.StyleController = this.layoutControl;
            this.lblObjectCount.TabIndex = 20;
            this.lblObjectCount.Text = "0";
            // 
            // progress
            // 
            this.progress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.progress.Location = new System.Drawing.Point(12, 12);
            this.progress.Name = "progress";
            this.progress.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.progress.Size = new System.Drawing.Size(601, 66);
            this.progress.TabIndex = 19;
            // 
            // llblFolder
            // 
            this.llblFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.llblFolder.Location = new System.Drawing.Point(115, 252);
            this.llblFolder.Name = "llblFolder";
            this.llblFolder.Size = new System.Drawing.Size(17, 24);
            this.llblFolder.StyleController = this.layoutControl;
            this.llblFolder.TabIndex = 18;
            this.llblFolder.Text = "abc";
            this.llblFolder.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.llblFolder_HyperlinkClick);
            // 
            // llblFile
            // 
            this.llblFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.llblFile.Location = new System.Drawing.Point(115, 204);
            this.llblFile.Name = "llblFile";
            this.llblFile.Size = new System.Drawing.Size(17, 24);
            this.llblFile.StyleController = this.layoutControl;
            this.llblFile.TabIndex = 17;
            this.llblFile.Text = "abc";
            this.llblFile.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.llblFile_HyperlinkClick);
            // 
            // lcgMain
            // 
            this.lcgMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.lcgMain.GroupBordersVisible = false;
            this.lcgMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.lcgScript,
            this.layoutItemsRecovered,
            this.layoutObjectsRecovered,
            this.layoutProgress});
            this.lcgMain.Location = new System.Drawing.Point(0, 0);
            this.lcgMain.Name = "Root";
            this.lcgMain.Size = new System.Drawing.Size(625, 369);
            this.lcgMain.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 326);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(605, 23);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // lcgScript
            // 
            this.lcgScript.GroupBordersVisible = false;
            this.lcgScript.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutScript,
            this.layoutFolder,
            this.layoutErrors});
            this.lcgScript.Location = new System.Drawing.Point(0, 182);
            this.lcgScript.Name = "lcgScript";
            this.lcgScript.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignModeGroup.AlignLocal;
            this.lcgScript.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.lcgScript.Size = new System.Drawing.Size(605, 144);
            // 
            // layoutScript
            // 
            this.layoutScript.Control = this.llblFile;
            this.layoutScript.Image = global::SelsaRen.Recover.Properties.Resources.Script_medium;
            this.layoutScript.Location = new System.Drawing.Point(0, 0);
            this.layoutScript.Name = "layoutScript";
            this.layoutScript.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            this.layoutScript.Size = new System.Drawing.Size(605, 48);
            this.layoutScript.Text = "View script:";
            this.layoutScript.TextSize = new System.Drawing.Size(90, 24);
            // 
            // layoutFolder
            // 
            this.layoutFolder.Control = this.llblFolder;
            this.layoutFolder.Image = global::SelsaRen.Recover.Properties.Resources.Folder_Open_medium;
            this.layoutFolder.Location = new System.Drawing.Point(0, 48);
            this.layoutFolder.Name = "layoutFolder";
            this.layoutFolder.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            this.layoutFolder.Size = new System.Drawing.Size(605, 48);
            this.layoutFolder.Text = "Open folder:";
            this.layoutFolder.TextSize = new System.Drawing.Size(90, 24);
            // 
            // layoutErrors
            // 
            this.layoutErrors.Control = this.llblError;
            this.layoutErrors.Image = global::SelsaRen.Recover.Properties.Resources.Warning_medium;
            this.layoutErrors.Location = new System.Drawing.Point(0, 96);
            this.layoutErrors.Name = "layoutErrors";
            this.layoutErrors.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            this.layoutErrors.Size = new System.Drawing.Size(605, 48);
            this.layoutErrors.Text = "Open error log:";
            this.layoutErrors.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
            this.layoutErrors.TextSize = new System.Drawing.Size(103, 24);
            this.layoutErrors.TextToControlDistance = 5;
            // 
            // layoutItemsRecovered
            // 
            this.layoutItemsRecovered.Control = this.lblDataCount;
            this.layoutItemsRecovered.Image = global::SelsaRen.Recover.Properties.Resources.dbTable_Details;
            this.layoutItemsRecovered.Location = new System.Drawing.Point(0, 126);
            this.layoutItemsRecovered.MaxSize = new System.Drawing.Size(564, 56);
            this.layoutItemsRecovered.MinSize = new System.Drawing.Size(564, 56);
            this.layoutItemsRecovered.Name = "layoutItemsRecovered";
            this.layoutItemsRecovered.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            this.layoutItemsRecovered.Size = new System.Drawing.Size(605, 56);
            this.layoutItemsRecovered.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutItemsRecovered.Text = "Total rows recovered:";
            this.layoutItemsRecovered.TextSize = new System.Drawing.Size(155, 32);
            // 
            // layoutObjectsRecovered
            // 
            this.layoutObjectsRecovered.Control = this.lblObjectCount;
            this.layoutObjectsRecovered.Image = global::SelsaRen.Recover.Properties.Resources.dbTable;
            this.layoutObjectsRecovered.Location = new System.Drawing.Point(0, 70);
            this.layoutObjectsRecovered.MaxSize = new System.Drawing.Size(564, 56);
            this.layoutObjectsRecovered.MinSize = new System.Drawing.Size(564, 56);
            this.layoutObjectsRecovered.Name = "layoutObjectsRecovered";
            this.layoutObjectsRecovered.Padding = new DevExpress.XtraLayout.Utils.Padding(12, 12, 12, 12);
            this.layoutObjectsRecovered.Size = new System.Drawing.Size(605, 56);
            this.layoutObjectsRecovered.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutObjectsRecovered.Text = "Total objects recovered:";
            this.layoutObjectsRecovered.TextSize = new System.Drawing.Size(155, 32);
            // 
            // layoutProgress
            // 
            this.layoutProgress.Control = this.progress;
            this.layoutProgress.Location = new System.Drawing.Point(0, 0);
            this.layoutProgress.MaxSize = new System.Drawing.Size(0, 70);
            this.layoutProgress.MinSize = new System.Drawing.Size(120, 70);
            this.layoutProgress.Name = "layoutProgress";
            this.layoutProgress.Size = new System.Drawing.Size(605, 70);
            this.layoutProgress.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutProgress.TextSize = new System.Drawing.Size(0, 0);
            this.layoutProgress.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 122);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(1125, 10);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // ProcessRecovery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl);
            this.Name = "ProcessRecovery";
            this.Size = new System.Drawing.Size(625, 369);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
            this.layoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lcgMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutErrors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemsRecovered)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutObjectsRecovered)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.processToFileViewModelBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl;
        private DevExpress.XtraEditors.HyperlinkLabelControl llblFolder;
        private DevExpress.XtraEditors.HyperlinkLabelControl llblFile;
        private DevExpress.XtraLayout.LayoutControlGroup lcgMain;
        private DevExpress.XtraLayout.LayoutControlItem layoutScript;
        private DevExpress.XtraLayout.LayoutControlGroup lcgScript;
        private SelsaRen.Common.UI.Controls.InlineProgress progress;
        private DevExpress.XtraLayout.LayoutControlItem layoutProgress;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private System.Windows.Forms.BindingSource processToFileViewModelBindingSource;
        private DevExpress.XtraEditors.LabelControl lblObjectCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutObjectsRecovered;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.LabelControl lblDataCount;
        private DevExpress.XtraLayout.LayoutControlItem layoutItemsRecovered;
        private DevExpress.XtraEditors.HyperlinkLabelControl llblError;
        private DevExpress.XtraLayout.LayoutControlItem layoutFolder;
        private DevExpress.XtraLayout.LayoutControlItem layoutErrors;
    }
}
