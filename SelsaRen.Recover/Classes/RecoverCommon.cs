/*
 * Shared static helpers for the recovery GUI. They cover options kept in an XML file, per-user
 * data and log folders, UAC elevation checks and an elevated restart, and a registry lookup of a
 * SQL Server instance's backup folder. They also open short-lived connections to test a server's
 * version or Azure status, create the log database and gate recovery on activation. RootOptions
 * and the evaluation list are process-wide state shared by every caller; RootOptions loads on
 * first read, and SaveOptions writes whatever RootOptions currently holds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using SelsaRen.Common.Db;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;
using SelsaRen.Log;

namespace SelsaRen.Recover.Classes
{
    public static class RecoverCommon
    {
        /// <summary>
        /// Prefix placed before the recovery type when the GUI relaunches itself elevated, as in
        /// /uac:DataDrop.
        /// </summary>
        public const string UAC_ARGUMENT = "/uac:";
        private const string REGKEY_SQL_ENTRY_INSTANCE_NAMES = @"SOFTWARE\\Microsoft\\Microsoft SQL Server\\Instance Names\\SQL";
        private const string REGKEY_SQL_SERVER = @"SOFTWARE\\Microsoft\\Microsoft SQL Server";
        private const string REGKEY_SQL_SERVER_INSTANCE_MSSQLSERVER = @"SOFTWARE\\Microsoft\\Microsoft SQL Server\\{0}\\MSSQLServer";
        /// <summary>
        /// Server instance names whose evaluation notice was accepted during this process.
        /// ShowEvaluation consults it so it does not show the notice again while the activation
        /// manager stays runnable.
        /// </summary>
        private static System.Collections.ArrayList s_serverInstancesUnderEvaluation = new System.Collections.ArrayList();
        private static string s_drasaNiaAppDataFolder;
        private static RecoverOptions s_options;

        #region Properties

        // this property is controlling if when user started the existing SqlRecoverProject in the GUI
        // backup structure has to be used or this property is explicitly set to false
        public static bool ResetBackupLocation { get; set; }

        /// <summary>
        /// The first read triggers LoadOptions, so the options file is read once unless LoadOptions
        /// is called again directly.
        /// </summary>
        public static RecoverOptions RootOptions
        {
            get
            {
                if (s_options == null)
                {
                    LoadOptions();
                }

                return s_options;
            }
        }

        internal static string DrasaNiaAppDataFolder
        {
            get
            {
                // Built once from the local application data folder and then cached;
                // DrasaNiaLogFolder appends \LOG to it.
                if (String.IsNullOrEmpty(s_drasaNiaAppDataFolder))
                {
                    s_drasaNiaAppDataFolder = String.Format(@"{0}\SelsaRen\DrasaNia", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                }

                return s_drasaNiaAppDataFolder;
            }
        }

        internal static string DrasaNiaLogFolder
        {
            get
            {
                return DrasaNiaAppDataFolder + @"\LOG";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when all three hold: the server is local, the OS major version is 6 or
        /// above, and the process is not in the Administrators role. A remote server never needs
        /// local elevation.
        /// </summary>
        public static bool ElevationNeeded(bool isServerLocal)
        {
            // Only applicable for local computers
            if (!isServerLocal)
            {
                return false;
            }

            OperatingSystem os = Environment.OSVersion;

            // Only applicable for Vista and higher
            if (os.Version.Major < 6)
            {
                return false;
            }

            WindowsIdentity curPrinc = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(curPrinc);
            // Check if already runs elevated
            return !principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Keeps the Item of every entry whose Selected flag is set, in input order. A null
        /// collection returns null, while an empty one returns an empty list.
        /// </summary>
        public static List<TListItem> ExtractSelectedItems<TListItem>(
            IEnumerable<SelectedItem<TListItem>> collection
            )
        {
            if (collection == null)
            {
                return null;
            }

            List<TListItem> res = new List<TListItem>();

            foreach (SelectedItem<TListItem> item in collection)
            {
                if (item.Selected)
                {
                    res.Add(item.Item);
                }
            }
            return res;
        }

        /// <summary>
        /// Maps an instance name to its BackupDirectory registry value through three lookups: the
        /// installed-instance list, the Instance Names\SQL mapping to an instance key, and that
        /// key's MSSQLServer subkey. Any exception, such as a missing key, leaves c:\ as the
        /// result.
        /// </summary>
        public static string GetSqlInstanceBackupFolder(string instanceName)
        {
            string result = @"c:\";
            try
            {
                bool found = false;
                // Only a two-part name is reduced, so HOST\SQLEXPRESS becomes SQLEXPRESS. A bare
                // name stays as it is, and a name with more backslashes is compared whole.
                string[] nameParts = instanceName.Split(new[] { '\\' });
                if (nameParts.Length == 2)
                {
                    instanceName = nameParts[1];
                }

                // The 64-bit registry view is opened explicitly, so a 32-bit process still reads
                // the 64-bit SQL Server keys.
                RegistryKey currentKey = RegistryKey.OpenBaseKey(
                    Microsoft.Win32.RegistryHive.LocalMachine,
                    Microsoft.Win32.RegistryView.Registry64
                    );

                foreach (string instName in (string[])currentKey.OpenSubKey(REGKEY_SQL_SERVER).GetValue("InstalledInstances"))
                {
                    // Names are compared trimmed and case-insensitively, and the registry's
                    // spelling is kept for the next lookup.
                    if (instName.ToUpperInvariant().Trim() == instanceName.ToUpperInvariant().Trim())
                    {
                        found = true;
                        instanceName = instName;
                        break;
                    }
                }


                if (!found)
                {
                    // A name not found among the installed instances falls back to the default
                    // instance name.
                    instanceName = "MSSQLSERVER";
                }

                string instanceKey = (string)currentKey.OpenSubKey(REGKEY_SQL_ENTRY_INSTANCE_NAMES).GetValue(instanceName);

                // An empty instance key returns c:\ without reading the backup folder.
                if (instanceKey.Length == 0)
                {
                    return result;
                }

                result = (string)currentKey.OpenSubKey(String.Format(CultureInfo.InvariantCulture, REGKEY_SQL_SERVER_INSTANCE_MSSQLSERVER, instanceKey)).GetValue("BackupDirectory");
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Probes write access by creating or truncating the file, writing one line and deleting
        /// it. Only UnauthorizedAccessException maps to false; other errors, such as a missing
        /// directory, propagate after the delete attempt. The path must name a file whose content
        /// may be lost, because an existing file is overwritten and then removed.
        /// </summary>
        public static bool HasWritePermissions(string fileName)
        {
            try
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (TextWriter textWriter = new StreamWriter(fileStream))
                    {
                        textWriter.WriteLine("test");
                    }
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            finally
            {
                // The delete runs on success and on failure, and its own access or IO errors are
                // ignored so they cannot replace the result.
                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch (UnauthorizedAccessException)
                { }
                catch (IOException)
                { }
            }
        }

        /// <summary>
        /// Opens a connection for this check alone. A connection or query error is logged and
        /// reported as false, and the connection is closed in every case. For example, a DBVersion
        /// of 90 or 100 passes, while 80 does not.
        /// </summary>
        public static bool IsDatabaseVersion90OrMore(IDatabaseInfo info)
        {
            SelsaRen.Common.Db.Database database = new SelsaRen.Common.Db.Database(new CurrentSession(info));
            try
            {
                database.Connect();
                return database.DBVersion >= 90;
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
            }
            finally
            {
                database.CloseConnection();
            }
            return false;
        }

        /// <summary>
        /// Follows the same connect, check and close steps as IsDatabaseVersion90OrMore, and
        /// returns false when the connection fails.
        /// </summary>
        public static bool IsSqlAzure(IDatabaseInfo info)
        {
            SelsaRen.Common.Db.Database database = new SelsaRen.Common.Db.Database(new CurrentSession(info));
            try
            {
                database.Connect();
                return database.IsSQLAzure;
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
            }
            finally
            {
                database.CloseConnection();
            }
            return false;
        }

        /// <summary>
        /// Reads the options file if it exists. A missing file or any load error leaves a default
        /// RecoverOptions, so s_options is never null after this call.
        /// </summary>
        public static void LoadOptions()
        {
            bool optionLoaded = false;
            try
            {
                if (System.IO.File.Exists(RecoverOptions.OptionsFileName))
                {
                    s_options = new RecoverOptions(RecoverOptions.OptionsFileName);
                    optionLoaded = true;
                }
            }
            catch (Exception exc) { Logger.Exception(exc); }

            if (!optionLoaded)
                s_options = new RecoverOptions();
        }

        /// <summary>
        /// The runas verb with UseShellExecute makes Windows show the elevation prompt for a new
        /// copy of this executable, while the current process keeps running. Returns false when
        /// Process.Start throws, which includes the user declining the prompt. A null recovery type
        /// gives the bare /uac: argument.
        /// </summary>
        public static bool RestartGuiElevated(RecoverType? recoverType)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = Application.ExecutablePath;
            startInfo.Arguments = UAC_ARGUMENT + (recoverType.HasValue ? recoverType.ToString() : "");
            startInfo.Verb = "runas";

            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When StoreEncryptedPassword is set, the password is encrypted in place only for
        /// serialization; the finally block restores the plain value, so the in-memory session is
        /// unchanged afterwards. Only IOException is caught while writing; any other exception
        /// still propagates, after the password is restored.
        /// </summary>
        public static void SaveOptions()
        {
            string savedPassword = RootOptions.LastUsedSession.Password;
            if (RootOptions.LastUsedSession.StoreEncryptedPassword)
            {
                RootOptions.LastUsedSession.Password = Crypto.Encrypt(RootOptions.LastUsedSession.Password);
            }

            // Ensure that the directory exists
            string dir = Path.GetDirectoryName(RecoverOptions.OptionsFileName);
            // Creates the options folder on the first save, because StreamWriter does not create
            // missing directories.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(RecoverOptions.OptionsFileName);
                XmlSerializer serializer = new XmlSerializer(typeof(RecoverOptions));
                serializer.Serialize(sw, RootOptions);
            }
            catch (IOException exc)
            {
                Logger.Exception(exc);
            }
            finally
            {
                if (sw != null)
                {
                    try
                    {
                        sw.Close();
                    }
                    catch (Exception exc)
                    {
                        Logger.Exception(exc);
                    }
                }
                RootOptions.LastUsedSession.Password = savedPassword;
            }
        }

        /// <summary>
        /// Only the literal (local), in any letter case, is replaced with this machine's name; null
        /// and every other value pass through unchanged.
        /// </summary>
        internal static string ConfigureServerName(string server)
        {
            if (server != null
                && server.ToLower() == "(local)")
            {
                return Environment.MachineName;
            }
            else
            {
                return server;
            }
        }

        /// <summary>
        /// Creates the intermediary directory through the options and points CoreConfig at it
        /// before the engine database is created, so the path is already set at creation.
        /// </summary>
        internal static SelsaRen.Log.Database CreateDatabase(IDatabaseInfo dbInfo, bool caseSensitive = true)
        {
            string intermediateDir = RootOptions.CreateIntermediaryDir();

            SelsaRen.Log.Database.ConnectionProperties conProperties = new SelsaRen.Log.Database.ConnectionProperties();
            conProperties.server = ConfigureServerName(dbInfo.ServerName);
            conProperties.ntAuthentication = dbInfo.TrustedConnection;
            conProperties.user = dbInfo.Login;
            conProperties.password = dbInfo.Password;
            conProperties.database = dbInfo.DatabaseName;
            conProperties.application = "SelsaRen Recover";
            conProperties.caseSensitive = caseSensitive;

            CoreConfig.ConfigureIntermediateFilesPath(intermediateDir);
            return SelsaRen.Log.Engine.CreateDatabase(conProperties, false);
        }

        /// <summary>
        /// A null database passes a null server name to the activation manager.
        /// </summary>
        internal static Engine.EngineActivationManager GetActivationManager(SelsaRen.Log.Database database = null)
        {
            return Engine.EngineActivationManager.CreateRecoverActivationManager(
                database != null ? new Engine.Communication.SqlServerName(database.ServerInstanceName, database.ServerNetBiosName) : null
                );
        }

        /// <summary>
        /// Returns true when recovery may proceed, and sets project.IsTrial. A registered, runnable
        /// activation returns true at once as non-trial. Otherwise the project is a trial, and the
        /// notice dialog is shown unless this instance was already accepted in this process and the
        /// manager is runnable; accepting the notice records the instance. Any exception is logged
        /// and shown, marks the project as a trial and returns false.
        /// </summary>
        internal static bool ShowEvaluation(Form owner, RecoverProject project)
        {
            SelsaRen.Log.Database database = project.Database;
            try
            {
                Engine.EngineActivationManager manager = GetActivationManager(database);

                project.IsTrial = false;

                // Check if activation is valid
                if (manager.IsRunnable
                    && manager.State == SelsaRen.Activation.ActivationState.Registered)
                {
                    return true;
                }

                bool showEvaluation = true;
                project.IsTrial = true;

                string serverInstanceName = "Local";
                if (database != null)
                {
                    serverInstanceName = database.ServerInstanceName;
                }

                if (s_serverInstancesUnderEvaluation.IndexOf(serverInstanceName) == -1)
                {
                    showEvaluation = true;
                }
                else if (!manager.IsRunnable)
                {
                    showEvaluation = true;
                }
                else
                {
                    showEvaluation = false;
                }

                if (!showEvaluation)
                {
                    return true;
                }

                DialogResult evalRes = SelsaRen.Activation.UI.ActivationNoticeForm.CheckActivation(owner, manager, null, serverInstanceName);
                // Activation may complete inside the dialog, and then the project stops being a
                // trial before the dialog result is checked.
                if (manager.IsRunnable && manager.State == SelsaRen.Activation.ActivationState.Registered)
                {
                    project.IsTrial = false;
                }

                if (DialogResult.OK != evalRes)
                {
                    return false;
                }

                s_serverInstancesUnderEvaluation.Add(serverInstanceName);
                return true;
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                SelsaRen.Common.UI.Forms.MetroMessage.Exception(owner, exc);
                project.IsTrial = true;
                return false;
            }
        }
        #endregion
    }
}
