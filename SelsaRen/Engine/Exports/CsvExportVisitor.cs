/*
 * Writes audit log operations to a Unicode CSV file as a line of column titles followed by lines
 * for each operation. Open creates the formatter and the blank padding that continuation lines
 * start with, so it must run before OutputHeader or any operation output. Each OutputOperation
 * overload builds a line of transaction columns, filtered by ColumnIsIncluded, and then writes row
 * data, updated values or DDL scripts on following lines behind the padding. The nested
 * CsvFormatter quotes cell text and marks nulls, and the base class writer sends text either raw
 * or through that formatter.
 */
namespace SelsaRen.Engine.Exports
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using SelsaRen.Common.DdlAuditing.Operations;
    using LocalAuditorForLogClient;

    /// <summary>
    /// Class that implements CSV export
    /// </summary>
    public sealed class CsvExportVisitor : TextExportVisitor
    {
        /// <summary>
        /// Wraps a value in double quotes. CsvFormatter.FormatToRaw(string) applies it after the
        /// text has been through the escaping helpers, so abc becomes "abc".
        /// </summary>
        private const string DOUBLE_QUOTES_COLUMN_FORMAT = "\"{0}\"";

        private const string FOLLOWING_QUOTED_COLUMN_FORMAT = ",\"{0}\"";

        private const string COMMA_VALUE_FORMAT = ",{0}";

        private const string COMMA = ",";

        private const string COMMA_NULL = ",NULL";

        private const string TWO_COMMA_SEPARATED_VALUES_FORMAT = "{0},{1}";

        /// <summary>
        /// Padding followed by a quoted operation name, for example the padding and then
        /// ,"INSERTED".
        /// </summary>
        private const string ROW_HEADER_FORMAT_WITH_OPERATION = "{0},\"{1}\"";


        /// <summary>
        /// Operation name that OutputRows receives for inserts and writes in the operation cell of
        /// each values line.
        /// </summary>
        private const string INSERTED = "INSERTED";

        private const string DELETED = "DELETED";

        private const string UPDATED_FROM_FORMAT = "{0}";

        private const string UPDATED_TO_FORMAT = "{0}";

        /// <summary>
        /// Used on the old-values line of an update when the operation column is included. The {0}
        /// receives the padding.
        /// </summary>
        private const string UPDATED_FROM_FORMAT_WITH_OPERATION = "{0},\"UPDATED FROM\"";

        private const string UPDATED_TO_FORMAT_WITH_OPERATION = "{0},\"UPDATED TO\"";


        /// <summary>
        /// Opens a quoted cell for blob output. GetRawBlobSuffix closes it with END_QUOTE, and
        /// FormatBlobPartToRaw adds no quotes of its own, so all parts written between them form
        /// one cell.
        /// </summary>
        private const string BEGIN_QUOTE_FORMAT = "\"{0}";

        private const string END_QUOTE = "\"";

        /// <summary>
        /// One empty quoted cell with its trailing comma. GetRowHeaderEmptyString repeats it and
        /// then trims the final comma.
        /// </summary>
        private const string EMPTY_COLUMN = "\"\",";

        private const string EMPTY_RAW_VALUE = "\"\"";

        /// <summary>
        /// Written instead of column names when GetRowColumnNamesAsRaw gets a null or invalid row.
        /// </summary>
        private const string ROW_NOT_RECONSTRUCTED = "\"ROW NOT RECONSTRUCTED\"";

        /// <summary>
        /// Appended after a DML header when an update lacks a valid before or after row.
        /// </summary>
        private const string RECORD_CHANGE_HISTORY_NOT_RECONSTRUCTED_FORMAT =
            "{0}, \"RECORD CHANGE HISTORY COULD NOT BE CONSTRUCTED\"";

        /// <summary>
        /// Appended after a DML header when an insert or delete has no rows.
        /// </summary>
        private const string ROW_NOT_AVAILABLE_FORMAT = "{0}, \"ROW DATA NOT AVAILABLE\"";


        /// <summary>
        /// Column 'LSN'
        /// </summary>
        private const string COLUMN_LSN = "LSN";

        /// <summary>
        /// Column 'Previous LSN'
        /// </summary>
        private const string COLUMN_PREVIOUS_LSN = "Previous LSN";

        /// <summary>
        /// Column 'Schema'
        /// </summary>
        private const string COLUMN_AFFECTED_OBJECT_SCHEMA = "Schema";

        /// <summary>
        /// Column 'Object'
        /// </summary>
        private const string COLUMN_AFFECTED_OBJECT_NAME = "Object";

        /// <summary>
        /// Column 'Parent Schema'
        /// </summary>
        private const string COLUMN_PARENT_OBJECT_SCHEMA = "Parent Schema";

        /// <summary>
        /// Column 'Parent Object'
        /// </summary>
        private const string COLUMN_PARENT_OBJECT_NAME = "Parent Object";

        /// <summary>
        /// Column 'User'
        /// </summary>
        private const string COLUMN_USER = "User";

        /// <summary>
        /// Column 'Transaction ID'
        /// </summary>
        private const string COLUMN_TRANSACTION_ID = "Transaction ID";

        /// <summary>
        /// Column 'State'
        /// </summary>
        private const string COLUMN_STATE = "State";

        /// <summary>
        /// Column 'Begin Time'
        /// </summary>
        private const string COLUMN_BEGIN_TIME = "Begin Time";

        /// <summary>
        /// Column 'End Time'
        /// </summary>
        private const string COLUMN_END_TIME = "End Time";

        /// <summary>
        /// Column 'Description'
        /// </summary>
        private const string COLUMN_DESCRIPTION = "Description";

        /// <summary>
        /// Column 'Row Reconstructed'
        /// </summary>
        private const string COLUMN_ROW_RECONSTRUCTED = "Row Reconstructed";

        /// <summary>
        /// Column 'Row Partially Reconstructed'
        /// </summary>
        private const string COLUMN_ROW_PARTIALLY_RECONSTRUCTED = "Row Partially Reconstructed";

        /// <summary>
        /// Column 'Page ID'
        /// </summary>
        private const string COLUMN_PAGE_ID = "Page ID";

        /// <summary>
        /// Column 'Slot ID'
        /// </summary>
        private const string COLUMN_SLOT_ID = "Slot ID";

        /// <summary>
        /// Column 'ID Key'
        /// </summary>
        private const string COLUMN_ID_KEY = "ID Key";

        /// <summary>
        /// Column 'Client Host'
        /// </summary>
        private const string COLUMN_CLIENT_HOST = "Client Host";

        /// <summary>
        /// Column 'Application'
        /// </summary>
        private const string COLUMN_APPLICATION = "Application";

        /// <summary>
        /// Column 'SPID'
        /// </summary>
        private const string COLUMN_SPID = "SPID";

        /// <summary>
        /// Column 'Server'
        /// </summary>
        private const string COLUMN_SERVER = "Server";

        /// <summary>
        /// Column 'Database'
        /// </summary>
        private const string COLUMN_DATABASE = "Database";

        /// <summary>
        /// Column 'Row Ordinal'
        /// </summary>
        private const string COLUMN_ROW_ORDINAL = "Row Ordinal";

        /// <summary>
        /// Column 'User ID or SID'
        /// </summary>
        private const string COLUMN_USER_ID_OR_SID = "User ID or SID";

        /// <summary>
        /// Column 'Logon Time'
        /// </summary>
        private const string COLUMN_LOGIN_TIME = "Logon Time";

        /// <summary>
        /// Column 'Duration'
        /// </summary>
        private const string COLUMN_DURATION = "Duration";

        /// <summary>
        /// Column 'Operation/Script'
        /// </summary>
        private const string COLUMN_OPERATION = "Operation/Script";

        /// <summary>
        /// Column 'Columns/Values/DDL'
        /// </summary>
        private const string COLUMN_COLVALS = "Columns/Values/DDL";

        /// <summary>
        /// Column 'DDL'
        /// </summary>
        private const string COLUMN_DDL_STATE_SCRIPT = "DDL";

        /// <summary>
        /// Present value of script before operation execution column
        /// </summary>
        private const string PREVIOUS_STATE_SCRIPT = "PRE-OPERATION";

        /// <summary>
        /// Present value of script after operation execution column
        /// </summary>
        private const string SUBSEQUENT_STATE_SCRIPT = "POST-OPERATION";


        /// <summary>
        /// Created in Open and shared with the base writer. AppendFirstColumn and every FormatToRaw
        /// call here fail with a null reference if Open has not run.
        /// </summary>
        private CsvFormatter m_formatter;

        /// <summary>
        /// Blank cells that begin each continuation line: values, updated from and to, and DDL
        /// scripts. It stays empty until Open computes it.
        /// </summary>
        private string m_emptyRowHeader = string.Empty;

        /// <summary>
        /// Added to IncludedColumnsCount when GetRowHeaderEmptyString sizes the padding.
        /// </summary>
        private const int FIXED_COLUMNS_COUNT = 7;

        /// <summary>
        /// Row ordinals count from this value. Update lines and the no-rows and change-history
        /// error lines always use it.
        /// </summary>
        private const int ROW_ORDINAL_START = 1;

        public CsvExportVisitor(string fileName, bool isServerUnderEvaluation, string productName,
            ExportVisitorColumns includedColumns)
            : base(fileName, isServerUnderEvaluation, productName, includedColumns)
        {
        }

        /// <summary>
        /// Neither this property nor ExportOnlyStateBeforeOperation restricts the states. The
        /// update and DDL output in this class writes both the before and the after state.
        /// </summary>
        public override bool ExportOnlyStateAfterOperation
        {
            get { return false; }
        }

        public override bool ExportOnlyStateBeforeOperation
        {
            get { return false; }
        }

        public override bool ForwardVisiting
        {
            get { return true; }
        }

        /// <summary>
        /// Appends a separator and text that is already formatted, with no second quoting pass. It
        /// is used for time values the formatter has already produced.
        /// </summary>
        private static void AppendRawFollowerColumn(StringBuilder sb, string rawValue)
        {
            sb.Append(COMMA);
            sb.Append(rawValue);
        }

        /// <summary>
        /// Writes a title only when its column is included. This keeps the title line in step with
        /// the conditional cells in the DML and DDL header builders.
        /// </summary>
        private void AddFilteredColumnHeader(StringBuilder sb, Column column, string columnName)
        {
            if (ColumnIsIncluded(column))
            {
                AppendFollowerColumn(sb, columnName);
            }
        }

        /// <summary>
        /// Null becomes an empty quoted cell. Other values go through ToString and FormatToRaw, so
        /// the result is a quoted cell; for example, 42 becomes "42".
        /// </summary>
        private void AppendFirstColumn(StringBuilder sb, object value)
        {
            if (value == null)
                sb.Append(m_formatter.FormatToRaw(string.Empty));
            else
                sb.Append(m_formatter.FormatToRaw(value.ToString()));
        }

        private void AppendFollowerColumn(StringBuilder sb, object value)
        {
            sb.Append(COMMA);
            AppendFirstColumn(sb, value);
        }

        /// <summary>
        /// Builds the transaction part of a DDL line in the same column order as OutputHeader.
        /// Positions that only apply to rows (reconstruction flags, page, slot, ID key, row
        /// ordinal) get empty cells under the same inclusion checks as the title line, so later
        /// cells stay under their titles. The last cell puts DDL in the Columns/Values/DDL
        /// position.
        /// </summary>
        private string GetDdlHeaderAsRaw(DdlLogOperation operation)
        {
            var sb = new StringBuilder();

            AppendFirstColumn(sb, operation.Lsn);

            if (ColumnIsIncluded(Column.PreviousOperationLsn))
                AppendFollowerColumn(sb, operation.PreviousOperationLsn);

            if (ColumnIsIncluded(Column.AffectedObjectSchema))
                AppendFollowerColumn(sb, operation.AffectedObjectSchema);

            if (ColumnIsIncluded(Column.AffectedObjectName))
                AppendFollowerColumn(sb, operation.AffectedObjectName);

            if (ColumnIsIncluded(Column.ParentObjectSchema))
                AppendFollowerColumn(sb, operation.ParentObjectSchema);

            if (ColumnIsIncluded(Column.ParentObjectName))
                AppendFollowerColumn(sb, operation.ParentObjectName);

            if (ColumnIsIncluded(Column.Username))
                AppendFollowerColumn(sb, operation.Transaction.UserName);

            if (ColumnIsIncluded(Column.TransactionId))
                AppendFollowerColumn(sb, operation.TransId);

            if (ColumnIsIncluded(Column.State))
                AppendFollowerColumn(sb, ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));

            // Times use a formatter overload whose output is already raw, so they are appended as
            // they are.
            if (ColumnIsIncluded(Column.BeginTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.BeginTime));

            if (ColumnIsIncluded(Column.EndTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.EndTime));

            if (ColumnIsIncluded(Column.Duration))
                AppendFollowerColumn(sb, operation.Transaction.Duration);

            if (ColumnIsIncluded(Column.Description))
                AppendFollowerColumn(sb, operation.Transaction.Description);

            // Row Reconstructed and Row Partially Reconstructed are always in the title line, so
            // two empty cells hold their places.
            AppendFollowerColumn(sb, string.Empty);
            AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.PageId))
                AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.SlotId))
                AppendFollowerColumn(sb, string.Empty);

            // Fills the unconditional ID Key position.
            AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.Spid))
                AppendFollowerColumn(sb, operation.Transaction.Spid);

            // Server and Database come from the base class, followed by an empty Row Ordinal cell.
            AppendFollowerColumn(sb, ServerName);
            AppendFollowerColumn(sb, DatabaseName);
            AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.UserIdOrSid))
                AppendFollowerColumn(sb, operation.Transaction.UserIdSid);

            if (ColumnIsIncluded(Column.LogOnTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.LogOnTime));

            if (ColumnIsIncluded(Column.OperationType))
                AppendFollowerColumn(sb, operation.Name);

            AppendFollowerColumn(sb, COLUMN_DDL_STATE_SCRIPT);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the transaction part of an insert, delete or update line in title-line order.
        /// Parent schema and parent name are always empty here. The reconstruction flags go through
        /// BoolToBit, the ID key comes from the table, row and clustered index row, and rowOrdinal
        /// fills the Row Ordinal cell. Nothing is written for the Columns/Values/DDL position;
        /// callers append names or a status message after it.
        /// </summary>
        private string GetDmlHeaderAsRaw(DmlLogOperation operation, Row row, bool rowReconstructed,
            bool rowPartiallyReconstructed, uint rowOrdinal, Row clusteredIndexRow)
        {
            var sb = new StringBuilder();

            AppendFirstColumn(sb, operation.Lsn);

            if (ColumnIsIncluded(Column.PreviousOperationLsn))
                AppendFollowerColumn(sb, operation.PreviousOperationLsn);

            if (ColumnIsIncluded(Column.AffectedObjectSchema))
                AppendFollowerColumn(sb, operation.Table.SchemaName);

            if (ColumnIsIncluded(Column.AffectedObjectName))
                AppendFollowerColumn(sb, operation.Table.Name);

            if (ColumnIsIncluded(Column.ParentObjectSchema))
                AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.ParentObjectName))
                AppendFollowerColumn(sb, string.Empty);

            if (ColumnIsIncluded(Column.Username))
                AppendFollowerColumn(sb, operation.Transaction.UserName);

            if (ColumnIsIncluded(Column.TransactionId))
                AppendFollowerColumn(sb, operation.TransId);

            if (ColumnIsIncluded(Column.State))
                AppendFollowerColumn(sb, ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));

            if (ColumnIsIncluded(Column.BeginTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.BeginTime));

            if (ColumnIsIncluded(Column.EndTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.EndTime));

            if (ColumnIsIncluded(Column.Duration))
                AppendFollowerColumn(sb, operation.Transaction.Duration);

            if (ColumnIsIncluded(Column.Description))
                AppendFollowerColumn(sb, operation.Transaction.Description);

            AppendFollowerColumn(sb,  ExportVisitorHelpers.BoolToBit(rowReconstructed));
            AppendFollowerColumn(sb, ExportVisitorHelpers.BoolToBit(rowPartiallyReconstructed));

            if (ColumnIsIncluded(Column.PageId))
                AppendFollowerColumn(sb, operation.PageId);

            if (ColumnIsIncluded(Column.SlotId))
                AppendFollowerColumn(sb, operation.SlotId);

            // Always written, to match the unconditional ID Key title. Row is null when this is
            // reached from the no-rows and change-history error lines.
            AppendFollowerColumn(sb, ExportVisitorHelpers.GetIdKey(operation.Table, row, clusteredIndexRow));

            if (ColumnIsIncluded(Column.Spid))
                AppendFollowerColumn(sb, operation.Transaction.Spid);

            AppendFollowerColumn(sb, ServerName);

            AppendFollowerColumn(sb, DatabaseName);

            AppendFollowerColumn(sb, rowOrdinal);

            if (ColumnIsIncluded(Column.UserIdOrSid))
                AppendFollowerColumn(sb, operation.Transaction.UserIdSid);

            if (ColumnIsIncluded(Column.LogOnTime))
                AppendRawFollowerColumn(sb, m_formatter.FormatToRaw(operation.Transaction.LogOnTime));


            if (ColumnIsIncluded(Column.OperationType))
                AppendFollowerColumn(sb, ExportVisitorHelpers.GetOperationTypeName(operation.OperationType));


            return sb.ToString();
        }

        /// <summary>
        /// Produces the comma-separated, quoted names of the row's fields. A null field still gets
        /// its separator but no name, so later names keep their positions: fields a, null and c
        /// give "a",,"c". A valid row without a table gives the TABLE NOT AVAILABLE marker instead.
        /// </summary>
        private string GetRowColumnNamesAsRaw(Row row)
        {
            var sb = new StringBuilder();

            if (row != null && row.IsValid)
            {
                if (row.Table == null)
                {
                    sb.Append("\"TABLE NOT AVAILABLE\"");
                }
                else
                {
                    bool first = true;
                    foreach (Field field in row)
                    {
                        if (first)
                            first = false;
                        else
                            sb.Append(COMMA);

                        if (field != null)
                            sb.Append(m_formatter.FormatToRaw(field.Name));
                    }
                }
            }
            else
            {
                sb.Append(ROW_NOT_RECONSTRUCTED);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the padding as empty quoted cells, one fewer for each of OperationSql and
        /// OperationType that is included. Example: IncludedColumnsCount 10 with only OperationType
        /// included gives 10 + 7 - 1 = 16 cells, "","",...,"", with the final comma trimmed. A
        /// count of zero yields an empty string, and a negative count makes Insert throw.
        /// </summary>
        private string GetRowHeaderEmptyString()
        {
            int emptyColumnsCount = IncludedColumnsCount + FIXED_COLUMNS_COUNT;

            if (ColumnIsIncluded(Column.OperationSql))
                emptyColumnsCount -= 1;

            if (ColumnIsIncluded(Column.OperationType))
                emptyColumnsCount -= 1;

            // TrimEnd removes only the last comma, because the character before it is a quote.
            return new StringBuilder().Insert(0, EMPTY_COLUMN, emptyColumnsCount).ToString().TrimEnd(',');
        }

        private void OutputDdlHeader(DdlLogOperation operation)
        {
            WriteLineRaw(GetDdlHeaderAsRaw(operation));
        }

        /// <summary>
        /// A null script writes nothing. Otherwise one line is written: the padding, the optional
        /// quoted operation name, then the script in the next cell. The script goes through Write
        /// rather than WriteRaw, unlike the structural text before it.
        /// </summary>
        private void OutputDdlStateScript(string operationName, string ddlState)
        {
            if(ddlState == null)
                return;

            if (ColumnIsIncluded(Column.OperationType))
            {
                WriteFormatRaw(ROW_HEADER_FORMAT_WITH_OPERATION, m_emptyRowHeader, operationName);
            }
            else
            {
                WriteRaw(m_emptyRowHeader);
            }

            WriteRaw(COMMA);
            Write(ddlState);
            WriteEmptyLineRaw();
        }

        private void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
            WriteLineFormatRaw(ROW_NOT_AVAILABLE_FORMAT,
                GetDmlHeaderAsRaw(operation, null, false, false, ROW_ORDINAL_START, null));
        }

        /// <summary>
        /// Writes a values line: padding and operation cell from OutputValuesHeader, then each
        /// field through Write after a comma, then the line end.
        /// </summary>
        private void OutputRow(string operationName, Row row)
        {
            OutputValuesHeader(operationName);

            foreach (Field field in row)
            {
                WriteRaw(COMMA);
                Write(field);
            }

            WriteEmptyLineRaw();
        }

        /// <summary>
        /// Writes every row of an insert or delete. With no rows it writes one error line and
        /// nothing else. Ordinals start at 1 and advance for invalid rows too. A valid row gives a
        /// line with its header and field names, then a values line; an invalid row gives only the
        /// header, with Row Reconstructed taken from IsValid. Example: three rows with the second
        /// invalid give ordinals 1, 2 and 3 and five lines.
        /// </summary>
        private void OutputRows(string operationName, InsertDeleteRowOperation operation)
        {
            if (operation.RowCount == 0)
            {
                OutputNoRowsAvailableError(operation);
                return;
            }

            uint rowOrdinal = ROW_ORDINAL_START;
            foreach (Row row in operation)
            {
                string header = GetDmlHeaderAsRaw(operation, row, row.IsValid, false, rowOrdinal, null);

                if (row.IsValid)
                {
#pragma warning disable CA1303 // Do not pass literals as localized parameters
                    WriteLineFormatRaw(TWO_COMMA_SEPARATED_VALUES_FORMAT, header, GetRowColumnNamesAsRaw(row));
#pragma warning restore CA1303 // Do not pass literals as localized parameters

                    OutputRow(operationName, row);
                }
                else
                {
                    WriteLineRaw(header);
                }

                ++rowOrdinal;
            }
        }

        /// <summary>
        /// With the operation column excluded, only the padding is written; otherwise the quoted
        /// UPDATED FROM label follows it. The line is not ended here, because OutputUpdatedFromLine
        /// appends the values.
        /// </summary>
        private void OutputUpdatedFromHeader()
        {
            if (ColumnIsIncluded(Column.OperationType))
            {
                WriteFormatRaw(UPDATED_FROM_FORMAT_WITH_OPERATION, m_emptyRowHeader);
            }
            else
            {
                WriteFormatRaw(UPDATED_FROM_FORMAT, m_emptyRowHeader);
            }
        }

        /// <summary>
        /// Writes old values in the same order as the names on the update title line, each in its
        /// own cell after the padding.
        /// </summary>
        private void OutputUpdatedFromLine(List<LogExportVisitor.UpdatedField> updatedFields)
        {
            OutputUpdatedFromHeader();

            foreach (LogExportVisitor.UpdatedField updatedField in updatedFields)
            {
                WriteRaw(COMMA);
                Write(updatedField.m_oldValue);
            }

            WriteEmptyLineRaw();
        }

        private void OutputUpdatedToHeader()
        {
            if (ColumnIsIncluded(Column.OperationType))
            {
                WriteFormatRaw(UPDATED_TO_FORMAT_WITH_OPERATION, m_emptyRowHeader);
            }
            else
            {
                WriteFormatRaw(UPDATED_TO_FORMAT, m_emptyRowHeader);
            }
        }

        /// <summary>
        /// Writes new values in the same order as OutputUpdatedFromLine, so each column's old and
        /// new values sit one above the other.
        /// </summary>
        private void OutputUpdatedToLine(List<LogExportVisitor.UpdatedField> updatedFields)
        {
            OutputUpdatedToHeader();

            foreach (LogExportVisitor.UpdatedField updatedField in updatedFields)
            {
                WriteRaw(COMMA);
                Write(updatedField.m_newValue);
            }

            WriteEmptyLineRaw();
        }

        /// <summary>
        /// Writes the DML header for the row after the update. It is marked reconstructed, takes
        /// the partial flag from the operation and uses the clustered key for the ID key, followed
        /// by one name per updated field. The name comes from the new value, or from the old value
        /// when the new one is null.
        /// </summary>
        private void OutputUpdateHeaderLine(UpdateRowOperation operation, List<LogExportVisitor.UpdatedField> updatedFields)
        {
            WriteRaw(GetDmlHeaderAsRaw(operation, operation.RowAfter, true,
                operation.PartiallyReconstructed, ROW_ORDINAL_START, operation.ClusteredKey));

            foreach (LogExportVisitor.UpdatedField updatedField in updatedFields)
            {
                var field = updatedField.m_newValue != null ? updatedField.m_newValue : updatedField.m_oldValue;
                WriteRaw(COMMA);
                Write(field.Name);
            }

            WriteEmptyLineRaw();
        }

        /// <summary>
        /// Starts a continuation line and writes no line end.
        /// </summary>
        private void OutputValuesHeader(string operationName)
        {
            if (ColumnIsIncluded(Column.OperationType))
            {
                WriteFormatRaw(ROW_HEADER_FORMAT_WITH_OPERATION, m_emptyRowHeader, operationName);
            }
            else
            {
                WriteRaw(m_emptyRowHeader);
            }
        }

        /// <summary>
        /// Must run before OutputHeader and any operation output. It creates the formatter that
        /// every cell builder uses, passes it to the base with a Unicode stream writer for
        /// FileName, and fixes the padding from the current column selection.
        /// </summary>
        public override void Open(bool append)
        {
            m_formatter = new CsvFormatter();
            SetTextWriterAndFormatter(
                StreamWriterCreator.Create(FileName, append, Encoding.Unicode),
                m_formatter);
            m_emptyRowHeader = GetRowHeaderEmptyString();
        }

        /// <summary>
        /// Writes two quoted lines: the local finishing time and an end marker.
        /// </summary>
        public override void OutputFooter()
        {
            DateTime now = DateTime.Now;
            WriteLineFormatRaw("\"FINISHED ON {0}\"", ExportVisitorHelpers.DateToString(now));
            WriteLineRaw("\"END OF FILE\"");
        }

        /// <summary>
        /// Writes the creation line, then the evaluation warning block when IsServerUnderEvaluation
        /// is set, then the title line. Its order and inclusion checks must match GetDmlHeaderAsRaw
        /// and GetDdlHeaderAsRaw; a title added here needs the same cell in both, or cells shift
        /// under the wrong titles.
        /// </summary>
        public override void OutputHeader()
        {
            DateTime now = DateTime.Now;
            WriteLineFormatRaw("\"CREATED WITH {0} ON {1}\"", m_productName,
                ExportVisitorHelpers.DateToString(now));

            if (IsServerUnderEvaluation)
            {
                WriteLineFormatRaw(
                    "\"********************************************************************************************************\"");
                WriteLineFormatRaw(
                    $"\"WARNING: {m_productName} is under evaluation on this server and only every 10th operation has been exported.\"");
                WriteLineFormatRaw(
                    "\"********************************************************************************************************\"");
            }

            var sb = new StringBuilder();

            AppendFirstColumn(sb, COLUMN_LSN);
            AddFilteredColumnHeader(sb, Column.PreviousOperationLsn, COLUMN_PREVIOUS_LSN);
            AddFilteredColumnHeader(sb, Column.AffectedObjectSchema, COLUMN_AFFECTED_OBJECT_SCHEMA);
            AddFilteredColumnHeader(sb, Column.AffectedObjectName, COLUMN_AFFECTED_OBJECT_NAME);
            AddFilteredColumnHeader(sb, Column.ParentObjectSchema, COLUMN_PARENT_OBJECT_SCHEMA);
            AddFilteredColumnHeader(sb, Column.ParentObjectName, COLUMN_PARENT_OBJECT_NAME);
            AddFilteredColumnHeader(sb, Column.Username, COLUMN_USER);
            AddFilteredColumnHeader(sb, Column.TransactionId, COLUMN_TRANSACTION_ID);
            AddFilteredColumnHeader(sb, Column.State, COLUMN_STATE);
            AddFilteredColumnHeader(sb, Column.BeginTime, COLUMN_BEGIN_TIME);
            AddFilteredColumnHeader(sb, Column.EndTime, COLUMN_END_TIME);
            AddFilteredColumnHeader(sb, Column.Duration, COLUMN_DURATION);
            AddFilteredColumnHeader(sb, Column.Description, COLUMN_DESCRIPTION);
            AppendFollowerColumn(sb, COLUMN_ROW_RECONSTRUCTED);
            AppendFollowerColumn(sb, COLUMN_ROW_PARTIALLY_RECONSTRUCTED);

            AddFilteredColumnHeader(sb, Column.PageId, COLUMN_PAGE_ID);
            AddFilteredColumnHeader(sb, Column.SlotId, COLUMN_SLOT_ID);
            AppendFollowerColumn(sb, COLUMN_ID_KEY);

            AddFilteredColumnHeader(sb, Column.Spid, COLUMN_SPID);

            AppendFollowerColumn(sb, COLUMN_SERVER);
            AppendFollowerColumn(sb, COLUMN_DATABASE);

            AppendFollowerColumn(sb, COLUMN_ROW_ORDINAL);

            AddFilteredColumnHeader(sb, Column.UserIdOrSid, COLUMN_USER_ID_OR_SID);
            AddFilteredColumnHeader(sb, Column.LogOnTime, COLUMN_LOGIN_TIME);
            AddFilteredColumnHeader(sb, Column.OperationType, COLUMN_OPERATION);
            // Title for the last cell position, which holds field names, values, or the DDL marker
            // and scripts.
            AppendFollowerColumn(sb, COLUMN_COLVALS);

            WriteLineRaw(sb.ToString());
        }

        protected override void OutputOperation(InsertRowOperation operation)
        {
            OutputRows(INSERTED, operation);
        }

        /// <summary>
        /// An update whose before or after row is missing or invalid is written as one line: the
        /// DML header and a history message. Otherwise three lines follow: field names, old values
        /// under UPDATED FROM and new values under UPDATED TO, all from one field list given by
        /// GetUpdatedFieldsToOutput.
        /// </summary>
        protected override void OutputOperation(UpdateRowOperation operation)
        {
            if (operation.RowAfter == null || operation.RowBefore == null
                                           || !operation.RowAfter.IsValid || !operation.RowBefore.IsValid)
            {
                WriteLineFormatRaw(RECORD_CHANGE_HISTORY_NOT_RECONSTRUCTED_FORMAT,
                    GetDmlHeaderAsRaw(operation, null, false, false,
                        ROW_ORDINAL_START, operation.ClusteredKey));
                return;
            }

            var updatedFields = GetUpdatedFieldsToOutput(operation);
            OutputUpdateHeaderLine(operation, updatedFields);
            OutputUpdatedFromLine(updatedFields);
            OutputUpdatedToLine(updatedFields);
        }

        protected override void OutputOperation(DeleteRowOperation operation)
        {
            OutputRows(DELETED, operation);
        }

        /// <summary>
        /// Writes the DDL header line, then the pre-operation and post-operation scripts, each
        /// skipped when null.
        /// </summary>
        protected override void OutputOperation(DdlLogOperation operation)
        {
            OutputDdlHeader(operation);
            OutputDdlStateScript(PREVIOUS_STATE_SCRIPT, operation.PreviousStateScript);
            OutputDdlStateScript(SUBSEQUENT_STATE_SCRIPT, operation.SubsequentStateScript);
        }

        /// <summary>
        /// Formatter passed to the base writer. Plain values are escaped and quoted, nulls become
        /// "NULL", and unavailable values become an empty quoted cell.
        /// </summary>
        private sealed class CsvFormatter : WriterAdapter.Formatter
        {
            public override string RawNotAvailable
            {
                get { return EMPTY_RAW_VALUE; }
            }

            public override string RawNull
            {
                get { return @"""NULL"""; }
            }

            /// <summary>
            /// Escapes a blob part without quoting it. GetRawBlobPrefix and GetRawBlobSuffix supply
            /// the quotes around the whole blob.
            /// </summary>
            public override string FormatBlobPartToRaw(string value)
            {
                return ExportVisitorHelpers.FixDoubleQuotes(ExportVisitorHelpers.FixNonPrintCharsExceptTab(value));
            }

            public override string FormatToRaw(string value)
            {
#pragma warning disable CA1303 // Do not pass literals as localized parameters
                // Handles non-printing characters other than tab first, then double quotes, then
                // wraps the result in quotes.
                return string.Format(CultureInfo.CurrentCulture, DOUBLE_QUOTES_COLUMN_FORMAT,
                    ExportVisitorHelpers.FixDoubleQuotes(
                        ExportVisitorHelpers.FixNonPrintCharsExceptTab(value)));
#pragma warning restore CA1303 // Do not pass literals as localized parameters
            }

            /// <summary>
            /// Bit columns go through BoolToBit before quoting. Any other field is quoted from its
            /// ToString text.
            /// </summary>
            public override string FormatToRaw(Field value)
            {
                if (value.Column.Type == DatabaseFieldType.Bit)
                    return FormatToRaw(ExportVisitorHelpers.BoolToBit((bool)value.GetValue()));

                return FormatToRaw(value.ToString());
            }

            /// <summary>
            /// Opens the quote and adds the prefix that GetPrefixOnlyIfBinaryColumn returns for the
            /// type and xtype.
            /// </summary>
            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                return string.Format(CultureInfo.CurrentCulture, BEGIN_QUOTE_FORMAT,
                    ExportVisitorHelpers.GetPrefixOnlyIfBinaryColumn(type, xtype));
            }

            public override string GetRawBlobSuffix(IColumn column)
            {
                return END_QUOTE;
            }
        }
    }
}
