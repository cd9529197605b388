/*
 * Turns audited log operations into a T-SQL script of INSERT statements into two tables named from
 * the m_companyName prefix: _LOG_OPERATION and _LOG_OPERATION_DETAIL. Open must run first. It
 * builds the SqlFormatter and hands it, with a Unicode stream writer, to the base class, and every
 * later write goes through that adapter. OutputHeader writes comment lines, the DDL text and SET
 * NOCOUNT ON. Each row operation then writes a header row per affected row, indented detail rows
 * numbered by m_currentLineNo, and a GO. OutputFooter writes the finish time and flushes.
 */
using SelsaRen.Common.DdlAuditing.Operations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Row operations reset the line counter through StartOperationOutput, raise the tab depth in
    /// OutputOperationHeader and lower it in OutputOperationFooter, so each header must be paired
    /// with exactly one footer to bring indentation back to zero between operations.
    /// </summary>
    public class SqlExportVisitor : SqlTextExportVisitor
    {
        #region Constants

        /// <summary>
        /// First ordinal passed to OutputOperationHeader; an insert of three rows gets ordinals 1,
        /// 2 and 3 because the loops post-increment.
        /// </summary>
        private const int ROW_ORDINAL_START = 1;

        /// <summary>
        /// m_currentLineNo goes back to this value once per operation, not per row, so a two-row
        /// insert with three fields each numbers its detail rows 1 to 6.
        /// </summary>
        private const int LINE_NO_START = 1;

        /// <summary>
        /// Written for an update whose before or after row is missing or invalid, with the
        /// operation LSN filling {0}.
        /// </summary>
        private const string RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT =
            @"PRINT 'RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED FOR {0}'";

        /// <summary>
        /// Written for an insert or delete whose RowCount is zero; {0} receives the LSN through
        /// string.Format, not through the formatter.
        /// </summary>
        private const string ROW_NOT_AVAILABLE_FORMAT = "PRINT 'ROW DATA NOT AVAILABLE FOR {0}'";

        /// <summary>
        /// Header row for one affected row of an insert, update or delete: {0} to {18} fill the
        /// leading columns, two literal NULLs follow, then {19} to {21}, and {22} is the table-name
        /// prefix.
        /// </summary>
        private const string DML_OPERATION_FORMAT =
            "INSERT INTO {22}_LOG_OPERATION VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}, NULL, NULL, {19}, {20}, {21})";

        /// <summary>
        /// Header row for a DDL operation; the literal NULLs and the 0 stand where the DML format
        /// carries row-level values, and {18} is the prefix.
        /// </summary>
        private const string DDL_OPERATION_FORMAT =
            "INSERT INTO {18}_LOG_OPERATION VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, NULL, NULL, NULL, NULL, {8}, {9}, {10}, {11}, {12}, NULL, 0, {13}, {14}, {15}, {16}, {17})";

        /// <summary>
        /// Detail row for a DDL operation: line number 0, NULL column name and type, then the
        /// previous and subsequent object scripts in {2} and {3}.
        /// </summary>
        private const string DDL_OPERATION_DETAIL_FORMAT =
            "{0}INSERT INTO {4}_LOG_OPERATION_DETAIL VALUES({1}, 0, NULL, NULL, {2}, {3})";

        /// <summary>
        /// Opening of an insert detail row; the old-value slot is the literal NULL, the new value
        /// is appended by Write(Field), and INSERT_OUTPUT_END closes the statement.
        /// </summary>
        private const string INSERT_OUTPUT_BEGIN_FORMAT =
            "{0}INSERT INTO {5}_LOG_OPERATION_DETAIL VALUES({1}, {2}, {3}, {4}, NULL, ";

        private const string INSERT_OUTPUT_END = ")";

        /// <summary>
        /// Opening of a delete detail row; the field value written next fills the old-value slot
        /// and DELETE_OUTPUT_END supplies NULL for the new value.
        /// </summary>
        private const string DELETE_OUTPUT_BEGIN_FORMAT =
            "{0}INSERT INTO {5}_LOG_OPERATION_DETAIL VALUES({1}, {2}, {3}, {4}, ";

        private const string DELETE_OUTPUT_END = ", NULL)";

        /// <summary>
        /// Same opening as the delete row; OutputColumnChange follows it with the old value,
        /// UPDATE_OUTPUT_MIDDLE, the new value and UPDATE_OUTPUT_END.
        /// </summary>
        private const string UPDATE_OUTPUT_BEGIN_FORMAT =
            "{0}INSERT INTO {5}_LOG_OPERATION_DETAIL VALUES({1}, {2}, {3}, {4}, ";

        private const string UPDATE_OUTPUT_MIDDLE = ", ";

        private const string UPDATE_OUTPUT_END = ")";

        /// <summary>
        /// Blob values sit between a prefix and FIELD_AS_TEXT_SUFFIX; binary columns take this
        /// prefix so their text starts with 0x inside an N'' literal.
        /// </summary>
        private const string BINARY_FIELD_AS_TEXT_PREFIX = "(N'0x";

        private const string FIELD_AS_TEXT_PREFIX = "(N'";

        private const string FIELD_AS_TEXT_SUFFIX = "')";

        private const string DATE_TIME_AS_TEXT_FORMAT = "'{0}'";

        private const string PLUS_SIGN = "+";

        private const string LEFT_PARENTHESIS = "(";

        private const string RIGHT_PARENTHESIS = ")";

        #endregion

        #region Fields

        /// <summary>
        /// Detail-row number within the current operation, written into each detail row and
        /// advanced after each written field.
        /// </summary>
        private int m_currentLineNo;

        /// <summary>
        /// Indentation level; DecrementTabDepth keeps it from going below zero, and m_tabs mirrors
        /// it.
        /// </summary>
        private int m_currentTabDepth;

        /// <summary>
        /// Assigned in Open; every method that formats values dereferences it, so no output method
        /// may run before Open.
        /// </summary>
        protected SqlFormatter m_formatter;

        /// <summary>
        /// Cached run of m_currentTabDepth tab characters, rebuilt on each depth change and placed
        /// at the start of each detail row.
        /// </summary>
        private string m_tabs = string.Empty;

        #endregion

        #region Constructor

        #region SqlFormatter

        /// <summary>
        /// Turns values into SQL literal text for the raw writers. Null strings, null fields and
        /// unavailable values become RawNull, integers use the invariant culture, and strings and
        /// field text go through Utility.PrepareStringForSqlOutput.
        /// </summary>
        protected sealed class SqlFormatter : WriterAdapter.Formatter
        {
            /// <summary>
            /// An unavailable value is written the same way as SQL NULL.
            /// </summary>
            public override string RawNotAvailable => RawNull;

            /// <summary>
            /// Blob parts pass true as the second argument, unlike FormatToRaw(string) and
            /// FormatToRaw(Field), which pass false.
            /// </summary>
            public override string FormatBlobPartToRaw(string value)
            {
                return Utility.PrepareStringForSqlOutput(value, true);
            }

            public override string FormatToRaw(string value)
            {
                // A null string becomes RawNull before PrepareStringForSqlOutput is reached.
                if (value == null)
                {
                    return RawNull;
                }
                return Utility.PrepareStringForSqlOutput(value, false);
            }

            public override string FormatToRaw(Field value)
            {
                // A missing field and a field marked IsNull both give RawNull, so ToString runs
                // only on fields that hold a value.
                if (value == null || value.IsNull)
                {
                    return RawNull;
                }
                return Utility.PrepareStringForSqlOutput(value.ToString(), false);
            }

            public override string FormatToRaw(DateTime value)
            {
                // Dates become a string through ExportVisitorHelpers.DateToSqlString and then pass
                // through the string overload like any other text.
                return FormatToRaw(ExportVisitorHelpers.DateToSqlString(value));
            }

            public override string FormatToRaw(long value)
            {
                // The invariant culture fixes the digit and sign format whatever the thread
                // culture is; each integer overload below does the same.
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(ulong value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(int value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(uint value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(short value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(ushort value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(byte value)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            public override string FormatToRaw(double value)
            {
                // Doubles and booleans get their text from ExportVisitorHelpers.
                return ExportVisitorHelpers.DoubleToString(value);
            }

            public override string FormatToRaw(bool value)
            {
                return ExportVisitorHelpers.BoolToBit(value);
            }

            /// <summary>
            /// Picks the blob opening from the column type and xtype through
            /// ExportVisitorHelpers.IsBinaryColumn.
            /// </summary>
            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                if (ExportVisitorHelpers.IsBinaryColumn(type, xtype))
                {
                    return BINARY_FIELD_AS_TEXT_PREFIX;
                }
                return FIELD_AS_TEXT_PREFIX;
            }

            public override string GetRawBlobSuffix(IColumn column)
            {
                // The same suffix closes binary and text blobs alike.
                return FIELD_AS_TEXT_SUFFIX;
            }
        }

        #endregion

        /// <summary>
        /// Only passes the arguments down the base chain; no writer exists until Open runs.
        /// </summary>
        public SqlExportVisitor(
            string fileName,
            bool isServerUnderEvaluation,
            string productName,
            ExportVisitorColumns includedColumns) : base(fileName, isServerUnderEvaluation, productName, includedColumns)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns false for both state-only flags and true for forward visiting; the update output
        /// writes old and new values side by side.
        /// </summary>
        public override bool ExportOnlyStateAfterOperation => false;

        public override bool ExportOnlyStateBeforeOperation => false;

        public override bool ForwardVisiting => true;

        #endregion



        #region Methods

        #region Open

        /// <summary>
        /// SetTextWriterAndFormatter throws InvalidOperationException while a writer is still set,
        /// so a second Open needs a Close first. StreamWriterCreator maps the file names nul and
        /// con to a null stream.
        /// </summary>
        public override void Open(bool append)
        {
            this.m_formatter = new SqlFormatter();
            SetTextWriterAndFormatter(
                    StreamWriterCreator.Create(FileName, append, Encoding.Unicode),
                    m_formatter
                );
        }

        #endregion

        #region OutputFooter

        public override void OutputFooter()
        {
            // Local time is read once and formatted through the date overload of the formatter.
            DateTime aTime = DateTime.Now;
            WriteEmptyLineRaw();
            WriteLineFormatRaw(
                    "--\tFINISHED ON {0}",
                    this.m_formatter.FormatToRaw(aTime)
                );
            WriteLineRaw("--\tEND OF FILE");
            // Flushes but does not close; the base class Close releases the writer.
            FlushStreamWriter();
        }

        #endregion

        #region OutputHeader

        public override void OutputHeader()
        {
            DateTime aTime = DateTime.Now;
            // The evaluation banner comes before everything else, as SQL comment lines.
            if (IsServerUnderEvaluation)
            {
                WriteLineRaw("--\t'********************************************************************************************************'");
                WriteLineFormatRaw("--\t'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'", this.m_productName);
                WriteLineRaw("--\t'********************************************************************************************************'");
                WriteEmptyLineRaw();
            }
            WriteLineFormatRaw(
                    "--\tCREATED WITH {0} ON {1}",
                    this.m_productName,
                    this.m_formatter.FormatToRaw(aTime)
                );
            WriteLineFormatRaw(
                    "--\tSERVER {0}",
                    this.ServerName
                );
            WriteLineFormatRaw(
                    "--\tDATABASE {0}",
                    this.DatabaseName
                );
            WriteEmptyLineRaw();
            // ExportVisitorHelpers.ExportDdl is a format string filled with the table prefix, and
            // the GO after it ends that batch before SET NOCOUNT ON.
            WriteLineRaw(
                string.Format(ExportVisitorHelpers.ExportDdl, this.m_companyName)
            );
            WriteGo();
            WriteEmptyLineRaw();
            WriteLineRaw("SET NOCOUNT ON");
            WriteGo();
            WriteEmptyLineRaw();
        }

        #endregion

        #region OutputOperation

        /// <summary>
        /// A zero-row insert still gets one header with ordinal 1 and rowReconstructed false, then
        /// the PRINT notice and a footer. Otherwise each row gets its own header and footer. An
        /// invalid row keeps its header, with rowReconstructed false but no detail rows, and still
        /// uses up an ordinal.
        /// </summary>
        protected override void OutputOperation(InsertRowOperation operation)
        {
            StartOperationOutput();
            if (operation.RowCount == 0)
            {
                OutputOperationHeader(operation, null, null, false, false, ROW_ORDINAL_START);
                OutputNoRowsAvailableError(operation);
                OutputOperationFooter();
                return;
            }
            uint i = ROW_ORDINAL_START;
            foreach (Row row in operation)
            {
                bool rowExists = row.IsValid;
                OutputOperationHeader(operation, row, null, rowExists, false, i++);
                if (rowExists)
                {
                    // Passing true makes each field an insert detail row, with the value in the
                    // new-value slot.
                    OutputRow(row, operation, true);
                }
                OutputOperationFooter();
            }
        }

        protected override void OutputOperation(UpdateRowOperation operation)
        {
            StartOperationOutput();

            Row beforeRow = operation.RowBefore;
            Row afterRow = operation.RowAfter;

            // If either image is missing or invalid, the header is keyed by the clustered key
            // alone. The key's fields are written as insert-style rows when the key is valid, and
            // the PRINT notice follows.
            if (beforeRow == null || afterRow == null ||
                !beforeRow.IsValid || !afterRow.IsValid)
            {
                OutputOperationHeader(
                    operation,
                    null,
                    operation.ClusteredKey,
                    false,
                    false,
                    ROW_ORDINAL_START
                    );
                if (operation.ClusteredKey != null && operation.ClusteredKey.IsValid)
                {
                    OutputRow(operation.ClusteredKey, operation, true);
                }
                WriteLineFormatRaw(
                        RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT,
                        operation.Lsn
                    );
            }
            else
            {
                // Both images exist: the header uses the after row and takes the operation's
                // partial-reconstruction flag.
                OutputOperationHeader(
                    operation,
                    afterRow,
                    operation.ClusteredKey,
                    true,
                    operation.PartiallyReconstructed,
                    ROW_ORDINAL_START
                    );

                // Only the fields chosen by GetUpdatedFieldsToOutput are written, one detail row
                // each with old and new values.
                IEnumerable<UpdatedField> changedFields = GetUpdatedFieldsToOutput(operation);
                foreach (var aColumnChange in changedFields)
                {
                    // Name and type come from the new value when present, otherwise from the old
                    // one, so a field with a null new value still gets a column name.
                    Field field = aColumnChange.m_newValue != null ? aColumnChange.m_newValue : aColumnChange.m_oldValue;
                    OutputColumnChange(
                        operation,
                        field,
                        aColumnChange.m_oldValue,
                        aColumnChange.m_newValue
                        );
                    // The counter advances here because OutputColumnChange does not touch it;
                    // OutputRow does the same for inserts and deletes.
                    m_currentLineNo++;
                }
            }
            // One footer closes the single header written on either branch.
            OutputOperationFooter();
        }

        /// <summary>
        /// Same shape as the insert path, but rows go out with isInsertRow false, so values land in
        /// the old-value slot.
        /// </summary>
        protected override void OutputOperation(DeleteRowOperation operation)
        {
            StartOperationOutput();
            if (operation.RowCount == 0)
            {
                OutputOperationHeader(operation, null, null, false, false, ROW_ORDINAL_START);
                OutputNoRowsAvailableError(operation);
                OutputOperationFooter();
                return;
            }
            uint i = ROW_ORDINAL_START;
            foreach (Row row in operation)
            {
                bool rowExists = row.IsValid;
                OutputOperationHeader(operation, row, null, rowExists, false, i++);
                if (rowExists)
                {
                    OutputRow(row, operation, false);
                }
                OutputOperationFooter();
            }
        }

        /// <summary>
        /// DDL output skips StartOperationOutput and the header/footer pair. It writes one
        /// operation row and one detail row indented by one tab, restores the depth, and writes no
        /// GO.
        /// </summary>
        protected override void OutputOperation(SelsaRen.Common.DdlAuditing.Operations.DdlLogOperation operation)
        {
            WriteLineFormatRaw(
                    DDL_OPERATION_FORMAT,
                    /* {0} LSN                     */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {1} OPERATION NAME          */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.OperationType, operation.Name)),
                    /* {2} AFFECTED OBJECT NAME    */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.AffectedObjectName, operation.AffectedObjectName)),
                    /* {3} USERNAME                */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Username, operation.Transaction.UserName)),
                    /* {4} TRANSID                 */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.TransactionId, operation.TransId)),
                    /* {5} BEGIN_TIME              */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.BeginTime, operation.Transaction.BeginTime)),
                    /* {6} END_TIME                */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.EndTime, operation.Transaction.EndTime)),
                    /* {7} DESCRIPTION             */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Description, operation.Transaction.Description)),
                    /* {8} APPLICATION             */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.Spid, operation.Transaction.Spid)),
                    /* {9} SERVER NAME             */ m_formatter.FormatToRaw(this.ServerName),
                    /* {10} DATABASE NAME          */ m_formatter.FormatToRaw(this.DatabaseName),
                    /* {11} TRANSACTION STATE      */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.State, operation.Transaction.State)),
                    /* {12} AFFECTED OBJECT SCHEMA */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema, operation.AffectedObjectSchema)),
                    /* {13} PARENT OBJECT SCHEMA   */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.ParentObjectSchema, operation.ParentObjectSchema)),
                    /* {14} PARENT OBJECT NAME     */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.ParentObjectName, operation.ParentObjectName)),
                    /* {15} PREV OPERATION LSN     */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn, operation.PreviousOperationLsn)),
                    /* {16} DURATION               */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Duration, operation.Transaction.Duration)),
                    /* {17} LOG ON TIME            */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.LogOnTime, operation.Transaction.LogOnTime)),
                    /* {18} TABLE PREFIX           */ m_companyName
                );
            // Raising the depth here only affects m_tabs for the one detail row and is undone
            // right after.
            IncrementTabDepth();
            WriteLineFormatRaw(
                    DDL_OPERATION_DETAIL_FORMAT,
                    /* {0} TAB               */ m_tabs,
                    /* {1} LSN               */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {2} PREV OBJ STATE    */ m_formatter.FormatToRaw(operation.PreviousStateScript),
                    /* {3} SUBS OBJ STATE    */ m_formatter.FormatToRaw(operation.SubsequentStateScript),
                    /* {4} TABLE PREFIX      */ m_companyName
                );
            DecrementTabDepth();
        }

        #endregion

        #region StartOperationOutput

        /// <summary>
        /// Each insert, update and delete starts its detail numbering at LINE_NO_START here.
        /// </summary>
        protected override void StartOperationOutput()
        {
            m_currentLineNo = LINE_NO_START;
        }

        #endregion

        #region DecrementTabDepth

        private void DecrementTabDepth()
        {
            // The guard keeps the depth at zero when a footer runs with no matching header.
            if (m_currentTabDepth > 0)
            {
                m_currentTabDepth--;
                m_tabs = GetTabs();
            }
        }

        #endregion

        #region GetTabs

        /// <summary>
        /// Depth 2 gives two tab characters; depth 0 gives an empty string.
        /// </summary>
        private string GetTabs()
        {
            StringBuilder tabBuilder = new StringBuilder();
            for (int i = 0; i < m_currentTabDepth; i++)
            {
                tabBuilder.Append('\t');
            }
            return tabBuilder.ToString();
        }

        #endregion

        #region IncrementTabDepth

        private void IncrementTabDepth()
        {
            m_currentTabDepth++;
            m_tabs = GetTabs();
        }

        #endregion

        #region OutputColumnChange

        /// <summary>
        /// Writes one update detail row. The opening carries the LSN, the current line number, and
        /// the column name and SQL Server type declaration from field. Then come the old value, the
        /// separator, the new value and the closing parenthesis. Write(Field) formats each value
        /// through the formatter.
        /// </summary>
        private void OutputColumnChange(DmlLogOperation operation, Field field, Field oldValue, Field newValue)
        {
            WriteFormatRaw(
                    UPDATE_OUTPUT_BEGIN_FORMAT,
                    /* {0} TAB    */ m_tabs,
                    /* {1} LSN    */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {2} LINE   */ m_formatter.FormatToRaw(m_currentLineNo),
                    /* {3} COLUMN */ m_formatter.FormatToRaw(field.Name),
                    /* {4} TYPE   */ m_formatter.FormatToRaw(field.SqlServerTypeDeclaration),
                    /* {5} TABLE PREFIX */ m_companyName
                );
            Write(oldValue);
            WriteRaw(UPDATE_OUTPUT_MIDDLE);
            Write(newValue);
            WriteLineRaw(UPDATE_OUTPUT_END);
        }

        /// <summary>
        /// Delete detail row: the field's value fills the old-value slot, followed by NULL for the
        /// new value.
        /// </summary>
        private void OutputColumnForDelete(Field field, DmlLogOperation operation)
        {
            WriteFormatRaw(
                    DELETE_OUTPUT_BEGIN_FORMAT,
                    /* {0} TAB    */ m_tabs,
                    /* {1} LSN    */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {2} LINE   */ m_formatter.FormatToRaw(m_currentLineNo),
                    /* {3} COLUMN */ m_formatter.FormatToRaw(field.Name),
                    /* {4} TYPE   */ m_formatter.FormatToRaw(field.SqlServerTypeDeclaration),
                    /* {5} TABLE PREFIX */ m_companyName
                );
            Write(field);
            WriteLineRaw(DELETE_OUTPUT_END);
        }

        /// <summary>
        /// Insert detail row: NULL for the old value, then the field's value, then the closing
        /// parenthesis.
        /// </summary>
        private void OutputColumnForInsert(Field field, DmlLogOperation operation)
        {
            WriteFormatRaw(
                    INSERT_OUTPUT_BEGIN_FORMAT,
                    /* {0} TAB    */ m_tabs,
                    /* {1} LSN    */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {2} LINE   */ m_formatter.FormatToRaw(m_currentLineNo),
                    /* {3} COLUMN */ m_formatter.FormatToRaw(field.Name),
                    /* {4} TYPE   */ m_formatter.FormatToRaw(field.SqlServerTypeDeclaration),
                    /* {5} TABLE PREFIX */ m_companyName
                );
            Write(field);
            WriteLineRaw(INSERT_OUTPUT_END);
        }

        #endregion

        #region OutputNoRowsAvailableError

        /// <summary>
        /// Virtual, so a subclass can replace the notice written for an insert or delete with no
        /// rows.
        /// </summary>
        protected virtual void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
            WriteLineFormatRaw(ROW_NOT_AVAILABLE_FORMAT, operation.Lsn);
        }

        #endregion

        #region OutputOperationFooter

        /// <summary>
        /// Lowers the indentation raised by OutputOperationHeader and ends the batch with GO.
        /// </summary>
        private void OutputOperationFooter()
        {
            DecrementTabDepth();
            WriteGo();
        }

        #endregion

        #region OutputOperationHeader

        /// <summary>
        /// Writes the operation row for one affected row and raises the tab depth for its detail
        /// rows. row and clusteredIndexRow both feed ExportVisitorHelpers.GetIdKey, and either may
        /// be null, as the zero-row and fallback paths pass. The flags and the ordinal are written
        /// as given.
        /// </summary>
        private void OutputOperationHeader(
            DmlLogOperation operation,
            Row row,
            Row clusteredIndexRow,
            bool rowReconstructed,
            bool rowPartiallyReconstructed,
            uint rowOrdinal
            )
        {

            WriteLineFormatRaw(
                    DML_OPERATION_FORMAT,
                    /* {0} LSN                    */ m_formatter.FormatToRaw(operation.Lsn),
                    /* {1} OPERATION TYPE         */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.OperationType, operation.OperationType)),
                    /* {2} TABLE NAME             */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.AffectedObjectName, operation.Table.Name)),
                    /* {3} USER NAME              */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Username, operation.Transaction.UserName)), 
                    /* {4} TRANS ID               */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.TransactionId, operation.TransId)),
                    /* {5} BEGIN TIME             */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.BeginTime, operation.Transaction.BeginTime)),
                    /* {6} END TIME               */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.EndTime, operation.Transaction.EndTime)),
                    /* {7} DESCRIPTION            */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Description, operation.Transaction.Description)),
                    /* {8} ROW RECONSTRUCTED      */ m_formatter.FormatToRaw(rowReconstructed),
                    /* {9} PAGE ID                */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.PageId, operation.PageId)),
                    /* {10} SLOTID                */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.SlotId, operation.SlotId)),
                    /* {11} IDKEY                 */ m_formatter.FormatToRaw(ExportVisitorHelpers.GetIdKey(operation.Table, row, clusteredIndexRow)),
                    /* {12} APPLICATION           */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.Spid, operation.Transaction.Spid)),
                    /* {13} SERVER                */ m_formatter.FormatToRaw(this.ServerName),
                    /* {14} DATABASE              */ m_formatter.FormatToRaw(this.DatabaseName),
                    /* {15} STATE                 */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.State, operation.Transaction.State)),
                    /* {16} SCHEMA NAME           */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema, operation.Table.SchemaName)),
                    /* {17} PARTIALLY RECONSTRUCT */ m_formatter.FormatToRaw(rowPartiallyReconstructed),
                    /* {18} ROW ORDINAL           */ m_formatter.FormatToRaw(rowOrdinal),
                    /* {19} PREV OPERATION LSN    */ m_formatter.FormatToRaw(NullableIfColumnNotIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn, operation.PreviousOperationLsn)),
                    /* {20} DURATION              */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.Duration, operation.Transaction.Duration)),
                    /* {21} LOG ON TIME           */ m_formatter.FormatToRaw(NullIfColumnNotIncluded(LocalAuditorForLogClient.Column.LogOnTime, operation.Transaction.LogOnTime)),
                    /* {22} PREFIX                */ m_companyName
                );
            // OutputOperationFooter must follow to lower the depth again.
            IncrementTabDepth();
        }

        #endregion

        #region OutputRow

        /// <summary>
        /// Nothing is written for an operation without a Table. Null fields are skipped and use up
        /// no line number, so fields A, null, B get lines n and n+1.
        /// </summary>
        private void OutputRow(Row row, DmlLogOperation operation, bool isInsertRow)
        {
            if (operation.Table == null)
            {
                return;
            }
            foreach (Field field in row)
            {
                if (field != null)
                {
                    if (isInsertRow)
                    {
                        OutputColumnForInsert(field, operation);
                    }
                    else
                    {
                        OutputColumnForDelete(field, operation);
                    }
                    m_currentLineNo++;
                }
            }
        }

        #endregion

        #endregion
    }
}
