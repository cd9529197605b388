using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SelsaRen.Common;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Common.Logging;

namespace SelsaRen.Engine.Exports
{
    // NOTE: Also see the remarks at the ExportVisitor class.

    /// <summary>
    /// Implements an abstract visitor class that outputs read only audited operations (DmlLogOperation or DdlLogOperation)
    /// as external, human-readable textual files like normal text files.
    /// </summary>
    public abstract class LogExportVisitor : ExportVisitor, ILogOperationVisitor, IDmlLogOperationVisitor, IDdlLogOperationVisitor, IDisposable
    {
        /// <summary>
        /// Null or empty both mean every column is exported; see ColumnIsIncluded.
        /// </summary>
        private ExportVisitorColumns m_includedColumns = new ExportVisitorColumns();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LogExportVisitor"/> class.
        /// </summary>
        /// <param name="isServerUnderEvaluation">Defines if the server is under evaluation or if a valid license is applied.</param>
        /// <param name="productName">Defines a name/identifier of the product that uses the export visitors.</param>
        /// <param name="includedColumns">Defines columns to be included in the export document.</param>
        protected LogExportVisitor(
            bool isServerUnderEvaluation,
            string productName,
            ExportVisitorColumns includedColumns)
            : base(isServerUnderEvaluation, productName)
        {
            // May be null; ColumnIsIncluded and IncludedColumnsCount both handle a null set.
            m_includedColumns = includedColumns;

            DatabaseName = String.Empty;
            ServerName = String.Empty;
        }
        #endregion

        #region IDmlLogOperationVisitor Members

        /// <summary>
        /// Performs the logic about how the DML operation should be visited/converted.
        /// </summary>
        /// <param name="visited">Visited operation.</param>
        /// <returns>Always null.</returns>
        public object Visit(DeleteRowOperation visited)
        {
            // Each visit runs Start, Output and End in that order, so subclasses can open and
            // close a record around the operation body.
            if (OperationShouldBeOutput())
            {
                StartOperationOutput();
                OutputOperation(visited);
                EndOperationOutput();
            }

            // Counted whether or not the operation was output.
            ++VisitedOperationsCount;
            return null;
        }

        /// <summary>
        /// Performs the logic about how the DML operation should be visited/converted.
        /// </summary>
        /// <param name="visited">Visited operation.</param>
        /// <returns>Always null.</returns>
        public object Visit(InsertRowOperation visited)
        {
            if (OperationShouldBeOutput())
            {
                StartOperationOutput();
                OutputOperation(visited);
                EndOperationOutput();
            }

            ++VisitedOperationsCount;
            return null;
        }

        /// <summary>
        /// Performs the logic about how the DML operation should be visited/converted.
        /// </summary>
        /// <param name="visited">Visited operation.</param>
        /// <returns>Always null.</returns>
        public object Visit(UpdateRowOperation visited)
        {
            if (OperationShouldBeOutput())
            {
                StartOperationOutput();
                OutputOperation(visited);
                EndOperationOutput();
            }

            ++VisitedOperationsCount;
            return null;
        }

        #endregion

        #region ILogOperationVisitor Members

        /// <summary>
        /// Reports that visiting is not implemented for the concrete type of the specified operation.
        /// </summary>
        /// <param name="visited">Visited operation.</param>
        /// <returns>Always null.</returns>
        public object Visit(ILogOperation visited)
        {
            // Reached only when no more specific overload matches the operation's runtime type, so
            // this always throws.
            VisitorPatternHelper.ThrowVisitorMethodNotImplemented<LogExportVisitor, ILogOperation>(this, visited);
            return null;
        }

        #endregion

        #region IDdlLogOperationVisitor Members

        /// <summary>
        /// Performs the logic about how the DDL operation should be visited/converted.
        /// </summary>
        /// <param name="visited">Visited operation.</param>
        /// <returns>Always null.</returns>
        public object Visit(IDdlLogOperation visited)
        {
            var operation = visited as DdlLogOperation;
            if (operation == null)
                throw new NotImplementedException("Visiting not implemented for any inheriting class other than DdlLogOperation.");

            // DDL operations go through the same Start/Output/End sequence as DML ones.
            if (OperationShouldBeOutput())
            {
                StartOperationOutput();
                OutputOperation(operation);
                EndOperationOutput();
            }

