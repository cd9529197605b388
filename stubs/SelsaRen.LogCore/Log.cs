// Stand-in for the log engine's core types (SelsaRen.Log): the live database, offline databases
// read from backups or detached files, configuration and the engine's own log.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SelsaRen.Common.Db;
using SelsaRen.Engine;

namespace SelsaRen.Log
{
    public enum LogMessageLevel : uint
    {
        OFF = 0,
        ERRORS_ONLY = 1,
        COMMANDS_AND_ERRORS = 2,
        DEBUG_MESSAGES = 3,
        CASES_CONTROL = 4,
        DATA_COLLECTION_MESSAGE = 5,
        EVERYTHING = uint.MaxValue
    }

    public class LogException : EngineException
    {
        public LogException(string message) : base(message) { }
    }

    public class UnknownFileFormatException : Exception
    {
        public UnknownFileFormatException(string message) : base(message) { }
    }

    public class LoggingConfiguration
    {
        public string LogFile { get; set; }
        public LogMessageLevel Level { get; set; } = LogMessageLevel.COMMANDS_AND_ERRORS;
    }

    public class CoreConfig
    {
        internal static LoggingConfiguration Logging { get; private set; }
        internal static string IntermediateFilesPath { get; private set; }

        public static void ConfigureLogging(LoggingConfiguration config)
        {
            Logging = config;
        }

        public static void ConfigureIntermediateFilesPath(string path)
        {
            IntermediateFilesPath = path;
        }
    }

    /// <summary>
    /// The engine's own log, written where ConfigureLogging says.
    /// </summary>
    public sealed class CoreLog
    {
        private readonly object m_lock = new object();

        public void Message(LogMessageLevel level, string message)
        {
            LoggingConfiguration config = CoreConfig.Logging;
            if (config == null || string.IsNullOrEmpty(config.LogFile) || level > config.Level)
                return;
            lock (m_lock)
                File.AppendAllText(config.LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }

    public class TableName
    {
        public TableName(int id, string schemaName, string name, bool isSystemTable, bool isDropped)
        {
            Id = id;
            SchemaName = schemaName;
            Name = name;
            IsSystemTable = isSystemTable;
            IsDropped = isDropped;
        }

        public int Id { get; private set; }
        public string SchemaName { get; private set; }
        public string Name { get; private set; }
        public bool IsSystemTable { get; private set; }
        public bool IsDropped { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0}].[{1}]", SchemaName, Name);
        }
    }

    public class BackupDeviceInformation
    {
        public string physicalDeviceName;
    }

    /// <summary>
    /// A live database of the SQL Server stand-in: a folder holding its data file (*.mdf), its
    /// online transaction log (*.ldf), its backups (*.bak, *.trn) and database.ini.
    /// </summary>
    public class Database
    {
        public class ConnectionProperties
        {
            public string server;
            public bool ntAuthentication;
            public string user;
            public string password;
            public string database;
            public string application;
            public bool caseSensitive;
            public string additionalOptions;
        }

        private readonly string m_folder;

        internal Database(ConnectionProperties properties, string folder)
        {
            Properties = properties;
            m_folder = folder;
        }

        public ConnectionProperties Properties { get; private set; }
        public string ServerInstanceName { get { return Properties.server; } }
        public string ServerNetBiosName { get { return Properties.server.Split('\\')[0]; } }

        public bool IsServerLocal
        {
            get { return new SelsaRen.Engine.Communication.SqlServerName(ServerInstanceName, ServerNetBiosName).IsLocalServer; }
        }

        public DatabaseRecoveryMode DatabaseRecoveryModel
        {
            get
            {
                string mode;
                return SqlServerInstance.ReadSettings(Path.Combine(m_folder, "database.ini")).TryGetValue("recovery", out mode)
                    ? (DatabaseRecoveryMode)Enum.Parse(typeof(DatabaseRecoveryMode), mode, true) : DatabaseRecoveryMode.Unknown;
            }
        }

        public IEnumerable<string> TransactionLogs { get { return Directory.GetFiles(m_folder, "*.ldf"); } }

        public ReadOnlyCollection<BackupDeviceInformation> DatabaseBackupDevicesInformation { get { return Devices("*.bak"); } }

        public ReadOnlyCollection<BackupDeviceInformation> TransactionLogBackupDevicesInformation { get { return Devices("*.trn"); } }

        public IEnumerable<TableName> UserTableNames
        {
            get { return DataFile.Tables.Where(t => !t.IsSystemTable && !t.IsDropped).Select(t => new TableName(t.Id, t.SchemaName, t.Name, false, false)).ToList(); }
        }

        internal StoredFile DataFile
        {
            get
            {
                string file = Directory.GetFiles(m_folder, "*.mdf").FirstOrDefault();
                if (file == null)
                    throw new LogException(string.Format("Database {0} has no data file.", Properties.database));
                return StoredFile.Read(file);
            }
        }

        private ReadOnlyCollection<BackupDeviceInformation> Devices(string pattern)
        {
            return Directory.GetFiles(m_folder, pattern).Select(f => new BackupDeviceInformation { physicalDeviceName = f }).ToList().AsReadOnly();
        }
    }

    /// <summary>
    /// A database read from a full backup set or a detached data file.
    /// </summary>
    public class OfflineDatabase
    {
        internal OfflineDatabase(string name, StoredContent content)
        {
            Name = name;
            Content = content;
        }

        public string Name { get; private set; }
        public IEnumerable<ITable> Tables { get { return Content.Tables.Where(t => !t.IsDropped); } }
        internal StoredContent Content { get; private set; }
    }
}

namespace SelsaRen.Log
{
    public enum EngineJob
    {
        LOGHTMLEXPORT
    }

    /// <summary>
    /// The host's progress callbacks for long engine jobs; the stand-in logs them.
    /// </summary>
    public class UserInterface
    {
        public virtual void StartingJob(EngineJob job, int steps)
        {
            SelsaRen.Common.Logging.Logger.Info("Starting {0} ({1} steps)", job, steps);
        }

        public virtual void FinishedJob(EngineJob job)
        {
            SelsaRen.Common.Logging.Logger.Info("Finished {0}", job);
        }
    }
}
