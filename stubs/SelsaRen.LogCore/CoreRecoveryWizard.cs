// Stand-in for the log engine's recovery core: each recovery method reads the SQL Server
// stand-in's files and hands the tables, rows and blobs it finds to the visitor.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelsaRen.Common.Logging;
using SelsaRen.Engine;

namespace SelsaRen.Log
{
    public delegate bool CoreCheckRecoveryStopEventHandler(CoreRecoveryWizard wizard);
    public delegate void CoreRecoveryProgressEventHandler(CoreRecoveryWizard wizard, double percentageDone, ulong rowsRecovered, uint objectsRecovered);

    public sealed class CoreRecoveryWizard : IDisposable
    {
        private Database m_database;
        private bool m_disposed;
        private ulong m_rows;
        private uint m_objects;

        internal CoreRecoveryWizard(Database database)
        {
            m_database = database;
        }

        public event CoreCheckRecoveryStopEventHandler OnCheckRecoveryStop;
        public event CoreRecoveryProgressEventHandler OnRecoveryProgress;

        public void Dispose()
        {
            m_disposed = true;
            m_database = null;
        }

        public void RecoverBlobs(IBlobDataVisitor visitor)
        {
            VisitBlobs(LiveTables.SelectMany(t => t.Blobs.Select(b => new BlobData(t, new BinaryStream(b)))).ToList(), visitor);
        }

        public void RecoverDeletedBlobs(IBlobDataVisitor visitor)
        {
            VisitBlobs(LiveTables.SelectMany(t => t.DeletedBlobs.Select(b => new BlobData(t, new BinaryStream(b)))).ToList(), visitor);
        }

        public void RecoverDeletedRowsWithLogData(ReadOnlyCollection<SourceProperties> sources, DateTime from, DateTime to, ReadOnlyCollection<int> tables, IRowVisitor visitor)
        {
            StoredFile data = Live.DataFile;
            var rows = new List<Row>();
            foreach (LogRecord record in LogRecords(sources, from, to).Where(r => !r.IsDrop && Selected(tables, r.TableId)))
            {
                StoredTable table = data.Table(record.TableId);
                if (table == null)
                    Logger.Warning("Deleted row of unknown table {0} left out", record.TableId);
                else
                    rows.Add(table.CreateRow(record.Values));
            }
            Visit(rows.Cast<object>().ToList(), visitor);
        }

        public void RecoverDeletedRowsWithNoLogData(ReadOnlyCollection<int> tables, IRowVisitor visitor)
        {
            Visit(LiveTables.Where(t => Selected(tables, t.Id)).SelectMany(t => t.DeletedRows).Cast<object>().ToList(), visitor);
        }

        public void RecoverTruncatedRows(ReadOnlyCollection<int> tables, IRowVisitor visitor)
        {
            Visit(LiveTables.Where(t => Selected(tables, t.Id)).SelectMany(t => t.TruncatedRows).Cast<object>().ToList(), visitor);
        }

        /// <summary>
        /// Reads detached data files: their user types, tables and rows.
        /// </summary>
        public void RecoverLostData(ReadOnlyCollection<SourceProperties> sources, SqlServerVersion version, IRecoverLostDataVisitor visitor)
        {
            var items = new List<object>();
            foreach (SourceProperties source in sources)
            {
                StoredFile file = StoredFile.Read(source.FileName);
                items.AddRange(file.Types);
                items.AddRange(TablesAndRows(file.Tables.Where(t => !t.IsDropped), true, true));
            }
            CheckNotDisposed();
            foreach (object item in Progress(items))
            {
                if (item is UserSqlType)
                    visitor.Visit((UserSqlType)item);
                else if (item is ITable)
                    visitor.Visit((ITable)item);
                else
                    visitor.Visit((IRow)item);
            }
        }

