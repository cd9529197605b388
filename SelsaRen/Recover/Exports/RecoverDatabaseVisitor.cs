/*
 * Runs the recovery script straight against a live database instead of writing it to a file.
 * GetOutputStream supplies a DatabaseStreamWriter over the target Database, with its errors going
 * to a file created in the constructor. When a table is visited, FixTableName records a flat name
 * for it in dbo. GetFullTableName then uses that name for both the CREATE TABLE and every later
 * INSERT into that table, so the recovered data lands beside the existing schemas.
 */
using System.Collections.Generic;
using System.IO;
using SelsaRen.Common.Db;
using SelsaRen.Engine.Exports;
using SelsaRen.Engine;

namespace SelsaRen.Recover.Exports
{
	public class RecoverDatabaseVisitor : RecoverVisitor
	{
        #region Private members

        private Database m_database;
        private Dictionary<ITable, string> m_changedTables = new Dictionary<ITable, string>();
        private DatabaseStreamWriter m_databaseStreamWriter;
        private Stream m_errorStream;
        #endregion
        #region Constructors
        public RecoverDatabaseVisitor(string server, string database, Database recoveringDatabase, bool isServerUnderEvaluation, string errorFilePath, SqlServerVersion version)
            : base(server, database, null, isServerUnderEvaluation, version)
        {
            m_database = recoveringDatabase;
            m_errorStream = new FileStream(errorFilePath, FileMode.Create);
        }

        #endregion
        #region Public Methods
        public override void Close()
        {
            base.Close();
            if (m_errorStream != null)
            {
                m_errorStream.Flush();
                m_errorStream.Close();
                m_errorStream = null;
            }
        }
        #endregion
	    #region Protected Methods
        /// <summary>
        /// Example: table Orders in schema sales is recorded as "sales_Orders", and a dbo table
        /// keeps its name. Dictionary.Add throws ArgumentException if the same table is visited
        /// twice.
        /// </summary>
        protected override void FixTableName(ITable table)
        {
            if (table.SchemaName == DEFAULT_SCHEMA)
            {
                m_changedTables.Add(table, table.Name);
                return;
            }
            m_changedTables.Add(table, string.Format("{0}_{1}", table.SchemaName, table.Name));
        }

        protected override string GetDeclaration(IColumn column)
        {
            // User-defined types (id 257 and up) are declared by their underlying SQL Server type,
            // since the target database may lack the UDT. This requires the column to be a Column
            // instance; otherwise the as-cast yields null.
            if (column.UserTypeId >= RecoverVisitor.LOWEST_USER_DEFINED_TYPE_ID)
                return (column as Column).SqlServerTypeDeclaration;
            return column.FullTypeDeclaration;
        }

        protected override string GetFullTableName(ITable table)
        {
            string tableName = table.Name;
            string schemaName = UseDefaultSchema ? DEFAULT_SCHEMA : table.SchemaName;
            string changedTableName = null;
            // A recorded table overrides UseDefaultSchema. Example: sales.Orders becomes
            // [dbo].[sales_Orders]. Tables never passed to FixTableName keep the base naming rule.
            if (m_changedTables.TryGetValue(table, out changedTableName))
            {
                tableName = changedTableName;
                schemaName = DEFAULT_SCHEMA;
            }
            return string.Format("[{0}].[{1}]", EscapeIdentifier(schemaName), EscapeIdentifier(tableName));
        }

        protected override Stream GetOutputStream()
        {
            // Keeps the writer so HasExecutionErrors can read its flag later; that property stays
            // false until this has run.
            m_databaseStreamWriter = new DatabaseStreamWriter(m_database, m_errorStream);
            return m_databaseStreamWriter;
        }

        public override bool HasExecutionErrors
        {
            get
            {
                return m_databaseStreamWriter != null && m_databaseStreamWriter.HasExecutionErrors;
            }
        }

        protected override void WriteEmptyLineRaw()
        {
        }

        /// <summary>
        /// Flushes the batch gathered so far into the database writer in place of a GO line.
        /// </summary>
        protected override void WriteGo()
        {
            FlushStreamWriter();
        }
        #endregion
    }
}
