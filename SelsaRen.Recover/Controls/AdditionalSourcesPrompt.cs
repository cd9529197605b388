using System.Windows.Forms;
using SelsaRen.Common.UI.Forms;
using SelsaRen.Recover.Properties;
using SelsaRen.Engine;

namespace SelsaRen.Recover.Controls
{
    public partial class AdditionalSourcesPrompt : WizardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalSourcesPrompt"/> class
        /// </summary>
        public AdditionalSourcesPrompt()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the gallery items it relabels are
            // created there.
            ApplyUILanguage();
        }

        /// <summary>
        /// Gets the text to be displayed in form title
        /// </summary>
        public override string HeaderText
        {
            get { return GuiStrings.AreAdditionalDataSourcesAvailable; }
        }

        /// <summary>
        /// Sets the visibility of next button (true), or not (false)
        /// </summary>
        public override bool ShowNext
        {
            // The step has no Next button; it advances only through SelectOption, which calls
            // GoNext.
            get { return false; }
        }

        /// <summary>
        /// Relabels items by position, so Items[0..2] must stay in the designer order (Help,
        /// Several, None). Reordering items there silently swaps captions.
        /// </summary>
        private void ApplyUILanguage()
        {
            gcMain.Gallery.Groups[0].Items[0].Caption =
                GuiStrings.HelpMeDecide;
            gcMain.Gallery.Groups[0].Items[0].Description =
                GuiStrings.HelpMeDecideDetail;

            gcMain.Gallery.Groups[0].Items[1].Caption =
                GuiStrings.SeveralSourcesAvailable;
            gcMain.Gallery.Groups[0].Items[1].Description =
                GuiStrings.SeveralSourcesAvailableDetail;

            gcMain.Gallery.Groups[0].Items[2].Caption =
                GuiStrings.NoDatasourceAvailable;
            gcMain.Gallery.Groups[0].Items[2].Description =
                GuiStrings.NoDatasourceAvailableDetail;
        }

        /// <summary>
        /// Handles the ItemClick event of the gcMain gallery
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        private void gcMain_Gallery_ItemClick(object sender, DevExpress.XtraBars.Ribbon.GalleryItemClickEventArgs e)
        {
            // Value is set in the designer to 0, 1 or 2 and is boxed as int. Any other value, or a
            // non-int, does nothing here or throws on unboxing.
            switch ((int) e.Item.Value)
            {
                case 0:
                    HelpMeDecide();
                    break;
                case 1:
                    SelectOption(true);
                    break;
                case 2:
                    SelectOption(false);
                    break;
            }
        }

        /// <summary>
        /// Prompt with a series of questions if user wants a help to figure out if any additioanl sources are available
        /// </summary>
        private void HelpMeDecide()
        {
            DialogResult result;
            DatabaseRecoveryMode recoveryMode = Model.Project.Database.DatabaseRecoveryModel;

            // Unknown, None and Simple skip every question and record that no sources are available.
            // Any other value goes on to the questions.
            switch (recoveryMode) 
            {
                case DatabaseRecoveryMode.Unknown:
                case DatabaseRecoveryMode.None:
                case DatabaseRecoveryMode.Simple:
                    //irrelevant, unable to check the online transaction log
                    MetroMessage.Warning(this, GuiStrings.ScrapingInfo, MessageBoxButtons.OK);
                    SelectOption(false);
                    return;
                case DatabaseRecoveryMode.Full:
                case DatabaseRecoveryMode.BulkLogged:
                    break;
                default:
                    break;
            }

            //check to check if the online TLOG is truncated
            result = MetroMessage.Question(this, GuiStrings.HelpMeOnlineTlogTruncated, MessageBoxButtons.YesNoCancel);

            // Cancel at any question leaves the model unchanged and keeps the wizard on this step.
            if (result == DialogResult.Cancel)
            {
                //cancel
                return;
            }
            else if (result == DialogResult.No)
            {
                //go next without setting extra sources
                SelectOption(true);
                return;
            }

            //backup available?
            result = MetroMessage.Question(this, GuiStrings.HelpMeTlogBackupAvailable, MessageBoxButtons.YesNoCancel);

            if (result == DialogResult.Cancel)
            {
                //cancel
                return;
            }
            else if (result == DialogResult.Yes)
            {
                // A Yes to any source question records that sources are available, even though the
                // online log was reported truncated.
                MetroMessage.Info(this, GuiStrings.AddBackups);
                SelectOption(true);
                return;
            }

            //detached log availabe
            result = MetroMessage.Question(this, GuiStrings.HelpMeDetachedTlogAvailable, MessageBoxButtons.YesNoCancel);

            if (result == DialogResult.Cancel)
            {
                //cancel
                return;
            }
            else if (result == DialogResult.Yes)
            {
                MetroMessage.Info(this, GuiStrings.AddDetached);
                SelectOption(true);
                return;
            }

            //no TLOG available
            MetroMessage.Warning(this, GuiStrings.NoTlogWarning, MessageBoxButtons.OK);
            // This is reached only when the log is truncated and no backup or detached log exists.
            SelectOption(false);
            return;

        }

        /// <summary>
        /// Set the AdditionalSourcesAvailable property on the model
        /// </summary>
        /// <param name="additionalSourcesAvailable"></param>
        private void SelectOption(bool additionalSourcesAvailable)
        {
            // This is set before GoNext so the following step reads the chosen value.
            Model.AdditionalSourcesAvailable = additionalSourcesAvailable;
            Model.GoNext();
        }
    }
}