        public void ReadBackupData(OfflineDatabase offlineDatabase, ReadOnlyCollection<int> tables, IRecoverDroppedDataVisitor visitor, bool recoverObjects, bool recoverData)
        {
            Visit(TablesAndRows(offlineDatabase.Content.Tables.Where(t => !t.IsDropped && Selected(tables, t.Id)), recoverObjects, recoverData), visitor);
        }

        public void RecoverDroppedObjectsAndDataWithLogData(ReadOnlyCollection<SourceProperties> sources, DateTime from, DateTime to, IRecoverDroppedDataVisitor visitor, bool recoverObjects, bool recoverData)
        {
            StoredFile data = Live.DataFile;
            var dropped = LogRecords(sources, from, to).Where(r => r.IsDrop).Select(r => data.Table(r.TableId)).Where(t => t != null && t.IsDropped).Distinct();
            Visit(TablesAndRows(dropped, recoverObjects, recoverData), visitor);
        }

        public void RecoverDroppedObjectsAndDataWithNoLogData(IRecoverDroppedDataVisitor visitor, bool recoverObjects, bool recoverData)
        {
            Visit(TablesAndRows(Live.DataFile.Tables.Where(t => t.IsDropped), recoverObjects, recoverData), visitor);
        }

        private Database Live
        {
            get
            {
                CheckNotDisposed();
                if (m_database == null)
                    throw new LogException("This recovery needs a live database.");
                return m_database;
            }
        }

        private IEnumerable<StoredTable> LiveTables
        {
            get { return Live.DataFile.Tables.Where(t => !t.IsDropped); }
        }

        private static bool Selected(ReadOnlyCollection<int> tables, int id)
        {
            return tables == null || tables.Count == 0 || tables.Contains(id);
        }

        /// <summary>
        /// The log records of the sources between from and to: log files whole, backup files by
        /// their selected sets.
        /// </summary>
        private static IEnumerable<LogRecord> LogRecords(ReadOnlyCollection<SourceProperties> sources, DateTime from, DateTime to)
        {
            var records = new List<LogRecord>();
            foreach (SourceProperties source in sources)
            {
                StoredFile file = StoredFile.Read(source.FileName);
                records.AddRange(file.Log);
                foreach (BackupSet set in file.BackupSets.Where(s => source.BackupSetPositions.Count == 0 || source.BackupSetPositions.Contains(s.Position)))
                    records.AddRange(set.Log);
            }
            return records.Where(r => r.Time >= from && r.Time <= to);
        }

        private static List<object> TablesAndRows(IEnumerable<StoredTable> tables, bool objects, bool data)
        {
            var items = new List<object>();
            if (objects)
                items.AddRange(tables);
            if (data)
                items.AddRange(tables.SelectMany(t => t.Rows));
            return items;
        }

        private void Visit(List<object> items, IRowVisitor visitor)
        {
            CheckNotDisposed();
            foreach (object item in Progress(items))
            {
                if (item is ITable)
                    ((ITableVisitor)visitor).Visit((ITable)item);
                else
                    visitor.Visit((IRow)item);
            }
        }

        private void VisitBlobs(List<BlobData> blobs, IBlobDataVisitor visitor)
        {
            foreach (BlobData blob in Progress(blobs))
                visitor.Visit(blob);
        }

        /// <summary>
        /// Yields the items until a stop is asked for, reporting progress after each.
        /// </summary>
        private IEnumerable<T> Progress<T>(List<T> items)
        {
            m_rows = 0;
            m_objects = 0;
            for (int i = 0; i < items.Count; i++)
            {
                if (OnCheckRecoveryStop != null && OnCheckRecoveryStop(this))
                {
                    Logger.Info("Recovery stopped by the user.");
                    yield break;
                }
                yield return items[i];
                if (items[i] is ITable)
                    m_objects++;
                else
                    m_rows++;
                OnRecoveryProgress?.Invoke(this, 100.0 * (i + 1) / items.Count, m_rows, m_objects);
            }
        }

        private void CheckNotDisposed()
        {
            if (m_disposed)
                throw new ObjectDisposedException(GetType().Name);
        }
    }
}