            ++VisitedOperationsCount;
            return null;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="LogExportVisitor"/>.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) closes the output, so disposing a visitor also finalizes its export.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Indicates if a column is included in the list of columns to be exported, or if the list is empty (what means that all columns should be exported).
        /// </summary>
        public bool ColumnIsIncluded(LocalAuditorForLogClient.Column column)
        {
            // An empty or null set exports every column; otherwise only the listed ones are
            // exported.
            return (m_includedColumns == null || m_includedColumns.Count == 0 || m_includedColumns.IsIncluded(column));
        }

        /// <summary>
        /// Returns a nullable with the specified value if the column is included in the list of columns to be exported, or if the list is empty. 
        /// If the column isn't included, a nullable without a value is returned.
        /// </summary>
        public Nullable<T> NullableIfColumnNotIncluded<T>(LocalAuditorForLogClient.Column column, T value) where T : struct
        {
            // An excluded column gives a Nullable without a value, not default(T), so the writer
            // can tell "not exported" from a zero value.
            if (!ColumnIsIncluded(column)) return new Nullable<T>();

            return new Nullable<T>(value);
        }

        /// <summary>
        /// Returns the specified value if the column is included in the list of columns to be exported, or if the list is empty; otherwise, null.
        /// </summary>
        public Nullable<T> NullIfColumnNotIncluded<T>(LocalAuditorForLogClient.Column column, Nullable<T> value) where T : struct
        {
            // An excluded column returns null even when the value is set; an included one passes
            // the value through, null included.
            if (!ColumnIsIncluded(column)) return null;

            return value;
        }

        /// <summary>
        /// Returns the specified value if the column is included in the list of columns to be exported, or if the list is empty. 
        /// If the column isn't included, null value is returned. 
        /// </summary>
        public T NullIfColumnNotIncluded<T>(LocalAuditorForLogClient.Column column, T value) where T : class
        {
            if (!ColumnIsIncluded(column)) return null;

            return value;
        }

        #endregion
        #region Members
        /// <summary>
        /// Gets a value indicating whether only the state after the operation should be exported.
        /// </summary>
        public abstract bool ExportOnlyStateAfterOperation { get; }

        /// <summary>
        /// Gets a value indicating whether only the state before the operation should be exported.
        /// </summary>
        public abstract bool ExportOnlyStateBeforeOperation { get; }

        /// <summary>
        /// Gets a value indicating whether the operations are visited in the forward direction.
        /// </summary>
        public abstract bool ForwardVisiting { get; }

        /// <summary>
        /// Gets or sets a value indicating whether all fields that are set in operation should be visited rather than just those that change.
        /// </summary>
        public bool ExportUnchangedFields { get; set; }

        /// <summary>
        /// Gets number of the columns to be included in the exported document.
        /// </summary>
        public int IncludedColumnsCount
        {
            // A null or empty set reports MaxCount, since every column is exported.
            get
            {
                if (m_includedColumns != null && m_includedColumns.Count > 0)
                {
                    return m_includedColumns.Count;
                }

                return ExportVisitorColumns.MaxCount;
            }
        }

        /// <summary>
        /// Gets or sets the database name value that should be put in the export.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the server name value that should be put in the export.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets number of the visited operations by this visitor.
        /// </summary>
        protected ulong VisitedOperationsCount { get; private set; }
        #endregion

        #region Inherited members
        /// <summary>
        /// Opens the export output as a new output.
        /// </summary>
        public override void Open()
        {
            // The parameterless Open always starts a new output; use Open(true) to append.
            Open(false);
        }

        /// <summary>
        /// Opens the export output.
        /// </summary>
        /// <param name="append">states wether to create new file or append to file.</param>
        public abstract void Open(bool append);

        /// <summary>
        /// Outputs the specified delete operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        protected abstract void OutputOperation(DeleteRowOperation operation);

        /// <summary>
        /// Outputs the specified insert operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        protected abstract void OutputOperation(InsertRowOperation operation);

        /// <summary>
        /// Outputs the specified update operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        protected abstract void OutputOperation(UpdateRowOperation operation);

        /// <summary>
        /// Outputs the specified ddl operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        protected abstract void OutputOperation(DdlLogOperation operation);

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        /// <param name="disposing">True when frees managed resources, as well.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        /// <summary>
        /// Ends the output of the exported operation.
        /// </summary>
        protected virtual void EndOperationOutput()
        {
        }
        #endregion

        #region Update operations helpers
        /// <summary>
        /// Represent updated field.
        /// </summary>
        protected struct UpdatedField
        {
            internal Field m_newValue;
            internal Field m_oldValue;

            internal UpdatedField(Field oldValue, Field newValue)
            {
                m_oldValue = oldValue;
                m_newValue = newValue;
            }
        }

