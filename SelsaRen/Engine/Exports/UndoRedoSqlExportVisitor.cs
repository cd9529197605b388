using SelsaRen.Common;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonLogger = SelsaRen.Common.Logging.Logger;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Report SQL generation visitor for Undo/Redo
    /// </summary>
    public class UndoRedoSqlExportVisitor : SqlTextExportVisitor
    {
        #region constants

        /// <summary>
        /// Limit the size of blobs in in-memory output to 10M characters (20MB);
        /// using .NET 2 byte chars
        /// </summary>
        private const int IN_MEMORY_BLOB_OUTPUT_SIZE_LIMIT_IN_CHARACTERS = 10000000;

        /// <summary>
        /// Initial capacity for operation header string builder
        /// </summary>
        private const int OPERATION_HEADER_BUILDER_INITIAL_CAPACITY = 100;

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_TEXT_1 = "--\t";

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_TEXT_2 = " done at ";

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_TEXT_3 = " by ";

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_TEXT_4 = " in transaction ";

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_LEFT_PARENTHESIS = " (";

        /// <summary>
        /// Text part of operation header
        /// </summary>
        private const string OPERATION_HEADER_RIGHT_PARENTHESIS = ")";

        /// <summary>
        /// Check rowcount
        /// </summary>
        private const string CHECK_ROWCOUNT_END_TRANSACTION_SQL =
                "IF @@ROWCOUNT <= 1 COMMIT TRANSACTION ELSE " +
                "BEGIN ROLLBACK TRANSACTION; " +
                "PRINT 'ERROR: STATEMENT AFFECTED MORE THAN ONE ROW. ALL THE CHANGES WERE ROLLED BACK.' END";

        /// <summary>
        /// Statement for deleting a row
        /// </summary>
        private const string DELETE_STATEMENT_BEGIN_FORMAT =
            "BEGIN TRANSACTION\r\nDELETE FROM {0} WHERE {1}";

        /// <summary>
        /// Statement for deleting a row - end
        /// </summary>
        private const string DELETE_STATEMENT_END = CHECK_ROWCOUNT_END_TRANSACTION_SQL;

        /// <summary>
        /// WHERE condition separator
        /// </summary>
        private const string WHERE_AND = " AND ";

        /// <summary>
        /// WHERE condition statement for null fields
        /// </summary>
        private const string WHERE_FIELD_IS_NULL_FORMAT = "[{0}] IS NULL";

        /// <summary>
        /// WHERE condition statement for not-null fields
        /// </summary>
        private const string WHERE_FIELD_EQUALS_VALUE_FORMAT = "[{0}] = {1}";

        /// <summary>
        /// WARNING: Where clause for this row was generated for a table with no primary key nor clustered index
        /// </summary>
        private const string NO_PRIMARY_KEY_OR_CLUSTERED_INDEX_WARNING =
            "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH NO PRIMARY KEY " +
            "AND NO CLUSTERED INDEX ***/";

        /// <summary>
        /// WARNING: Where clause for this row was generated for a table with primary key containing at least one timestamp column
        /// </summary>
        private const string PK_OR_CI_WITH_BLOB_WARNING =
            "/*** WARNING: WHERE CLAUSE FOR THIS STATEMENT WAS GENERATED FOR A TABLE WITH A " +
            "PRIMARY KEY CONTAINING TIMESTAMP COLUMN WHICH " +
            "MAKES IT INHERENTLY UNRELIABLE ***/";

        /// <summary>
        /// WARNING: Scripts aren't generated for PK or CI that are blob or timestamp columns
        /// </summary>
        private const string PK_OR_CI_WITH_ONLY_BLOB_EXISTS_WARNING =
                 "/*** UNDO OR REDO STATEMENT CANNOT BE CREATED FOR TABLES WITH NO FIELDS BUT BLOB AND TIMESTAMP ***/";

        /// <summary>
        /// WARNING: Script for operation on table not present in change history schema is not possible to construct
        /// </summary>
        private const string RECORD_CHANGE_HISTORY_NOT_CONSTRUCTED_WARNING =
                "RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED";

        /// <summary>
        /// Output for setting identity insert on
        /// </summary>
        private const string SET_IDENTITY_INSERT_ON_FORMAT = "SET IDENTITY_INSERT {0} ON";

        /// <summary>
        /// Output for setting identity insert off
        /// </summary>
        private const string SET_IDENTITY_INSERT_OFF_FORMAT = "SET IDENTITY_INSERT {0} OFF";

        /// <summary>
        /// Beginning of insert into statement - table name
        /// </summary>
        private const string INSERT_INTO_BEGIN_FORMAT = "INSERT INTO {0} (";

        /// <summary>
        /// Middle of insert into statement - column names - values
        /// </summary>
        private const string INSERT_INTO_MIDDLE = ") VALUES (";

        /// <summary>
        /// End of insert into statement
        /// </summary>
        private const string INSERT_INTO_END = ")";

        /// <summary>
        /// Beginning of update statement
        /// </summary>
        private const string UPDATE_TABLE_BEGIN_FORMAT =
            "BEGIN TRANSACTION \r\nUPDATE {0} SET ";

        /// <summary>
        /// UPDATE SET column = value
        /// </summary>
        private const string UPDATE_SET_VALUE_FORMAT = "[{0}] = ";

        /// <summary>
        /// Middle of update statement
        /// </summary>
        private const string UPDATE_TABLE_MIDDLE = " WHERE ";

        /// <summary>
        /// End of update statement
        /// </summary>
        private const string UPDATE_TABLE_END = CHECK_ROWCOUNT_END_TRANSACTION_SQL;

        /// <summary>
        /// Comma and space, for separating columns etc.
        /// </summary>
        private const string COMMA_AND_SPACE = ", ";

        /// <summary>
        /// Column name format
        /// </summary>
        private const string COLUMN_NAME_FORMAT = "[{0}]";

        /// <summary>
        /// Error 1
        /// </summary>
        private const string ERROR_OUTPUT_FORMAT = "--\t{0}: {1} FOR {2} ON {3}";

        /// <summary>
        /// Non-existing table warning
        /// </summary>
        private const string NON_EXISTING_TABLE_USE_WARNING =
                            "UNDO/REDO CANNOT BE GENERATED FOR OPERATIONS ON NONEXISTENT TABLES";

        /// <summary>
        /// Cannot reconstruct a row
        /// </summary>
        private const string ROW_COULD_NOT_BE_CONSTRUCTED_WARNING = "ROW COULD NOT BE RECONSTRUCTED";

        /// <summary>
        /// Cannot reconstruct a row
        /// </summary>
        private const string ROW_NOT_AVAILABLE_FORMAT = "ROW DATA NOT AVAILABLE";

        /// <summary>
        /// Statement generated from a partially reconstructed row
        /// </summary>
        private const string PARTIALLY_RECONSTRUCTED_OPERATION_WARNING =
            "PRINT 'WARNING: THIS STATEMENT HAS BEEN GENERATED FROM A PARTIALLY RECONSTRUCTED ROW AT OPERATION {0}'";

        /// <summary>
        /// Cannot reconstruct fields for update
        /// </summary>
        private const string UPDATED_FIELDS_NOT_AVAILABLE_FORMAT = "FIELD DATA NOT AVAILABLE";

        /// <summary>
        /// Error: REDO script is missing
        /// </summary>
        private const string ERROR_MISSING_REDO_SCRIPT_FORMAT =
            "--\tERROR: Operation {0} at {1} is missing REDO script.";

        /// <summary>
        /// Error: UNDO script is missing
        /// </summary>
        private const string ERROR_MISSING_UNDO_SCRIPT_FORMAT =
            "--\tERROR: Operation {0} at {1} is missing UNDO script.";


        /// <summary>
        /// Text prefix
        /// </summary>
        private const string TEXT_PREFIX = @"(N'";


        /// <summary>
        /// Text suffix
        /// </summary>
        private const string TEXT_SUFFIX = @"')";


        /// <summary>
        /// Collate suffix
        /// </summary>
        private const string COLLATE_SUFFIX = " COLLATE ";

        /// <summary>
        /// How many operations are getting performed between GO statements
        /// (used to avoid MS SQL server out-of-memory errors)
        /// </summary>
        private const uint MAX_OPERATIONS_BETWEEN_GO_STATEMENTS = 10000;

        #endregion

        #region variables

        /// <summary>
        /// Whether or not this exporter exports redo
        /// </summary>
        private readonly bool m_generateRedo;

        /// <summary>
        /// Writes to memory or file
        /// </summary>
        private readonly bool m_writeToMemory;

        /// <summary>
        /// Whether we've issued an IDENTITY_INSERT ON statement or not
        /// </summary>
        private bool m_identityInserted;

        /// <summary>
        /// We need to know data of last outputted operation
        /// </summary>
        private bool m_lastOutputOperationIsDml;

        /// <summary>
        /// A flag indicating whether source log had operations that are not
        /// processed by this exporter
        /// </summary>
        private bool m_someOperationsNotProcessed = false;

        /// <summary>
        /// Name of the table with which identity insert was last turned on
        /// </summary>
        private string m_lastIdentityTableName = string.Empty;

        /// <summary>
        /// We'll use this to track GO's for scripts
        /// </summary>
        private TransactionId m_transactionIdOnLastGo = TransactionId.Zero;

        /// <summary>
        /// Transaction ID on the last IDENTITY_INSERT statement
        /// </summary>
        private TransactionId m_transactionIdOnLastIdentity = TransactionId.Zero;

        /// <summary>
        /// A flag indicating whether any operations have been written since the last GO
        /// </summary>
        private bool m_operationSelected;

        /// <summary>
        /// Sql-specific formatter
        /// </summary>
        private SqlScriptFormatter m_formatter;

        /// <summary>
        /// Stream to write into in case visitor writes into memory
        /// </summary>
        private Stream m_scriptStream;

        /// <summary>
        /// Count GOs after MAX_OPERATIONS_BETWEEN_GO_STATEMENTS
        /// </summary>
        private uint m_operationsSinceLastGo;

        /// <summary>
        /// Gets a value indicating whether or not only the state after redo is important
        /// </summary>
        public override bool ExportOnlyStateAfterOperation => m_generateRedo;

        /// <summary>
        /// Gets a value indicating whether or not only the state before undo is important
        /// </summary>
        public override bool ExportOnlyStateBeforeOperation => !m_generateRedo;

        /// <summary>
        /// Gets a value indicating whether or not visitor asks for forward or reverse operation iteration
        /// </summary>
        public override bool ForwardVisiting => m_generateRedo;

        /// <summary>
        /// A flag indicating whether source log had operations that are not
        /// processed by this exporter
        /// </summary>
        public bool SomeOperationsNotProcessed => m_someOperationsNotProcessed;
        #endregion

        #region functions

        /// <summary>
        /// Constructor: generate SQL redo script to file
        /// </summary>
        /// <param name="fileName">Output file</param>
        /// <param name="generateRedo">Generate for redo? (undo if false)</param>
        /// <param name="isServerUnderEvaluation">Is server under evaluation</param>
        /// <param name="productName">Product name</param>
        public UndoRedoSqlExportVisitor(string fileName, bool generateRedo,
            bool isServerUnderEvaluation, string productName)
            : base(fileName, isServerUnderEvaluation, productName, null)
        {
            // m_writeToMemory stays false, so Open creates the file writer.
            m_generateRedo = generateRedo;
        }

        /// <summary>
        /// Constructor: generate SQL redo script to memory
        /// </summary>
        /// <param name="stream">Stream to output to</param>
        /// <param name="generateRedo">Generate for redo? (undo if false)</param>
        /// <param name="isServerUnderEvaluation">Is server under evaluation</param>
        /// <param name="productName">Product name</param>
        public UndoRedoSqlExportVisitor(Stream stream, bool generateRedo,
            bool isServerUnderEvaluation, string productName)
            : base(null, isServerUnderEvaluation, productName, null)
        {
            // Open writes to this stream instead of a file, and the base gets no file name.
            m_scriptStream = stream;
            m_writeToMemory = true;
            m_generateRedo = generateRedo;
        }

        /// <summary>
        /// Open for writing, appending to already-opened file if necessary
        /// </summary>
        /// <param name="append">Append to open file or overwrite</param>
        public override void Open(bool append)
        {
            // A new formatter is made on each Open and handed to the writer together with it.
            m_formatter = new SqlScriptFormatter(this);
            if (m_writeToMemory)
            {
                // Memory output uses UTF-16 (Encoding.Unicode) like file output. It caps blob
                // values at 10,000,000 characters, about 20 MB at two bytes each. File output
                // leaves the limit unchanged.
                SetTextWriterAndFormatter(new StreamWriter(m_scriptStream, Encoding.Unicode), m_formatter);
                ValueSizeOutputLimit = IN_MEMORY_BLOB_OUTPUT_SIZE_LIMIT_IN_CHARACTERS;
                return;
            }
            SetTextWriterAndFormatter(StreamWriterCreator.Create(FileName, append, Encoding.Unicode), m_formatter);
        }

        /// <summary>
        /// Output file footer
        /// </summary>
        public override void OutputFooter()
        {
            var now = DateTime.Now;

            // Finish with identity_insert off if needed
            // Output final GO if there was a statement
            WriteIdentityInsertOffIfNeeded(TransactionId.Zero);
            // A final GO closes the last batch only when the most recently prepared operation was
            // DML.
            if (m_operationSelected) { WriteGo(); }

            WriteEmptyLineRaw();
            WriteLineFormatRaw("--\tFINISHED ON {0}", ExportVisitorHelpers.DateToString(now));
            WriteLineFormatRaw("--\tTOTAL OPERATIONS PROCESSED {0}", VisitedOperationsCount);
            WriteLineRaw("--\tEND OF FILE");
        }

        /// <summary>
        /// Output file footer
        /// </summary>
        public void OutputFooterForSingleOperation()
        {
            // Finish with identity_insert off if needed
            WriteIdentityInsertOffIfNeeded(TransactionId.Zero);
            // Unlike the full footer, this writes no GO and no summary lines. The writer is
            // flushed so the single statement reaches the output at once.
            FlushStreamWriter();
        }

        /// <summary>
        /// Output file header
        /// </summary>
        public override void OutputHeader()
        {
            var now = DateTime.Now;

            WriteLineFormatRaw("--\tThis {0} script was generated with {1} on {2}",
                m_generateRedo ? "REDO" : "UNDO", m_productName, ExportVisitorHelpers.DateToString(now));
            if (m_generateRedo)
            {
                WriteLineRaw("--\tNOTE: Operations in REDO scripts are always output in " +
                    "ascending order.");
            }
            else
            {
                WriteLineRaw("--\tNOTE: Operations in UNDO scripts are always output in " +
                    "descending order.");
            }
            WriteLineFormatRaw("--\tSERVER {0}", ServerName);
            WriteLineFormatRaw("--\tDATABASE {0}", DatabaseName);
            WriteEmptyLineRaw();

            // The evaluation banner is written as PRINT statements ending with GO, so it shows in
            // the messages when the script runs.
            if (!IsServerUnderEvaluation) { return; }

            WriteLineFormatRaw(
                "PRINT '********************************************************************************************************'");
            WriteLineFormatRaw("PRINT 'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'", m_productName);
            WriteLineFormatRaw(
                "PRINT '********************************************************************************************************'");
            WriteGo();
            WriteEmptyLineRaw();
        }

        /// <summary>
        /// Performs operations after end operation code
        /// </summary>
        protected override void EndOperationOutput()
        {
            if (!m_writeToMemory) { return; }

            // In memory mode the writer is flushed after each operation, so the caller's stream
            // holds every finished operation. File output relies on the writer's own buffering.
            FlushStreamWriter();
        }

        /// <summary>
        /// Output operation
        /// </summary>
        /// <param name="operation">Operation</param>
        protected override void OutputOperation(InsertRowOperation operation)
        {
            if (!OperationValidForOutput(operation)) { return; }

            // Output operation header
            PrepareForOutput(operation);

            // For each row
            foreach (Row row in operation)
            {
                if (row.IsValid)
                {
                    // For an insert, undo removes the row and redo puts it back. The flag passed
                    // is therefore true (write a DELETE) only when generating undo.
                    OutputRow(operation, row, !m_generateRedo);
                }
                else { OutputError(operation, ROW_COULD_NOT_BE_CONSTRUCTED_WARNING); }
            }

            CleanupAfterOutput(operation);
        }

        /// <summary>
        /// Output operation
        /// </summary>
        /// <param name="operation">Operation</param>
        protected override void OutputOperation(UpdateRowOperation operation)
        {
            // Any exception while writing an update is logged and swallowed, so the export
            // continues with the next operation.
            try
            {
                if (operation == null)
                {
                    CommonLogger.Error("Exporter error - operation is null.");
                    OutputError(operation, RECORD_CHANGE_HISTORY_NOT_CONSTRUCTED_WARNING);
                    return;
                }

                if (!OperationHasValidTable(operation)) { return; }

                Row rowBefore = operation.RowBefore;
                Row rowAfter = operation.RowAfter;
                // Both rows missing, or either row present but invalid, means the change cannot be
                // rebuilt.
                if (
                    (rowBefore == null && rowAfter == null) ||
                    (rowBefore != null && !rowBefore.IsValid) ||
                    (rowAfter != null && !rowAfter.IsValid)
                    )
                {
                    m_someOperationsNotProcessed = true;
                    OutputError(operation, RECORD_CHANGE_HISTORY_NOT_CONSTRUCTED_WARNING);
                    return;
                }

                // Collect things that were updated
                List<LogExportVisitor.UpdatedField> updatedFields =
                    GetUpdatedFieldsToOutput(operation);

                // An update with no changed fields would give an empty SET list, so it is reported
                // instead.
                if (updatedFields.Count == 0)
                {
                    // Haven't got updated fields correctly
                    m_someOperationsNotProcessed = true;
                    OutputError(operation, UPDATED_FIELDS_NOT_AVAILABLE_FORMAT);
                    return;
                }
                // Create where statement
                string where;
                // If there is only blobs in primarykey or clustered index, then we cannot output statement
                if (GetWhereClause(m_generateRedo ? rowBefore : rowAfter,
                    operation, out where) ==
                            GetWhereFieldsResult.AllFieldsAreBlob)
                {
                    m_someOperationsNotProcessed = true;
                    // Output output error
                    OutputError(operation, PK_OR_CI_WITH_ONLY_BLOB_EXISTS_WARNING);
                }
                else
                {
                    PrepareForOutput(operation);

                    // The PRINT comes before BEGIN TRANSACTION, so the warning with the LSN
                    // appears even if the statement is rolled back.
                    if (operation.PartiallyReconstructed)
                    {
                        WriteLineFormatRaw(PARTIALLY_RECONSTRUCTED_OPERATION_WARNING, operation.Lsn);
                    }

                    WriteFormatRaw(UPDATE_TABLE_BEGIN_FORMAT, operation.Table.FullName);
                    bool firstValue = true;
                    foreach (LogExportVisitor.UpdatedField field in updatedFields)
                    {
                        // Computed columns cannot be assigned, so a field is dropped when either
                        // its old or its new side belongs to a computed column.
                        if ((field.m_oldValue == null) || (!field.m_oldValue.Column.IsComputed))
                        {
                            if ((field.m_newValue == null) || (!field.m_newValue.Column.IsComputed))
                            {
                                Field namingField = field.m_newValue ?? field.m_oldValue;
                                // When both sides are missing this is only logged.
                                // OutputColumnChange then names the column UNKNOWN.
                                if (namingField == null) { CommonLogger.Error("Naming field is null."); }
                                
                                OutputColumnChange(namingField, field.m_oldValue, field.m_newValue,
                                ref firstValue);
                            }
                        }
                    }

                    WriteRaw(UPDATE_TABLE_MIDDLE);
                    WriteLineRaw(where);
                    // Each UPDATE runs in its own transaction and is committed only when
                    // @@ROWCOUNT is 0 or 1. More rows roll it back and print an error. For
                    // example, a keyless table with two identical rows gives a WHERE matching 2
                    // rows, so nothing is changed. A row that is no longer there affects 0 rows,
                    // and that is still committed.
                    WriteLineRaw(UPDATE_TABLE_END);

                    CleanupAfterOutput(operation);
                }
            }
            catch (Exception e)
            {
                CommonLogger.Exception(e);
            }
        }

        /// <summary>
        /// Output operation
        /// </summary>
        /// <param name="operation">Operation</param>
        protected override void OutputOperation(DeleteRowOperation operation)
        {
            if (!OperationValidForOutput(operation)) { return; }

            // Output operation header
            PrepareForOutput(operation);

            // For each row
            foreach (Row row in operation)
            {
                if (row.IsValid)
                {
                    // For a delete the mapping is reversed: redo repeats the DELETE and undo
                    // re-inserts the row. The flag is therefore true only when generating redo.
                    OutputRow(operation, row, m_generateRedo);
                }
                else { OutputError(operation, ROW_COULD_NOT_BE_CONSTRUCTED_WARNING); }
            }

            CleanupAfterOutput(operation);
        }

        /// <summary>
        /// Output operation
        /// </summary>
        /// <param name="operation">Operation</param>
        protected override void OutputOperation(DdlLogOperation operation)
        {
            PrepareForOutput(operation);
            // DDL operations skip the table and row checks that DML operations get, since they
            // carry a ready-made script.
            if (m_generateRedo)
            {
                // DDL scripts are written verbatim, and an empty one leaves an error comment
                // instead. Either way the operation counts as DDL for the GO logic.
                if (string.IsNullOrEmpty(operation.RedoScript))
                {
                    CommonLogger.Error("Missing REDO script for {0} at {1}.", operation.Name, operation.Lsn);
                    WriteLineFormatRaw(ERROR_MISSING_REDO_SCRIPT_FORMAT, operation.Name, operation.Lsn);
                }
                else
                {
                    WriteLineRaw(operation.RedoScript);
                }
            }
            else if (string.IsNullOrEmpty(operation.UndoScript))
            {
                CommonLogger.Error("Missing UNDO script for {0} at {1}.", operation.Name, operation.Lsn);
                WriteLineFormatRaw(ERROR_MISSING_UNDO_SCRIPT_FORMAT, operation.Name, operation.Lsn);
            }
            else
            {
                WriteLineRaw(operation.UndoScript);
            }

            CleanupAfterOutput(operation);
        }

        /// <summary>
        /// Goes through a list of fields and counts instances of BLOB and timestamp columns
        /// </summary>
        /// <param name="list">Fields to count BLOBs from</param>
        /// <returns>Number of columns that are BLOBs or timestamps</returns>
        private static int CountBlobColumns(IEnumerable<Field> list)
        {
            int count = 0;
            foreach (Field field in list)
            {
                if (field == null)
                {
                    continue;
                }

                if (field.IsBlob ||
                    (field.Type == DatabaseFieldType.Timestamp))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Gets a list of fields for WHERE clause - excluding blobs
        /// </summary>
        /// <param name="row">Row to get from</param>
        /// <param name="operation">Operation to get from</param>
        /// <param name="whereFields">List of fields that we will use</param>
        /// <returns>Result of get fields</returns>
        private static GetWhereFieldsResult GetWhereFields(Row row, DmlLogOperation operation,
            out List<Field> whereFields)
        {
            GetWhereFieldsResult ret;
            List<Field> fields = null;
            // Get fields TAKING INTO ACCOUNT THAT THEY DON'T SHOULD CONTAIN IMAGE OR TEXT OR TIMESTAMP
            if (operation.Table.HasPrimaryKey)
            {
                fields = GetWhereFieldsFromPrimaryKey(row.PrimaryKey);
            }
            else if (operation.Table.HasClusteredIndex)
            {
                fields = GetWhereFieldsFromClusteredIndex(row.ClusteredKey);
            }
            if (fields != null && fields.Count > 0)
            {
                // Any BLOB or timestamp in the key makes the key unusable. It is dropped, and the
                // WHERE falls back to all row fields with a warning result.
                if (CountBlobColumns(fields) > 0)
                {
                    // Primary key or clustered index with BLOB warning
                    ret = GetWhereFieldsResult.PrimaryKeyWithBlobExists;
                    fields = null;
                }
                else
                {
                    // Primary key or clustered index exist
                    ret = GetWhereFieldsResult.PrimaryKeyExists;
                }
            }
            else
            {
                // No primary key or clustered index warning
                ret = GetWhereFieldsResult.PrimaryKeyNotExists;
            }
            if (fields == null || fields.Count == 0)
            {
                // Get all fields, excluding BLOBs, located in row
                fields = ExportVisitorHelpers.GetFields(row);
                // Nulls are not counted here. A row with no fields at all also counts as all-BLOB,
                // since 0 equals 0.
                if (CountBlobColumns(fields) == fields.Count)
                {
                    ret = GetWhereFieldsResult.AllFieldsAreBlob;
                }
            }
            // BLOB, timestamp, xml, geography and geometry values cannot be compared with = in SQL
            // Server. They are left out of whichever list was chosen.
            List<Field> comparableFields = new List<Field>(fields.Count);
            foreach (Field field in fields)
            {
                // BLOBs cannot be compared in where clause,
                // also skipping GEOGRAPHY, GEOMETRY and XML types
                if ((field == null) || (field.IsBlob) ||
                    (field.Type == DatabaseFieldType.Timestamp) ||
                    (field.Type == DatabaseFieldType.Xml) ||
                    (field.Type == DatabaseFieldType.Geography) ||
                    (field.Type == DatabaseFieldType.Geometry)
                    ) { CommonLogger.Debug("Skipping column {0} because it's null, BLOB, timestamp, geography, geometry or xml ", field?.Name); continue; }
                comparableFields.Add(field);
            }
            whereFields = comparableFields;

            return ret;
        }

        /// <summary>
        /// Retrieves fields from row by using clustered index
        /// </summary>
        /// <param name="clusteredIndex">Clustered index row</param>
        /// <returns>List of clustered index fields</returns>
        private static List<Field> GetWhereFieldsFromClusteredIndex(Row clusteredIndex)
        {
            if (clusteredIndex == null)
            {
                CommonLogger.Error("Row's clustered index couldn't be retrieved.");
            }
            else
            {
                if (!clusteredIndex.IsValid)
                {
                    CommonLogger.Error("Row's clustered index is not valid.");
                }
                else
                {
                    // Get all fields, excluding BLOBs, located in row
                    return ExportVisitorHelpers.GetFields(clusteredIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves fields from row by using primary key
        /// </summary>
        /// <param name="primaryKey">Primary key row</param>
        /// <returns>List of primary key fields</returns>
        private static List<Field> GetWhereFieldsFromPrimaryKey(Row primaryKey)
        {
            if (primaryKey == null)
            {
                CommonLogger.Error("Row's primary key couldn't be retrieved.");
            }
            else
            {
                if (!primaryKey.IsValid)
                {
                    CommonLogger.Error("Row's primary key is not valid.");
                }
                else
                {
                    // Get all fields, excluding BLOBs, located in row
                    return ExportVisitorHelpers.GetFields(primaryKey);
                }
            }
            return null;
        }

        /// <summary>
        /// Escapes a column name for use inside square brackets
        /// </summary>
        /// <param name="name">Column name</param>
        /// <returns>Escaped column name</returns>
        private static string EscapeColumnName(string name)
        {
            // Inside square brackets only ] needs escaping, by doubling it: a]b becomes [a]]b]. A
            // null name stays null.
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// Cleanup after DDL
        /// </summary>
        private void CleanupAfterOutput(DdlLogOperation operation)
        {
            m_lastOutputOperationIsDml = false;
        }

        /// <summary>
        /// Cleanup after DML
        /// </summary>
        private void CleanupAfterOutput(DmlLogOperation operation)
        {
            m_lastOutputOperationIsDml = true;
        }

        /// <summary>
        /// Gets where clause of a statement
        /// </summary>
        /// <param name="row">Row to get WHERE clause from</param>
        /// <param name="operation">Operation row is in</param>
        /// <param name="where">Created WHERE clause</param>
        /// <returns>Success flag</returns>
        private GetWhereFieldsResult GetWhereClause(Row row,
            DmlLogOperation operation, out string @where)
        {
            @where = null;
            List<Field> whereFields;
            StringBuilder whereClause = new StringBuilder();
            GetWhereFieldsResult result = GetWhereFields(row, operation, out whereFields);
            switch (result)
            {
                // The warning comment goes at the start of the clause, before the first condition.
                case GetWhereFieldsResult.PrimaryKeyNotExists:
                    whereClause.Append(NO_PRIMARY_KEY_OR_CLUSTERED_INDEX_WARNING);
                    break;
                case GetWhereFieldsResult.PrimaryKeyWithBlobExists:
                    whereClause.Append(PK_OR_CI_WITH_BLOB_WARNING);
                    break;
                // No clause is built and the WHERE text stays null. Callers check this result and
                // write an error instead.
                case GetWhereFieldsResult.AllFieldsAreBlob:
                    return result;
            }
            bool first = true;
            foreach (Field field in whereFields)
            {
                if (!first)
                {
                    whereClause.Append(WHERE_AND);
                }
                else { first = false; }
                // = NULL never matches under ANSI_NULLS, so null values are compared with IS NULL.
                if (field.IsNull || field.GetValue() == null)
                {
                    whereClause.AppendFormat(WHERE_FIELD_IS_NULL_FORMAT, EscapeColumnName(field.Name));
                }
                else
                {
                    whereClause.AppendFormat(WHERE_FIELD_EQUALS_VALUE_FORMAT,
                        EscapeColumnName(field.Name), m_formatter.FormatToRaw(field));
                }
            }
            @where = whereClause.ToString();
            return result;
        }

        /// <summary>
        /// Checks whether operation has valid table
        /// </summary>
        /// <param name="operation">Operation</param>
        /// <returns>If the operation has valid Table</returns>
        private bool OperationHasValidTable(DmlLogOperation operation)
        {
            // A missing table also marks the export as incomplete through
            // SomeOperationsNotProcessed.
            if (operation.Table == null)
            {
                m_someOperationsNotProcessed = true;
                OutputError(operation, NON_EXISTING_TABLE_USE_WARNING);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks whether operation is valid for output
        /// </summary>
        /// <param name="operation">Operation to check</param>
        /// <returns>If operation is valid for output</returns>
        private bool OperationValidForOutput(InsertDeleteRowOperation operation)
        {
            if (!OperationHasValidTable(operation)) { return false; }
            // An insert or delete with no rows has nothing to write, so only an error line is
            // output.
            if (operation.RowCount == 0)
            {
                m_someOperationsNotProcessed = true;
                OutputError(operation, ROW_NOT_AVAILABLE_FORMAT);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Outputs single column change
        /// </summary>
        /// <param name="field">Field naming the column; nothing is output when the value to write is a timestamp</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="newValue">New value</param>
        /// <param name="firstValue">Whether it is first value or not - to determine the need for comma</param>
        private void OutputColumnChange(Field field, Field oldValue, Field newValue, ref bool firstValue)
        {
            // An UPDATE cannot write timestamp values, so a column whose value to write is a
            // timestamp is skipped entirely, including its comma. Only the side matching the
            // direction is checked: the new value for redo, the old value for undo.
            if (((m_generateRedo) && ((newValue == null) || (newValue.Type != DatabaseFieldType.Timestamp))) ||
                ((!m_generateRedo) && ((oldValue == null) || (oldValue.Type != DatabaseFieldType.Timestamp))))
            {
                if (firstValue) { firstValue = false; }
                else { WriteRaw(COMMA_AND_SPACE); }

                string columnName = "UNKNOWN";
                if (field != null && field.Column != null && !((string.IsNullOrEmpty(field.Column.Name))))
                {
                    columnName = EscapeColumnName(field.Column.Name);
                }

                if (m_generateRedo)
                {
                    WriteFormatRaw(UPDATE_SET_VALUE_FORMAT, columnName);
                    Write(newValue);
                }
                else
                {
                    WriteFormatRaw(UPDATE_SET_VALUE_FORMAT, columnName);
                    Write(oldValue);
                }
            }
        }

        /// <summary>
        /// Output error about operation
        /// </summary>
        /// <param name="operation">Operation in question</param>
        /// <param name="errorTxt">Error text</param>
        private void OutputError(DmlLogOperation operation, string errorTxt)
        {
            // The error line starts with "--" so the script still runs. It reads like "--\t<LSN>:
            // ROW DATA NOT AVAILABLE FOR <type> ON <table>", with UNKNOWN when the table is
            // missing.
            WriteLineFormatRaw(ERROR_OUTPUT_FORMAT, operation.Lsn, errorTxt,
                ExportVisitorHelpers.GetOperationTypeName(operation.OperationType),
                operation.Table == null ? "UNKNOWN" : operation.Table.FullName);
        }

        /// <summary>
        /// Output operation header
        /// </summary>
        /// <param name="operation">Log operation to output header for</param>
        private void OutputOperationHeader(ILogOperation operation)
        {
            // Start with text
            StringBuilder ret = new StringBuilder(OPERATION_HEADER_BUILDER_INITIAL_CAPACITY);
            // The whole header is one "--" comment line giving type, LSN, end time, user,
            // transaction ID and transaction state.
            ret.Append(OPERATION_HEADER_TEXT_1);

            // Output operation type
            ret.Append(ExportVisitorHelpers.GetOperationTypeName(operation));
            ret.Append(OPERATION_HEADER_LEFT_PARENTHESIS);
            ret.Append(operation.Lsn);
            ret.Append(OPERATION_HEADER_RIGHT_PARENTHESIS);

            // Output last part
            ret.Append(OPERATION_HEADER_TEXT_2);

            // Output end time
            ret.Append(ExportVisitorHelpers.DateToString(operation.Transaction.EndTime));

            // Output user name
            ret.Append(OPERATION_HEADER_TEXT_3);
            ret.Append(operation.Transaction.UserName);

            // Output transaction ID
            ret.Append(OPERATION_HEADER_TEXT_4);
            ret.Append(operation.TransId);

            // Output operation state
            ret.Append(OPERATION_HEADER_LEFT_PARENTHESIS);
            ret.Append(operation.Transaction.State);
            ret.Append(OPERATION_HEADER_RIGHT_PARENTHESIS);

            // Write
            WriteLineRaw(ret.ToString());
        }

        /// <summary>
        /// Output row as INSERT INTO or DELETE FROM
        /// </summary>
        /// <param name="operation">Operation producing ret row</param>
        /// <param name="row">Row to output</param>
        /// <param name="isInsertRow">Is insert row or delete row?</param>
        private void OutputRow(DmlLogOperation operation, Row row, bool isInsertRow)
        {
            // Get table out of Operation
            ITable table = operation.Table;

            if (table == null)
            {
                m_someOperationsNotProcessed = true;
                OutputError(operation, "COULD NOT RETRIEVE TABLE INFORMATION");
                return;
            }

            // True means a DELETE is written that locates the row by its values. False means the
            // row is re-inserted with its full column list.
            if (isInsertRow)
            {
                // Need delete
                string where;
                // If there is only blobs in primarykey or clustered index, then we cannot output statement
                if (GetWhereClause(row, operation, out where) ==
                            GetWhereFieldsResult.AllFieldsAreBlob)
                {
                    // Output output error
                    OutputError(operation, PK_OR_CI_WITH_ONLY_BLOB_EXISTS_WARNING);
                }
                else
                {
                    WriteLineFormatRaw(DELETE_STATEMENT_BEGIN_FORMAT,
                        table.FullName, where);
                    // The DELETE has the same single-row guard as the UPDATE: it commits only when
                    // at most one row was removed.
                    WriteLineRaw(DELETE_STATEMENT_END);
                }
            }
            else
            {
                // Reinsert
                WriteIdentityInsertOnIfNeeded(table, operation.TransId);
                WriteFormatRaw(INSERT_INTO_BEGIN_FORMAT, table.FullName);
                bool firstColumn = true;

                // Select columns
                foreach (Field field in row)
                {
                    // Exclude timestamp and computed columns
                    if ((field.Type != DatabaseFieldType.Timestamp) && (!field.Column.IsComputed))
                    {
                        if (firstColumn) { firstColumn = false; }
                        else { WriteRaw(COMMA_AND_SPACE); }

                        WriteFormatRaw(COLUMN_NAME_FORMAT, EscapeColumnName(field.Name));
                    }
                }

                WriteRaw(INSERT_INTO_MIDDLE);

                // Select columns
                firstColumn = true;
                // This uses the same filter as the column list, keeping the Nth value under the
                // Nth column.
                foreach (var field in row)
                {
                    // Exclude timestamp and computed columns
                    if ((field.Type != DatabaseFieldType.Timestamp) && (!field.Column.IsComputed))
                    {
                        if (firstColumn) { firstColumn = false; }
                        else { WriteRaw(COMMA_AND_SPACE); }

                        Write(field);
                    }
                }

                WriteLineRaw(INSERT_INTO_END);
            }
        }

        /// <summary>
        /// Performs pre-output actions
        /// </summary>
        /// <param name="operation">Operation to prepare output for</param>
        private void PrepareForOutput(ILogOperation operation)
        {
            // Identity insert is turned off before any GO and header, so the OFF line stays with
            // the previous transaction's statements. It fires only when the transaction ID
            // changes, so within one transaction the setting stays on across rows.
            WriteIdentityInsertOffIfNeeded(operation.TransId);
            // This holds only the most recently prepared operation. The footer uses it to decide
            // on a final GO, so when the last operation is DDL no final GO is written.
            m_operationSelected = operation is DmlLogOperation;
            WriteGoIfNeeded(operation.TransId);
            OutputOperationHeader(operation);
        }

        /// <summary>
        /// Writes an SQL GO statement if the visitor hasn't yet been visiting operations in the same transaction
        /// </summary>
        /// <param name="transId">Incoming operation transaction ID</param>
        private void WriteGoIfNeeded(TransactionId transId)
        {
            // No GO is written before the first operation, because the last-GO transaction is
            // still Zero and the counter is not touched. After that, a new transaction ID or a
            // full counter closes the batch. With the limit of 10000, the counter reaches 10000
            // after 10001 operations of one transaction, so the 10002nd starts a new batch. Each
            // batch therefore holds 10001 operations.
            if (!m_transactionIdOnLastGo.IsZero)
            {
                // To avoid MS SQL out-of-memory errors, we need to write a GO statement if we've exceeded the
                // limit of operations per GO statement, regardless of whether the new operation is in a new
                // transaction or not.
                if ((m_transactionIdOnLastGo != transId) ||
                    (m_operationsSinceLastGo >= MAX_OPERATIONS_BETWEEN_GO_STATEMENTS))
                {
                    // To avoid silly GO statements on script that hasn't written a thing
                    // - happens when only losing information is exported - for example
                    // cannot reconstruct row to delete or a primary key is a BLOB
                    if (m_lastOutputOperationIsDml)
                    {
                        // DML cleanup sets this flag true and DDL cleanup sets it false.
                        // Operations that only wrote an error line leave it unchanged. So when the
                        // transaction changes right after a DDL operation, no GO is written here.
                        WriteGo();
                    }

                    // Reset count after output
                    m_operationsSinceLastGo = 0;
                }
                else
                {
                    // Operation will follow previous operation, count ops between GO's
                    m_operationsSinceLastGo++;
                }
            }
            // This is recorded for every operation, including the first, so the next call compares
            // against this one.
            m_transactionIdOnLastGo = transId;
        }

        /// <summary>
        /// Output identity_insert off if needed
        /// </summary>
        /// <param name="transId">ID of the transaction the operation belongs to</param>
        private void WriteIdentityInsertOffIfNeeded(TransactionId transId)
        {
            if (m_identityInserted & (m_transactionIdOnLastIdentity != transId))
            {
                WriteLineFormatRaw(SET_IDENTITY_INSERT_OFF_FORMAT, m_lastIdentityTableName);
                m_identityInserted = false;
                m_transactionIdOnLastIdentity = TransactionId.Zero;
            }
        }

        /// <summary>
        /// Output identity insert if needed
        /// </summary>
        /// <param name="table">Table to output for</param>
        /// <param name="transId">ID of the transaction the operation belongs to</param>
        private void WriteIdentityInsertOnIfNeeded(ITable table, TransactionId transId)
        {
            bool output = false;
            // A different transaction means PrepareForOutput has already switched off any earlier
            // IDENTITY_INSERT. Only this table's own identity column decides here.
            if (m_transactionIdOnLastIdentity != transId)
            {
                // We changed the transaction, check if we need to output
                if (table.HasIdentityColumn) { output = true; }
            }
            else if (table.HasIdentityColumn)
            {
                // Same transaction, check if we identity insert for this table already was written
                if (table.FullName != m_lastIdentityTableName || !m_identityInserted)
                {
                    output = true;
                    // Turn off identity insert on another table
                    WriteIdentityInsertOffIfNeeded(TransactionId.Zero);
                }
            }
            if (output)
            {
                WriteLineFormatRaw(SET_IDENTITY_INSERT_ON_FORMAT, table.FullName);
                m_identityInserted = true;
                m_lastIdentityTableName = table.FullName;
                m_transactionIdOnLastIdentity = transId;
            }
        }

        #endregion
        /// <summary>
        /// Compares where fields results
        /// </summary>
        private enum GetWhereFieldsResult
        {
            PrimaryKeyExists,
            PrimaryKeyWithBlobExists,
            PrimaryKeyNotExists,
            /// <summary>
            /// Only this result stops a statement being written. PrimaryKeyWithBlobExists and
            /// PrimaryKeyNotExists still give a WHERE clause, with a warning comment in front.
            /// </summary>
            AllFieldsAreBlob
        }

        /// <summary>
        /// A formatter fine-tuner for SQL output specifics
        /// </summary>
        private sealed class SqlScriptFormatter : WriterAdapter.Formatter
        {
            /// <summary>
            /// Visitor used for SQL formatting
            /// </summary>
            private LogExportVisitor m_visitor;

            /// <summary>
            /// Initializes an instance of SqlScriptFormatter
            /// </summary>
            /// <param name="visitor">The visitor that will use the formatter</param>
            public SqlScriptFormatter(LogExportVisitor visitor)
            {
                m_visitor = visitor;
            }

            /// <summary>
            /// Gets the value size output limit (in characters) for blobs
            /// </summary>
            public override ulong ValueSizeOutputLimit => m_visitor.ValueSizeOutputLimit;

            /// <summary>
            /// Formats blob output according to blob prefix and suffix and string containing multiplication symbol
            /// </summary>
            /// <param name="value">Value to format</param>
            /// <returns>Formatted value</returns>
            public override string FormatBlobPartToRaw(string value)
            {
                return Utility.PrepareStringForSqlOutput(value, true);
            }

            /// <summary>
            /// Formats string value to raw output
            /// </summary>
            /// <param name="value">Value string to format</param>
            /// <returns>Formatted string</returns>
            public override string FormatToRaw(string value)
            {
                // A null string becomes the formatter's SQL NULL rather than an empty literal.
                if (value == null) { return RawNull; }
                return Utility.PrepareStringForSqlOutput(value, false);
            }

            /// <summary>
            /// Formats DateTime value to raw output
            /// </summary>
            /// <param name="value">Value date/time to format</param>
            /// <returns>Formatted date/time</returns>
            public override string FormatToRaw(DateTime value)
            {
                return ExportVisitorHelpers.DateToSqlString(value);
            }

            /// <summary>
            /// Formats Field value to raw output
            /// </summary>
            /// <param name="value">.Value to format</param>
            /// <returns>Formatted field value</returns>
            public override string FormatToRaw(Field value)
            {
                if (value == null || value.IsNull) { return RawNull; }
                // SQL Server has no boolean literal, so Boolean columns are written as a bit. The
                // value is cast to bool, so GetValue must return one for these columns.
                if (value.Column.Type == DatabaseFieldType.Bit)
                {
                    return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
                }
                return value.GetValueAsSqlString();
            }

            /// <summary>
            /// Retrievs blob content prefix for query output
            /// </summary>
            /// <param name="type">Column data type</param>
            /// <param name="xtype">Column type ID</param>
            /// <returns>Blob prefix</returns>
            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                // Types are relevant for knowing whether the output has to be Unicode or not when the
                // blob is of a binary data type.
                if (ExportVisitorHelpers.IsBinaryColumn(type, xtype))
                {
                    // Binary blobs are written as a 0x hex literal with an empty suffix. Others
                    // open a Unicode N'...' literal inside parentheses.
                    return "0x";
                }
                return TEXT_PREFIX;
            }

            /// <summary>
            /// Retrieves raw blob content suffix for query output
            /// </summary>
            /// <param name="column">Column to retrieve the suffix for</param>
            /// <returns>Blob suffix</returns>
            public override string GetRawBlobSuffix(IColumn column)
            {
                if (ExportVisitorHelpers.IsBinaryColumn(column.Type, column.TypeId)) { return string.Empty; }
                StringBuilder ret = new StringBuilder();
                ret.Append(TEXT_SUFFIX);
                // COLLATE is added only when the column's collation ID is known, so the literal
                // keeps the column's collation.
                if (SystemProperties.Instance().CollationExists(column.CollationId))
                {
                    ret.Append(COLLATE_SUFFIX);
                    ret.Append(SystemProperties.Instance().GetCollationName(column.CollationId));
                }
                return ret.ToString();
            }
        }
    }

    /// <summary>
    /// Report SQL generation visitor for UNDO
    /// </summary>
    public sealed class UndoSqlExportVisitor : UndoRedoSqlExportVisitor
    {
        /// <summary>
        /// Constructor: generate SQL undo script to file
        /// </summary>
        /// <param name="fileName">Output file</param>
        /// <param name="isServerUnderEvaluation">Is server under evaluation</param>
        /// <param name="productName">Product name</param>
        public UndoSqlExportVisitor(string fileName, bool isServerUnderEvaluation, string productName)
            : base(fileName, false, isServerUnderEvaluation, productName)
        {
        }

        /// <summary>
        /// Constructor: generate SQL undo script to memory
        /// </summary>
        /// <param name="stream">Stream to output to</param>
        /// <param name="isServerUnderEvaluation">Is server under evaluation</param>
        /// <param name="productName">Product name</param>
        public UndoSqlExportVisitor(Stream stream, bool isServerUnderEvaluation, string productName)
            : base(stream, false, isServerUnderEvaluation, productName)
        {
        }
    }
}
