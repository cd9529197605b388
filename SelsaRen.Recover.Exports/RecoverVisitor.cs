/*
 * Turns recovered database objects into a SQL recovery script. Table visits append IF EXISTS /
 * CREATE TABLE DDL, row visits append INSERT statements, and blob visits copy each blob stream
 * into its own file in a folder. The row visitor calls Open lazily on the first row, which builds
 * the Unicode writer and writes the header; the table visitor does not call Open, so Open must
 * already have run before a table is visited. Rows are grouped under per-table comment banners
 * tracked by m_lastTable and m_lastTableRecoveredRowCount, IDENTITY_INSERT is switched as the
 * target table changes, and a GO is written every 100 counted rows. Close writes the footer, which
 * turns identity insert off and closes the last banner, and then closes the writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using SelsaRen.Common;
using SelsaRen.Engine;
using SelsaRen.Log;

namespace SelsaRen.Recover.Exports
{
    public class RecoverVisitor : SqlTextExportVisitor,
                                  IRecoverLostDataVisitor,
                                  IUserSqlTypeVisitor,
                                  IRecoverDroppedDataVisitor,
                                  IBlobDataVisitor
    {
        /// <summary>
        /// GetFullTableName uses this schema for every table when UseDefaultSchema is set, instead
        /// of the table's own schema.
        /// </summary>
        protected const string DEFAULT_SCHEMA = "dbo";
        /// <summary>
        /// The DDL adds a COLLATE clause only for columns whose UserTypeId is below this value.
        /// </summary>
        protected const int LOWEST_USER_DEFINED_TYPE_ID = 257;

        private const string COLUMN_NAME_FORMAT = "[{0}]";
        /// <summary>
        /// Commits when the preceding statement touched zero or one row and otherwise rolls back
        /// and prints an error, so a WHERE clause matching several rows leaves the data unchanged.
        /// </summary>
        private const string CHECK_ROWCOUNT_END_TRANSACTION_SQL = "IF @@ROWCOUNT <= 1 COMMIT TRANSACTION ELSE BEGIN ROLLBACK TRANSACTION; PRINT 'ERROR: STATEMENT AFFECTED MORE THAN ONE ROW. ALL THE CHANGES WERE ROLLED BACK.' END";
        private const string UPDATE_SET_VALUE_FORMAT = "[{0}] = ";
        private const string WHERE_AND = " AND ";
        private const string WHERE_FIELD_EQUALS_VALUE_FORMAT = "[{0}] = {1}";
        private const string WHERE_FIELD_IS_NULL_FORMAT = "[{0}] IS NULL";
        private const string UPDATED_FIELDS_NOT_AVAILABLE_FORMAT = "FIELD DATA NOT AVAILABLE";
        private const string UPDATE_TABLE_BEGIN_FORMAT = "BEGIN TRANSACTION \r\nUPDATE {0} SET ";
        private const string UPDATE_TABLE_MIDDLE = " WHERE ";
        private const string UPDATE_TABLE_END = CHECK_ROWCOUNT_END_TRANSACTION_SQL;
        private const string DELETE_STATEMENT_BEGIN_FORMAT = "BEGIN TRANSACTION\r\nDELETE FROM {0} WHERE {1}";
        private const string DELETE_STATEMENT_END = CHECK_ROWCOUNT_END_TRANSACTION_SQL;

        private const string ROW_NOT_AVAILABLE_FORMAT = "ROW DATA NOT AVAILABLE";
        private const string ROW_COULD_NOT_BE_CONSTRUCTED_WARN = "ROW COULD NOT BE RECONSTRUCTED";
        private const string RECORD_CHANGE_HISTORY_NOT_CONSTRUCTED_WARNING = "RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED";
        private const string NON_EXISTING_TABLE_USE_WARNING = "UNDO/REDO CANNOT BE GENERATED FOR OPERATIONS ON NONEXISTENT TABLES";
        private const string PARTIALLY_RECONSTRUCTED_OPERATION_WARNING = "PRINT 'WARNING: THIS STATEMENT HAS BEEN GENERATED FROM A PARTIALLY RECONSTRUCTED ROW AT OPERATION {0}'";
        private const string PK_OR_CI_WITH_BLOB_WARNING = "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH A PRIMARY KEY CONTAINING TIMESTAMP COLUMN WHICH MAKES IT INHERENTLY UNRELIABLE ***/";
        private const string NO_PRIMARY_KEY_OR_CLUSTERED_INDEX_WARNING = "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH NO PRIMARY KEY AND NO CLUSTERED INDEX ***/";
        private const string PK_OR_CI_WITH_ONLY_BLOB_EXISTS_WARNING = "/*** UNDO OR REDO STATEMENT CANNOT BE CREATED FOR TABLES WITH NO FIELDS BUT BLOB AND TIMESTAMP ***/";

        private const string RECOVERED_ROWS = "--\tRECOVERED {0} ROWS.";
        private const string RECOVERED_ROW = "--\tRECOVERED {0} ROW.";
        private const string RECOVERED_ROWS_FROM = "--\tRECOVERED ROWS FROM {0}, ID = {1}";
        private const string END_OF_RECOVERED_ROWS = "--\tEND OF RECOVERED ROWS FROM {0}, ID = {1}";
        private const string NO_ROWS_RECOVERED = "--\tNO ROWS WERE RECOVERED. DATA HAS BEEN LOST.";

        private const string ERROR_OUTPUT_FORMAT = "--\t{0}: ON {1}";

        private const string HEADER_CREATION = "--\tCreated with SelsaRen Recover {0}.{1} ON {2}";
        private const string HEADER_SERVER = "--\tServer {0}";
        private const string HEADER_DATABASE = "--\tDatabase {0}";
        /// <summary>
        /// OutputHeader writes this block only when IsServerUnderEvaluation is true, which is also
        /// the case in which OperationShouldBeOutput keeps only every tenth row.
        /// </summary>
        private const string HEADER_EVALUATION = "PRINT '***************************************************************************************************'\r\n" +
                                                 "PRINT 'WARNING: SelsaRen Recover is under evaluation on this server and only every 10th row has been recovered.'\r\n" +
                                                 "PRINT '***************************************************************************************************'";

        private const string OPERATION_HEADER_FORMAT = "--\t{0} done at {1} by {2} in transaction {3} ({4})";

        private const string ERROR_MISSING_UNDO_SCRIPT_FORMAT = "--\tERROR: Operation {0} at {1} is missing UNDO script.";
        private const string ERROR_MISSING_REDO_SCRIPT_FORMAT = "--\tERROR: Operation {0} at {1} is missing REDO script.";

        private const string FOOTER_TEXT = "PRINT 'FINISHED RUNNING RECOVERY SCRIPT'\r\n" +
                                           "--\tFINISHED ON {0}" +
                                           "\r\n" +
                                           "--\tEND OF FILE";


        /// <summary>
        /// The row visitor writes a GO once this many rows have been counted since the last one.
        /// For example, GO goes out just before the 101st counted row, and again before the 201st.
        /// </summary>
        private const uint MAX_OPERATIONS_BETWEEN_GO_STATEMENTS = 100;

        private const string INSERT_INTO_BEGIN_FORMAT = "INSERT INTO {0} (";
        private const string INSERT_INTO_MIDDLE = ") VALUES (";
        private const string INSERT_INTO_END = ")";

        /// <summary>
        /// SQL Server lets only one table per session have IDENTITY_INSERT ON, so the row path
        /// always writes OFF for the previous table before writing ON for another.
        /// </summary>
        private const string SET_IDENTITY_INSERT_ON_FORMAT = "SET IDENTITY_INSERT {0} ON";
        private const string SET_IDENTITY_INSERT_OFF_FORMAT = "SET IDENTITY_INSERT {0} OFF";

        /// <summary>
        /// Non-binary blob values are written as a parenthesised Unicode literal, (N'...'); binary
        /// blobs use a 0x prefix instead.
        /// </summary>
        private const string TEXT_PREFIX = "(N'";
        private const string TEXT_SUFFIX = "')";

        private const string COLLATE_SUFFIX = " COLLATE ";

        private const string COMMA_AND_SPACE = ", ";
        private const string GO_STATEMENT = "GO";

        /// <summary>
        /// The text ends in ELSE, so the DDL_CREATE_TABLE text appended right after it becomes the
        /// ELSE branch. The table is created only when no user table with that name exists;
        /// otherwise a PRINT reports it.
        /// </summary>
        private const string DDL_CHECK_IF_EXISTS = "IF EXISTS(SELECT * FROM sysobjects WHERE id = OBJECT_ID(N'{0}') AND OBJECTPROPERTY(id, N'IsTable') = 1)\r\n" +
                                                   "\tPRINT 'Table {0} already exists.'\r\n" +
                                                   "ELSE\r\n";
        private const string DDL_CREATE_TABLE = "\tCREATE TABLE {0} /* ID = {1} */\r\n" +
                                                "\t(\r\n";

        /// <summary>
        /// Filled on first use by InvalidFileNameChars and kept for the life of the process.
        /// </summary>
        private static char[] s_invalidFileNameChars;
        /// <summary>
        /// 1024 * 32 * 1024 = 33,554,432 bytes, allocated anew for each blob that is written out.
        /// </summary>
        private const int BUFFER_SIZE = 1024 * 32 * 1024;
        private const int IN_MEMORY_BLOB_OUTPUT_SIZE_LIMIT_IN_CHARACTERS = 10000000;

        private string m_databaseName;
        private SqlScriptFormatter m_formatter;
        /// <summary>
        /// True while the script has SET IDENTITY_INSERT ON pending for m_lastIdentityTableName;
        /// the footer uses it to write the matching OFF.
        /// </summary>
        private bool m_identityInserted;
        private string m_lastIdentityTableName = string.Empty;
        /// <summary>
        /// The table whose "RECOVERED ROWS FROM" banner is currently open; it stays null until the
        /// first row is written.
        /// </summary>
        private ITable m_lastTable;
        /// <summary>
        /// Counts the INSERTs written under the current banner. It is reset to 0 when the row's
        /// table Id changes.
        /// </summary>
        private int m_lastTableRecoveredRowCount;
        private bool m_opened;
        /// <summary>
        /// Counts rows that passed validation since the last GO, including rows dropped by the
        /// evaluation filter.
        /// </summary>
        private uint m_operationsSinceLastGo;
        private string m_server;
        /// <summary>
        /// Suffix for blob file names. It goes up on every blob visit, even when the blob is
        /// skipped, so two visits never produce the same name.
        /// </summary>
        private int m_uniqueIndex = 0;
        private string m_tempBlobFolder = string.Empty;

        /// <summary>
        /// When blobOutput is set, fileName names the folder that receives the blob files instead
        /// of a script file.
        /// </summary>
        public RecoverVisitor(string server, string database, string fileName, bool isServerUnderEvaluation,
                              bool blobOutput, SqlServerVersion version)
            : this(server, database, blobOutput ? null : fileName, isServerUnderEvaluation, version)
        {
            // The first constructor gets a null file name when blobOutput is set, so no script
            // file is produced and only blob files are written. A failure resolving or creating
            // the folder goes to the caller.
            if (blobOutput)
            {
                // DirectoryInfo resolves a relative folder against the current directory, so blobs
                // land in one fixed absolute location.
                DirectoryInfo tempBlobFolderInfo = new DirectoryInfo(fileName);
                m_tempBlobFolder = tempBlobFolderInfo.FullName;

                if (!Directory.Exists(m_tempBlobFolder))
                    Directory.CreateDirectory(m_tempBlobFolder);
            }
        }

        /// <summary>
        /// By default both DDL and DML are exported, and each table keeps its own schema name.
        /// </summary>
        protected RecoverVisitor(string server, string database, string fileName, bool isServerUnderEvaluation,
                                 SqlServerVersion version)
            : base(fileName, isServerUnderEvaluation, "SelsaRen Recover")
        {
            SqlVersion = version;
            UseDefaultSchema = false;
            ExportDdl = true;
            ExportDml = true;
            m_server = server;
            m_databaseName = database;
            // TableList records each table whose DDL was exported; because it is a HashSet, a
            // table seen again is not added twice under ITable equality.
            TableList = new HashSet<ITable>();
        }

        public bool DdlExportActive { get; set; }
        public bool ExportDdl { get; set; }
        public bool ExportDml { get; set; }
        /// <summary>
        /// In this class the getter returns false; subclasses may override it.
        /// </summary>
        public virtual bool HasExecutionErrors
        {
            get { return false; }
        }

        /// <summary>
        /// Counts table visits that actually produced DDL; visits made while ExportDdl is false are
        /// not counted.
        /// </summary>
        public uint ObjectsRecovered { get; private set; }
        public Stream OutputStream { get; private set; }

        /// <summary>
        /// Counts both validated rows and blob visits, including those skipped by the evaluation
        /// filter, because it is the counter that filter tests.
        /// </summary>
        public uint RowsRecovered { get; private set; }

        public SqlServerVersion SqlVersion { get; private set; }

        public HashSet<ITable> TableList { get; private set; }
        public bool UseDefaultSchema { get; set; }

        /// <summary>
        /// The first access fills s_invalidFileNameChars from Path.GetInvalidFileNameChars, and
        /// later accesses return the cached array.
        /// </summary>
        private static char[] InvalidFileNameChars
        {
            get
            {
                if (s_invalidFileNameChars == null)
                {
                    s_invalidFileNameChars = Path.GetInvalidFileNameChars();
                }
                return s_invalidFileNameChars;
            }
        }

        #region IBlobDataVisitor Members

        /// <summary>
        /// Names the file after the sanitized table name and m_uniqueIndex and copies the blob
        /// stream into m_tempBlobFolder, overwriting any file of the same name. For example, a blob
        /// from table Orders at index 3 becomes Blob_Orders_3.blob.
        /// </summary>
        object IVisitor<BlobData, object>.Visit(BlobData visited)
        {
            if (OperationShouldBeOutput(RowsRecovered))
            {
                string blobFileName = string.Format(CultureInfo.InvariantCulture,
                    "UnknownTable_{0}",
                    m_uniqueIndex);

                if (visited.Table != null)
                {
                    string tableName = ReplaceInvalidFilenameChars(visited.Table.Name);
                    blobFileName = string.Format(CultureInfo.InvariantCulture,
                        "Blob_{0}_{1}.blob",
                        tableName,
                        m_uniqueIndex);
                }
                using (FileStream outputFile = new FileStream(Path.Combine(m_tempBlobFolder, blobFileName), FileMode.Create))
                {
                    byte[] buffer = new byte[BUFFER_SIZE];
                    int chunk = 0;
                    // Read returns 0 only at end of stream, and a short read is written with its
                    // actual byte count, so the copy is exact.
                    while ((chunk = visited.Stream.Read(buffer, 0, BUFFER_SIZE)) != 0)
                    {
                        outputFile.Write(buffer, 0, chunk);
                    }
                }
            }

            // Both counters advance even when the blob was skipped, so the every-tenth filter and
            // the name suffixes stay in step with the visit count.
            RowsRecovered++;
            m_uniqueIndex++;
            return null;
        }

        #endregion

        #region IRowVisitor Members

        object IVisitor<IRow, object>.Visit(IRow visited)
        {
            // With DML export off, the row is neither written nor counted.
            if (!ExportDml)
            {
                return null;
            }

            if (!m_opened)
            {
                Open();
            }

            // Invalid or all-null rows return before any counter changes, so they advance neither
            // the evaluation filter nor the GO counter.
            if (!RowIsValid(visited) || AllFieldsAreNull(visited))
            {
                return null;
            }

            if (m_operationsSinceLastGo >= MAX_OPERATIONS_BETWEEN_GO_STATEMENTS)
            {
                // After the GO, ON is written again for the table that still has identity insert
                // pending, so the next batch keeps inserting into it.
                WriteGo();
                if (m_identityInserted)
                {
                    WriteIdentityInsertOn();
                }
                m_operationsSinceLastGo = 0;
            }

            // Under evaluation only rows whose counter is 0, 10, 20, ... are written; the rest are
            // still counted below.
            if (OperationShouldBeOutput(RowsRecovered))
            {
                OutputRow(visited);
            }

            RowsRecovered++;
            m_operationsSinceLastGo++;
            return null;
        }

        // checks if all fields have null value
        private static bool AllFieldsAreNull(IRow row)
        {
            foreach (IField field in row)
            {
                if (!field.IsNull)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region ITableVisitor Members

        /// <summary>
        /// Writes through the writer set up by Open, so Open must have run before any table is
        /// visited.
        /// </summary>
        object IVisitor<ITable, object>.Visit(ITable visited)
        {
            if (!ExportDdl)
            {
                return null;
            }

            TableList.Add(visited);

            // The FixTableName hook runs before the table's name is used in the DDL, so an
            // override can adjust it first.
            FixTableName(visited);
            WriteLineRaw(GetDdlCreateScript(visited));
            ObjectsRecovered++;
            return null;
        }

        #endregion

        #region IUserSqlTypeVisitor Members

        /// <summary>
        /// User types only produce a console message; nothing goes into the script.
        /// </summary>
        object IVisitor<UserSqlType, object>.Visit(UserSqlType visited)
        {
            Console.WriteLine("Type {0} recovered.", visited.FullTypeName);
            return null;
        }

        #endregion

        /// <summary>
        /// The footer is written first because base.Close flushes, closes and clears the writer it
        /// needs. Clearing m_opened afterwards lets a later Open start a new script.
        /// </summary>
        public override void Close()
        {
            OutputFooter();
            base.Close();
            m_opened = false;
        }

        /// <summary>
        /// A repeated call while open does nothing, which keeps SetTextWriterAndFormatter from
        /// throwing over a writer it already has.
        /// </summary>
        public override void Open()
        {
            if (!m_opened)
            {
                SetupOutputStream();
                m_opened = true;
                OutputHeader();
            }
        }

        /// <summary>
        /// Identity insert is switched off before the last table's summary, and the finish time
        /// uses local time in the current culture.
        /// </summary>
        public override void OutputFooter()
        {
            WriteIdentityInsertOffIfNeeded();
            AddCommentTableSummary();
            WriteEmptyLineRaw();
            WriteLineFormatRaw(FOOTER_TEXT, DateTime.Now.ToString());
        }

        /// <summary>
        /// Server and database lines are left out when those values are null or empty. The flush
        /// pushes the header to the stream at once.
        /// </summary>
        public override void OutputHeader()
        {
            WriteLineFormatRaw(HEADER_CREATION, Assembly.GetEntryAssembly().GetName().Version.Major,
                Assembly.GetEntryAssembly().GetName().Version.Minor, DateTime.Now.ToString());
            if (!string.IsNullOrEmpty(m_server))
            {
                WriteLineFormatRaw(HEADER_SERVER, m_server);
            }
            if (!string.IsNullOrEmpty(m_databaseName))
            {
                WriteLineFormatRaw(HEADER_DATABASE, m_databaseName);
            }
            if (IsServerUnderEvaluation)
            {
                WriteLineRaw(HEADER_EVALUATION);
            }
            WriteEmptyLineRaw();
            FlushStreamWriter();
        }

        /// <summary>
        /// Hook that runs before DDL generation; in this class it does nothing.
        /// </summary>
        protected virtual void FixTableName(ITable table)
        {
        }

        /// <summary>
        /// Hook for the column type text in CREATE TABLE; by default it is the column's full type
        /// declaration.
        /// </summary>
        protected virtual string GetDeclaration(IColumn column)
        {
            return column.FullTypeDeclaration;
        }

        /// <summary>
        /// Produces [schema].[name]. For example, table Orders in schema sales gives
        /// [sales].[Orders], or [dbo].[Orders] when UseDefaultSchema is set.
        /// </summary>
        protected virtual string GetFullTableName(ITable table)
        {
            var tableName = table.Name;
            var schemaName = UseDefaultSchema ? DEFAULT_SCHEMA : table.SchemaName;

            return string.Format("[{0}].[{1}]", schemaName, tableName);
        }

        /// <summary>
        /// A null file name, or a file part exactly equal to "nul" or "con" (case-sensitive), sends
        /// all output to Stream.Null. Any other name creates the file, overwriting an existing one.
        /// </summary>
        protected virtual Stream GetOutputStream()
        {
            if (FileName == null
                || Path.GetFileName(FileName) == "nul"
                || Path.GetFileName(FileName) == "con")
            {
                return Stream.Null;
            }

            return new FileStream(FileName, FileMode.Create);
        }

        /// <summary>
        /// For example, under evaluation counters 0 and 20 return true and 7 returns false; outside
        /// evaluation every counter returns true.
        /// </summary>
        protected bool OperationShouldBeOutput(uint objectCounter)
        {
            return !IsServerUnderEvaluation || objectCounter % 10 == 0;
        }

        // Replaces characters that are invalid in file names with underscores.
        private static string ReplaceInvalidFilenameChars(string inputFileName)
        {
            for (int i = 0; i < InvalidFileNameChars.Length; i++)
            {
                inputFileName = inputFileName.Replace(InvalidFileNameChars[i], '_');
            }
            return inputFileName;
        }

        // checks if the row is valid
        private static bool RowIsValid(IRow row)
        {
            // A row that has more fields than its table has columns cannot be mapped onto that
            // table, so it is rejected along with flagged and empty rows.
            if (!row.IsValid
                || row.Count == 0
                || row.Count > row.Table.Columns.Count)
            {
                return false;
            }
            return true;
        }

        private void AddCommentRecoveryStartForTable(ITable table)
        {
            // A blank line separates this banner from the previous table's summary, but not before
            // the first banner.
            if (m_lastTable != null)
            {
                WriteEmptyLineRaw();
            }

            m_lastTable = table;
            WriteLineFormatRaw(RECOVERED_ROWS_FROM, table.FullName, table.Id);
        }

        /// <summary>
        /// Writes nothing before any row has been written. It chooses "NO ROWS", the singular form
        /// or the plural form from the count, then closes the banner with the table's name and Id.
        /// </summary>
        private void AddCommentTableSummary()
        {
            if (m_lastTable == null)
            {
                return;
            }
            if (m_lastTableRecoveredRowCount == 0)
            {
                WriteLineFormatRaw(NO_ROWS_RECOVERED);
            }
            else
            {
                WriteLineFormatRaw(m_lastTableRecoveredRowCount == 1 ? RECOVERED_ROW : RECOVERED_ROWS, m_lastTableRecoveredRowCount);
            }

            WriteLineFormatRaw(END_OF_RECOVERED_ROWS, m_lastTable.FullName, m_lastTable.Id);
        }

        private string GetDdlCreateScript(ITable table)
        {
            var fullTableName = GetFullTableName(table);
            // Single quotes are doubled because the name sits inside the N'...' and PRINT string
            // literals. For example, [dbo].[O'Hara] becomes [dbo].[O''Hara].
            var tableNameConstant = fullTableName.Replace("'", "''");
            StringBuilder declarationSql = new StringBuilder();

            declarationSql.AppendFormat(DDL_CHECK_IF_EXISTS, tableNameConstant);
            declarationSql.AppendFormat(DDL_CREATE_TABLE, fullTableName, table.Id);

            bool firstColumn = true;
            foreach (IColumn column in table.Columns)
            {
                // Computed columns are skipped here and in OutputRow, so the created table matches
                // the INSERT column lists.
                if (column.IsComputed)
                {
                    continue;
                }

                // The separator goes before every column except the first, so no trailing comma is
                // left before the closing parenthesis.
                if (!firstColumn)
                {
                    declarationSql.Append(",\r\n");
                }
                firstColumn = false;

                // Nullability and IDENTITY are written only for columns of the concrete Column
                // type; other IColumn implementations get only the name, type and collation.
                Column recoverColumn = column as Column;
                declarationSql.AppendFormat("\t\t[{0}] {1}", column.Name, GetDeclaration(column));

                if (column.CollationId != 0 &&
                    column.UserTypeId < LOWEST_USER_DEFINED_TYPE_ID)
                {
                    declarationSql.AppendFormat(" COLLATE {0}", column.CollationName);
                }

                if (recoverColumn != null)
                {
                    if (recoverColumn.IsNullable)
                    {
                        declarationSql.AppendFormat(" NULL");
                    }
                    else
                    {
                        declarationSql.AppendFormat(" NOT NULL");
                    }

                    if (recoverColumn.IsIdentity)
                    {
                        declarationSql.AppendFormat(" IDENTITY");
                    }
                }
            }

            declarationSql.Append("\r\n\t)");

            return declarationSql.ToString();
        }

        /// <summary>
        /// Writes a comment line with the message and the table's full name, or UNKNOWN when the
        /// row has no table.
        /// </summary>
        private void OutputError(IRow row, string errorTxt)
        {
            WriteLineFormatRaw(ERROR_OUTPUT_FORMAT, errorTxt, row.Table == null ? "UNKNOWN" : row.Table.FullName);
        }

        private void OutputRow(IRow row)
        {
            ITable table = row.Table;
            if (table == null)
            {
                OutputError(row, "COULD NOT RETRIEVE TABLE INFORMATION");
                return;
            }

            // The banner is updated before identity insert is switched, so the previous table's
            // summary comes before any SET line for the new table.
            UpdateRowScriptComments(row);

            WriteIdentityInsertOnIfNeeded(table);

            WriteFormatRaw(INSERT_INTO_BEGIN_FORMAT, GetFullTableName(table));

            bool firstField = true;
            foreach (IField iField in row)
            {
                // Every field must be a Field, or the cast throws InvalidCastException.
                Field field = (Field)iField;
                // SQL Server rejects explicit values for timestamp and computed columns, so they
                // are left out. The value loop below repeats exactly this test so that columns and
                // values line up.
                if (field.Type == DatabaseFieldType.TimeStamp || field.Column.IsComputed)
                {
                    continue;
                }

                if (firstField)
                {
                    firstField = false;
                }
                else
                {
                    WriteRaw(COMMA_AND_SPACE);
                }

                WriteFormatRaw(COLUMN_NAME_FORMAT, field.Name);
            }

            WriteRaw(INSERT_INTO_MIDDLE);

            firstField = true;
            foreach (IField iField in row)
            {
                Field field = (Field)iField;
                if (field.Type == DatabaseFieldType.TimeStamp || field.Column.IsComputed)
                {
                    continue;
                }

                if (firstField)
                {
                    firstField = false;
                }
                else
                {
                    WriteRaw(COMMA_AND_SPACE);
                }

                // The formatter turns a null field into the raw null literal and a bit field into
                // bit form; any other field becomes its SQL string.
                Write(field);
            }

            WriteLineRaw(INSERT_INTO_END);
            // Only rows actually written are counted toward the table summary.
            m_lastTableRecoveredRowCount++;
        }

        private void SetupOutputStream()
        {
            m_formatter = new SqlScriptFormatter();
            // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark.
            SetTextWriterAndFormatter(new StreamWriter(GetOutputStream(), Encoding.Unicode), m_formatter);
        }

        private void UpdateRowScriptComments(IRow row)
        {
            if (m_lastTable == null)
            {
                AddCommentRecoveryStartForTable(row.Table);
            }
            else
            {
                // Tables are told apart by Id. On a change, the old banner is closed with its
                // count, the count is reset, and a new banner is opened.
                if (m_lastTable.Id != row.Table.Id)
                {
                    AddCommentTableSummary();
                    m_lastTableRecoveredRowCount = 0;
                    AddCommentRecoveryStartForTable(row.Table);
                }
            }
        }

        private void WriteIdentityInsertOffIfNeeded()
        {
            if (m_identityInserted)
            {
                WriteLineFormatRaw(SET_IDENTITY_INSERT_OFF_FORMAT, m_lastIdentityTableName);
                m_identityInserted = false;
            }
        }

        private void WriteIdentityInsertOn()
        {
            WriteLineFormatRaw(SET_IDENTITY_INSERT_ON_FORMAT, m_lastIdentityTableName);
            m_identityInserted = true;
        }

        /// <summary>
        /// For example, rows for T1 (identity), T1, T2 (no identity) and T3 (identity) produce ON
        /// T1, two inserts, OFF T1, the T2 insert, then ON T3.
        /// </summary>
        private void WriteIdentityInsertOnIfNeeded(ITable table)
        {
            bool identityInsert = false;
            if (table.HasIdentityColumn)
            {
                // ON is rewritten when the table differs from the last one switched on or when
                // identity insert is currently off; the pending ON is closed first.
                if (table.FullName != m_lastIdentityTableName || !m_identityInserted)
                {
                    identityInsert = true;
                    WriteIdentityInsertOffIfNeeded();
                }
            }
            else
            {
                WriteIdentityInsertOffIfNeeded();
            }

            if (identityInsert)
            {
                m_lastIdentityTableName = GetFullTableName(table);
                WriteIdentityInsertOn();
            }
        }

        /// <summary>
        /// Converts field values and blob parts into SQL literal text for the INSERT value lists.
        /// </summary>
        private sealed class SqlScriptFormatter : WriterAdapter.Formatter
        {
            private const string CAST_AS = "CAST({0} AS {1})";
            private const int VARCHAR_BYTES_LIMIT_FOR_CAST = 4000;

            /// <summary>
            /// Blob chunks are escaped with the flag set to true, unlike whole strings in
            /// FormatToRaw.
            /// </summary>
            public override string FormatBlobPartToRaw(string value)
            {
                return Utility.PrepareStringForSqlOutput(value, true);
            }

            public override string FormatToRaw(string value)
            {
                if (value == null)
                {
                    return RawNull;
                }

                return Utility.PrepareStringForSqlOutput(value, false);
            }

            public override string FormatToRaw(DateTime value)
            {
                return ExportVisitorHelpers.DateToSqlString(value);
            }

            /// <summary>
            /// Bit columns are converted from their bool value, so GetValue must return a bool for
            /// them.
            /// </summary>
            public override string FormatToRaw(Field value)
            {
                if (value == null || value.IsNull)
                {
                    return RawNull;
                }

                if (value.Column.Type == DatabaseFieldType.Bit)
                {
                    return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
                }

                return value.GetValueAsSqlString();
            }

            /// <summary>
            /// Binary blobs become hex literals starting with 0x, and all other blobs open a
            /// Unicode string literal.
            /// </summary>
            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                if (ExportVisitorHelpers.IsBinaryColumn(type, xtype))
                {
                    return "0x";
                }

                return TEXT_PREFIX;
            }

            /// <summary>
            /// Text blobs are closed with ') and get a COLLATE clause only when the column's
            /// collation id is known to SystemProperties; binary blobs get no suffix.
            /// </summary>
            public override string GetRawBlobSuffix(IColumn column)
            {
                if (ExportVisitorHelpers.IsBinaryColumn(column.Type, column.TypeId))
                {
                    return string.Empty;
                }

                StringBuilder builder = new StringBuilder();
                builder.Append(TEXT_SUFFIX);
                if (SystemProperties.Instance().CollationExists(column.CollationId))
                {
                    builder.Append(COLLATE_SUFFIX);
                    builder.Append(SystemProperties.Instance().GetCollationName(column.CollationId));
                }

                return builder.ToString();
            }
        }
    }
}
