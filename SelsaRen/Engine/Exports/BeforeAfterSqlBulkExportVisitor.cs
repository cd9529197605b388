/*
 * Writes a T-SQL script plus two tab-separated Unicode data files for before/after auditing. The
 * script holds the header, the table DDL, the database row insert and two BULK INSERT statements
 * that load the data files; each insert, update or delete adds lines to the operations file and
 * per-column lines to the details file, linked by LSN and the database key. Open must run first,
 * since it creates the three writers, the shared formatter and the key that OutputHeader and the
 * operation methods use; Close flushes and closes them. Rows that cannot be reconstructed get a
 * PRINT line in the script, and DDL operations write nothing.
 */
using System;
using System.Globalization;
using System.IO;

namespace SelsaRen.Engine.Exports
{
    public class BeforeAfterSqlBulkExportVisitor : LogExportVisitor
    {
        #region Public Properties

        public override bool ForwardVisiting => true;

        public override bool ExportOnlyStateBeforeOperation => false;

        public override bool ExportOnlyStateAfterOperation => false;

        #endregion Public Properties

        #region Private Constants

        /// <summary>
        /// {0} is the table name prefix, {1} the operations file and {2} the details file;
        /// 'widechar' matches the UTF-16 encoding that Open uses for both data files, so the load
        /// fails or garbles text if either side changes alone.
        /// </summary>
        private const string BULK_SCRIPT =
            @"BULK INSERT {0}_BEFORE_AFTER_OPERATION
	FROM '{1}'
	WITH(DATAFILETYPE = 'widechar')

BULK INSERT {0}_BEFORE_AFTER_DETAIL
	FROM '{2}'
	WITH(DATAFILETYPE = 'widechar')
GO
";

        /// <summary>
        /// The IF NOT EXISTS guard keeps re-running the script, or appending to it for the same
        /// server and database, from adding a second row; {3} is the numeric database key and is
        /// not quoted.
        /// </summary>
        private const string DATABASE_INSERT_SCRIPT =
            @"IF NOT EXISTS (SELECT * FROM {0}_BEFORE_AFTER_DATABASE WHERE [SERVER] = '{1}' AND [DATABASE] = '{2}')
BEGIN
	INSERT INTO {0}_BEFORE_AFTER_DATABASE VALUES({3}, '{1}', '{2}');
END";

