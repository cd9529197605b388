/*
 * Sends the SQL text produced by the base before/after export visitor into a database instead of a
 * file. Open wraps a DatabaseStreamWriter, built over the target Database and an error stream, in
 * a UTF-16 StreamWriter and installs it with the base SQL formatter. Blank lines are dropped, and
 * each point where a GO would go becomes a flush. Close shuts the base writer first, then the
 * error file.
 */
using System.IO;
using System.Text;
using SelsaRen.Common.Db;

namespace SelsaRen.Engine.Exports
{
	public class BeforeAfterDatabaseExportVisitor : BeforeAfterSqlExportVisitor
	{
        #region Private members
        private Database m_database;
        private DatabaseStreamWriter m_databaseStreamWriter;
        private Stream m_errorStream;
        #endregion
        #region Properties
        public bool HasExecutionErrors
        {
            get
            {
                // False until Open has created the DatabaseStreamWriter; after that it reports
                // that writer's flag.
                return m_databaseStreamWriter != null && m_databaseStreamWriter.HasExecutionErrors;
            }
        }
        #endregion
        #region Constructors
        public BeforeAfterDatabaseExportVisitor(Database database, string productName, string errorFilePath, bool isServerUnderEvaluation)
            : base(string.Empty, isServerUnderEvaluation, productName)
        {
            m_database = database;
            // FileMode.Create makes or truncates the error file as soon as the visitor is
            // constructed, even if Open is never called.
            m_errorStream = new FileStream(errorFilePath, FileMode.Create);
        }
        #endregion
        #region Public Methods
        public override void Open(bool append)
        {
            // The append argument is ignored; every Open builds a fresh writer chain over the same
            // database and error stream.
            m_databaseStringHash = (ServerName + DatabaseName).GetHashCode();
            m_formatter = new BeforeAfterSqlExportVisitor.SqlFormatter();
            m_databaseStreamWriter = new DatabaseStreamWriter(m_database, m_errorStream);
            SetTextWriterAndFormatter(new StreamWriter(m_databaseStreamWriter, Encoding.Unicode), m_formatter);
        }
        public override void Close()
        {
            // Runs before the error stream is closed, because the DatabaseStreamWriter was handed
            // m_errorStream and may still write to it while closing. Nulling the field makes a
            // second Close skip this block.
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
        protected override void OutputNoRowsAvailableError(DmlLogOperation operation)
        {
           //keep empty as the required data in this streamwriter is filtered and will likely to be empty
        }

        protected override void WriteEmptyLineRaw()
        {
        }

        /// <summary>
        /// No GO text reaches the database; the buffered batch is flushed into the
        /// DatabaseStreamWriter instead.
        /// </summary>
        protected override void WriteGo()
        {
            FlushStreamWriter();
        }
        #endregion
        
    }
}
