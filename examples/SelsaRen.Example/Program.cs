using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SelsaRen.Engine;
using SelsaRen.Log;
using SelsaRen.Recover;
using SelsaRen.Recover.Exports;

namespace SelsaRen.Example
{
    /// <summary>
    /// The library calls no program of this repository makes: the engine and its configuration,
    /// offline databases from backups, recovery from a detached data file, and the log exports.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample");
            // Each argument is optional and positional. Missing ones fall back to the Sample
            // folder beside the executable, and to recovered.sql in the current directory.
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(sample, "Shop.mdf");
            string backupFile = args.Length > 1 ? args[1] : Path.Combine(sample, "Shop.bak");
            string output = args.Length > 2 ? args[2] : "recovered.sql";
            // Only filled in when unset, so a value already in the environment wins.
            if (Environment.GetEnvironmentVariable(SelsaRen.Common.Db.SqlServerInstance.ROOT_VARIABLE) == null)
                Environment.SetEnvironmentVariable(SelsaRen.Common.Db.SqlServerInstance.ROOT_VARIABLE, Path.Combine(sample, "SqlServer"));

            SelsaRen.Log.Engine.Initialize();
            Config.ConfigureLogging(new LoggingConfiguration { LogFile = output + ".log", Level = LogMessageLevel.EVERYTHING });
            SelsaRen.Log.Engine.UserInterfaceObject = new UserInterface();
            Console.WriteLine("Log engine {0}", SelsaRen.Log.Engine.Version);

            foreach (IBackup backup in SelsaRen.Log.Engine.CreateBackupSource(backupFile))
            {
                Console.WriteLine("Backup set {0} of {1} ({2}, {3:d})", backup.Position, backup.DatabaseName, backup.Type, backup.EndDate);
                // Only full database backups are opened as offline databases.
                if (backup.Type == BackupType.Database)
                    Console.WriteLine("  offline database: {0} table(s)", SelsaRen.Log.Engine.CreateOfflineDatabase(backup).Tables.Count());
            }

            // As the GUI's evaluation check: no registered licence means evaluation.
            bool evaluation = EngineActivationManager.CreateRecoverActivationManager(null).State != SelsaRen.Activation.ActivationState.Registered;
            // Opened before recovery and closed after it. The recovered counts are read only after
            // Close.
            var visitor = new RecoverVisitor(null, Path.GetFileNameWithoutExtension(dataFile), output, evaluation, false, SqlServerVersion.Sql2016);
            visitor.Open();
            var sources = new ReadOnlyCollection<SourceProperties>(new[] { new SourceProperties(SourceType.DetachedDataFile, dataFile) });
            using (RecoveryWizard wizard = SelsaRen.Log.Engine.CreateRecoveryWizard(null))
                wizard.RecoverLostData(sources, SqlServerVersion.Sql2016, visitor);
            visitor.Close();
            // The log exports always read the sample Shop.mdf, whatever data file was given.
            var shop = new ReadOnlyCollection<SourceProperties>(new[] { new SourceProperties(SourceType.DetachedDataFile, Path.Combine(sample, "Shop.mdf")) });
            // GetFullPath keeps a bare name like recovered.sql from yielding an empty directory.
            // First throws if no table is named Orders.
            LogExports.Run(SelsaRen.Log.Engine.CreateOfflineDatabase(shop).Tables.First(t => t.Name == "Orders"), Path.GetDirectoryName(Path.GetFullPath(output)), evaluation);
            SelsaRen.Log.Engine.ReleaseMemory();
            Console.WriteLine("{0} table(s) and {1} row(s) recovered into {2}", visitor.ObjectsRecovered, visitor.RowsRecovered, output);
            // Always 0; failures surface as exceptions instead.
            return 0;
        }
    }
}