        private const string RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT = @"PRINT 'RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED FOR {0}'";
        private const string ROW_NOT_AVAILABLE_FORMAT = @"PRINT 'ROW DATA NOT AVAILABLE FOR {0}'";
        /// <summary>
        /// Line numbers and row ordinals both start at 1 for each new operation row.
        /// </summary>
        private const uint LINE_NO_START = 1;
        private const uint ROW_ORDINAL_START = 1;
        private const string SCRIPT_HEADER_LINE = @"-- '********************************************************************************************************'";
        private const string TAB = "\t";

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Receives the script text; the two data files have their own writers, each wrapped by an
        /// adapter that formats values with m_formatter.
        /// </summary>
        private System.IO.TextWriter m_bulkWriter;
        /// <summary>
        /// The key written into the database row and into every operation and detail line, so all
        /// lines of one export share it.
        /// </summary>
        private int m_databaseStringHash;
        private string m_detailsFileName;
        private System.IO.TextWriter m_detailsWriter;
        private TextWriterAdapter m_detailsWriterAdapter;
        private string m_fileName;
        private BulkFormatter m_formatter;
        private string m_operationFileName;
        private System.IO.TextWriter m_operationWriter;
        private TextWriterAdapter m_operationWriterAdapter;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The data file names come from the script name: "C:\out\audit.sql" gives
        /// "C:\out\auditDetails.dat" and "C:\out\auditOperations.dat", beside the script.
        /// </summary>
        public BeforeAfterSqlBulkExportVisitor(string fileName, bool isServerUnderEvaluation, string productName,
            ExportVisitorColumns includedColumns)
            : base(isServerUnderEvaluation, productName, includedColumns)
        {
            m_fileName = fileName;

            var dirPath = Path.GetDirectoryName(m_fileName);
            var baseName = Path.GetFileNameWithoutExtension(m_fileName);

            m_detailsFileName = Path.Combine(dirPath, baseName + "Details.dat");
            m_operationFileName = Path.Combine(dirPath, baseName + "Operations.dat");
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Each writer is checked for null, so Close also runs when Open was never called or failed
        /// after creating only some writers.
        /// </summary>
        public override void Close()
        {
            if (m_bulkWriter != null)
            {
                m_bulkWriter.Flush();
                m_bulkWriter.Close();
            }
            if (m_detailsWriter != null)
            {
                m_detailsWriter.Flush();
                m_detailsWriter.Close();
            }
            if (m_operationWriter != null)
            {
                m_operationWriter.Flush();
                m_operationWriter.Close();
            }
        }

        public override void Open(bool append)
        {
            // This value is written as the database key of the database row and of every operation
            // and detail line, so all of them must use this same value, taken once the names are set.
            m_databaseStringHash = (ServerName + DatabaseName).GetHashCode();
            // One formatter serves both adapters and the header timestamp, so values look the same
            // in every file.
            m_formatter = new BulkFormatter();

            // The append flag applies to all three files alike.
            m_bulkWriter = StreamWriterCreator.Create(m_fileName, append, System.Text.Encoding.Unicode);

            m_operationWriter = StreamWriterCreator.Create(m_operationFileName, append, System.Text.Encoding.Unicode);
            m_operationWriterAdapter = new TextWriterAdapter(m_operationWriter, m_formatter);

            m_detailsWriter = StreamWriterCreator.Create(m_detailsFileName, append, System.Text.Encoding.Unicode);
            m_detailsWriterAdapter = new TextWriterAdapter(m_detailsWriter, m_formatter);
        }

        public override void OutputFooter()
        {
        }

        /// <summary>
        /// Writes, in order, a comment with product and time, an evaluation warning if needed, the
        /// DDL with GO, the database row insert with GO, and the BULK INSERT statements; it needs
        /// Open to have run first.
        /// </summary>
        public override void OutputHeader()
        {
            var now = System.DateTime.Now;
            m_bulkWriter.WriteLine(string.Format("--\tCREATED WITH {0} ON {1}", m_productName,
                m_formatter.FormatToRaw(now)));
            m_bulkWriter.WriteLine(string.Empty);

            if (IsServerUnderEvaluation)
            {
                m_bulkWriter.WriteLine(SCRIPT_HEADER_LINE);
                m_bulkWriter.WriteLine(string.Format("-- 'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'",
                        m_productName));
                m_bulkWriter.WriteLine(SCRIPT_HEADER_LINE);
                m_bulkWriter.WriteLine(string.Empty);
            }

            // {0} in the DDL takes the same table prefix as the statements below.
            m_bulkWriter.WriteLine(string.Format(ExportVisitorHelpers.BeforeAfterDdl, m_companyName) + "\r\nGO\r\n");

            // Server and database names go into quoted literals, so their single quotes are
            // doubled: a'b becomes a''b.
            m_bulkWriter.WriteLine(string.Format(DATABASE_INSERT_SCRIPT, m_companyName, EscapeSqlLiteral(ServerName),
                EscapeSqlLiteral(DatabaseName), m_databaseStringHash));
            m_bulkWriter.WriteLine(@"GO
");

            // The BULK INSERT statements sit in the header but read the data files only when the
            // script is run, so the script must run after Close has written those files in full;
            // later PRINT lines follow them.
            OutputBulkScript();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OutputOperation(InsertRowOperation operation) =>
            OutputInsertDeleteOperation(operation, true);

        protected override void OutputOperation(DeleteRowOperation operation) =>
            OutputInsertDeleteOperation(operation, false);

        /// <summary>
        /// Writes one operation line flagged by whether both row images exist and are valid, then
        /// the clustered key lines, then one detail line per updated field, or a PRINT in the
        /// script when the row could not be reconstructed.
        /// </summary>
        protected override void OutputOperation(UpdateRowOperation operation)
        {
            var rowReconstructed = operation.RowAfter != null && operation.RowBefore != null &&
                operation.RowAfter.IsValid && operation.RowBefore.IsValid;

            OutputOperationHeader(operation, rowReconstructed);

            OutputClusteredKey(operation);

            if (!rowReconstructed)
            {
                m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT, operation.Lsn));
                return;
            }

            uint lineNumber = LINE_NO_START;
            var updatedFields = GetUpdatedFieldsToOutput(operation);

            foreach (var updatedField in updatedFields)
            {
                // The name comes from the new value when present, else the old; a field with
                // neither is skipped without using up a line number.
                var field = updatedField.m_newValue != null ? updatedField.m_newValue : updatedField.m_oldValue;
                var fieldName = (field != null) ? field.Name : string.Empty;
                if (field != null)
                {
                    OutputDetailsLine(operation.Lsn, fieldName, ROW_ORDINAL_START, lineNumber, false, updatedField.m_oldValue,
                        updatedField.m_newValue);

                    lineNumber++;
                }
            }
        }

        /// <summary>
        /// DDL operations produce no output in this export.
        /// </summary>
        protected override void OutputOperation(Common.DdlAuditing.Operations.DdlLogOperation operation)
        {
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Doubles single quotes for use inside a T-SQL string literal; null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value) => value?.Replace("'", "''");

        private void OutputBulkScript()
        {
            // The data file paths are written quoted, so a quote in a path is doubled to keep the
            // literal intact.
            m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, BULK_SCRIPT,
                m_companyName, EscapeSqlLiteral(m_operationFileName), EscapeSqlLiteral(m_detailsFileName)));
        }