        /// <summary>
        /// Gets fields updated in the UpdateRowOperation
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        protected List<UpdatedField> GetUpdatedFieldsToOutput(UpdateRowOperation operation)
        {
            // Update operations may carry only one of the two row images; each case gets its own
            // pairing.
            Row oldRow = operation.RowBefore;
            Row newRow = operation.RowAfter;

            if (oldRow == null)
            {
                // With no before-image, every field is paired with a null old value.
                return GetUpdatedFieldsFromNewState(newRow);
            }

            if (newRow == null)
            {
                // With no after-image, every field is paired with a null new value.
                return GetUpdatedFieldsFromOldState(oldRow);
            }

            return GetUpdatedFieldsFromBothStates(operation, oldRow, newRow);
        }

        /// <summary>
        /// Starts the output of the exported operation.
        /// </summary>
        protected virtual void StartOperationOutput()
        {
        }

        private static List<UpdatedField> GetUpdatedFieldsFromNewState(Row newRow)
        {
            return GetUpdatedFieldsFromSingleState(newRow, true);
        }

        private static List<UpdatedField> GetUpdatedFieldsFromOldState(Row oldRow)
        {
            return GetUpdatedFieldsFromSingleState(oldRow, false);
        }

        // Returns list of the field that has been updated.
        //
        // Arg1 - newState: if true the newValue will contain value for each field from the row and oldValue will be null; 
        //                  otherwise oldValue will contain values for each fiel from the row and newValue will be null.
        //
        private static List<UpdatedField> GetUpdatedFieldsFromSingleState(Row row, bool newState)
        {
            var result = new List<UpdatedField>(row.Count);

            foreach (Field field in row)
            {
                if (newState)
                {
                    result.Add(new UpdatedField(null, field));
                }
                else
                {
                    result.Add(new UpdatedField(field, null));
                }
            }

            return result;
        }

        // This function is invoked when we are visiting update operation that contains both old state and the new state.
        // All fields are visited: if field has been updated it will contain old value and the new value.
        // In the case that field isn't updated (but all fields has been set in the row during the in-memory process)
        // then both values are the same but returned as list of updated fields.
        //
        // Arg1 - operation: ref to the visited operation.
        // Arg2 - oldRow: previous state of the row.
        // Arg3 - newRow: new state of the row.
        private List<UpdatedField> GetUpdatedFieldsFromBothStates(UpdateRowOperation operation, Row oldRow, Row newRow)
        {
            var result = new List<UpdatedField>(operation.Table.ColumnIds.Count);

            foreach (int columnId in operation.Table.ColumnIds)
            {
                var oldField = oldRow[columnId] as Field;
                var newField = newRow[columnId] as Field;

                // A column missing from both images cannot be output; it is logged and dropped.
                if (oldField == null && newField == null)
                {
                    Logger.Error("Internal error (6)");
                    continue;
                }

                try
                {
                    // Unless ExportUnchangedFields is set, only pairs that differ under != are
                    // kept.
                    if (this.ExportUnchangedFields || newField != oldField)
                    {
                        result.Add(new UpdatedField(oldField, newField));
                    }
                }
                catch
                {
                    // If the comparison throws, the type change is logged and the pair is still
                    // kept, so the column is output rather than lost.
                    try
                    {
                        String oldFieldDeclaration = oldField != null ? oldField.FullTypeDeclaration : "NULL FIELD";
                        String newFieldDeclaration = newField != null ? newField.FullTypeDeclaration : "NULL FIELD";

                        if (String.IsNullOrEmpty(oldFieldDeclaration))
                            oldFieldDeclaration = "<unknown>";

                        if (String.IsNullOrEmpty(newFieldDeclaration))
                            newFieldDeclaration = "<unknown>";

                        Logger.Warning("Filed type has changed: {0} -> {1}", oldFieldDeclaration, newFieldDeclaration);
                    }
                    catch
                    {
                    }

                    try
                    {
                        result.Add(new UpdatedField(oldField, newField));
                    }
                    catch
                    {
                        Logger.Error("Internal error (6:2)");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the visited operation should be output.
        /// </summary>
        /// <returns>True if the visited operation should be output.</returns>
        private bool OperationShouldBeOutput()
        {
            // Outside evaluation every operation is output; otherwise only the 1st, 11th, 21st
            // and so on.
            return !IsServerUnderEvaluation || VisitedOperationsCount % 10 == 0;
        }

        #endregion
    }
}
