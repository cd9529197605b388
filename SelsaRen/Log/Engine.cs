using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelsaRen.Log
{
	/// <summary>
	/// Provides a convenient access the main engine components.
	/// </summary>
	public static class Engine
	{
		#region Public methods

		/// <summary>
		/// Initialize the engine. 
		/// </summary>
		public static void Initialize()
		{
			// Initialize all the entities and assemblies used during any application's life
			CoreEngineer.Initialize();
		}

		/// <summary>
		/// Creates a new BackupSource object for a set of backup files
		/// </summary>
		/// <param name="backupFiles"></param>
		/// <returns></returns>
		public static SelsaRen.Engine.IBackupSource CreateBackupSource(IEnumerable<string> backupFiles)
		{
			// The file list goes to the engine as given; an empty or null sequence is not checked
			// here.
			return CoreEngineer.CreateBackupSource(backupFiles);
		}

		/// <summary>
		/// Creates a new BackupSource object for a single backup file
		/// </summary>
		/// <param name="backupFile"></param>
		/// <returns></returns>
		public static SelsaRen.Engine.IBackupSource CreateBackupSource(string backupFile)
		{
			// A single file is wrapped in a one-item read-only list so both overloads reach the
			// engine the same way.
			return CoreEngineer.CreateBackupSource(new string[] { backupFile }.ToList().AsReadOnly());
		}

		/// <summary>
		/// Tries releasing all memory from unused log files and log file sets
		/// </summary>
		public static void ReleaseMemory()
		{
			// Only memory held for unused log files and log file sets is meant to be released;
			// objects still in use are not affected.
			CoreEngineer.ReleaseMemory();
		}


		/// <summary>
		/// Creates a new IDatabase object
		/// </summary>
		/// <param name="connectionProperties">Connection properties used for connecting to the database.</param>
		/// <param name="silent">Whether silent mode is on or off.</param>
		/// <returns>New database object</returns>
		public static Database CreateDatabase(Database.ConnectionProperties connectionProperties, bool silent = false)
		{
			// Silent defaults to false, so callers that omit it get the non-silent mode.
			return CoreEngineer.CreateDatabase(connectionProperties, silent);
		}

		/// <summary>
		/// Create new instance of RecoveryWizard class.
		/// </summary>
		/// <param name="db">Execution environment</param>
		/// <returns>RecoveryWizard object</returns>
		public static Recover.RecoveryWizard CreateRecoveryWizard(Database db)
		{
			// The only factory here that builds its object directly rather than through
			// CoreEngineer.
			return new Recover.RecoveryWizard(db);
		}

		/// <summary>
		/// Creates a new instance of the OfflineDatabase class. 
		/// </summary>
		/// <param name="sources"></param>
		/// <returns>OfflineDatabase object.</returns>
		public static OfflineDatabase CreateOfflineDatabase(ReadOnlyCollection<SelsaRen.Engine.SourceProperties> sources)
		{
			return CoreEngineer.CreateOfflineDatabase(sources);
		}

		/// <summary>
		/// Creates a new instance of the OfflineDatabase class.
		/// </summary>
		/// <param name="db">Database object.</param>
		/// <param name="sources">Data sources.</param>
		/// <returns>New OfflineDatabase object.</returns>
		public static OfflineDatabase CreateOfflineDatabase(Database db, ReadOnlyCollection<SelsaRen.Engine.SourceProperties> sources)
		{
			return CoreEngineer.CreateOfflineDatabase(db, sources);
		}

		/// <summary>
		/// Creates a new instance of the OfflineDatabase class.
		/// </summary>
		/// <param name="db">Database object.</param>
		/// <param name="backups">Backups.</param>
		/// <returns>New OfflineDatabase object.</returns>
		public static OfflineDatabase CreateOfflineDatabase(Database db, ReadOnlyCollection<SelsaRen.Engine.IBackup> backups)
		{
			return CoreEngineer.CreateOfflineDatabase(db, backups);
		}

		/// <summary>
		/// Creates a new instance of the OfflineDatabase class.
		/// </summary>
		/// <param name="backups"></param>
		/// <returns>OfflineDatabase object.</returns>
		public static OfflineDatabase CreateOfflineDatabase(IEnumerable<SelsaRen.Engine.IBackup> backups)
		{
			return CoreEngineer.CreateOfflineDatabase(backups);
		}

		/// <summary>
		/// Creates a new instance of the OfflineDatabase class.
		/// </summary>
		/// <param name="backup">Database object.</param>
		/// <returns>New OfflineDatabase object.</returns>
		public static OfflineDatabase CreateOfflineDatabase(SelsaRen.Engine.IBackup backup)
		{
			// Wraps the single backup in a one-item read-only list so it uses the same engine call
			// as the sequence overload.
			return CoreEngineer.CreateOfflineDatabase(new SelsaRen.Engine.IBackup[] { backup }.ToList().AsReadOnly());
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the engine version.
		/// </summary>
		public static string Version
		{
			get { return CoreEngineer.Version; }
		}

		/// <summary>
		/// Gets or sets user interface object.
		/// </summary>
		public static UserInterface UserInterfaceObject
		{
			get { return CoreEngineer.UserInterfaceObject; }
			// Stored on CoreEngineer, so the setting is shared process-wide, not per caller.
			set { CoreEngineer.UserInterfaceObject = value; }
		}

		#endregion
	}
}
