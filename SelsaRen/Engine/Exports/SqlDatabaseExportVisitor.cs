using System;
using System.IO;
using System.Text;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Common.Db;
using SelsaRen.Common.Logging;

namespace SelsaRen.Engine.Exports
{
    // NOTE: Also see the remarks at the ExportVisitor class and LogExportVisitor class.

    /// <summary>
    /// Implements a concrete visitor class that outputs read only audited operations (DmlLogOperation) as external, human-readable sql texts.
    /// </summary>
    public class SqlDatabaseExportVisitor : SqlExportVisitor
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlDatabaseExportVisitor"/> class.
        /// </summary>
        public SqlDatabaseExportVisitor(Database database, string errorFilePath, bool isServerUnderEvaluation, string productName, ExportVisitorColumns includedColumns)
            : base(String.Empty, isServerUnderEvaluation, productName, includedColumns)
        {
            m_database = database;
            // The error file is created, or truncated if it exists, here in the constructor,
            // before Open.
            m_errorStream = new FileStream(errorFilePath, FileMode.Create);
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Closes the export output.
        /// </summary>
        public override void Close()
        {
            // The base closes first so any buffered SQL reaches the database before the error
            // stream is closed.
            base.Close();

            if (m_errorStream != null)
            {
                m_errorStream.Flush();
                m_errorStream.Close();
                // Cleared so a second Close skips this block.
                m_errorStream = null;
            }
        }

        /// <summary>
        /// Opens the export output.
        /// </summary>
        public override void Open(bool append)
        {
            // append is ignored; each Open makes a new writer over the database.
            m_formatter = new SqlFormatter();
            m_databaseStreamWriter = new DatabaseStreamWriter(m_database, m_errorStream);
            SetTextWriterAndFormatter(new StreamWriter(m_databaseStreamWriter, Encoding.Unicode), m_formatter);
        }

        /// <summary>
        /// No-rows messages are not sent to the database.
        /// </summary>
        protected override void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
        }

        /// <summary>
        /// Writes an empty line into the export output.
        /// </summary>
        protected override void WriteEmptyLineRaw()
        {
        }

        /// <summary>
        /// Writes GO code into the export output.
        /// </summary>
        protected override void WriteGo()
        {
            // Flushes buffered SQL to the database stream writer at each batch boundary instead of
            // writing a GO line.
            FlushStreamWriter();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Determines whether database stream writer has execution errors.
        /// </summary>
        public bool HasExecutionErrors
        {
            // False before Open, since no database writer exists yet.
            get { return m_databaseStreamWriter != null && m_databaseStreamWriter.HasExecutionErrors; }
        }
        #endregion
        #region Members
        private Database m_database;
        private DatabaseStreamWriter m_databaseStreamWriter;
        private Stream m_errorStream;
        #endregion
    }
}
