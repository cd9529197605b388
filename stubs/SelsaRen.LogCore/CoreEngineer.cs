// Stand-in for the native log engine's entry point CoreEngineer. The real core is a mixed-mode
// Windows assembly; this one works on the SQL Server stand-in's files described in README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using SelsaRen.Common.Db;
using SelsaRen.Common.Logging;
using SelsaRen.Engine;
using SelsaRen.Log;

namespace SelsaRen
{
    public static class CoreEngineer
    {
        private static readonly CoreLog s_log = new CoreLog();

        public static string Version => typeof(CoreEngineer).Assembly.GetName().Version.ToString();

        public static CoreLog Log => s_log;

        public static UserInterface UserInterfaceObject { get; set; }

        public static void Initialize()
        {
            Logger.Info("Log engine {0} initialized, SQL Server instances in {1}", Version, SqlServerInstance.Root);
        }

        /// <summary>
        /// Forgets the files read so far; they are read again when next used.
        /// </summary>
        public static void ReleaseMemory()
        {
            StoredFile.ReleaseMemory();
        }

        public static SelsaRen.Log.Database CreateDatabase(SelsaRen.Log.Database.ConnectionProperties properties, bool silent)
        {
            try
            {
                SqlServerInstance instance = SqlServerInstance.Find(properties.server);
                instance.Login(properties.ntAuthentication, properties.user, properties.password);
                return new SelsaRen.Log.Database(properties, instance.DatabaseFolder(properties.database));
            }
            catch (DatabaseException e)
            {
                if (!silent)
                    Logger.Error(e.Message);
                throw new LogException(e.Message);
            }
        }

        public static CoreRecoveryWizard CreateRecoveryWizard(SelsaRen.Log.Database database)
        {
            return new CoreRecoveryWizard(database);
        }

        public static IBackupSource CreateBackupSource(IEnumerable<string> backupFiles)
        {
            var source = new BackupSource();
            foreach (string file in backupFiles)
                source.AddRange(StoredFile.Read(file).BackupSets);
            return source;
        }

        /// <summary>
        /// From the newest full backup set among the sources' selected sets, or from a detached
        /// data file.
        /// </summary>
        public static OfflineDatabase CreateOfflineDatabase(ReadOnlyCollection<SourceProperties> sources)
        {
            var backups = new List<IBackup>();
            foreach (SourceProperties source in sources)
            {
                StoredFile file = StoredFile.Read(source.FileName);
                if (file.BackupSets.Count == 0 && file.Tables.Count > 0)
                    return new OfflineDatabase(System.IO.Path.GetFileNameWithoutExtension(source.FileName), file);
                backups.AddRange(file.BackupSets.Where(s => source.BackupSetPositions.Count == 0 || source.BackupSetPositions.Contains(s.Position)));
            }
            return CreateOfflineDatabase(backups);
        }

        public static OfflineDatabase CreateOfflineDatabase(SelsaRen.Log.Database database, ReadOnlyCollection<SourceProperties> sources)
        {
            OfflineDatabase offline = CreateOfflineDatabase(sources);
            return new OfflineDatabase(database.Properties.database, offline.Content);
        }

        public static OfflineDatabase CreateOfflineDatabase(SelsaRen.Log.Database database, ReadOnlyCollection<IBackup> backups)
        {
            OfflineDatabase offline = CreateOfflineDatabase(backups);
            return new OfflineDatabase(database.Properties.database, offline.Content);
        }

        public static OfflineDatabase CreateOfflineDatabase(IEnumerable<IBackup> backups)
        {
            BackupSet full = backups.OfType<BackupSet>().Where(b => b.Type == BackupType.Database).OrderBy(b => b.EndDate).LastOrDefault();
            if (full == null)
                throw new LogException("No full database backup set was found.");
            return new OfflineDatabase(full.DatabaseName, full);
        }

        /// <summary>
        /// Handle duplication inside SQL Server's process needs Windows; the stand-in finds the
        /// process and reports it. Returns 0 on success, -1 when no such process runs.
        /// </summary>
        public static int RunHandleDuplicator(string processId)
        {
            int pid;
            if (!int.TryParse(processId, out pid))
            {
                Logger.Error("Invalid process id '{0}'", processId);
                return -1;
            }
            try
            {
                using (Process process = Process.GetProcessById(pid))
                    Logger.Info("Duplicating handles of process {0} ({1})", process.ProcessName, pid);
                return 0;
            }
            catch (ArgumentException)
            {
                Logger.Error("Process {0} is not running", pid);
                return -1;
            }
        }
    }
}
