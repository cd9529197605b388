using System;
using System.IO;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Redo variant of the DML SQL export; writes to a file or to a given stream.
    /// </summary>
    public sealed class RedoSqlExportVisitor : UndoRedoSqlExportVisitor
    {
        /// <summary>
        /// Passed to the base as its redo/undo switch.
        /// </summary>
        const Boolean REDO_FLAG = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedoSqlExportVisitor"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="isServerUnderEvaluation">Defines if the server is under evaluation or if a valid license is applied.</param>
        /// <param name="productName">Defines a name/identifier of the product that uses the export visitors.</param>
        public RedoSqlExportVisitor(string fileName, bool isServerUnderEvaluation, string productName)
            : base(fileName, REDO_FLAG, isServerUnderEvaluation, productName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedoSqlExportVisitor"/> class.
        /// </summary>
        /// <param name="stream">Output stream.</param>
        /// <param name="isServerUnderEvaluation">Defines if the server is under evaluation or if a valid license is applied.</param>
        /// <param name="productName">Defines a name/identifier of the product that uses the export visitors.</param>
        public RedoSqlExportVisitor(Stream stream, bool isServerUnderEvaluation, string productName)
            : base(stream, REDO_FLAG, isServerUnderEvaluation, productName)
        {
        }
    }
}
