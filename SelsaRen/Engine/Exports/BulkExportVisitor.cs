/*
 * Writes log operations as three Unicode files for SQL Server bulk loading. The first is a script
 * that creates the tables and runs BULK INSERT. The second is a tab-separated operations file with
 * one line per exported row or operation, and the third is a tab-separated details file with one
 * line per column value or DDL script pair. Callers must run Open before OutputHeader, the
 * OutputOperation overloads and OutputFooter, and then Close. The three writers share one
 * BulkFormatter, and the row counters shared across calls feed the footer's totals.
 */
using System;
using SelsaRen.Common.Logging;
using SelsaRen.Common.DdlAuditing;
using SelsaRen.Common.DdlAuditing.Operations;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;

namespace SelsaRen.Engine.Exports
{
	public sealed class BulkExportVisitor : LogExportVisitor
	{
		/// <summary>
		/// Placeholder {0} is the operations data file, {1} is the details data file and {2} is the
		/// table name prefix. The 'widechar' file type matches the Encoding.Unicode used for both
		/// data files in Open.
		/// </summary>
		private const string BULK_SCRIPT = "BULK INSERT {2}_LOG_OPERATION\r\n\tFROM '{0}'\r\n\tWITH(DATAFILETYPE = 'widechar')\r\n\r\nBULK INSERT {2}_LOG_OPERATION_DETAIL\r\n\tFROM '{1}'\r\n\tWITH(DATAFILETYPE = 'widechar')\r\nGO\r\n";

		/// <summary>
		/// Placeholder {0} is the operations line count, {1} is the details line count, {2} is the
		/// finish time and {3} is the table name prefix.
		/// </summary>
		const string FOOTER = "\r\n--\tEXPORTED {0} ROW(S) FOR {3}_LOG_OPERATION table\r\n--\tEXPORTED {1} ROW(S) FOR {3}_LOG_OPERATION_DETAIL table\r\n--\tFINISHED ON {2}\r\n--\tEND OF FILE\r\n";

		const int LINE_NO_START = 1;
		const string RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT = "PRINT 'RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED FOR {0}'";
		const string ROW_NOT_AVAILABLE_FORMAT = "PRINT 'ROW DATA NOT AVAILABLE FOR {0}'";
		const int ROW_ORDINAL_START = 1;
		const string SCRIPT_HEADER_LINE = "-- '********************************************************************************************************'";
		const string TAB = "\t";

		private string m_selsaRenLogOperationDetailsFileName;
		private TextWriter m_selsaRenLogOperationDetailsWriter;
		private TextWriterAdapter m_selsaRenLogOperationDetailsWriterAdapter;
		private string m_selsaRenLogOperationFileName;
		private TextWriter m_selsaRenLogOperationWriter;
		private TextWriterAdapter m_selsaRenLogOperationWriterAdapter;
		private string m_bulkFileName;
		private TextWriter m_bulkWriter;
		private BulkFormatter m_formatter;
		/// <summary>
		/// Ordinal of the next details line within the current operation, reset to LINE_NO_START
		/// when each operation starts.
		/// </summary>
		private int m_lineNumber;
		/// <summary>
		/// Counts lines written to the operations file, not operations; an insert of three rows
		/// adds three.
		/// </summary>
		private int m_recordCounter;
		private int m_recordDetailCounter;

		/// <summary>
		/// Derives both data file names from the script path; for example, "C:\exp\audit.sql" gives
		/// "C:\exp\auditOperations.dat" and "C:\exp\auditDetails.dat" beside it.
		/// </summary>
		public BulkExportVisitor(string bulkFileName, bool isServerUnderEvaluation, string productName, ExportVisitorColumns includedColumns):
			base(isServerUnderEvaluation, productName, includedColumns)
		{
			m_bulkFileName = bulkFileName;

			var dirName = Path.GetDirectoryName(m_bulkFileName);
			var name = Path.GetFileNameWithoutExtension(m_bulkFileName);

			m_selsaRenLogOperationDetailsFileName = Path.Combine(dirName, name + "Details.dat");
			m_selsaRenLogOperationFileName = Path.Combine(dirName, name + "Operations.dat");
		}

		public override bool ExportOnlyStateAfterOperation { get { return false; } }
		public override bool ExportOnlyStateBeforeOperation { get { return false; } }
		public override bool ForwardVisiting { get { return true; } }

