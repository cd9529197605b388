/*
 * Supplies visitors that leave row changes out of undo/redo SQL output. UndoDdlSqlExportVisitor is
 * the sealed undo variant; both its constructors, taking either a file name or an open stream,
 * pass false as generateRedo. UndoRedoDdlSqlExportVisitor forwards either constructor form
 * unchanged to UndoRedoSqlExportVisitor. It overrides the insert, update and delete overloads with
 * empty bodies, so only operations handled in UndoRedoSqlExportVisitor reach the output.
 */
using System.IO;

namespace SelsaRen.Engine.Exports
{
    public sealed class UndoDdlSqlExportVisitor : UndoRedoDdlSqlExportVisitor
    {
        #region Constructor
        public UndoDdlSqlExportVisitor(
            string fileName,
            bool isServerUnderEvaluation,
            string productName
            ) : base(fileName, false, isServerUnderEvaluation, productName)
        {
        }

        public UndoDdlSqlExportVisitor(
             Stream stream,
             bool isServerUnderEvaluation,
             string productName
             )
            : base(stream, false, isServerUnderEvaluation, productName)
        {
        }
        #endregion
    }

    public abstract class UndoRedoDdlSqlExportVisitor : UndoRedoSqlExportVisitor
    {
        #region Constructors

        protected UndoRedoDdlSqlExportVisitor(
            string fileName,
            bool generateRedo,
            bool isServerUnderEvaluation,
            string productName
            )
            : base(fileName, generateRedo, isServerUnderEvaluation, productName)
        {
        }

        protected UndoRedoDdlSqlExportVisitor(
             Stream stream,
             bool generateRedo,
             bool isServerUnderEvaluation,
             string productName
             )
            : base(stream, generateRedo, isServerUnderEvaluation, productName)
        {
        }

        #endregion

        #region Methods to override

        #region OutputOperation(InsertOperation operation)

        /// <summary>
        /// Row inserts here, like the update and delete overloads below, produce no script text.
        /// </summary>
        protected override void OutputOperation(InsertRowOperation operation)
        {
        }

        #endregion

        #region OutputOperation(UpdateOperation operation)

        protected override void OutputOperation(UpdateRowOperation operation)
        {
        }

        #endregion

        #region OutputOperation(DeleteOperation operation)

        protected override void OutputOperation(DeleteRowOperation operation)
        {
        }

        #endregion

        #endregion
    }
}
