/*
 * Writes audited log operations as an indented XML document to a file, with one output root
 * element holding one operation element per row change, DDL change or unavailable-row notice. The
 * caller must call Open first, because it creates the writer, the formatter and the adapter that
 * every other method uses. Then comes OutputHeader, then the OutputOperation overloads, then
 * OutputFooter, then Close. OutputHeader leaves the output element open so that operations nest
 * inside it, and OutputFooter closes it. Field values pass through XmlTextWriterAdapter and
 * XmlFormatter, while attributes pass through WriteAttribute, which retries once with invalid XML
 * characters removed.
 */
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Common.Logging;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace SelsaRen.Engine.Exports
{
	/// <summary>
	/// Each OutputOperation overload writes a complete operation element and closes it before
	/// returning, so operations never nest inside each other.
	/// </summary>
	public class XmlExportVisitor : LogExportVisitor
	{
		#region NESTED TYPES

		/// <summary>
		/// Supplies the text used for field values in XML output. Both null and not-available
		/// values become empty text, because the null attribute on the enclosing element already
		/// records whether a value is null.
		/// </summary>
		internal sealed class XmlFormatter : WriterAdapter.Formatter
		{
			#region P_PROPERTIES

			public override string RawNotAvailable
			{
				get { return string.Empty; }
			}
			
			public override string RawNull
			{
				get { return string.Empty; }
			}

			#endregion

			#region P_METHODS


			public override string FormatBlobPartToRaw(string value)
			{
				return ExportVisitorHelpers.FixInvalidXmlChars(value);
			}

			/// <summary>
			/// A null string yields RawNull, which is empty, so a missing DDL script produces an
			/// empty element.
			/// </summary>
			public override string FormatToRaw(string value)
			{
				if (value == null)
				{
					return RawNull;
				}
				return ExportVisitorHelpers.FixInvalidXmlChars(value);
			}

			/// <summary>
			/// Bit columns are cast to bool and sent through BoolToBit instead of Field.ToString.
			/// Any other column type takes the string path above.
			/// </summary>
			public override string FormatToRaw(Field value)
			{
				if (value.Column.Type == DatabaseFieldType.Bit)
					return ExportVisitorHelpers.BoolToBit((bool)value.GetValue());
				return FormatToRaw(value.ToString());
			}
			
			public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
			{
				return ExportVisitorHelpers.GetPrefixOnlyIfBinaryColumn(type, xtype);
			}
			#endregion
		}

		#endregion

		#region CONSTANTS

		private const string OUTPUT_TAG = "output";
		private const string APPLICATION_ATTRIBUTE = "application";
		private const string VERSION_ATTRIBUTE = "version";
		private const string UNDER_EVALUATION_ATTRIBUTE = "under_evaluation";
		private const string TIME_ATTRIBUTE = "time";
		private const string SERVER_ATTRIBUTE = "server";
		private const string DATABASE_ATTRIBUTE = "database";

		private const string FOOTER_TAG = "footer";
		
		private const string OPERATION_TAG = "operation";
		private const string TYPE_ATTRIBUTE = "type";
		private const string AFFECTED_OBJECT_SCHEMA_ATTRIBUTE = "schema";
		private const string AFFECTED_OBJECT_NAME_ATTRIBUTE = "object";
		private const string PARENT_OBJECT_SCHEMA_ATTRIBUTE = "parent_schema";
		private const string PARENT_OBJECT_NAME_ATTRIBUTE = "parent_object";
		
		// general TRANSACTION attributes
		private const string USER_ATTRIBUTE = "user";
		private const string TRANS_ID_ATTRIBUTE = "trans_id";
		private const string TRANS_BEGIN_ATTRIBUTE = "trans_begin";
		private const string TRANS_END_ATTRIBUTE = "trans_end";
		private const string TRANS_DESCRIPTION_ATTRIBUTE = "trans_description";
		private const string TRANS_DURATION_ATTRIBUTE = "trans_duration";
		private const string RECONSTRUCTED_ATTRIBUTE = "reconstructed";
		private const string PARTIALLY_RECONSTRUCTED_ATTRIBUTE = "partially_reconstructed";
		private const string LSN_ATTRIBUTE = "lsn";
		private const string PAGE_ID_ATTRIBUTE = "page_id";
		private const string SLOT_ID_ATTRIBUTE = "slot_id";
		private const string PREVIOUS_LSN_ATTRIBUTE = "previous_lsn";
		private const string ID_KEY_ATTRIBUTE = "id_key";

		// additional TRANSACTION attributes
		private const string CLIENT_HOST_ATTRIBUTE = "client_host"; 
		private const string SPID_ATTRIBUTE = "spid";
		private const string STATE_ATTRIBUTE = "state";
		private const string USER_ID_OR_SID_ATTRIBUTE = "user_id_or_sid";
		private const string LOGON_TIME_ATTRIBUTE = "logon_time";

		private const string ROW_ORDINAL_ATTRIBUTE = "row_ordinal";

		
		private const string COLUMN_TAG = "column";
		private const string OLD_VALUE_TAG = "old_value";
		private const string NEW_VALUE_TAG = "new_value";
		private const string NULL_ATTRIBUTE = "null";
		private const string NAME_ATTRIBUTE = "name";

		
		private const string CLUSTERED_KEY_TAG = "clustered_key";

		// DDL attributes
		private const string DDL_DETAILS_TAG = "ddl_details";
		private const string PREVIOUS_STATE_SCRIPT_TAG = "previous_state_script";
		private const string SUBSEQUENT_STATE_SCRIPT_TAG = "subsequent_state_script";
		
		/// <summary>
		/// Both messages are written as XML comments, not elements, inside an operation element
		/// that has no column data.
		/// </summary>
		private const string FAILED_CHANGE_HISTORY_MESSAGE = "RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED";
		private const string ROW_NOT_AVAILABLE_MESSAGE = "ROW DATA NOT AVAILABLE";

		#endregion

		#region FIELDS

		/// <summary>
		/// All three writer fields stay null until Open runs. Every output method except Close and
		/// OutputFooter dereferences them without a check.
		/// </summary>
		private XmlFormatter m_formatter;
		private XmlTextWriter m_writer;
		private XmlTextWriterAdapter m_writerAdapter;
		private string m_fileName = string.Empty;
		#endregion

		
		#region C_CONSTRUCTORS

		public XmlExportVisitor(
			string fileName, bool isServerUnderEvaluation, string productName, ExportVisitorColumns includedColumns) 
			: base(isServerUnderEvaluation, productName, includedColumns)
		{
			m_fileName = fileName;
		}
		
		#endregion

		#region P_PROPERTIES

		public override bool ExportOnlyStateAfterOperation
		{
			get { return false; }
		}

		public override bool ExportOnlyStateBeforeOperation
		{
			get { return false; }
		}

		public override bool ForwardVisiting
		{
			get { return true; }
		}

		protected string FileName
		{
			get { return m_fileName; }
		}

		#endregion

		#region P_METHODS

		/// <summary>
		/// Flushes, closes and clears the writer, so a second Close does nothing and a later Open
		/// starts a new writer.
		/// </summary>
		public override void Close()
		{
			if (m_writer != null)
			{
				m_writer.Flush();
				m_writer.Close();
				m_writer = null;
			}
		}

		public override void Open(bool append)
		{
			// This XmlTextWriter constructor creates the file, or truncates it if it already
			// exists, and writes UTF-16 text.
			m_writer = new XmlTextWriter(m_fileName, Encoding.Unicode);
			m_formatter = new XmlFormatter();
			m_writerAdapter = new XmlTextWriterAdapter(m_writer, m_formatter);
		}

		/// <summary>
		/// Writes the footer, closes the output root element opened by OutputHeader, then ends the
		/// document. It flushes but does not close the file, which is Close's job.
		/// </summary>
		public override void OutputFooter()
		{
			try
			{
				if (m_writer != null && m_formatter != null)
				{
					// One timestamp is shared by the footer attribute and the closing comment, so
					// the two always match.
					DateTime now = DateTime.Now;
					
					m_writer.WriteStartElement(FOOTER_TAG);
					WriteAttribute(TIME_ATTRIBUTE, m_formatter.FormatToRaw(now));
					m_writer.WriteEndElement();

					m_writer.WriteComment(string.Format(CultureInfo.InvariantCulture, "FINISHED ON {0}", m_formatter.FormatToRaw(now)));
					// This end element matches the output element started in OutputHeader. Every
					// operation element must already be closed, or this call would close the wrong
					// element.
					m_writer.WriteEndElement();
					m_writer.WriteComment("END OF FILE");
					m_writer.WriteEndDocument();
					m_writer.Flush();
				}
			}
			catch (NullReferenceException)
			{
				// NOTE: hack to overcome a null reference exception if the file
				//       with log data is inaccessible.
			}
		}

		public override void OutputHeader()
		{
			DateTime now = DateTime.Now;
			
			// Formatting has to be set before anything is written so that the whole document is
			// indented.
			m_writer.Formatting = Formatting.Indented;
			m_writer.WriteStartDocument();
			m_writer.WriteComment( string.Format("CREATED WITH {0} ON {1}", m_productName, m_formatter.FormatToRaw(now)) );

			if (IsServerUnderEvaluation)
			{
				m_writer.WriteComment("'********************************************************************************************************'");
				m_writer.WriteComment( string.Format("'WARNING: {0} is under evaluation on this server and only every 10th operation has been exported.'", m_productName));
				m_writer.WriteComment("'********************************************************************************************************'");
				m_writer.WriteComment(string.Empty);
			}			
		    
			// The output element is deliberately left open: its attributes must be written before
			// any child, and operation elements are then added inside it.
			m_writer.WriteStartElement(OUTPUT_TAG);
		    WriteAttribute(APPLICATION_ATTRIBUTE, m_productName);
		    WriteAttribute(VERSION_ATTRIBUTE, SelsaRen.Log.Engine.Version);
			WriteAttribute(TIME_ATTRIBUTE, m_formatter.FormatToRaw(now));
			WriteAttribute(SERVER_ATTRIBUTE, ServerName);
			WriteAttribute(DATABASE_ATTRIBUTE, DatabaseName);
			WriteAttribute(UNDER_EVALUATION_ATTRIBUTE, ExportVisitorHelpers.BoolToBit(IsServerUnderEvaluation));
		}

		/// <summary>
		/// Writes one operation element for an update. If either row state is missing or invalid,
		/// the header says the row was not reconstructed, a comment notes the failure, and no
		/// column changes follow. The clustered key is still written whenever it is valid.
		/// </summary>
		protected override void OutputOperation(UpdateRowOperation operation)
		{
			if (operation.RowAfter == null 
				|| operation.RowBefore == null 
				|| !operation.RowAfter.IsValid 
				|| !operation.RowBefore.IsValid)
			{
				OutputOperationHeader(operation, null, operation.ClusteredKey, false, false, 1);
				m_writer.WriteComment(FAILED_CHANGE_HISTORY_MESSAGE);
			}
			else
			{
				// Here the header takes the after-image row, together with the clustered key, to
				// compute id_key, and it carries the operation's partial-reconstruction flag.
				OutputOperationHeader(operation, operation.RowAfter, operation.ClusteredKey, true, operation.PartiallyReconstructed, 1);
			}

			// output Clustered Key to exact same values has from DELETED part
			if (operation.ClusteredKey != null 
				&& operation.ClusteredKey.IsValid)
			{
				m_writer.WriteStartElement(CLUSTERED_KEY_TAG);
				OutputRow(operation.ClusteredKey, operation);
				m_writer.WriteEndElement();
			}

			// output old and new state of row data being updated
			if (operation.RowBefore != null
				&& operation.RowAfter != null
				&& operation.RowAfter.IsValid
				&& operation.RowBefore.IsValid)
			{
				foreach (UpdatedField field in GetUpdatedFieldsToOutput(operation))
				{
					// The new value is preferred as the source of the column name and type, and
					// the old value is used when the new one is null.
					Field fieldToDisplay = field.m_newValue != null ? field.m_newValue : field.m_oldValue;
					OutputColumnChange(fieldToDisplay, field.m_oldValue, field.m_newValue);
				}
			}

			OutputOperationFooter();
		}

		protected override void OutputOperation(InsertRowOperation operation)
		{
			OutputInsertDeleteOperation(operation);
		}

		protected override void OutputOperation(DeleteRowOperation operation)
		{
			OutputInsertDeleteOperation(operation);
		}

		/// <summary>
		/// DDL operations get a flat attribute list like the DML header, but without the
		/// reconstructed, page, slot, id_key and row_ordinal attributes, followed by a ddl_details
		/// child.
		/// </summary>
		protected override void OutputOperation(DdlLogOperation operation)
		{
			m_writer.WriteStartElement(OPERATION_TAG);
			
			WriteAttribute(LSN_ATTRIBUTE, operation.Lsn);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn, PREVIOUS_LSN_ATTRIBUTE, operation.PreviousOperationLsn);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.OperationType, TYPE_ATTRIBUTE, operation.Name);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema, AFFECTED_OBJECT_SCHEMA_ATTRIBUTE, operation.AffectedObjectSchema);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.AffectedObjectName, AFFECTED_OBJECT_NAME_ATTRIBUTE, operation.AffectedObjectName);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.ParentObjectSchema, PARENT_OBJECT_SCHEMA_ATTRIBUTE, operation.ParentObjectSchema);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.ParentObjectName, PARENT_OBJECT_NAME_ATTRIBUTE, operation.ParentObjectName);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Username, USER_ATTRIBUTE, operation.Transaction.UserName);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.TransactionId, TRANS_ID_ATTRIBUTE,  operation.TransId);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.BeginTime, TRANS_BEGIN_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.BeginTime));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.EndTime, TRANS_END_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.EndTime));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Description, TRANS_DESCRIPTION_ATTRIBUTE, operation.Transaction.Description);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Duration, TRANS_DURATION_ATTRIBUTE, operation.Transaction.Duration);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Spid, SPID_ATTRIBUTE, operation.Transaction.Spid);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.State, STATE_ATTRIBUTE, ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.UserIdOrSid, USER_ID_OR_SID_ATTRIBUTE, operation.Transaction.UserIdSid);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.LogOnTime, LOGON_TIME_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.LogOnTime));
			
			OutputDdlDetails(operation);
			OutputOperationFooter();
		}

		/// <summary>
		/// Always writes both old_value and new_value. Example: a column changed from NULL to 5
		/// gives old_value null="1" with no content and new_value null="0" containing 5, written
		/// through the adapter. A null Field reference is treated the same as a NULL value.
		/// </summary>
		private void OutputColumnChange(Field field, Field oldValue, Field newValue)
		{
			m_writer.WriteStartElement(COLUMN_TAG);
			WriteAttribute(NAME_ATTRIBUTE, field.Name);
			WriteAttribute(TYPE_ATTRIBUTE, field.FullTypeDeclaration);

			if (oldValue != null
				&& !oldValue.IsNull)
			{
				m_writer.WriteStartElement(OLD_VALUE_TAG);
				WriteAttribute(NULL_ATTRIBUTE, "0");
				m_writerAdapter.Write(oldValue);
				m_writer.WriteEndElement();
			}
			else
			{
				m_writer.WriteStartElement(OLD_VALUE_TAG);
				WriteAttribute(NULL_ATTRIBUTE, "1");
				m_writer.WriteEndElement();
			}

			if (newValue != null
				&& !newValue.IsNull)
			{
				m_writer.WriteStartElement(NEW_VALUE_TAG);
				WriteAttribute(NULL_ATTRIBUTE, "0");
				m_writerAdapter.Write(newValue);
				m_writer.WriteEndElement();
			}
			else
			{
				m_writer.WriteStartElement(NEW_VALUE_TAG);
				WriteAttribute(NULL_ATTRIBUTE, "1");
				m_writer.WriteEndElement();
			}
			
			m_writer.WriteEndElement();
		}

		/// <summary>
		/// WriteElementString escapes markup in the scripts, so they can be written as element
		/// text. The flush pushes what could be a large script out to the file at once.
		/// </summary>
		private void OutputDdlDetails(DdlLogOperation operation)
		{
			m_writer.WriteStartElement(DDL_DETAILS_TAG);
			
			string preScript = m_formatter.FormatToRaw(operation.PreviousStateScript);
			m_writer.WriteElementString(PREVIOUS_STATE_SCRIPT_TAG, preScript );
			
			string postScript = m_formatter.FormatToRaw(operation.SubsequentStateScript);
			m_writer.WriteElementString(SUBSEQUENT_STATE_SCRIPT_TAG, postScript );

			m_writer.WriteEndElement();

			m_writer.Flush();
		}

		/// <summary>
		/// Writes one separate operation element per row, numbered from 1. Example: three deleted
		/// rows give row_ordinal 1, 2 and 3. An invalid row still gets a header with reconstructed
		/// off, but no column elements.
		/// </summary>
		private void OutputInsertDeleteOperation(InsertDeleteRowOperation operation)
		{
			// With no rows, a single placeholder operation with row_ordinal 1 is written instead,
			// so the operation still appears in the output.
			if (operation.RowCount == 0)
			{
				OutputNoRowsAvailableError(operation);
				return;
			}

			uint rowOrdinal = 1;

			foreach (Row row in operation)
			{
				OutputOperationHeader(operation, row, null, row.IsValid, false, rowOrdinal++);

				if (row.IsValid)
				{
					OutputRow(row, operation);
				}

				OutputOperationFooter();
			}
		}

		private void OutputNoRowsAvailableError(DmlLogOperation operation)
		{
			OutputOperationHeader(operation, null, null, false, false, 1);
			m_writer.WriteComment(ROW_NOT_AVAILABLE_MESSAGE);
			OutputOperationFooter();
		}

		/// <summary>
		/// Closes the element started by OutputOperationHeader or by the DDL overload. Each header
		/// call must be matched by exactly one call here.
		/// </summary>
		private void OutputOperationFooter()
		{
			m_writer.WriteEndElement();
		}
		
		/// <summary>
		/// Opens an operation element and writes its attributes, but does not close it, so the
		/// caller can add column children before OutputOperationFooter. The attributes lsn,
		/// reconstructed, partially_reconstructed, id_key and row_ordinal are always written, and
		/// all others depend on ColumnIsIncluded.
		/// </summary>
		private void OutputOperationHeader(DmlLogOperation operation, Row row, Row clusteredIndexRow, bool rowReconstructed, bool rowPartiallyReconstructed, uint rowOrdinal)
		{
			m_writer.WriteStartElement(OPERATION_TAG);
			
			WriteAttribute(LSN_ATTRIBUTE, operation.Lsn);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.PreviousOperationLsn, PREVIOUS_LSN_ATTRIBUTE, operation.PreviousOperationLsn);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.OperationType, TYPE_ATTRIBUTE, ExportVisitorHelpers.GetOperationTypeName(operation.OperationType));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.AffectedObjectSchema, AFFECTED_OBJECT_SCHEMA_ATTRIBUTE, operation.Table.SchemaName);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.AffectedObjectName, AFFECTED_OBJECT_NAME_ATTRIBUTE, operation.Table.Name);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Username, USER_ATTRIBUTE, operation.Transaction.UserName);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.TransactionId, TRANS_ID_ATTRIBUTE,  operation.TransId);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.BeginTime, TRANS_BEGIN_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.BeginTime));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.EndTime, TRANS_END_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.EndTime));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Description, TRANS_DESCRIPTION_ATTRIBUTE, operation.Transaction.Description);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Duration, TRANS_DURATION_ATTRIBUTE, operation.Transaction.Duration);
			WriteAttribute(RECONSTRUCTED_ATTRIBUTE, ExportVisitorHelpers.BoolToBit(rowReconstructed));
			WriteAttribute(PARTIALLY_RECONSTRUCTED_ATTRIBUTE, ExportVisitorHelpers.BoolToBit(rowPartiallyReconstructed));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.PageId, PAGE_ID_ATTRIBUTE,  operation.PageId);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.SlotId, SLOT_ID_ATTRIBUTE, operation.SlotId);
			WriteAttribute(ID_KEY_ATTRIBUTE, ExportVisitorHelpers.GetIdKey(operation.Table, row, clusteredIndexRow));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.Spid, SPID_ATTRIBUTE, operation.Transaction.Spid);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.State, STATE_ATTRIBUTE, ExportVisitorHelpers.GetTransactionStateName(operation.Transaction.State));
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.UserIdOrSid, USER_ID_OR_SID_ATTRIBUTE, operation.Transaction.UserIdSid);
			WriteAttributeIfIncluded(LocalAuditorForLogClient.Column.LogOnTime, LOGON_TIME_ATTRIBUTE, m_formatter.FormatToRaw(operation.Transaction.LogOnTime));
			WriteAttribute(ROW_ORDINAL_ATTRIBUTE, rowOrdinal);

			// The flush after each header sends completed output to the file as the export
			// proceeds.
			m_writer.Flush();
		}

		/// <summary>
		/// Writes one column element per field in the row. Nothing at all is written when the
		/// operation has no table. NULL fields get null="1" and no text.
		/// </summary>
		private void OutputRow(Row row, DmlLogOperation operation)
		{
			if (operation.Table == null)
			{
				return;
			}
			
			foreach (Field field in row)
			{
				if (!field.IsNull)
				{
					m_writer.WriteStartElement(COLUMN_TAG);
					WriteAttribute(NAME_ATTRIBUTE, field.Name);
					WriteAttribute(TYPE_ATTRIBUTE, field.FullTypeDeclaration);
					WriteAttribute(NULL_ATTRIBUTE, "0");
					m_writerAdapter.Write(field);
					m_writer.WriteEndElement();
				}
				else
				{
					m_writer.WriteStartElement(COLUMN_TAG);
					WriteAttribute(NAME_ATTRIBUTE, field.Name);
					WriteAttribute(TYPE_ATTRIBUTE, field.FullTypeDeclaration);
					WriteAttribute(NULL_ATTRIBUTE, "1");
					m_writer.WriteEndElement();
				}
			}
		}
		
		/// <summary>
		/// A null or whitespace-only name makes it write nothing, and a null value gives an empty
		/// attribute. If the write throws, it logs and retries once with invalid XML characters
		/// stripped from both name and value. A second failure is logged and swallowed, so one bad
		/// attribute never stops the export.
		/// </summary>
		private void WriteAttribute(string name, object value)
		{
			if (string.IsNullOrWhiteSpace(name)) return;

			try
			{
				if (value != null)
				{
					m_writer.WriteAttributeString(name, value.ToString());
				}
				else
				{
					m_writer.WriteAttributeString(name, "");
				}
			}
			catch (Exception ex)
			{
				try
				{
					Logger.Warning($"Error writing attribute '{name}': {ex.ToString()}");
					// A null value reaches this line and throws inside the try, and the
					// surrounding empty catch absorbs that.
					Logger.Warning($"\t Attribute value: {value.ToString()}");
				}
				catch (Exception) { }

				// We encountered a problem writing an attribute - remove invalid xml chars and try again
				string filteredName = "";
				try
				{
					filteredName = RemoveInvalidXmlChars(name);
					string filteredValue = "";
					if (value != null)
					{
						filteredValue = RemoveInvalidXmlChars(value.ToString());
					}

					m_writer.WriteAttributeString(filteredName, filteredValue);
				}
				catch (Exception exInner)
				{
					// swallow the exception - we've logged and tried our best to export this attribute
					try
					{
						Logger.Warning($"Fallback error writing attribute '{filteredName}': {exInner.ToString()}");
						Logger.Warning($"\t Attribute value: {value.ToString()}");
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Keeps only characters that XmlConvert.IsXmlChar accepts. A surrogate half fails that
		/// test on its own, so characters outside the Basic Multilingual Plane are removed too.
		/// Text that is empty or only whitespace becomes empty.
		/// </summary>
		private static string RemoveInvalidXmlChars(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return "";
			return new string(text.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
		}

		/// <summary>
		/// Checks the base class's column selection for optional attributes. When the column is
		/// excluded, the attribute is left out entirely rather than written empty.
		/// </summary>
		private void WriteAttributeIfIncluded(LocalAuditorForLogClient.Column column, string name, object value)
		{
			if (ColumnIsIncluded(column))
			{
				// We can't guarantee that the value won't have invalid chars stored inside of it so we don't do
				// anything differently here
				WriteAttribute(name, value);
			}
		}

		#endregion
	}

	/// <summary>
	/// Connects the shared WriterAdapter to an XmlTextWriter, so that formatted field values end up
	/// as element text.
	/// </summary>
	internal sealed class XmlTextWriterAdapter : WriterAdapter
	{
		#region FIELDS

		private XmlTextWriter m_writer;
		
		#endregion

		#region C_CONSTRUCTORS

		public XmlTextWriterAdapter(XmlTextWriter adaptedWriter, Formatter formatter)
			: base(formatter)
		{
			m_writer = adaptedWriter;
		}

		#endregion

		#region P_METHODS

		public override void WriteRaw(string value)
		{
			// WriteValue escapes markup characters, so "raw" text still ends up as escaped element
			// content, for example "&" becomes "&amp;".
			m_writer.WriteValue(value);
		}

		/// <summary>
		/// No line break is written: the line variant behaves exactly like WriteRaw in XML output,
		/// and the indented layout comes from the writer's formatting.
		/// </summary>
		public override void WriteLineRaw(string value)
		{
			WriteRaw(value);
		}

		#endregion
	}
}
