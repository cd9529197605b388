/*
 * Holds the settings the recovery wizard collects and the results the recovery reports back. The
 * constructor seeds two sessions from the last used session, a time range with no limits, and both
 * structure and data recovery. Pages write into it, CreateDatabase connects to the source before
 * the run, and RecoveryController reads the settings and writes back the row and object counts and
 * the error flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelsaRen.Common.Db;
using SelsaRen.Common.Logging;
using SelsaRen.Engine;

namespace SelsaRen.Recover.Classes
{
    public enum RecoverType
    {
        DataDelete,
        DataDrop,
        DataTruncate,
        LostBlobs,
        ActiveBlobs,
        DataFromBackup
    }

    public enum OutputType
    {
        CreateScript,
        RecoverToDatabase
    }

    public enum TimeRangeOption
    {
        LastNHours,
        TimeRange,
        TimeUnknown
    }

    /// <summary>
    /// What the wizard collects for one recovery, and its results.
    /// </summary>
    public class RecoverProject
    {
        public RecoverProject(RecoverType recoveryType)
        {
            RecoveryType = recoveryType;
            // Session is the database to read from, RecoverySession the target of a
            // recover-to-database run; both start from the same saved session.
            Session = new CurrentSession(RecoverCommon.RootOptions.LastUsedSession);
            RecoverySession = new CurrentSession(RecoverCommon.RootOptions.LastUsedSession);
            Sources = new List<SelectedItem<SourceProperties>>();
            SelectedTables = new List<int>();
            TimeRangeOption = TimeRangeOption.TimeUnknown;
            // MinValue to MaxValue together with TimeUnknown means no time filter.
            FromTime = DateTime.MinValue;
            ToTime = DateTime.MaxValue;
            RecoverStructure = true;
            RecoverData = true;
        }

        public RecoverType RecoveryType { get; private set; }
        /// <summary>
        /// Null until CreateDatabase succeeds and again after CloseAllConnections; FormatOutputPath
        /// names the output "Backup" while it is null.
        /// </summary>
        public SelsaRen.Log.Database Database { get; private set; }
        public CurrentSession Session { get; private set; }
        public CurrentSession RecoverySession { get; private set; }
        public List<SelectedItem<SourceProperties>> Sources { get; set; }
        /// <summary>
        /// Ids of the tables checked on the Tables page; the same list object is cleared and
        /// refilled rather than replaced.
        /// </summary>
        public List<int> SelectedTables { get; private set; }
        public TimeRangeOption TimeRangeOption { get; set; }
        /// <summary>
        /// Read only when TimeRangeOption is LastNHours.
        /// </summary>
        public uint LastNHours { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }
        public bool RecoverStructure { get; set; }
        public bool RecoverData { get; set; }
        public OutputType RecoveryAction { get; set; }
        public string OutputScriptPath { get; set; }
        public bool IsTrial { get; set; }
        public bool HasExecutionErrors { get; set; }
        public uint ObjectsRecovered { get; set; }
        public ulong RowsRecovered { get; set; }

        public string ErrorFilePath
        {
            get { return Path.Combine(RecoverCommon.DrasaNiaLogFolder, "RecoveryErrors.log"); }
        }

        /// <summary>
        /// Connects the engine to the session's database; a failure is shown and false returned.
        /// </summary>
        public bool CreateDatabase()
        {
            try
            {
                Database = RecoverCommon.CreateDatabase(Session);
                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                // The error is shown with no owner window, and the caller only sees the false
                // result.
                SelsaRen.Common.UI.Forms.MetroMessage.Exception(null, e);
                return false;
            }
        }

        public void CloseAllConnections()
        {
            Database = null;
        }

        /// <summary>
        /// Without a path of its own, the output goes to the folder of the options: a script file,
        /// or a folder for blobs, named after the database, the recovery and the time.
        /// </summary>
        public void FormatOutputPath()
        {
            // A path already set, for example on the output folder page, is kept.
            if (!string.IsNullOrEmpty(OutputScriptPath))
                return;
            bool blobs = RecoveryType == RecoverType.LostBlobs || RecoveryType == RecoverType.ActiveBlobs;
            // Example: database Sales with DataDelete gives "Sales_DataDelete_" followed by the
            // current time as yyyyMMdd_HHmmss.
            string name = string.Format("{0}_{1}_{2:yyyyMMdd_HHmmss}", Database == null ? "Backup" : Session.DatabaseName, RecoveryType, DateTime.Now);
            // BLOB recoveries get a folder name with no extension under OutputBlobScriptPath; all
            // others get a .sql file under OutputScriptPath.
            OutputScriptPath = Path.Combine(blobs ? RecoverCommon.RootOptions.OutputBlobScriptPath : RecoverCommon.RootOptions.OutputScriptPath, blobs ? name : name + ".sql");
        }
    }
}
