/*
 * Fixed English texts for the program's windows, messages and file dialogs, kept as constants.
 * Texts containing {0} are format strings for string.Format. The filter texts follow the file
 * dialog layout of description|pattern pairs, with several extensions in one pattern separated by
 * ';'.
 */
namespace SelsaRen.Recover.Properties
{
    /// <summary>
    /// The program's texts.
    /// </summary>
    internal static class GuiStrings
    {
        public const string AddBackups = "Add the transaction log backups on the next page.";
        public const string AddDetached = "Add the detached transaction log files on the next page.";
        public const string AddFile = "Add file...";
        /// <summary>
        /// Starts with '|' so it can be appended to another filter as one more "All files" pair.
        /// </summary>
        public const string AdditionalDataSourcesAllFilesFilter = "|All files (*.*)|*.*";
        /// <summary>
        /// One pair: the text shown in the dialog, then after '|' the extensions it matches.
        /// </summary>
        public const string AdditionalDatasourcesBackupFilesFilter = "Backup and transaction log files (*.bak;*.trn;*.ldf)|*.bak;*.trn;*.ldf";
        public const string AdditionalDatasourcesBakFilesOnlyFilter = "Backup files (*.bak)|*.bak";
        public const string AdditionalSourcesDataDeleteFilter = "Transaction log backups and detached logs (*.trn;*.bak;*.ldf)|*.trn;*.bak;*.ldf";
        public const string AreAdditionalDataSourcesAvailable = "Are additional data sources available?";
        public const string AzureWarning = "SQL Azure databases cannot be recovered.";
        public const string BackupCorrupted = "The backup is corrupted or cannot be read.";
        public const string BackupFile = "Backup file";
        public const string BackupTypeDatabase = "Full database backup";
        public const string BackupTypeDifferentialDatabase = "Differential database backup";
        public const string BackupTypeDifferentialFile = "Differential file backup";
        public const string BackupTypeDifferentialPartial = "Differential partial backup";
        public const string BackupTypeFile = "File backup";
        public const string BackupTypePartial = "Partial backup";
        public const string BackupTypeTransactionLog = "Transaction log backup";
        public const string BackupTypeUnknown = "Unknown backup";
        /// <summary>
        /// Formatting with "Recovery" gives "Recovery canceled"; Completed works the same way.
        /// </summary>
        public const string Canceled = "{0} canceled";
        public const string Completed = "{0} completed";
        public const string DatabaseNameErrorValidationMessage = "A database of this name already exists on the server.";
        public const string DatabaseSnapshot = "Database snapshot";
        public const string DetachedDataFile = "Detached data file";
        public const string DetachedTransactionLog = "Detached transaction log";
        public const string EmptyDatabaseWarning = "Please specify the name of the new database.";
        public const string ExtractingData = "Extracting data";
        public const string Extraction = "Extraction";
        public const string HelpMeDecide = "Help me decide";
        public const string HelpMeDecideDetail = "Use this option if you are not sure what additional data sources can be used";
        public const string HelpMeDetachedTlogAvailable = "Do you have detached transaction log files of the database?";
        public const string HelpMeOnlineTlogTruncated = "Has the online transaction log been truncated since the data was lost?";
        public const string HelpMeTlogBackupAvailable = "Do you have transaction log backups made since the data was lost?";
        /// <summary>
        /// {0} is filled with the character that is not allowed.
        /// </summary>
        public const string InvalidCharsDatabaseName = "The database name cannot contain '{0}'.";
        /// <summary>
        /// Shown by the output folder page when the folder cannot be created.
        /// </summary>
        public const string InvalidFilePathWarning = "The file path is not valid or its folder does not exist.";
        public const string NoBackupsSets = "{0} holds no backup sets.";
        public const string NoDatasourceAvailable = "No additional transaction logs";
        public const string NoDatasourceAvailableDetail = "Without transaction logs the rows still in the data file are recovered";
        public const string NoTlogWarning = "Without transaction logs only the rows still in the data file can be recovered.";
        public const string OneBackupOrLdfRequired = "Select at least one backup or transaction log file.";
        public const string OneFullBackupRequired = "Select at least one full database backup set.";
        public const string OnlineTransactionLog = "Online transaction log";
        public const string OpenFolder = "Open folder";
        public const string OverwriteFileMessage = "{0} already exists. Do you want to replace it?";
        /// <summary>
        /// {0} is followed by a literal percent sign, so formatting with 42 gives "Reading logs...
        /// 42%".
        /// </summary>
        public const string ReadingLogs = "Reading logs... {0}%";
        public const string RecoverToDBIncompatibleServerVersions = "The target server is older than the source server, so the recovered data may not fit. Do you want to go on?";
        /// <summary>
        /// Caption of the data check box on the structure/data page.
        /// </summary>
        public const string RecoverData = "Data (the rows)";
        /// <summary>
        /// Caption of the structure check box on the same page.
        /// </summary>
        public const string RecoverStructure = "Structure (CREATE TABLE)";
        public const string RecoveringData = "Recovering data";
        public const string Recovery = "Recovery";
        public const string RemoveSelectedLogs = "Do you want to remove the selected files from the list?";
        public const string ScrapingInfo = "The recovery model of this database keeps no transaction log to read: only the rows still in the data file can be recovered.";
        /// <summary>
        /// Header of the login page.
        /// </summary>
        public const string SelectDatabase = "Select the database to recover";
        /// <summary>
        /// Header of the output folder page used by BLOB recoveries.
        /// </summary>
        public const string SelectOutputFolder = "Select the folder for the BLOB files";
        /// <summary>
        /// Header of the structure/data page.
        /// </summary>
        public const string SelectStructureData = "Select what to recover";
        /// <summary>
        /// Warning shown when both structure and data are cleared.
        /// </summary>
        public const string SelectStructureOrData = "Select the structure, the data or both.";
        /// <summary>
        /// Warning shown when the Tables page is left with nothing checked.
        /// </summary>
        public const string SelectTable = "Select at least one table.";
        /// <summary>
        /// Header of the Tables page.
        /// </summary>
        public const string SelectTables = "Select the tables to recover";
        public const string SelectRecoveryAction = "Select the recovery action";
        public const string SelectedBackupWarning = "Only the selected backup sets are read.";
        public const string SeveralSourcesAvailable = "Add transaction logs";
        public const string SeveralSourcesAvailableDetail = "Use transaction log backups or detached transaction logs besides the online transaction log";
        public const string SpecifyAdditionalDataSources = "Specify the additional data sources";
        public const string SpecifyBackupSource = "Specify the backup to read";
        public const string SpecifyWhenWasTheDataLost = "Specify when the data was lost";
        /// <summary>
        /// Warning shown when the output folder box is empty or holds only spaces.
        /// </summary>
        public const string SpecifyOutputFolder = "Please specify the output folder.";
        public const string SqlFileSqlSql = "SQL files (*.sql)|*.sql";
        public const string TimeRangeFilterValidationMessage = "The start of the period must not be after its end.";
        public const string TipBodySaveScript = "The recovered data is written to a SQL script that you can check and run later.";
        public const string TipBodySaveToDatabase = "A new database is created on the server and the recovered data is written into it.";
        public const string TipHeaderSaveScript = "Save recovery script to file";
        public const string TipHeaderSaveToDatabase = "Recover to a new database";
        public const string TotalBLOBsFound = "Total BLOBs found:";
        public const string TotalRowsFound = "Total rows found:";
        public const string TrialWarning = "Evaluation: only every 10th row is recovered";
        public const string ViewScript = "View script";
        public const string WizardInProgressCancel = "A recovery is in progress. Do you want to cancel it?";
    }
}
