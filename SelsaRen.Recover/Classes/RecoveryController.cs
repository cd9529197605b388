/*
 * Carries out one recovery as a RecoverProject describes it. Process picks an output visitor,
 * either a new target database or a script or BLOB file writer, and opens it. It then creates an
 * engine wizard on the project's database and calls the wizard method that fits the recovery type
 * and whether log sources were chosen. The wizard polls the cancel flag and reports progress, and
 * each report copies the visitor's counts into the project. The visitor is closed and the counts
 * copied once more even if the wizard throws; Dispose then releases the wizard.
 */
using System;
using System.Collections.ObjectModel;
using SelsaRen.Common.Db;
using SelsaRen.Engine;
using SelsaRen.Recover.Exports;

namespace SelsaRen.Recover.Classes
{
    /// <summary>
    /// Runs the project's recovery through the engine's RecoveryWizard into a script, BLOB files
    /// or a new database, and writes the counts back to the project.
    /// </summary>
    public class RecoveryController : IDisposable
    {
        private readonly RecoverProject m_project;
        private RecoveryWizard m_wizard;
        private RecoverVisitor m_visitor;
        /// <summary>
        /// Volatile, so a Cancel made on another thread is seen by the wizard when it polls the
        /// flag.
        /// </summary>
        private volatile bool m_cancel;

        public RecoveryController(RecoverProject project)
        {
            m_project = project;
        }

        /// <summary>
        /// Progress from 0 to 1000.
        /// </summary>
        public event Action<int> OnUpdateProgress;

        public void Cancel()
        {
            m_cancel = true;
        }

        /// <summary>
        /// True when the recovery ran to its end, false when it was canceled.
        /// </summary>
        public bool Process()
        {
            RecoverType type = m_project.RecoveryType;
            bool blobs = type == RecoverType.LostBlobs || type == RecoverType.ActiveBlobs;
            // Only a backup recovery opens the selected sources as an offline database; its name
            // then replaces the session's database name, and the server is null.
            SelsaRen.Log.OfflineDatabase backup = type == RecoverType.DataFromBackup
                ? SelsaRen.Log.Engine.CreateOfflineDatabase(RecoverCommon.ExtractSelectedItems(m_project.Sources).AsReadOnly()) : null;
            string server = backup == null ? m_project.Session.ServerName : null;
            string database = backup == null ? m_project.Session.DatabaseName : backup.Name;

            // BLOB recoveries always write files, whatever RecoveryAction says.
            // CreateTargetDatabase runs here, before the visitor opens, so the new database exists
            // before anything is written to it.
            m_visitor = !blobs && m_project.RecoveryAction == OutputType.RecoverToDatabase
                ? new RecoverDatabaseVisitor(server, database, CreateTargetDatabase(), m_project.IsTrial, m_project.ErrorFilePath, SqlServerVersion.Unknown)
                : new RecoverVisitor(server, database, m_project.OutputScriptPath, m_project.IsTrial, blobs, SqlServerVersion.Unknown);
            m_visitor.ExportDdl = m_project.RecoverStructure;
            m_visitor.ExportDml = m_project.RecoverData;
            // The visitor must be open before the wizard starts feeding it.
            m_visitor.Open();

            m_wizard = SelsaRen.Log.Engine.CreateRecoveryWizard(m_project.Database);
            // Returning the flag lets the wizard stop at its next check after Cancel.
            m_wizard.OnCheckRecoveryStop += wizard => m_cancel;
            m_wizard.OnRecoveryProgress += Progress;
            try
            {
                ReadOnlyCollection<int> tables = m_project.SelectedTables.AsReadOnly();
                ReadOnlyCollection<SourceProperties> sources = RecoverCommon.ExtractSelectedItems(m_project.Sources).AsReadOnly();
                DateTime from, to;
                TimeRange(out from, out to);
                switch (type)
                {
                    case RecoverType.DataDelete:
                        // With log sources, deleted rows are filtered by the time range; without
                        // sources, only the tables are passed and the time range goes unused.
                        if (sources.Count > 0)
                            m_wizard.RecoverDeletedRowsWithLogData(sources, from, to, tables, m_visitor);
                        else
                            m_wizard.RecoverDeletedRowsWithNoLogData(tables, m_visitor);
                        break;
                    case RecoverType.DataDrop:
                        if (sources.Count > 0)
                            m_wizard.RecoverDroppedObjectsAndDataWithLogData(sources, from, to, m_visitor, m_project.RecoverStructure, m_project.RecoverData);
                        else
                            m_wizard.RecoverDroppedObjectsAndDataWithNoLogData(m_visitor, m_project.RecoverStructure, m_project.RecoverData);
                        break;
                    case RecoverType.DataTruncate:
                        // Truncated rows are recovered from the tables alone, with no sources or
                        // time range.
                        m_wizard.RecoverTruncatedRows(tables, m_visitor);
                        break;
                    case RecoverType.LostBlobs:
                        m_wizard.RecoverDeletedBlobs(m_visitor);
                        break;
                    case RecoverType.ActiveBlobs:
                        m_wizard.RecoverBlobs(m_visitor);
                        break;
                    case RecoverType.DataFromBackup:
                        m_wizard.ReadBackupData(backup, tables, m_visitor, m_project.RecoverStructure, m_project.RecoverData);
                        break;
                }
            }
            finally
            {
                // Runs even if the wizard throws, so the output is closed and the project keeps
                // the counts reached. The exception still propagates and skips the final progress
                // report.
                m_visitor.Close();
                UpdateProject();
            }
            // 1000 is reported even after a cancel; the return value tells the two cases apart.
            OnUpdateProgress?.Invoke(1000);
            return !m_cancel;
        }

