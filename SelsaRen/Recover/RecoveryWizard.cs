/*
 * Wraps an engine-side recovery wizard and brackets each of its recovery operations with log
 * output. Every public recovery method writes a header block describing the request, calls the
 * matching core method with the same arguments, then writes a footer. The core wizard's stop-check
 * and progress callbacks are forwarded through this class's own events, so callers subscribe here
 * rather than to the engine object. The core wizard is owned by this instance and released by
 * Dispose, so recovery calls belong before disposal.
 */
using System;
using System.Collections.ObjectModel;
using SelsaRen.Common.Logging;
using SelsaRen.Engine;
using SelsaRen.Log;

namespace SelsaRen.Recover
{
    public sealed class RecoveryWizard : IDisposable
    {
        /// <summary>
        /// Core wizard that does all the recovery work; owned by this instance and set to null once
        /// disposed.
        /// </summary>
        private CoreRecoveryWizard m_coreWizard;

        /// <summary>
        /// Both core events are hooked at construction, so callbacks raised during any later
        /// recovery call reach this class's events.
        /// </summary>
        internal RecoveryWizard(Database database)
        {
            m_coreWizard = CoreEngineer.CreateRecoveryWizard(database);
            m_coreWizard.OnCheckRecoveryStop += CoreWizardOnCheckRecoveryStop;
            m_coreWizard.OnRecoveryProgress += CoreWizardOnRecoveryProgress;
        }

        /// <summary>
        /// The finalizer passes false, which releases nothing; the core wizard is disposed only
        /// through an explicit Dispose call.
        /// </summary>
        ~RecoveryWizard()
        {
            Dispose(false);
        }

        public event CheckRecoveryStopEventHandler OnCheckRecoveryStop;
        public event RecoveryProgressEventHandler OnRecoveryProgress;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void RecoverBlobs(IBlobDataVisitor visitor)
        {
            WriteLogFileHeader("Recovering BLOBs.");
            m_coreWizard.RecoverBlobs(visitor);
            // The footer is written only when the core call returns; if it throws, the log keeps a
            // header with no matching "Recovery finished." line.
            WriteLogFileFooter();
        }

        public void RecoverDeletedBlobs(IBlobDataVisitor visitor)
        {
            WriteLogFileHeader("Recovering deleted BLOBs.");
            m_coreWizard.RecoverDeletedBlobs(visitor);
            WriteLogFileFooter();
        }

        public void RecoverDeletedRowsWithLogData(
            ReadOnlyCollection<SourceProperties> sources,
            DateTime from,
            DateTime to,
            ReadOnlyCollection<int> tables,
            IRowVisitor visitor)
        {
            // Sources are logged under "Log sources:", and from and to are logged only when they
            // differ from DateTime.MinValue and DateTime.MaxValue.
            WriteLogFileHeader(
                "Recovering deleted rows with log data.",
                sources,
                null,
                from,
                to,
                tables);
            m_coreWizard.RecoverDeletedRowsWithLogData(sources, from, to, tables, visitor);
            WriteLogFileFooter();
        }

        public void RecoverDeletedRowsWithNoLogData(ReadOnlyCollection<int> tables, IRowVisitor visitor)
        {
            WriteLogFileHeader(
                "Recovering deleted rows with no log data.",
                null, /* Sources */
                null, /* Sources */
                DateTime.MinValue,
                DateTime.MaxValue,
                tables);
            m_coreWizard.RecoverDeletedRowsWithNoLogData(tables, visitor);
            WriteLogFileFooter();
        }

        public void RecoverLostData(
            ReadOnlyCollection<SourceProperties> sources,
            SqlServerVersion version,
            IRecoverLostDataVisitor visitor)
        {
            // Unlike the log-data methods, these sources are logged under "Data sources:", and no
            // date filter or table list is written.
            WriteLogFileHeader(
                "Recovering from detached/corrupted database.",
                null, /* Sources */
                sources,
                DateTime.MinValue,
                DateTime.MaxValue,
                null);
            m_coreWizard.RecoverLostData(sources, version, visitor);
            WriteLogFileFooter();
        }

        public void RecoverTruncatedRows(ReadOnlyCollection<int> tables, IRowVisitor visitor)
        {
            WriteLogFileHeader(
                "Recovering truncated rows.",
                null, /* Sources */
                null, /* Sources */
                DateTime.MinValue,
                DateTime.MaxValue,
                tables);
            m_coreWizard.RecoverTruncatedRows(tables, visitor);
            WriteLogFileFooter();
        }