        /// <summary>
        /// Writes nothing when the key is missing or invalid; otherwise each key column becomes a
        /// line with the key bit set, its value as the old value and no new value.
        /// </summary>
        private void OutputClusteredKey(UpdateRowOperation operation)
        {
            if (operation.ClusteredKey == null || !operation.ClusteredKey.IsValid)
                return;

            uint lineNumber = LINE_NO_START;
            foreach (var keyField in operation.ClusteredKey)
            {
                OutputDetailsLine(operation.Lsn, keyField.Name, ROW_ORDINAL_START, lineNumber, true, keyField, null);
                lineNumber++;
            }
        }

        /// <summary>
        /// Writes one tab-separated details line in the order LSN, database key, row ordinal, line
        /// number, key bit, field name, old value, new value; the order must match the detail table
        /// the BULK INSERT loads.
        /// </summary>
        private void OutputDetailsLine(Lsn lsn, string fieldName, uint rowOrdinal, uint lineNumber, bool isPrimaryKey, Field oldValue, Field newValue)
        {
            m_detailsWriterAdapter.Write(lsn.ToString());
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(m_databaseStringHash.ToString());
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(rowOrdinal.ToString());
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(lineNumber.ToString(CultureInfo.CurrentCulture));
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(ExportVisitorHelpers.BoolToBit(isPrimaryKey));
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(fieldName);
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(oldValue);
            m_detailsWriterAdapter.WriteRaw(TAB);
            m_detailsWriterAdapter.Write(newValue);
            m_detailsWriterAdapter.WriteLineRaw(string.Empty);
        }