		/// <summary>
		/// Each writer is checked on its own, so Close still closes what exists when Open never ran
		/// or stopped part way.
		/// </summary>
		public override void Close()
		{
			if (m_bulkWriter != null)
			{
				m_bulkWriter.Flush();
				m_bulkWriter.Close();
			}

			if (m_selsaRenLogOperationDetailsWriter != null)
			{
				m_selsaRenLogOperationDetailsWriter.Flush();
				m_selsaRenLogOperationDetailsWriter.Close();
			}

			if (m_selsaRenLogOperationWriter != null)
			{
				m_selsaRenLogOperationWriter.Flush();
				m_selsaRenLogOperationWriter.Close();
			}
		}

		public override void Open(bool append)
		{
            // The formatter has to exist before the adapters, because both adapters take this one
            // shared instance.
            m_formatter = new BulkFormatter();

			m_bulkWriter = StreamWriterCreator.Create(m_bulkFileName, append, Encoding.Unicode);
			m_selsaRenLogOperationWriter = StreamWriterCreator.Create(m_selsaRenLogOperationFileName, append, Encoding.Unicode);
			m_selsaRenLogOperationWriterAdapter = new TextWriterAdapter(m_selsaRenLogOperationWriter, m_formatter);

			m_selsaRenLogOperationDetailsWriter = StreamWriterCreator.Create(m_selsaRenLogOperationDetailsFileName, append, Encoding.Unicode);
			m_selsaRenLogOperationDetailsWriterAdapter = new TextWriterAdapter(m_selsaRenLogOperationDetailsWriter, m_formatter);
		}

		public override void OutputFooter()
		{
            // A failure here is logged and swallowed rather than thrown; the follow-up checks
            // record whether Open had set up the writer and formatter.
            try
            {
				DateTime now = DateTime.Now;
				m_bulkWriter.Write(String.Format(FOOTER,
												 m_recordCounter.ToString(CultureInfo.InvariantCulture),
												 m_recordDetailCounter.ToString(CultureInfo.InvariantCulture),
												 m_formatter.FormatToRaw(now),
												 m_companyName));
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				try
				{
					if (m_bulkWriter == null)
					{   Logger.Error("m_bulkWriter was NULL", new object[0]);
					}
					if (m_formatter == null)
					{   Logger.Error("m_formatter was NULL", new object[0]);
					}
				}
				catch
				{}
			}
		}

		public override void OutputHeader()
		{
            DateTime now = DateTime.Now;
			m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, "--\tCREATED WITH {0} ON {1}", m_productName, m_formatter.FormatToRaw(now)));
			m_bulkWriter.WriteLine(string.Empty);
			m_bulkWriter.WriteLine(string.Empty);

			if (IsServerUnderEvaluation)
			{
				m_bulkWriter.WriteLine(SCRIPT_HEADER_LINE);
				m_bulkWriter.WriteLine(string.Format("-- 'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'", m_productName));
				m_bulkWriter.WriteLine(SCRIPT_HEADER_LINE);
				m_bulkWriter.WriteLine(String.Empty);
			}

