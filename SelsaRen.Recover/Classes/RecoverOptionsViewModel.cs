/*
 * Gives a bindable view over a working copy of the application's root options. The constructor
 * fills Options through Reload, and the two wrapper properties read and write that copy directly,
 * raising PropertyChanged under their own names.
 */
using System.ComponentModel;

namespace SelsaRen.Recover.Classes
{
    public class RecoverOptionsViewModel : INotifyPropertyChanged
    {    
        public RecoverOptionsViewModel()
        {
            Reload();
        }

        public void Reload()
        {
            // The copy constructor runs SetDefaults and then CopyTo, so edits made here change
            // only this copy and not RecoverCommon.RootOptions.
            Options = new RecoverOptions(RecoverCommon.RootOptions);    
        }

        #region Recover editor options

        public bool LoadAddtionalSources
        {
            get
            {
                return Options.LoadAddtionalSources;
            }
            set
            {
                Options.LoadAddtionalSources = value;
                OnPropertyChanged("LoadAddtionalSources");
            }
        }

        /// <summary>
        /// Editor options
        /// </summary>
        public RecoverOptions Options { get; private set; }

        /// <summary>
        /// Intermediary folder
        /// </summary>
        public string IntermediaryFolder
        {
            get { return Options.IntermediaryDir; }
            set
            {
                Options.IntermediaryDir = value;
                // The event carries the view model's property name, IntermediaryFolder, not the
                // underlying IntermediaryDir.
                OnPropertyChanged("IntermediaryFolder");
            }
        }
        #endregion

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