        /// <summary>
        /// Writes one operation line per row, so an operation with three rows gives three lines
        /// with the same LSN; valid rows add one detail line per column, in the new column for
        /// inserts and the old column for deletes.
        /// </summary>
        private void OutputInsertDeleteOperation(InsertDeleteRowOperation operation, bool isInsert)
        {
            // With no rows, a single operation line flagged as not reconstructed is written and
            // the script gets a PRINT naming the LSN.
            if (operation.RowCount == 0)
            {
                OutputOperationHeader(operation, false);
                OutputNoRowsAvailableError(operation);
                return;
            }

            var rowOrdinal = ROW_ORDINAL_START;
            foreach (var row in operation)
            {
                OutputOperationHeader(operation, row != null && row.IsValid);

                if (row != null && row.IsValid)
                {
                    var lineNumber = LINE_NO_START;
                    foreach (var field in row)
                    {
                        var oldValue = (isInsert is false) ? field : null;
                        var newValue = (isInsert is true) ? field : null;

                        OutputDetailsLine(operation.Lsn, field.Name, rowOrdinal, lineNumber, false, oldValue, newValue);

                        lineNumber++;
                    }
                }

                // The ordinal advances for invalid rows too, so it keeps the row's position: valid
                // rows 1 and 3 around an invalid row 2 give details with ordinals 1 and 3.
                rowOrdinal++;
            }
        }

        private void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
            m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, ROW_NOT_AVAILABLE_FORMAT, operation.Lsn));
        }

        /// <summary>
        /// Builds one tab-separated operations line: LSN, database key, begin time, operation type,
        /// schema, table, user, duration, reconstructed bit.
        /// </summary>
        private void OutputOperationHeader(DmlLogOperation operation, bool rowReconstructed)
        {
            System.Text.StringBuilder operationHeader = new System.Text.StringBuilder();
            // Operations without a table get "UNKNOWN" for schema and table.
            var tableName = "UNKNOWN";
            var schemaName = "UNKNOWN";
            if (operation.Table is object)
            {
                tableName = operation.Table.Name;
                schemaName = operation.Table.SchemaName;
            }

            operationHeader.Append(operation.Lsn.ToString());
            operationHeader.Append(TAB);

            operationHeader.Append(m_databaseStringHash);
            operationHeader.Append(TAB);

            operationHeader.Append(m_formatter.FormatToRaw(operation.Transaction.BeginTime));
            operationHeader.Append(TAB);

            operationHeader.Append(ExportVisitorHelpers.GetOperationTypeName(operation.OperationType));
            operationHeader.Append(TAB);

            operationHeader.Append(schemaName);
            operationHeader.Append(TAB);

            operationHeader.Append(tableName);
            operationHeader.Append(TAB);

            operationHeader.Append(operation.Transaction.UserName);
            operationHeader.Append(TAB);

            // A missing duration is written as the text NULL; otherwise it is given in
            // milliseconds.
            operationHeader.Append(operation.Transaction.Duration.HasValue ? ExportVisitorHelpers.DoubleToString(
                operation.Transaction.Duration.Value.TotalMilliseconds) : "NULL");
            operationHeader.Append(TAB);

            operationHeader.Append(ExportVisitorHelpers.BoolToBit(rowReconstructed));

            m_operationWriterAdapter.WriteLineRaw(operationHeader.ToString());
        }
        #endregion Private Methods

        #region Internal Classes

        /// <summary>
        /// Formats values for the data files: text and blob parts pass through FixNonPrintChars,
        /// bit columns become a bit value, dates use the SQL date string, and a null string stays
        /// null.
        /// </summary>
        internal sealed class BulkFormatter : WriterAdapter.Formatter
        {
            public override string RawNotAvailable => RawNull;

            public override string FormatBlobPartToRaw(string value)
            {
                return ExportVisitorHelpers.FixNonPrintChars(value);
            }

            public override string FormatToRaw(string value)
            {
                return value is null ? null : ExportVisitorHelpers.FixNonPrintChars(value);
            }

            public override string FormatToRaw(Field value)
            {
                // Bit columns are written as a bit value rather than as the text of a boolean.
                if (value.Column.Type == DatabaseFieldType.Bit)
                {
                    return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
                }
                return FormatToRaw(value.ToString());
            }

            public override string FormatToRaw(System.DateTime value) => FormatToRaw(ExportVisitorHelpers.DateToSqlString(value));

            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype) =>
              ExportVisitorHelpers.GetPrefixOnlyIfBinaryColumn(type, xtype);
        }

        #endregion Internal Classes
    }
}