			// The table DDL comes before the BULK INSERT script so the target tables exist when
			// the script loads the data files.
			m_bulkWriter.WriteLine(String.Format(ExportVisitorHelpers.ExportDdl, m_companyName) + "\r\nGO\r\n");
			OutputBulkScript();
        }

		protected override void OutputOperation(InsertRowOperation operation)
		{
			// With no rows, a single header with ordinal 1 and reconstructed bit 0 is written, and
			// the script gets a PRINT naming the LSN.
			if (operation.RowCount == 0)
			{
				OutputOperationHeader(operation, null, null, false, false, ROW_ORDINAL_START);
				OutputNoRowsAvailableError(operation);
				return;
			}

			uint i = ROW_ORDINAL_START;
			m_lineNumber = LINE_NO_START;

			foreach (Row row in operation)
			{
				OutputOperationHeader(operation, row, null, row != null && row.IsValid, false, i++);

				// An invalid or null row still gets a header line with reconstructed bit 0 but no
				// detail lines.
				if (row != null && row.IsValid)
				{
					OutputNewRow(operation, row);
				}
			}
		}

		protected override void OutputOperation(UpdateRowOperation operation)
		{
			// The fallback runs unless both the before and after images are present and valid. It
			// then writes a header with reconstructed bit 0, the clustered key values as new
			// values, and a PRINT in the script.
			if (operation.RowAfter == null || operation.RowBefore == null || !operation.RowBefore.IsValid || !operation.RowAfter.IsValid)
			{
				OutputOperationHeader(operation, null, operation.ClusteredKey, false, false, ROW_ORDINAL_START);
				m_lineNumber = LINE_NO_START;

				if (operation.ClusteredKey != null && operation.ClusteredKey.IsValid)
				{
					OutputNewRow(operation, operation.ClusteredKey);
				}

				m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, RECORD_HISTORY_NOT_RECONSTRUCTED_FORMAT, operation.Lsn));
			}
			else
			{
				// Here the reconstructed bit is 1 and the partial flag comes from the operation.
				OutputOperationHeader(operation, null, operation.ClusteredKey, true, operation.PartiallyReconstructed, ROW_ORDINAL_START);
				List<UpdatedField> updatedFields = GetUpdatedFieldsToOutput(operation);
				m_lineNumber = LINE_NO_START;

				foreach (UpdatedField updatedField in updatedFields)
				{
					// The column name comes from the new value when there is one, and from the old
					// value otherwise.
					Field fieldForName = (updatedField.m_newValue != null ? updatedField.m_newValue : updatedField.m_oldValue);

					// A field with neither value is skipped and does not use up a line number.
					if (fieldForName != null)
					{
						OutputColumnChange(operation, fieldForName, updatedField.m_oldValue, updatedField.m_newValue);
						m_lineNumber++;
					}
				}
			}
		}		

		/// <summary>
		/// Mirrors the insert case, but each field is written into the old value column with the
		/// new value left null.
		/// </summary>
		protected override void OutputOperation(DeleteRowOperation operation)
		{
			if (operation.RowCount == 0)
			{
				OutputOperationHeader(operation, null, null, false, false, ROW_ORDINAL_START);
				OutputNoRowsAvailableError(operation);
				return;
			}

			uint i = ROW_ORDINAL_START;
			m_lineNumber = LINE_NO_START;

			foreach (Row row in operation)
			{
				OutputOperationHeader(operation, row, null, row != null && row.IsValid, false, i++);

				if (row != null && row.IsValid)
				{
					OutputOldRow(operation, row);
				}
			}
		}

		/// <summary>
		/// Builds an operations line in the same column order as OutputOperationHeader, writing the
		/// affected object name where a table name would go. An excluded column still gets its tab,
		/// so later fields keep their positions.
		/// </summary>
		protected override void OutputOperation(DdlLogOperation operation)
		{
			StringBuilder opLine = new StringBuilder();
			opLine.Append(operation.Lsn.ToString());
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.OperationType))
			{
				opLine.Append(operation.Name);
			}
			opLine.Append(TAB);

			opLine.Append(operation.AffectedObjectName ?? "NULL");
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Username))
			{
				opLine.Append(operation.Transaction.UserName);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.TransactionId))
			{
				opLine.Append(operation.TransId);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.BeginTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.BeginTime));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.EndTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.EndTime));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Description))
			{
				opLine.Append(operation.Transaction.Description);
			}
			opLine.Append(TAB);

			// These four empty fields sit where a DML line has the reconstructed bit, page id,
			// slot id and id key.
			opLine.Append(TAB);
			opLine.Append(TAB);
			opLine.Append(TAB);
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Spid))
			{
				opLine.Append(operation.Transaction.Spid.ToString(CultureInfo.InvariantCulture));
			}
			opLine.Append(TAB);

			opLine.Append(this.ServerName);
			opLine.Append(TAB);

			opLine.Append(this.DatabaseName);
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.State))
			{
				opLine.Append(ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema))
			{
				opLine.Append(operation.AffectedObjectSchema ?? "NULL");
			}
			opLine.Append(TAB);

			opLine.Append(TAB); // RecordPartiallyReconstructed

			// The constant 0 takes the row ordinal position.
			opLine.Append(0.ToString(CultureInfo.InvariantCulture));
			opLine.Append(TAB);

			// These two fields fill the positions that OutputOperationHeader leaves empty after
			// the row ordinal.
			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.ParentObjectSchema))
			{
				opLine.Append(operation.ParentObjectSchema ?? "NULL");
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.ParentObjectName))
			{
				opLine.Append(operation.ParentObjectName ?? "NULL");
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn))
			{
				opLine.Append(operation.PreviousOperationLsn.ToString() ?? "NULL");
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Duration))
			{
				opLine.Append(operation.Transaction.Duration.HasValue ? ExportVisitorHelpers.DoubleToString(operation.Transaction.Duration.Value.TotalMilliseconds) : "NULL");
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.LogOnTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.LogOnTime));
			}

			m_selsaRenLogOperationWriterAdapter.WriteLineRaw(opLine.ToString());
			m_recordCounter++;

			// The details line uses line number 0, NULL column name and NULL type, and puts the
			// previous and subsequent state scripts in the old and new value positions.
			m_selsaRenLogOperationDetailsWriterAdapter.Write(operation.Lsn.ToString());
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write("0");
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write("NULL");
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write("NULL");
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(operation.PreviousStateScript);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(operation.SubsequentStateScript);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteLineRaw(String.Empty);

			m_recordDetailCounter++;
		}

		private void OutputBulkScript()
		{
			m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, BULK_SCRIPT, m_selsaRenLogOperationFileName, m_selsaRenLogOperationDetailsFileName, m_companyName));
		}

		/// <summary>
		/// Used for update changes; it adds to the detail counter here because OutputDetailsLine
		/// itself does not.
		/// </summary>
		private void OutputColumnChange(DmlLogOperation operation, Field field, Field oldValue, Field newValue)
		{
			OutputDetailsLine(operation, field, oldValue, newValue);
			m_recordDetailCounter++;
		}

		/// <summary>
		/// Writes six fields: LSN, the current m_lineNumber, column name, type declaration, old
		/// value and new value. It leaves m_lineNumber and the counters to the caller.
		/// </summary>
		private void OutputDetailsLine(DmlLogOperation operation, Field field, Field oldValue, Field newValue)
		{
			m_selsaRenLogOperationDetailsWriterAdapter.Write(operation.Lsn.ToString());
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(m_lineNumber.ToString(CultureInfo.CurrentCulture));
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(field.Name);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(field.SqlServerTypeDeclaration);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(oldValue);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteRaw(TAB);
			m_selsaRenLogOperationDetailsWriterAdapter.Write(newValue);
			m_selsaRenLogOperationDetailsWriterAdapter.WriteLineRaw(String.Empty);
		}

		/// <summary>
		/// Each field is written as a new value with a null old value, and each field advances both
		/// the line number and the detail counter.
		/// </summary>
		private void OutputNewRow(DmlLogOperation operation, Row newRow)
		{
			foreach (Field field in newRow)
			{
				OutputDetailsLine(operation, field, null, field);
				m_lineNumber++;
				m_recordDetailCounter++;
			}
		}

		private void OutputNoRowsAvailableError(DmlLogOperation operation)
		{
			m_bulkWriter.WriteLine(string.Format(CultureInfo.CurrentCulture, ROW_NOT_AVAILABLE_FORMAT, operation.Lsn));
		}

		/// <summary>
		/// The counterpart of OutputNewRow: each field goes into the old value column with a null
		/// new value.
		/// </summary>
		private void OutputOldRow(DmlLogOperation operation, Row oldRow)
		{
			foreach (Field field in oldRow)
			{
				OutputDetailsLine(operation, field, field, null);
				m_lineNumber++;
				m_recordDetailCounter++;
			}
		}

		/// <summary>
		/// Writes one operations line per row or operation and adds one to m_recordCounter. Here
		/// the rowReconstructed and rowPartiallyReconstructed flags become bits, and the row
		/// ordinal numbers the rows within one operation.
		/// </summary>
		private void OutputOperationHeader(DmlLogOperation operation, Row row, Row clusteredIndexRow, bool rowReconstructed, bool rowPartiallyReconstructed, uint rowOrdinal)
		{
			StringBuilder opLine = new StringBuilder();
			// A null Table gives "UNKNOWN" for both the table and schema name, and the line is
			// still written.
			string tableName = "UNKNOWN";
			string tableSchemaName = "UNKNOWN";
			if (operation.Table != null)
			{
				tableName = operation.Table.Name;
				tableSchemaName = operation.Table.SchemaName;
			}

			opLine.Append(operation.Lsn.ToString());
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.OperationType))
			{
				opLine.Append(ExportVisitorHelpers.GetOperationTypeName(operation.OperationType));
			}
			opLine.Append(TAB);

			opLine.Append(tableName);
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Username))
			{
				opLine.Append(operation.Transaction.UserName);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.TransactionId))
			{
				opLine.Append(operation.TransId);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.BeginTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.BeginTime));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.EndTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.EndTime));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Description))
			{
				opLine.Append(operation.Transaction.Description);
			}
			opLine.Append(TAB);

			opLine.Append(ExportVisitorHelpers.BoolToBit(rowReconstructed));
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.PageId))
			{
				opLine.Append(operation.PageId);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.SlotId))
			{
				opLine.Append(operation.SlotId);
			}
			opLine.Append(TAB);

			// The id key is built from the row, or from the clustered key row when the row is
			// null, as the update path passes it.
			opLine.Append(ExportVisitorHelpers.GetIdKey(operation.Table, row, clusteredIndexRow));
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Spid))
			{
				opLine.Append(operation.Transaction.Spid.ToString(CultureInfo.CurrentCulture));
			}
			opLine.Append(TAB);

			opLine.Append(this.ServerName);
			opLine.Append(TAB);

			opLine.Append(this.DatabaseName);
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.State))
			{
				opLine.Append(ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema))
			{
				opLine.Append(tableSchemaName);
			}
			opLine.Append(TAB);

			opLine.Append(ExportVisitorHelpers.BoolToBit(rowPartiallyReconstructed));
			opLine.Append(TAB);
			
			opLine.Append(rowOrdinal.ToString(CultureInfo.CurrentCulture));
			opLine.Append(TAB);

			// These two empty fields correspond to the parent object schema and name, which only
			// DDL lines fill.
			opLine.Append(TAB);
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn))
			{
				opLine.Append(operation.PreviousOperationLsn);
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.Duration))
			{
				opLine.Append(operation.Transaction.Duration.HasValue ? ExportVisitorHelpers.DoubleToString(operation.Transaction.Duration.Value.TotalMilliseconds) : "NULL");
			}
			opLine.Append(TAB);

			if (this.ColumnIsIncluded(LocalAuditorForLogClient.Column.LogOnTime))
			{
				opLine.Append(m_formatter.FormatToRaw(operation.Transaction.LogOnTime));
			}

			m_selsaRenLogOperationWriterAdapter.WriteLineRaw(opLine.ToString());
			m_recordCounter++;
		}

		/// <summary>
		/// Turns values into bulk file text, shared by both data file adapters and by the header
		/// and footer timestamps.
		/// </summary>
		internal sealed class BulkFormatter : WriterAdapter.Formatter
		{
			public override string RawNotAvailable
			{
				// Unavailable values are written the same way as SQL NULL.
				get { return RawNull; }
			}

			public override string FormatBlobPartToRaw(string value)
			{
				return ExportVisitorHelpers.FixNonPrintChars(value);
			}

			public override string FormatToRaw(string value)
			{
				// A null string stays null rather than becoming text; other strings pass through
				// FixNonPrintChars.
				if (value == null)
				{
					return null;
				}
				else
				{
					return ExportVisitorHelpers.FixNonPrintChars(value);
				}
			}

            public override string FormatToRaw(Field value)
            {
                // Bit columns are written as bits from BoolToBit, which casts GetValue to bool, so
                // a Bit field must hold a bool. Other types use their ToString text through the
                // string overload.
                if(value.Column.Type == DatabaseFieldType.Bit)
                {
                    return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
                }
                else
                {
                    return FormatToRaw(value.ToString());
                }
            }

			public override string FormatToRaw(DateTime value)
			{
				// Dates are turned into SQL date text first, then pass through the string overload
				// and so through FixNonPrintChars.
				return FormatToRaw(ExportVisitorHelpers.DateToSqlString(value));
			}

			public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
			{
				return ExportVisitorHelpers.GetPrefixOnlyIfBinaryColumn(type, xtype);
			}
		}
	}
}
