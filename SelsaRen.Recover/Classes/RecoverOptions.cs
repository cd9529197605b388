using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using SelsaRen.Common.Db;
using SelsaRen.Common.Editor;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Common.UI;
using SelsaRen.Common.UI.Controls;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Recover.Classes
{
    #region Recover editor options
    /// <summary>
    /// XML-serialized settings. XmlSerializer needs the public parameterless constructor and public
    /// read/write properties, so keep both when adding a setting.
    /// </summary>
    [Serializable]
    public class RecoverOptions : IEditorOptions, IThemeOptions, INotifyPropertyChanged
    {
        private static string s_optionsFileName;
        private string m_defaultOutputPath;

        #region Constructors

        /// <summary>
        /// Starts from defaults, then overwrites every copied value. The source must not be null.
        /// </summary>
        public RecoverOptions(RecoverOptions options) : this()
        {
            // Runs after SetDefaults, so the target's LastUsedSession already exists when CopyTo
            // fills it.
            options.CopyTo(this);
        }

        /// <summary>
        /// The file must exist and be readable: opening it is outside the try, so that failure
        /// reaches the caller. Only a parse failure is replaced by defaults.
        /// </summary>
        public RecoverOptions(string fileName):this()
        {
            CreateFromFile(fileName).CopyTo(this);
        }

        /// <summary>
        /// Defaults are set first, so any element missing from the XML keeps its default value.
        /// </summary>
        public RecoverOptions()
        {
            SetDefaults();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns the file's settings, or defaults if the XML cannot be parsed. The stored
        /// password is decrypted before returning.
        /// </summary>
        private static RecoverOptions CreateFromFile(string fileName)
        {
            StreamReader reader = new StreamReader(fileName);
            RecoverOptions options = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(RecoverOptions));
                options = (RecoverOptions)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                options = new RecoverOptions();
            }
            finally
            {
                reader.Close();
            }

            // Also runs on the defaults object when parsing failed.
            if (options.LastUsedSession.StoreEncryptedPassword)
            {
                options.LastUsedSession.Password = Crypto.Decrypt(options.LastUsedSession.Password);
            }

            return options;
        }

        /// <summary>
        /// The target must be non-null and must already hold a LastUsedSession, which every
        /// constructor ensures.
        /// </summary>
        public void CopyTo(RecoverOptions options)
        {
            if(options == null)
            {
                throw new ArgumentException("Invalid parameter type", "options");
            }
            options.DefaultOutputPath = DefaultOutputPath;
            options.IntermediaryDir = IntermediaryDir;
            options.CurrentEditorType = CurrentEditorType;
            options.LastBackupPath = LastBackupPath;
            options.OtherEditorArguments = OtherEditorArguments;
            options.OtherEditorString = OtherEditorString;
            // The session is filled through Clone on the target's own instance rather than by
            // assigning the reference.
            options.LastUsedSession.Clone(LastUsedSession);
            options.OutputScriptPath = OutputScriptPath;
            options.OutputBlobScriptPath = OutputBlobScriptPath;
            options.LoadAddtionalSources = LoadAddtionalSources;
            options.Theme = Theme;
        }

        #endregion

        #region IEditorOptions implementation

        /// <summary>
        /// DefaultOutputPath must be set before the three paths that read it. Each read goes
        /// through the getter, which may create the folder. Example: Personal folder
        /// "&lt;Documents&gt;" gives "&lt;Documents&gt;\SelsaRen\DrasaNia".
        /// </summary>
        public void SetDefaults()
        {
            Theme = Theming.GetDefaultTheme();
            DefaultOutputPath = string.Format("{0}\\SelsaRen\\DrasaNia",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            LastUsedSession = new CurrentSession();
            CurrentEditorType = EditorType.BuiltIn;
            IntermediaryDir = RecoverCommon.DrasaNiaAppDataFolder;
            LastBackupPath = DefaultOutputPath;
            OtherEditorString = AxEditors.DefaultOtherEditorString;
            OtherEditorArguments = AxEditors.DefaultOtherEditorArgsString;
            OutputScriptPath = DefaultOutputPath;
            OutputBlobScriptPath = DefaultOutputPath;
            LoadAddtionalSources = true;
        }

        #endregion

        #region IThemeOptions implementation

        public string Theme { get; set; }

        #endregion

        #region Options file

        /// <summary>
        /// Path to the application's options file.
        /// </summary>
        public static string OptionsFileName
        {
            // Built on first use and cached for the rest of the process.
            get
            {
                if (s_optionsFileName == null)
                {
                    s_optionsFileName = RecoverCommon.DrasaNiaAppDataFolder + "\\Options.xml";
                }
                return s_optionsFileName;
            }
        }

        #endregion

        #region Intermediary folder

        /// <summary>
        /// Creates the configured intermediary folder if it is missing
        /// </summary>
        internal string CreateIntermediaryDir()
        {
            // Callers should use the returned path, because IntermediaryDir is not updated on
            // fallback.
            return CreateIntermediaryDir(IntermediaryDir);
        }

        /// <summary>
        /// Creates the given intermediary folder if it is missing, falling back to the application data folder
        /// </summary>
        internal string CreateIntermediaryDir(string intermediaryDir)
        {
            // Null or empty falls back to the application data folder. This ends only if that
            // folder path is non-empty.
            if (string.IsNullOrEmpty(intermediaryDir))
            {
                return CreateIntermediaryDir(RecoverCommon.DrasaNiaAppDataFolder);
            }

            try
            {
                if (!Directory.Exists(intermediaryDir))
                {
                    Directory.CreateDirectory(intermediaryDir);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // If the folder cannot be created, the current directory is used instead.
                return Environment.CurrentDirectory;
            }

            return intermediaryDir;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Type of the assigned editor
        /// </summary>
        public EditorType CurrentEditorType { get; set; }

        /// <summary>
        /// Gets or sets default export path
        /// </summary>
        public string DefaultOutputPath
        {
            // Reading creates the folder if it is missing. If creation fails, the current
            // directory is returned, but the stored value is kept.
            get
            {
                // If missing, recreate the folder
                string defaultOutputPath = m_defaultOutputPath;
                if(!string.IsNullOrEmpty(defaultOutputPath))
                {
                    try
                    {
                        if(!Directory.Exists(m_defaultOutputPath))
                        {
                            Directory.CreateDirectory(m_defaultOutputPath);    
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        defaultOutputPath = Environment.CurrentDirectory;
                    }
                }
                else
                {
                    defaultOutputPath = m_defaultOutputPath;
                }

                return defaultOutputPath;
            }
            // No check or folder creation here; that happens on the next read.
            set { m_defaultOutputPath = value; }
        }

        /// <summary>
        /// Dir path to the selected intermediary database dir
        /// </summary>
       public string IntermediaryDir { get; set; }

        /// <summary>
        /// The last backup path used
        /// </summary>
        public string LastBackupPath { get; set; }

        /// <summary>
        /// Holds the information about the last used session
        /// </summary>
        public CurrentSession LastUsedSession { get; set; }

        /// <summary>
        /// Gets or sets whether or not to load other database sources for Find
        /// </summary>
        public bool LoadAddtionalSources { get; set; }

        /// <summary>
        /// The last string that should be used for an other editor arguments param
        /// </summary>
        public string OtherEditorArguments { get; set; }
        
        /// <summary>
        /// The last string that should be used for an other editor
        /// </summary>
        public string OtherEditorString { get; set; }

        /// <summary>
        /// Last output for the query/script containing LOB operations
        /// </summary>
        public string OutputBlobScriptPath { get; set; }

        /// <summary>
        /// Last output for the script/query
        /// </summary>
        public string OutputScriptPath { get; set; }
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
    #endregion
}
