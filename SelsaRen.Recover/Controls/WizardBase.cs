/*
 * Base class of the wizard pages: InitializeModel stores the shared model and then calls
 * Initialize, so a page's Initialize can already read Model. Pages override HeaderText,
 * ValidateAndSaveData and Initialize, whose defaults are empty text, always valid and nothing.
 */
using System.Windows.Forms;
using SelsaRen.Recover.Classes;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// A page of the wizard.
    /// </summary>
    public class WizardBase : UserControl
    {
        public WizardModel Model { get; private set; }

        public virtual string HeaderText { get { return string.Empty; } }

        public virtual bool ShowNext { get { return true; } }

        public void InitializeModel(WizardModel model)
        {
            Model = model;
            Initialize();
        }

        public virtual bool ValidateAndSaveData()
        {
            return true;
        }

        protected virtual void Initialize()
        {
        }
    }
}
