/*
 * Writes one T-SQL script that records before/after auditing: a header with the table DDL, a
 * database row guarded against duplicates and SET NOCOUNT ON, then for each insert, update or
 * delete an INSERT into the operation table and one into the detail table per column, each
 * operation ending with GO. Open must run first; it sets the database key and the SqlFormatter and
 * hands the formatter and writer to the base class, whose Write methods carry all later output.
 * SqlFormatter turns every value into a SQL literal, with null values written as RawNull. Rows
 * that cannot be reconstructed get a PRINT statement, and DDL operations write nothing.
 */
using System;
using System.Globalization;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// This visitor outputs a T-SQL script that can later be executed on an SQL Server for monitoring purposes
    /// </summary>
    public class BeforeAfterSqlExportVisitor : SqlTextExportVisitor
    {
        #region Public Properties

        /// <summary>
        /// Signals whether this visitor is forward as forward <see cref="LogOperation"/> visiting is REQUIRED.
        /// </summary>
        public override bool ForwardVisiting { get { return true; } }

        /// <summary>
        /// Returns false in order to signal that update should not be exported only as state before.
        /// </summary>
        public override bool ExportOnlyStateBeforeOperation { get { return false; } }

        /// <summary>
        /// Returns false in order to signal that update should not be exported only as state after.
        /// </summary>
        public override bool ExportOnlyStateAfterOperation { get { return false; } }

        #endregion Public Properties

        #region Private Constants

        /// <summary>
        /// The IF NOT EXISTS guard keeps a repeated run, or an appended export of the same server
        /// and database, from inserting a second row; {3} is the unquoted numeric key.
        /// </summary>
        private const string DATABASE_INSERT_SCRIPT =
            @"IF NOT EXISTS (SELECT * FROM {0}_BEFORE_AFTER_DATABASE WHERE [SERVER] = '{1}' AND [DATABASE] = '{2}')
BEGIN
	INSERT INTO {0}_BEFORE_AFTER_DATABASE VALUES({3}, '{1}', '{2}');
END";

        /// <summary>
        /// {0} is the table prefix and {1} to {9} are LSN, database key, begin time, operation
        /// type, schema, table, user, duration and reconstructed bit, already formatted as
        /// literals, so quoting is up to the formatter.
        /// </summary>
        private const string INSERT_OPERATION_FORMAT = @"INSERT INTO {0}_BEFORE_AFTER_OPERATION VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9});";

        /// <summary>
        /// Ends in a line break because it is written with WriteFormatRaw, which adds none.
        /// </summary>
        private const string INSERT_DETAILS_FORMAT =
            @"INSERT INTO {0}_BEFORE_AFTER_DETAIL VALUES({1}, {2}, {3}, {4}, {5}, {6}, {7}, {8});
";

        private const string RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT = @"PRINT 'RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED FOR {0}'";
        private const string ROW_NOT_AVAILABLE_FORMAT = @"PRINT 'ROW DATA NOT AVAILABLE FOR {0}'";

        /// <summary>
        /// Line numbers and row ordinals start at 1 for each operation row.
        /// </summary>
        private const int LINE_NO_START = 1;
        private const int ROW_ORDINAL_START = 1;
        private const string SCRIPT_HEADER_LINE = @"-- '********************************************************************************************************'";

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Written as the database key in the database row and in every operation and detail
        /// INSERT, so they can be joined.
        /// </summary>
        protected int m_databaseStringHash;

        #endregion Private Fields

        #region Protected Fields

        protected SqlFormatter m_formatter;

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the BeforeAfterSqlExportVisitor visitor.
        /// </summary>
        public BeforeAfterSqlExportVisitor(string fileName, bool isServerUnderEvaluation, string productName)
            : base(fileName, isServerUnderEvaluation, productName, null) { }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Opens the file for writing if necessary.
        /// </summary>
        /// <param name="append">True to append to the end of pre-existing file, false to overwrite</param>
        public override void Open(bool append)
        {
            // Computed once from the server and database names, so every statement in this export
            // carries the same key.
            m_databaseStringHash = (ServerName + DatabaseName).GetHashCode();
            m_formatter = new SqlFormatter();
            SetTextWriterAndFormatter(StreamWriterCreator.Create(FileName, append, System.Text.Encoding.Unicode), m_formatter);
        }

        public override void OutputFooter()
        {
            // Only flushes; each operation already ends with its own GO, so no closing statement
            // is needed.
            FlushStreamWriter();
        }

        public override void OutputHeader()
        {
            var now = System.DateTime.Now;
            WriteLineFormatRaw("--\tCREATED WITH {0} ON {1}", m_productName, m_formatter.FormatToRaw(now));
            WriteEmptyLineRaw();

            if (IsServerUnderEvaluation)
            {
                WriteLineRaw(SCRIPT_HEADER_LINE);
                WriteLineFormatRaw("--\t'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'",
                    m_productName);
                WriteLineRaw(SCRIPT_HEADER_LINE);
                WriteEmptyLineRaw();
            }

            WriteLineRaw(string.Format(ExportVisitorHelpers.BeforeAfterDdl, m_companyName));
            WriteGo();
            WriteEmptyLineRaw();

            WriteLineRaw(string.Format(DATABASE_INSERT_SCRIPT, m_companyName, EscapeSqlLiteral(ServerName),
                EscapeSqlLiteral(DatabaseName), m_databaseStringHash));
            WriteGo();
            WriteEmptyLineRaw();

            // Suppresses the row count message that each of the many single-row INSERTs would
            // otherwise print.
            WriteLineRaw("SET NOCOUNT ON");
            WriteGo();
            WriteEmptyLineRaw();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OutputOperation(InsertRowOperation operation) =>
            OutputInsertDeleteOperation(operation, true);

        /// <summary>
        /// Same steps as the bulk export, but every path ends with GO so each operation is its own
        /// batch.
        /// </summary>
        protected override void OutputOperation(UpdateRowOperation operation)
        {
            var rowReconstructed = operation.RowAfter != null && operation.RowBefore != null &&
                operation.RowAfter.IsValid && operation.RowBefore.IsValid;

            OutputOperationHeader(operation, rowReconstructed);

            OutputClusteredKey(operation);

            if (!rowReconstructed)
            {
                // The GO still ends this operation's batch.
                WriteLineFormatRaw(RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT, operation.Lsn);
                OutputOperationFooter();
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

            OutputOperationFooter();
        }

        protected override void OutputOperation(DeleteRowOperation operation) =>
            OutputInsertDeleteOperation(operation, false);

        protected override void OutputOperation(Common.DdlAuditing.Operations.DdlLogOperation operation)
        {
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Doubles single quotes for a T-SQL string literal; null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value) => value?.Replace("'", "''");

        /// <summary>
        /// Writes nothing when the key is missing or invalid; otherwise each key column becomes a
        /// detail INSERT with the key flag set, its value as the old value and NULL as the new
        /// value.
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
        /// Writes one detail INSERT; a null old or new field becomes NULL through the formatter, as
        /// when inserts leave the old value empty.
        /// </summary>
        private void OutputDetailsLine(Lsn lsn, string fieldName, uint rowOrdinal, uint lineNumber, bool isPrimaryKey,
            Field oldValue, Field newValue)
        {
            WriteFormatRaw(INSERT_DETAILS_FORMAT, m_companyName,
                m_formatter.FormatToRaw(lsn),
                m_formatter.FormatToRaw(m_databaseStringHash),
                m_formatter.FormatToRaw(rowOrdinal),
                m_formatter.FormatToRaw(lineNumber),
                m_formatter.FormatToRaw(isPrimaryKey),
                m_formatter.FormatToRaw(fieldName),
                m_formatter.FormatToRaw(oldValue),
                m_formatter.FormatToRaw(newValue));
        }

        /// <summary>
        /// Writes one operation INSERT per row plus detail INSERTs for each valid row, all in one
        /// batch closed by a single GO after the loop.
        /// </summary>
        private void OutputInsertDeleteOperation(InsertDeleteRowOperation operation, bool isInsert)
        {
            // With no rows, a single operation INSERT flagged as not reconstructed, a PRINT naming
            // the LSN and a GO are written.
            if (operation.RowCount == 0)
            {
                OutputOperationHeader(operation, false);
                OutputNoRowsAvailableError(operation);
                OutputOperationFooter();

                return;
            }

            uint rowOrdinal = ROW_ORDINAL_START;
            foreach (var row in operation)
            {
                bool rowReconstructed = row != null && row.IsValid;
                OutputOperationHeader(operation, rowReconstructed);

                if (rowReconstructed)
                {
                    uint lineNumber = LINE_NO_START;
                    foreach (var field in row)
                    {
                        var oldValue = (isInsert is false) ? field: null;
                        var newValue = (isInsert is true) ? field : null;

                        OutputDetailsLine(operation.Lsn, field.Name, rowOrdinal, lineNumber, false, oldValue, newValue);

                        lineNumber++;
                    }
                }

                // The ordinal advances for invalid rows too, so it keeps the row's position: valid
                // rows 1 and 3 around an invalid row 2 give details with ordinals 1 and 3.
                rowOrdinal++;
            }

            OutputOperationFooter();
        }

        /// <summary>
        /// Virtual, so a subclass can replace the PRINT written for operations that have no rows.
        /// </summary>
        protected virtual void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
            WriteLineFormatRaw(ROW_NOT_AVAILABLE_FORMAT, operation.Lsn);
        }

        private void OutputOperationFooter()
        {
            WriteGo();
        }

        /// <summary>
        /// Operations without a table get "UNKNOWN" for schema and table; a missing begin time or
        /// duration is written as the literal NULL.
        /// </summary>
        private void OutputOperationHeader(DmlLogOperation operation, bool rowReconstructed)
        {
            string tableName = "UNKNOWN";
            string schemaName = "UNKNOWN";

            if (operation.Table is object)
            {
                tableName = operation.Table.Name;
                schemaName = operation.Table.SchemaName;
            }

            WriteLineFormatRaw(INSERT_OPERATION_FORMAT, m_companyName,
                m_formatter.FormatToRaw(operation.Lsn),
                m_formatter.FormatToRaw(m_databaseStringHash),
                operation.Transaction.BeginTime.HasValue ? m_formatter.FormatToRaw(ExportVisitorHelpers.DateToSqlString(operation.Transaction.BeginTime.Value)) : "NULL",
                m_formatter.FormatToRaw(ExportVisitorHelpers.GetOperationTypeName(operation.OperationType)),
                m_formatter.FormatToRaw(schemaName),
                m_formatter.FormatToRaw(tableName),
                m_formatter.FormatToRaw(operation.Transaction.UserName),
                operation.Transaction.Duration.HasValue ? m_formatter.FormatToRaw(operation.Transaction.Duration.Value.TotalMilliseconds) : "NULL",
                m_formatter.FormatToRaw(rowReconstructed));
        }

        #endregion Private Methods

        #region Protected Classes

        /// <summary>
        /// Turns values into T-SQL literals: strings and fields through PrepareStringForSqlOutput,
        /// null strings and null fields as RawNull, numbers in the invariant culture so the decimal
        /// separator never depends on the machine's locale, and booleans as bits.
        /// </summary>
        protected sealed class SqlFormatter : WriterAdapter.Formatter
        {
            private const string BINARY_FIELD_AS_TEXT_PREFIX = "(N'0x";
            private const string FIELD_AS_TEXT_PREFIX = "(N'";
            private const string FIELD_AS_TEXT_SUFFIX = "')";

            public override string RawNotAvailable => RawNull;

            public override string FormatBlobPartToRaw(string value)
            {
                return Utility.PrepareStringForSqlOutput(value, true);
            }

            public override string FormatToRaw(string value) =>
                value is null? RawNull : Utility.PrepareStringForSqlOutput(value, false);

            public override string FormatToRaw(Field value) =>
                value == null || value.IsNull ? RawNull : Utility.PrepareStringForSqlOutput(value.ToString(), false);

            public override string FormatToRaw(System.DateTime value) => FormatToRaw(ExportVisitorHelpers.DateToSqlString(value));

            public override string FormatToRaw(long value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(ulong value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(int value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(uint value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(short value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(ushort value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(byte value) => value.ToString(CultureInfo.InvariantCulture);

            public override string FormatToRaw(double value) => ExportVisitorHelpers.DoubleToString(value);

            public override string FormatToRaw(bool value) => ExportVisitorHelpers.BoolToBit(value);

            /// <summary>
            /// Binary blob columns open with (N'0x and other blobs with (N'; both close with ').
            /// </summary>
            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype) =>
                ExportVisitorHelpers.IsBinaryColumn(type, xtype) ? BINARY_FIELD_AS_TEXT_PREFIX : FIELD_AS_TEXT_PREFIX;

            public override string GetRawBlobSuffix(IColumn column) => FIELD_AS_TEXT_SUFFIX;
        }
        #endregion Protected Classes
    }
}
