/*
 * Adds batch separators to text export: WriteGo writes an unformatted GO line, which the SQL
 * export visitor uses to end each operation and the opening batches of its script.
 */
using SelsaRen.Common.DdlAuditing.Operations;

namespace SelsaRen.Engine.Exports
{
    public abstract class SqlTextExportVisitor : TextExportVisitor
    {
        #region Constants

        private const string GO_STATEMENT = "GO";

        #endregion

        #region Constructor

        protected SqlTextExportVisitor(
            string fileName,
            bool isServerUnderEvaluation,
            string productName,
            ExportVisitorColumns includedColumns) : base(fileName, isServerUnderEvaluation, productName, includedColumns)
        {
        }

        #endregion

        #region Methods

        #region WriteGo

        protected virtual void WriteGo()
        {
            WriteLineRaw(GO_STATEMENT);
        }

        #endregion

        #endregion
    }
}
