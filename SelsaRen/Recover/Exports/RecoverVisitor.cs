/*
 * Turns recovered tables, rows and blobs into a T-SQL recovery script, or into separate blob
 * files. Visiting a table writes a guarded CREATE TABLE. Visiting a row opens the output lazily,
 * groups rows under per-table comments, toggles IDENTITY_INSERT and writes one INSERT per row,
 * with a GO every 100 rows. On an evaluation server only rows and blobs whose running count is a
 * multiple of 10 are written, though all are counted. Subclasses change naming, type declarations
 * and the output stream through the protected virtual hooks. Close writes the footer and must come
 * after the last visit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Reflection;
using SelsaRen.Common;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Engine.Exports;
using SelsaRen.Engine;

namespace SelsaRen.Recover.Exports
{
    public class RecoverVisitor : SqlTextExportVisitor, IRecoverLostDataVisitor, ITableVisitor, IRowVisitor, IUserSqlTypeVisitor, IRecoverDroppedDataVisitor, IBlobDataVisitor
    {
        #region Private members
        /// <summary>
        /// 33,554,432 bytes, allocated afresh for each blob that is written.
        /// </summary>
        private const int BUFFER_SIZE = 32 * 1024 * 1024;
        private const string CHECK_ROWCOUNT_END_TRANSACTION_SQL = "IF @@ROWCOUNT <= 1 COMMIT TRANSACTION ELSE BEGIN ROLLBACK TRANSACTION; PRINT 'ERROR: STATEMENT AFFECTED MORE THAN ONE ROW. ALL THE CHANGES WERE ROLLED BACK.' END";
        private const int IN_MEMORY_BLOB_OUTPUT_SIZE_LIMIT_IN_CHARACTERS = 10000000;

        private const string COLLATE_SUFFIX = " COLLATE ";
        private const string COLUMN_NAME_FORMAT = "[{0}]";
        private const string COMMA_AND_SPACE = ", ";
        private const string DDL_CHECK_IF_EXISTS = "IF EXISTS(SELECT * FROM sysobjects WHERE id = OBJECT_ID(N'{0}') AND OBJECTPROPERTY(id, N'IsTable') = 1)\r\n\tPRINT 'Table {0} already exists.'\r\nELSE\r\n";
        private const string DDL_CREATE_TABLE = "\tCREATE TABLE {0} /* ID = {1} */\r\n\t(\r\n";

        private const string DELETE_STATEMENT_BEGIN_FORMAT = "BEGIN TRANSACTION\r\nDELETE FROM {0} WHERE {1}";
        private const string DELETE_STATEMENT_END = "IF @@ROWCOUNT <= 1 COMMIT TRANSACTION ELSE BEGIN ROLLBACK TRANSACTION; PRINT 'ERROR: STATEMENT AFFECTED MORE THAN ONE ROW. ALL THE CHANGES WERE ROLLED BACK.' END";
        private const string END_OF_RECOVERED_ROWS = "--\tEND OF RECOVERED ROWS FROM {0}, ID = {1}";
        private const string ERROR_MISSING_REDO_SCRIPT_FORMAT = "--\tERROR: Operation {0} at {1} is missing REDO script.";
        private const string ERROR_MISSING_UNDO_SCRIPT_FORMAT = "--\tERROR: Operation {0} at {1} is missing UNDO script.";
        private const string ERROR_OUTPUT_FORMAT = "--\t{0}: ON {1}";
        private const string FOOTER_TEXT = "PRINT 'FINISHED RUNNING RECOVERY SCRIPT'\r\n--\tFINISHED ON {0}\r\n--\tEND OF FILE";
        private const string GO_STATEMENT = "GO";
        private const string HEADER_CREATION = "--\tCreated with SelsaRen Recover {0}.{1} ON {2}";
        private const string HEADER_DATABASE = "--\tDatabase {0}";
        private const string HEADER_EVALUATION = "PRINT '***************************************************************************************************'\r\nPRINT 'WARNING: SelsaRen Recover is under evaluation on this server and only every 10th row has been recovered.'\r\nPRINT '***************************************************************************************************'";
        private const string HEADER_SERVER = "--\tServer {0}";
        private const string INSERT_INTO_BEGIN_FORMAT = "INSERT INTO {0} (";
        private const string INSERT_INTO_END = ")";
        private const string INSERT_INTO_MIDDLE = ") VALUES (";
        private const uint MAX_OPERATIONS_BETWEEN_GO_STATEMENTS = 100;
        private const string NO_PRIMARY_KEY_OR_CLUSTERED_INDEX_WARNING = "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH NO PRIMARY KEY AND NO CLUSTERED INDEX ***/";
        private const string NO_ROWS_RECOVERED = "--\tNO ROWS WERE RECOVERED. DATA HAS BEEN LOST.";
        private const string NON_EXISTING_TABLE_USE_WARNING = "UNDO/REDO CANNOT BE GENERATED FOR OPERATIONS ON NONEXISTENT TABLES";
        private const string OPERATION_HEADER_FORMAT = "--\t{0} done at {1} by {2} in transaction {3} ({4})";
        private const string PARTIALLY_RECONSTRUCTED_OPERATION_WARNING = "PRINT 'WARNING: THIS STATEMENT HAS BEEN GENERATED FROM A PARTIALLY RECONSTRUCTED ROW AT OPERATION {0}'";
        private const string PK_OR_CI_WITH_BLOB_WARNING = "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH A PRIMARY KEY CONTAINING TIMESTAMP COLUMN WHICH MAKES IT INHERENTLY UNRELIABLE ***/";
        private const string PK_OR_CI_WITH_ONLY_BLOB_EXISTS_WARNING = "/*** UNDO OR REDO STATEMENT CANNOT BE CREATED FOR TABLES WITH NO FIELDS BUT BLOB AND TIMESTAMP ***/";
        private const string RECORD_CHANGE_HISTORY_NOT_CONSTRUCTED_WARNING = "RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED";
        private const string RECOVERED_ROW = "--\tRECOVERED {0} ROW.";
        private const string RECOVERED_ROWS = "--\tRECOVERED {0} ROWS.";
        private const string RECOVERED_ROWS_FROM = "--\tRECOVERED ROWS FROM {0}, ID = {1}";
        private const string ROW_COULD_NOT_BE_CONSTRUCTED_WARN = "ROW COULD NOT BE RECONSTRUCTED";
        private const string SET_IDENTITY_INSERT_OFF_FORMAT = "SET IDENTITY_INSERT {0} OFF";
        private const string SET_IDENTITY_INSERT_ON_FORMAT = "SET IDENTITY_INSERT {0} ON";
        private const string TEXT_PREFIX = "(N'";
        private const string TEXT_SUFFIX = "')";
        private const string UPDATE_SET_VALUE_FORMAT = "[{0}] = ";
        private const string UPDATE_TABLE_BEGIN_FORMAT = "BEGIN TRANSACTION \r\nUPDATE {0} SET ";
        private const string UPDATE_TABLE_END = "IF @@ROWCOUNT <= 1 COMMIT TRANSACTION ELSE BEGIN ROLLBACK TRANSACTION; PRINT 'ERROR: STATEMENT AFFECTED MORE THAN ONE ROW. ALL THE CHANGES WERE ROLLED BACK.' END";
        private const string UPDATE_TABLE_MIDDLE = " WHERE ";
        private const string WHERE_AND = " AND ";
        private const string WHERE_FIELD_EQUALS_VALUE_FORMAT = "[{0}] = {1}";
        private const string WHERE_FIELD_IS_NULL_FORMAT = "[{0}] IS NULL";
        private const string ROW_NOT_AVAILABLE_FORMAT = "ROW DATA NOT AVAILABLE";
        private const string UPDATED_FIELDS_NOT_AVAILABLE_FORMAT = "FIELD DATA NOT AVAILABLE";


        /// <summary>
        /// Holds the bracketed name from GetFullTableName that appears in the last SET
        /// IDENTITY_INSERT ON, so the matching OFF names the same table.
        /// </summary>
        private string m_lastIdentityTableName = string.Empty;
        
        private string m_databaseName;
        private SqlScriptFormatter m_formatter;
        private bool m_identityInserted;
        private ITable m_lastTable;
        /// <summary>
        /// Rows written for m_lastTable since its start comment; reset when rows of another table
        /// begin.
        /// </summary>
        private int m_lastTableRecoveredRowCount = 0;
        private bool m_opened = false;
        /// <summary>
        /// Counts rows that passed validation since the last GO, including rows skipped for
        /// evaluation.
        /// </summary>
        private uint m_operationsSinceLastGo;
        private string m_server;
        /// <summary>
        /// Blob file suffix; advances for every blob visited, written or not, so names under
        /// evaluation go 0, 10, 20.
        /// </summary>
        private int m_uniqueIndex = 0;
        protected const string DEFAULT_SCHEMA = "dbo";
        protected const int LOWEST_USER_DEFINED_TYPE_ID = 257;


        private sealed class SqlScriptFormatter : WriterAdapter.Formatter
        {
            private const string CAST_AS = "CAST({0} AS {1})";
            private const int VARCHAR_BYTES_LIMIT_FOR_CAST = 4000;

            public SqlScriptFormatter()
            {
            }

            #region Methods
            /// <summary>
            /// Blob pieces go through PrepareStringForSqlOutput with its second flag set, unlike
            /// whole strings below.
            /// </summary>
            public override string FormatBlobPartToRaw(string value)
            {
                return Utility.PrepareStringForSqlOutput(value, true);
            }

            public override string FormatToRaw(string value)
            {
                // A null string becomes the formatter's SQL NULL text instead of an empty literal.
                if (value == null)
                    return RawNull;

                return Utility.PrepareStringForSqlOutput(value, false);
            }

            public override string FormatToRaw(DateTime value)
            {
                return ExportVisitorHelpers.DateToSqlString(value);
            }

            public override string FormatToRaw(Field value)
            {
                if (value == null || value.IsNull)
                    return RawNull;
                // Bit fields are turned into 0/1 text through BoolToBit rather than the generic
                // SQL string of the value.
                if (value.Column.Type == DatabaseFieldType.Bit)
                    return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
                return value.GetValueAsSqlString();
            }

            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                // Binary blobs are written as a 0x hex literal; all others open as a Unicode N'
                // string.
                if (ExportVisitorHelpers.IsBinaryColumn(type, xtype))
                    return "0x";
                return TEXT_PREFIX;
            }

            public override string GetRawBlobSuffix(IColumn column)
            {
                // A hex literal needs no closing text. A text literal is closed with ') and gets a
                // COLLATE clause only when the collation id is known.
                if (ExportVisitorHelpers.IsBinaryColumn(column.Type, column.TypeId))
                    return string.Empty;
                StringBuilder result = new StringBuilder();
                result.Append(TEXT_SUFFIX);
                if (SystemProperties.Instance().CollationExists(column.CollationId))
                {
                    result.Append(COLLATE_SUFFIX);
                    result.Append(SystemProperties.Instance().GetCollationName(column.CollationId));
                }
                return result.ToString();
            }
            #endregion
        }
        private static char[] s_invalidFileNameChars;

        #endregion
        #region Properties

        private static char[] InvalidFileNameChars
        {
            get
            {
                // Filled on first use and then reused for every blob name.
                if (s_invalidFileNameChars == null)
                {
                    s_invalidFileNameChars = Path.GetInvalidFileNameChars();
                }

                return s_invalidFileNameChars;
            }
        }

        public bool DdlExportActive { get; set; }

        public bool ExportDdl { get; set; }

        public bool ExportDml { get; set; }

        public virtual bool HasExecutionErrors
        {
            get
            {
                return false;
            }
        }

        public uint ObjectsRecovered { get; private set; }

        public Stream OutputStream { get; private set; }

        public uint RowsRecovered { get; private set; }

        public SqlServerVersion SqlVersion { get; private set; }

        public HashSet<ITable> TableList { get; private set; }

        public bool UseDefaultSchema { get; set; }

        #endregion
        #region private members
        private string m_tempBlobFolder = string.Empty;
        #endregion
        #region Constructors
        /// <summary>
        /// With blobOutput, fileName is a folder for blob files and the script itself goes to
        /// Stream.Null. Errors while resolving or creating the folder go to the caller.
        /// </summary>
        public RecoverVisitor(string server, string database, string fileName, bool isServerUnderEvaluation, bool blobOutput, SqlServerVersion version)
            : this(server, database, blobOutput ? null : fileName, isServerUnderEvaluation, version)
        {
            // In blob mode the chained constructor has already been given a null file name, so the
            // script itself goes nowhere. DirectoryInfo resolves a relative folder against the
            // current directory before the folder is created.
            if (blobOutput)
            {
                DirectoryInfo tempBlobFolderInfo = new DirectoryInfo(fileName);
                m_tempBlobFolder = tempBlobFolderInfo.FullName;
                if (!Directory.Exists(m_tempBlobFolder))
                {
                    Directory.CreateDirectory(m_tempBlobFolder);
                }
            }
        }

        protected RecoverVisitor(string server, string database, string fileName, bool isServerUnderEvaluation, SqlServerVersion version)
            : base(fileName, isServerUnderEvaluation, "SelsaRen Recover", null)
        {
            // Defaults: keep source schemas and export both DDL and DML until the caller changes
            // them.
            SqlVersion = version;
            UseDefaultSchema = false;
            ExportDdl = true;
            ExportDml = true;
            m_server = server;
            m_databaseName = database;
            TableList = new HashSet<ITable>();
        }
        #endregion
        #region Public Methods
        public override bool ExportOnlyStateAfterOperation { get { return false; } }

        public override bool ExportOnlyStateBeforeOperation { get { return false; } }

        public override bool ForwardVisiting { get { return true; } }

        public override void Open(bool append)
        {
            Open();
        }

        public override void Close()
        {
            // The footer is written while the base writer is still open; m_opened is cleared so a
            // later Open writes a new header.
            OutputFooter();
            base.Close();
            m_opened = false;
        }


        /// <summary>
        /// Each blob becomes its own file. For table "a/b" at index 3 the name is
        /// "Blob_a_b_3.blob". A blob without a table gets "UnknownTable_3", with no extension. The
        /// file is opened with Create, so an existing file of that name is replaced. The blob
        /// counts toward RowsRecovered.
        /// </summary>
        object SelsaRen.Common.IVisitor<Engine.BlobData, object>.Visit(Engine.BlobData visited)
        {
            // The evaluation filter uses the shared RowsRecovered count, so blobs and rows are
            // sampled together.
            if (OperationShouldBeOutput(RowsRecovered))
            {
                string fileOutputName = string.Format(CultureInfo.InvariantCulture, "UnknownTable_{0}", m_uniqueIndex);
                if (visited.Table != null)
                {
                    string tableName = ReplaceInvalidFilenameChars(visited.Table.Name);
                    fileOutputName = string.Format(CultureInfo.InvariantCulture, "Blob_{0}_{1}.blob", tableName, m_uniqueIndex);
                }

                using (FileStream outputFile = new FileStream(Path.Combine(m_tempBlobFolder, fileOutputName), FileMode.Create))
                {
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int chunk;

                    // Copies the blob stream to the file in chunks until Read returns 0.
                    while ((chunk = visited.Stream.Read(buffer, 0, BUFFER_SIZE)) != 0)
                        outputFile.Write(buffer, 0, chunk);
                }
            }

            ++RowsRecovered;
            ++m_uniqueIndex;

            return null;
        }

        object IVisitor<IRow, object>.Visit(IRow visited)
        {
            // With DML export off, rows are ignored and do not even open the output.
            if (ExportDml == false)
                return null;
            if (m_opened == false)
                Open();

            // Invalid rows and rows with only NULL fields are neither written nor counted, so they
            // do not affect the evaluation sampling or GO spacing.
            if (RowIsValid(visited) == false || AllFieldsAreNull(visited))
                return null;
            // Example: after 100 counted rows, the 101st first gets a GO. IDENTITY_INSERT ON is
            // re-issued for the last identity table when it was on.
            if (m_operationsSinceLastGo >= MAX_OPERATIONS_BETWEEN_GO_STATEMENTS)
            {
                WriteGo();
                if (m_identityInserted)
                    WriteIdentityInsertOn();
                m_operationsSinceLastGo = 0;
            }

            // Under evaluation, rows counted 0, 10, 20 and so on are written. RowsRecovered still
            // advances for the rest, so it counts visited rows, not written ones.
            if (OperationShouldBeOutput(RowsRecovered))
                OutputRow(visited);

            ++RowsRecovered;
            ++m_operationsSinceLastGo;

            return null;
        }

        object IVisitor<ITable, object>.Visit(ITable visited)
        {
            // With DDL export off, the table is not added to TableList or renamed either.
            if (ExportDdl == false)
                return null;

            TableList.Add(visited);

            // Must run before the script is built so a subclass rename already applies to the
            // CREATE TABLE name.
            FixTableName(visited);
            WriteLineRaw(GetDdlCreateScript(visited));
            ++ObjectsRecovered;
            return null;
        }

        object IVisitor<UserSqlType, object>.Visit(UserSqlType visited)
        {
            // User types are only reported on the console; nothing is added to the script.
            Console.WriteLine("Type {0} recovered.", visited.FullTypeName);
            return null;
        }

        public override void Open()
        {
            // Idempotent: repeated calls while open write no second header.
            if (m_opened == false)
            {
                SetupOutputStream();
                m_opened = true;
                OutputHeader();
            }
        }

        public override void OutputFooter()
        {
            // Order matters: IDENTITY_INSERT must be switched off and the last table's summary
            // closed before the closing PRINT.
            WriteIdentityInsertOffIfNeeded();
            AddCommentTableSummary();
            WriteEmptyLineRaw();
            WriteLineFormatRaw(FOOTER_TEXT, DateTime.Now.ToString());
        }

        public override void OutputHeader()
        {
            // The version shown is the major and minor of the process entry assembly, not of this
            // library.
            WriteLineFormatRaw(HEADER_CREATION,
                               Assembly.GetEntryAssembly().GetName().Version.Major,
                               Assembly.GetEntryAssembly().GetName().Version.Minor,
                               DateTime.Now.ToString());
            if (String.IsNullOrEmpty(m_server) == false)
                WriteLineFormatRaw(HEADER_SERVER, m_server);
            if (String.IsNullOrEmpty(m_databaseName) == false)
                WriteLineFormatRaw(HEADER_DATABASE, m_databaseName);
            if (IsServerUnderEvaluation)
                WriteLineRaw(HEADER_EVALUATION);
            WriteEmptyLineRaw();
            // The header is flushed at once, so it reaches the stream even before any row arrives.
            FlushStreamWriter();
        }
        #endregion
        #region Protected Methods
        protected virtual void FixTableName(ITable table)
        {
        }

        protected virtual string GetDeclaration(IColumn column)
        {
            return column.FullTypeDeclaration;
        }

        protected virtual string GetFullTableName(ITable table)
        {
            string tableName = table.Name;
            string schemaName = UseDefaultSchema ? DEFAULT_SCHEMA : table.SchemaName;
            return string.Format("[{0}].[{1}]", EscapeIdentifier(schemaName), EscapeIdentifier(tableName));
        }

        protected virtual Stream GetOutputStream()
        {
            // Null (blob mode) or a file name of exactly "nul" or "con" discards the script. The
            // comparison is case-sensitive; any other name creates or truncates the file.
            if (this.FileName == null || System.IO.Path.GetFileName(this.FileName) == "nul" || System.IO.Path.GetFileName(this.FileName) == "con")
                return Stream.Null;
            return new FileStream(FileName, FileMode.Create);
        }

        /// <summary>
        /// Recovery takes rows, tables and blobs, not transaction-log operations.
        /// </summary>
        protected override void OutputOperation(DeleteRowOperation operation) { throw new NotSupportedException(); }
        protected override void OutputOperation(InsertRowOperation operation) { throw new NotSupportedException(); }
        protected override void OutputOperation(UpdateRowOperation operation) { throw new NotSupportedException(); }
        protected override void OutputOperation(DdlLogOperation operation) { throw new NotSupportedException(); }

        protected bool OperationShouldBeOutput(uint objectCounter)
        {
            // Always true off evaluation; on evaluation true only when the counter is a multiple
            // of 10.
            return !IsServerUnderEvaluation || objectCounter % 10 == 0;
        }

        protected static string EscapeIdentifier(string name)
        {
            // Doubles closing brackets so a name stays inside its [ ] delimiters, e.g. a]b becomes
            // [a]]b].
            return name == null ? null : name.Replace("]", "]]");
        }
        #endregion
        #region Private Methods
        private static bool AllFieldsAreNull(IRow row)
        {
            // Returns true for a row with no fields, though RowIsValid already rejects those
            // first.
            foreach (IField field in row)
                if (field.IsNull == false)
                    return false;
            return true;
        }

        private static string ReplaceInvalidFilenameChars(string inputFileName)
        {
            for (int i = 0; i < InvalidFileNameChars.Length; i++)
            {
                inputFileName = inputFileName.Replace(InvalidFileNameChars[i], '_');
            }

            return inputFileName;
        }

        private static bool RowIsValid(IRow row)
        {
            // A row is rejected if it is marked invalid, has no fields, or has more fields than
            // its table has columns. A row with no table passes the column check.
            if (row.IsValid == false || row.Count == 0 || (row.Table != null && row.Count > row.Table.Columns.Count))
                return false;
            return true;
        }

        private void AddCommentRecoveryStartForTable(ITable table)
        {
            // A blank line separates each table's block from the previous one, but not before the
            // first.
            if (m_lastTable != null)
                WriteEmptyLineRaw();
            m_lastTable = table;
            WriteLineFormatRaw(RECOVERED_ROWS_FROM, table.FullName, table.Id);
        }

        private void AddCommentTableSummary()
        {
            if (m_lastTable == null)
                return;
            // Picks singular or plural wording, e.g. 1 gives "RECOVERED 1 ROW." and 5 gives
            // "RECOVERED 5 ROWS.".
            if (m_lastTableRecoveredRowCount == 0)
                WriteLineFormatRaw(NO_ROWS_RECOVERED);
            else
                WriteLineFormatRaw(m_lastTableRecoveredRowCount == 1 ? RECOVERED_ROW : RECOVERED_ROWS, m_lastTableRecoveredRowCount);
            WriteLineFormatRaw(END_OF_RECOVERED_ROWS, m_lastTable.FullName, m_lastTable.Id);
        }

        private string GetDdlCreateScript(ITable table)
        {
            string fullTableName = GetFullTableName(table);
            // Quotes are doubled because the name is embedded in the N'...' literal of OBJECT_ID
            // and the PRINT message of the existence check.
            string escapedTableName = fullTableName.Replace("'", "''");
            StringBuilder result = new StringBuilder();
            result.AppendFormat(DDL_CHECK_IF_EXISTS, escapedTableName);
            result.AppendFormat(DDL_CREATE_TABLE, fullTableName, table.Id);

            bool isFirstLine = true;
            foreach (IColumn column in table.Columns)
            {
                // Computed columns are left out of the CREATE TABLE, matching OutputRow, which
                // never inserts them.
                if (!column.IsComputed)
                {
                    if (!isFirstLine)
                        result.Append(",\r\n");
                    isFirstLine = false;
                    var internalColumn = column as Column;
                    // Produces lines such as "[Name] nvarchar(50) COLLATE x NOT NULL", joined by
                    // ",\r\n" so no comma follows the last column.
                    result.AppendFormat("\t\t[{0}] {1}", EscapeIdentifier(column.Name), GetDeclaration(column));
                    //We want to add collations to all columns that are non UDTs
                    if (column.CollationId != 0 && column.UserTypeId < LOWEST_USER_DEFINED_TYPE_ID)
                        result.AppendFormat(" COLLATE {0}", column.CollationName);
                    // NULL/NOT NULL and IDENTITY are only known for Column instances; for other
                    // IColumn types the declaration relies on SQL Server defaults.
                    if (internalColumn != null)
                    {
                        if (internalColumn.IsNullable)
                            result.AppendFormat(" NULL");
                                          
                        else
                            result.AppendFormat(" NOT NULL");
                        if (internalColumn.IsIdentity)
                            result.AppendFormat(" IDENTITY");
                    }
                }
            }
            result.Append("\r\n\t)");
            return result.ToString();
        }

        private void OutputError(IRow row, string errorTxt)
        {
            WriteLineFormatRaw(ERROR_OUTPUT_FORMAT, errorTxt, row.Table == null ? "UNKNOWN" : row.Table.FullName);
        }
        private void OutputRow(IRow row)
        {
            ITable table = row.Table;
            // A row without a table gets an error comment and is not counted in the per-table
            // total.
            if (table == null)
            {
                OutputError(row, "COULD NOT RETRIEVE TABLE INFORMATION");
                return;
            }

            // Table comments and the IDENTITY_INSERT switch must precede the INSERT text they
            // apply to.
            UpdateRowScriptComments(row);
            WriteIdentityInsertOnIfNeeded(table);
            WriteFormatRaw(INSERT_INTO_BEGIN_FORMAT, GetFullTableName(table));
            bool firstLine = true;
            foreach (IField field in row)
            {
                Field f = (Field)field;
                // Timestamp and computed columns cannot be inserted explicitly. The same filter is
                // used in both loops so the column list and the values line up one for one.
                if (f.Type != DatabaseFieldType.Timestamp && !f.Column.IsComputed)
                {
                    if (firstLine)
                        firstLine = false;
                    else
                        WriteRaw(COMMA_AND_SPACE);

                    WriteFormatRaw(COLUMN_NAME_FORMAT, EscapeIdentifier(f.Name));
                }
            }

            WriteRaw(INSERT_INTO_MIDDLE);
            firstLine = true;
            foreach (IField field in row)
            {
                Field f = (Field)field;
                if (f.Type != DatabaseFieldType.Timestamp && !f.Column.IsComputed)
                {
                    if (firstLine)
                        firstLine = false;
                    else
                        WriteRaw(COMMA_AND_SPACE);
                    // The field is passed as a Field, so its value is formatted for SQL rather
                    // than written as plain text.
                    Write(f);
                }
            }
            WriteLineRaw(INSERT_INTO_END);
            ++m_lastTableRecoveredRowCount;
        }

        private void SetupOutputStream()
        {
            m_formatter = new SqlScriptFormatter();
            SetTextWriterAndFormatter(new StreamWriter(GetOutputStream(), Encoding.Unicode), m_formatter);
        }

        /// <summary>
        /// If the given row is from a differetn table then write 
        /// the bottomn comment for the last table(if any) as well as 
        /// the top comment for the current row
        /// </summary>
        private void UpdateRowScriptComments(IRow row)
        {
            // A change of table is detected by Id, so two tables with the same name but different
            // ids get separate blocks.
            if (m_lastTable == null)
            {
                AddCommentRecoveryStartForTable(row.Table);
            }
            else if (m_lastTable.Id != row.Table.Id)
            {
                AddCommentTableSummary();
                // Reset after the old summary is written and before the new table's rows are
                // counted.
                m_lastTableRecoveredRowCount = 0;
                AddCommentRecoveryStartForTable(row.Table);
            }
        }

        private void WriteIdentityInsertOffIfNeeded()
        {
            if (m_identityInserted)
            {
                WriteLineFormatRaw( SET_IDENTITY_INSERT_OFF_FORMAT, m_lastIdentityTableName);
                m_identityInserted = false;
            }
        }

        private void WriteIdentityInsertOn()
        {
            WriteLineFormatRaw(SET_IDENTITY_INSERT_ON_FORMAT, m_lastIdentityTableName);
            m_identityInserted = true;
        }

        private void WriteIdentityInsertOnIfNeeded(ITable table)
        {
            bool turnIdentityON = false;
            if (table.HasIdentityColumn)
            {
                // SQL Server allows IDENTITY_INSERT ON for only one table per session, so the
                // previous table is switched off before the new one is switched on. If it is
                // already on for this table, nothing is written.
                if (table.FullName != m_lastIdentityTableName || !m_identityInserted)
                {
                    turnIdentityON = true;
                    WriteIdentityInsertOffIfNeeded();
                }
            }
            else
                WriteIdentityInsertOffIfNeeded();

            if (turnIdentityON)
            {
                m_lastIdentityTableName = GetFullTableName(table);
                WriteIdentityInsertOn();
            }
        }
        #endregion
    }
}
