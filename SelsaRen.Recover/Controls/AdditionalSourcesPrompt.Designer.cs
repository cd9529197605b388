using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Recover.Controls
{
    partial class AdditionalSourcesPrompt
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be
        /// disposed; otherwise, false.</param>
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
            DevExpress.XtraBars.Ribbon.GalleryItemGroup galleryItemGroup1 = new DevExpress.XtraBars.Ribbon.GalleryItemGroup();
            DevExpress.XtraBars.Ribbon.GalleryItem galleryItem1 = new DevExpress.XtraBars.Ribbon.GalleryItem();
            DevExpress.XtraBars.Ribbon.GalleryItem galleryItem2 = new DevExpress.XtraBars.Ribbon.GalleryItem();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalSourcesPrompt));
            DevExpress.XtraBars.Ribbon.GalleryItem galleryItem3 = new DevExpress.XtraBars.Ribbon.GalleryItem();
            this.gcMain = new DevExpress.XtraBars.Ribbon.GalleryControl();
            this.galleryControlClient1 = new DevExpress.XtraBars.Ribbon.GalleryControlClient();
            ((System.ComponentModel.ISupportInitialize)(this.gcMain)).BeginInit();
            this.gcMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // gcMain
            // 
            this.gcMain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gcMain.Controls.Add(this.galleryControlClient1);
            this.gcMain.DesignGalleryGroupIndex = 0;
            this.gcMain.DesignGalleryItemIndex = 0;
            this.gcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // 
            // 
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Disabled.FontSizeDelta = 4;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Disabled.Options.UseFont = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Hovered.FontSizeDelta = 4;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseFont = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Hovered.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Hovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Normal.FontSizeDelta = 4;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseFont = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Normal.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Normal.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Pressed.FontSizeDelta = 4;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseFont = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Pressed.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemCaptionAppearance.Pressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Disabled.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Disabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Disabled.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Disabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Hovered.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Hovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Hovered.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Hovered.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Normal.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Normal.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Normal.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Normal.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Pressed.Options.UseTextOptions = true;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Pressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Pressed.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.gcMain.Gallery.Appearance.ItemDescriptionAppearance.Pressed.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gcMain.Gallery.AutoSize = DevExpress.XtraBars.Ribbon.GallerySizeMode.Horizontal;
            this.gcMain.Gallery.BackColor = System.Drawing.Color.Transparent;
            this.gcMain.Gallery.ColumnCount = 1;
            this.gcMain.Gallery.DistanceBetweenItems = 10;
            this.gcMain.Gallery.DistanceItemCaptionToDescription = 10;
            this.gcMain.Gallery.DistanceItemImageToText = 10;
            this.gcMain.Gallery.DrawImageBackground = false;
            this.gcMain.Gallery.FirstItemVertAlignment = DevExpress.XtraBars.Ribbon.Gallery.GalleryItemAlignment.Bottom;
            this.gcMain.Gallery.FixedImageSize = false;
            galleryItemGroup1.Caption = "Main";
            galleryItem1.Caption = "Help me decide";
            galleryItem1.Description = "Use this option if you are not sure what additional data sources can be used";
            galleryItem1.Image = global::SelsaRen.Recover.Properties.Resources.Help;
            galleryItem1.Value = 0;
            galleryItem2.Caption = "Add transaction logs";
            galleryItem2.Description = resources.GetString("galleryItem2.Description");
            galleryItem2.Image = global::SelsaRen.Recover.Properties.Resources.Database_Details;
            galleryItem2.Value = 1;
            galleryItem3.Caption = "No additional transaction logs are available";
            galleryItem3.Description = "Use this option if you have no transaction log backups, detached transaction logs and the online transaction log has been truncated";
            galleryItem3.Image = global::SelsaRen.Recover.Properties.Resources.Database_Search;
            galleryItem3.Value = 2;
            galleryItemGroup1.Items.AddRange(new DevExpress.XtraBars.Ribbon.GalleryItem[] {
            galleryItem1,
            galleryItem2,
            galleryItem3});
            this.gcMain.Gallery.Groups.AddRange(new DevExpress.XtraBars.Ribbon.GalleryItemGroup[] {
            galleryItemGroup1});
            this.gcMain.Gallery.ImageSize = new System.Drawing.Size(32, 32);
            this.gcMain.Gallery.ItemImageLayout = DevExpress.Utils.Drawing.ImageLayoutMode.AutoSize;
            this.gcMain.Gallery.ItemImageLocation = DevExpress.Utils.Locations.Top;
            this.gcMain.Gallery.MaxItemWidth = 800;
            this.gcMain.Gallery.ShowGroupCaption = false;
            this.gcMain.Gallery.ShowItemText = true;
            this.gcMain.Gallery.ShowScrollBar = DevExpress.XtraBars.Ribbon.Gallery.ShowScrollBar.Hide;
            this.gcMain.Gallery.StretchItems = true;
            this.gcMain.Gallery.ItemClick += new DevExpress.XtraBars.Ribbon.GalleryItemClickEventHandler(this.gcMain_Gallery_ItemClick);
            this.gcMain.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.gcMain.Location = new System.Drawing.Point(0, 0);
            this.gcMain.Name = "gcMain";
            this.gcMain.Padding = new System.Windows.Forms.Padding(10);
            this.gcMain.Size = new System.Drawing.Size(636, 430);
            this.gcMain.TabIndex = 1;
            // 
            // galleryControlClient1
            // 
            this.galleryControlClient1.GalleryControl = this.gcMain;
            this.galleryControlClient1.Location = new System.Drawing.Point(10, 10);
            this.galleryControlClient1.Size = new System.Drawing.Size(616, 260);
            // 
            // AdditionalSourcesPrompt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gcMain);
            this.Name = "AdditionalSourcesPrompt";
            this.Size = new System.Drawing.Size(636, 430);
            ((System.ComponentModel.ISupportInitialize)(this.gcMain)).EndInit();
            this.gcMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        
        private DevExpress.XtraBars.Ribbon.GalleryControl gcMain;
        private DevExpress.XtraBars.Ribbon.GalleryControlClient galleryControlClient1;
    }
}