        public void Dispose()
        {
            // Only the wizard is released here, since Process already closed the visitor; setting
            // the field to null makes a second Dispose do nothing.
            m_wizard?.Dispose();
            m_wizard = null;
        }

        private void TimeRange(out DateTime from, out DateTime to)
        {
            from = DateTime.MinValue;
            to = DateTime.MaxValue;
            // Example: LastNHours = 6 at 15:00 gives from = 09:00 the same day and to = MaxValue;
            // TimeUnknown keeps MinValue to MaxValue.
            if (m_project.TimeRangeOption == TimeRangeOption.LastNHours)
                from = DateTime.Now.AddHours(-m_project.LastNHours);
            else if (m_project.TimeRangeOption == TimeRangeOption.TimeRange)
            {
                from = m_project.FromTime;
                to = m_project.ToTime;
            }
        }

        /// <summary>
        /// Creates the new database of the recovery session on its server.
        /// </summary>
        private Database CreateTargetDatabase()
        {
            // Connects to master on the recovery server, because the target database does not
            // exist yet.
            var master = new CurrentSession(m_project.RecoverySession) { DatabaseName = "master" };
            var server = new Database(master);
            server.Connect();
            try
            {
                // Doubling ']' keeps the name inside the brackets: "a]b" becomes [a]]b]. If the
                // database already exists, CREATE DATABASE fails, and the exception leaves Process
                // before the visitor is opened.
                server.ExecuteQuery(string.Format("CREATE DATABASE [{0}]", m_project.RecoverySession.DatabaseName.Replace("]", "]]")));
            }
            finally
            {
                server.CloseConnection();
            }
            // Returned already connected, for the visitor to write into.
            var target = new Database(m_project.RecoverySession);
            target.Connect();
            return target;
        }

        private void Progress(double percentageDone, ulong rowsRecovered, uint objectsRecovered, bool nextStep)
        {
            UpdateProject();
            // Scales percentageDone by 10 and truncates, so 42.57 becomes 425 on the 0 to 1000
            // scale.
            OnUpdateProgress?.Invoke((int)(percentageDone * 10));
        }

        private void UpdateProject()
        {
            // Copies the visitor's counters; this runs on each progress report and once more when
            // Process ends.
            m_project.RowsRecovered = m_visitor.RowsRecovered;
            m_project.ObjectsRecovered = m_visitor.ObjectsRecovered;
            m_project.HasExecutionErrors = m_visitor.HasExecutionErrors;
        }
    }
}