        public void ReadBackupData(OfflineDatabase offlineDatabase, ReadOnlyCollection<int> tables,
                                   IRecoverDroppedDataVisitor visitor, bool recoverObjects, bool recoverData)
        {
            // offlineDatabase must be non-null here, since its Name is read for the header before
            // the core call runs.
            WriteLogFileHeader(
                string.Format("Reading backup data: {0}.", offlineDatabase.Name),
                null, /* Sources */
                null, /* Sources */
                DateTime.MinValue,
                DateTime.MaxValue,
                tables);
            m_coreWizard.ReadBackupData(offlineDatabase, tables, visitor, recoverObjects, recoverData);
            WriteLogFileFooter();
        }

        public void RecoverDroppedObjectsAndDataWithLogData(
            ReadOnlyCollection<SourceProperties> sources,
            DateTime from,
            DateTime to,
            IRecoverDroppedDataVisitor visitor,
            bool recoverObjects,
            bool recoverData)
        {
            WriteLogFileHeader(
                "Recovering dropped rows with log data.",
                sources,
                null, /* Sources */
                from,
                to,
                null); /* tables */
            m_coreWizard.RecoverDroppedObjectsAndDataWithLogData(sources, from, to, visitor, recoverObjects, recoverData);
            WriteLogFileFooter();
        }

        public void RecoverDroppedObjectsAndDataWithNoLogData(
            IRecoverDroppedDataVisitor visitor,
            bool recoverObjects,
            bool recoverData)
        {
            // With no sources, date range or tables, the header reduces to the separator line and
            // this message.
            WriteLogFileHeader("Recovering dropped rows with no log data.");
            m_coreWizard.RecoverDroppedObjectsAndDataWithNoLogData(visitor, recoverObjects, recoverData);
            WriteLogFileFooter();
        }

        private bool CoreWizardOnCheckRecoveryStop(CoreRecoveryWizard wizard)
        {
            // With no subscriber this returns false, so recovery is not stopped; with several
            // subscribers only the last handler's return value counts, per multicast delegate
            // rules.
            return OnCheckRecoveryStop != null && OnCheckRecoveryStop(this);
        }

        private void CoreWizardOnRecoveryProgress(
            CoreRecoveryWizard wizard, double percentageDone, ulong rowsRecovered, uint objectsRecovered)
        {
            if (OnRecoveryProgress != null)
            {
                // The core wizard argument is dropped and the three counts are forwarded
                // unchanged, with false always passed as the fourth argument.
                OnRecoveryProgress(percentageDone, rowsRecovered, objectsRecovered, false);
            }
        }

        private void Dispose(bool disposing)
        {
            // Clearing the field after disposing makes a second Dispose call do nothing.
            if (disposing && m_coreWizard != null)
            {
                m_coreWizard.Dispose();
                m_coreWizard = null;
            }
        }

        private void WriteLogFileHeader(string message)
        {
            // Passing MinValue, MaxValue and null collections makes the full overload write only
            // the separator and the message.
            WriteLogFileHeader(message, null, null, DateTime.MinValue, DateTime.MaxValue, null);
        }

        private void WriteLogFileHeader(
            string message,
            ReadOnlyCollection<SourceProperties> logSources,
            ReadOnlyCollection<SourceProperties> dataSources,
            DateTime from,
            DateTime to,
            ReadOnlyCollection<int> tables)
        {
            Logger.Info("--------------------------------------------------------------------------------");
            Logger.Info(message);

            // Empty collections are treated like null, so no heading is written for them.
            if (logSources != null &&
                logSources.Count > 0)
            {
                Logger.Info("Log sources:");
                foreach (SourceProperties sourceProperties in logSources)
                {
                    Logger.Info("\t{0}", sourceProperties.FileName);
                }
            }

            if (dataSources != null &&
                dataSources.Count > 0)
            {
                Logger.Info("Data sources:");
                foreach (SourceProperties sourceProperties in dataSources)
                {
                    Logger.Info("\t{0}", sourceProperties.FileName);
                }
            }

            // Only bounds that narrow the range are logged; for example from = DateTime.MinValue
            // with a real "to" date writes just the "Filtering operations to" line.
            if (from > DateTime.MinValue)
            {
                Logger.Info("Filtering operations from: {0}", from);
            }

            if (to < DateTime.MaxValue)
            {
                Logger.Info("Filtering operations to: {0}", to);
            }

            if (tables != null &&
                tables.Count > 0)
            {
                Logger.Info("Selected tables ids:");
                foreach (int tableId in tables)
                {
                    Logger.Info("\t{0}", tableId);
                }
            }
        }

        /// <summary>
        /// Closes the block opened by WriteLogFileHeader with the same separator line, so each run
        /// reads as one delimited section.
        /// </summary>
        private void WriteLogFileFooter()
        {
            Logger.Info("Recovery finished.");
            Logger.Info("--------------------------------------------------------------------------------");
        }
    }
}
