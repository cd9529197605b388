using System;
using System.Collections.Generic;
using System.Text;
using SelsaRen.Common;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Common.Logging;
using SelsaRen.Log.Exports.Properties;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Provides visitor helpers (methods and constants) that can be used in the visiting process.
    /// </summary>
    public static class ExportVisitorHelpers
    {
        /// <summary>
        /// Formatter for on-screen values: booleans become 1/0 and only binary columns get the 0x
        /// prefix.
        /// </summary>
        public sealed class GuiFormatter : WriterAdapter.Formatter
        {
            public GuiFormatter(ulong valueSizeOutputLimit)
            {
                m_valueSizeOutputLimit = valueSizeOutputLimit;
            }


            public override ulong ValueSizeOutputLimit
            {
                get { return m_valueSizeOutputLimit; }
            }

            public override string FormatToRaw(Field value)
            {
                // Bool fields are shown as bits, not as True/False.
                if (value.Column.Type == DatabaseFieldType.Bit)
                {
                    return BoolToBit((bool)value.GetValue());
                }

                return value.ToString();
            }

            public override string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                return GetPrefixOnlyIfBinaryColumn(type, xtype);
            }


            private ulong m_valueSizeOutputLimit;
        }

        #region Constants
        internal const string BINARY_DATA_PREFIX = "0x";
        internal const string BIT_FALSE = "0";
        internal const string BIT_TRUE = "1";
        /// <summary>
        /// Resolves to "NULL" in double quotes; C# allows const references to later declarations.
        /// </summary>
        internal const string DOUBLE_QUOTED_NULL_STRING = "\"" + NULL_STRING + "\"";
        internal const string NA_STRING = "N/A";
        internal const string NULL_STRING = "NULL";
        internal const string PIPE = "|";
        internal const string SQL_TEXT_OUTPUT_FORMAT_ASCII = "'{0}'";
        internal const string TAB = "\t";
        internal const string UNKNOWN_NAME = "UNKNOWN";

        // Private const
        private const string ABORTED_TRANSACTION_STATE_NAME = "ABORTED";
        private const string COMMITTED_TRANSACTION_STATE_NAME = "COMMITTED";
        private const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
        private const string DATE_TIME_SQL_FORMAT = "yyyyMMdd HH:mm:ss.fff";
        private const string DELETE_OPERATION_NAME = "DELETE";
        private const string DOUBLE_DOUBLE_QUOTES = "\"\"";
        private const string DOUBLE_SINGLE_QUOTES = "''";
        private const string INSERT_OPERATION_NAME = "INSERT";
        private const char QUESTION_MARK = '?';
        private const string RUNNING_TRANSACTION_STATE_NAME = "RUNNING";
        private const string SINGLE_DOUBLE_QUOTE = "\"";
        private const string SINGLE_SINGLE_QUOTE = "'";
        private const string UPDATE_OPERATION_NAME = "UPDATE";
        /// <summary>
        /// Type codes at or above this are resolved through xtype in IsBinaryColumn.
        /// </summary>
        private const int USER_DEFINED_TYPE_ID = 240;

        // Private readonly
        private static readonly char[] s_nonPrintCharSet = new char[32] { '\x0000', '\x0001', '\x0002', '\x0003', '\x0004', '\x0005', '\x0006', '\x0007', '\x0008', '\x0009', '\x000A', '\x000B', '\x000C', '\x000D', '\x000E', '\x000F', '\x0010', '\x0011', '\x0012', '\x0013', '\x0014', '\x0015', '\x0016', '\x0017', '\x0018', '\x0019', '\x001A', '\x001B', '\x001C', '\x001D', '\x001E', '\x001F' };
        /// <summary>
        /// Same as s_nonPrintCharSet but without TAB (0x09).
        /// </summary>
        private static readonly char[] s_nonPrintCharSetExceptTab = new char[31] { '\x0000', '\x0001', '\x0002', '\x0003', '\x0004', '\x0005', '\x0006', '\x0007', '\x0008', '\x000A', '\x000B', '\x000C', '\x000D', '\x000E', '\x000F', '\x0010', '\x0011', '\x0012', '\x0013', '\x0014', '\x0015', '\x0016', '\x0017', '\x0018', '\x0019', '\x001A', '\x001B', '\x001C', '\x001D', '\x001E', '\x001F' };
        /// <summary>
        /// C0 controls except TAB, LF and CR, plus DEL (0x7F).
        /// </summary>
        private static readonly char[] s_xmlInvalidCharSet = new char[30] { '\x0000', '\x0001', '\x0002', '\x0003', '\x0004', '\x0005', '\x0006', '\x0007', '\x0008', '\x000B', '\x000C', '\x000E', '\x000F', '\x0010', '\x0011', '\x0012', '\x0013', '\x0014', '\x0015', '\x0016', '\x0017', '\x0018', '\x0019', '\x001A', '\x001B', '\x001C', '\x001D', '\x001E', '\x001F', '\x007F' };
        #endregion
        #region Properties
        /// <summary>
        /// Gets the before/after DDL text from the resources.
        /// </summary>
        public static string BeforeAfterDdl
        {
            get { return Resources.SELSAREN_BEFORE_AFTER; }
        }

        /// <summary>
        /// Gets the export DDL text from the resources.
        /// </summary>
        public static string ExportDdl
        {
            get { return Resources.SELSAREN_EXPORT; }
        }
        #endregion
        #region Public helper methods
        /// <summary>
        /// Gets a bit (zero or one) from the specified boolean value.
        /// </summary>
        /// <param name="value">The boolean value.</param>
        /// <returns>A bit (zero or one) from the specified boolean value.</returns>
        public static string BoolToBit(bool value)
        {
            return value ? BIT_TRUE : BIT_FALSE;
        }

        /// <summary>
        /// Converts a DateTime value to SQL server datetime string.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>the DateTime value converted to SQL server datetime string.</returns>
        public static string DateToSqlString(DateTime date)
        {
            // Invariant culture keeps digits and separators fixed whatever the machine's locale;
            // the date part has no separators.
            return date.ToString(DATE_TIME_SQL_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts DateTime to a string.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>DateTime converted to a string.</returns>
        public static string DateToString(DateTime date)
        {
            return date.ToString(DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts DateTime to a string.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>DateTime converted to a string.</returns>
        public static string DateToString(DateTime? date)
        {
            // A null date is written as the literal NULL.
            if (date == null) return NULL_STRING;

            return DateToString(date.Value);
        }

        /// <summary>
        /// Converts a double value to a string representing this value.
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <returns>A string representing the double value passed.</returns>
        public static string DoubleToString(double value)
        {
            // Invariant culture always uses '.' as decimal separator, e.g. 1.5, never 1,5.
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fixes the double quotes in the specified value.
        /// </summary>
        /// <param name="value">The value that might contain double quote(s).</param>
        /// <returns>The value with the fixed double quotes.</returns>
        /// <remarks>Because all index values are displayed inside column that is delimited by the double quotes itself, the right index values has to be formatted.</remarks>
        public static string FixDoubleQuotes(string value)
        {
            // Each quote is doubled, e.g. a"b becomes a""b.
            return value.Replace(SINGLE_DOUBLE_QUOTE, DOUBLE_DOUBLE_QUOTES);
        }

        /// <summary>
        /// Fixes/converts the non printable (TAB, LF, CR are OK) characters in the specified string to '?`.
        /// </summary>
        /// <param name="value">The value with the (maybe) non printable characters.</param>
        /// <returns>The string with the non printable characters changed in '?' character.</returns>
        public static string FixInvalidXmlChars(string value)
        {
            // TAB, LF and CR are kept; other C0 controls and DEL become '?'. For example "a\x01b"
            // becomes "a?b".
            return ConvertCharacterSet(value, s_xmlInvalidCharSet,
                                       delegate(short c) { return ExportVisitorHelpers.QUESTION_MARK; });
        } 

        /// <summary>
        /// Fixes/converts the non printable (including TAB, LF, CR) characters in the specified string to '?`.
        /// </summary>
        /// <param name="value">The value with the (maybe) non printable characters.</param>
        /// <returns>The string with the non printable characters changed in '?' character.</returns>
        public static string FixNonPrintChars(string value)
        {
            // TAB, LF and CR are replaced as well, so the result is always one line.
            return ConvertCharacterSet(value, s_nonPrintCharSet,
                                       delegate(short c) { return ExportVisitorHelpers.QUESTION_MARK; });
        }

        /// <summary>
        /// Fixes/converts the non printable (TAB is OK) characters in the specified string to '?`.
        /// </summary>
        /// <param name="value">The value with the (maybe) non printable characters.</param>
        /// <returns>The string with the non printable characters changed in '?' character.</returns>
        public static string FixNonPrintCharsExceptTab(string value)
        {
            return ConvertCharacterSet(value, s_nonPrintCharSetExceptTab,
                                       delegate(short c) { return ExportVisitorHelpers.QUESTION_MARK; });
        }

        /// <summary>
        /// Gets the correct System.Text.Decoder for the specified table column,
        /// based on column's collation and type fields.
        /// </summary>
        /// <param name="column">The table column.</param>
        /// <returns>Correct System.Text.Decoder for the specified table column.</returns>
        public static System.Text.Decoder GetDecoderForCollation(IColumn column)
        {
            System.Text.Decoder retVal;

            // N-types are decoded as UTF-16 little-endian regardless of collation; all others use
            // the collation's code page.
            switch (column.Type)
            {
                case DatabaseFieldType.NChar:
                case DatabaseFieldType.NVarChar:
                case DatabaseFieldType.NText:
                    retVal = System.Text.Encoding.Unicode.GetDecoder();
                    break;
                default:
                    // Encoding.GetEncoding throws when the code page is not available on this
                    // machine.
                    retVal = GetEncoding(column.CollationId).GetDecoder();
                    break;
            }

            // Clears any partial-character state so the decoder starts clean.
            retVal.Reset();

            return retVal;
        }

        /// <summary>
        /// Return a list of the fields from specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        public static List<Field> GetFields(Row row)
        {
            var result = new List<Field>();

            foreach (Field field in row)
            {
                result.Add(field);
            }

            return result;
        }

        /// <summary>
        /// Gets a record's identification string that consists of its key(s).
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="row">The row.</param>
        /// <param name="clusteredIndexRow">The clustered index row.</param>
        /// <returns>A record's identification string that consists of its key(s) and which's separated by pipes.</returns>
        public static string GetIdKey(ITable table, Row row, Row clusteredIndexRow)
        {
            // With no table, or with neither row supplied, the key is the literal NULL.
            if (table == null || (row == null && clusteredIndexRow == null))
            {
                return NULL_STRING;
            }

            // Key priority: the clustered index row, then the row's clustered key, then the
            // primary key.
            if (table.HasClusteredIndex)
            {
                if (clusteredIndexRow != null && clusteredIndexRow.IsValid)
                {
                    return GetIdKeyString(clusteredIndexRow);
                }

                if (row != null && row.IsValid)
                {
                    return GetIdKeyString(row.ClusteredKey);
                }
                return NULL_STRING;
            }

            if (table.HasPrimaryKey)
            {
                if (row != null && row.IsValid)
                {
                    return GetIdKeyString(row.PrimaryKey);
                }

                return NULL_STRING;
            }

            // A table with neither a clustered index nor a primary key gives an empty string,
            // unlike the NULL returned when a key exists but no valid row does.
            return string.Empty;
        }

        /// <summary>
        /// Gets a record's identification string that consists of its key(s).
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>A record's identification string that consists of its key(s) and which's separated by pipes.</returns>
        public static string GetIdKeyString(Row row)
        {
            // forming key-string for current row
            var sb = new StringBuilder();

            bool first = true;
            foreach (Field field in row)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(PIPE);
                }

                // Null fields and null values both print as NULL, e.g. values 5, null, x give
                // "5|NULL|x".
                if (field == null || field.IsNull || field.GetValue() == null)
                {
                    sb.Append(NULL_STRING);
                }
                else
                {
                    sb.Append(field.GetValue().ToString());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets an operation type's friendly name.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns>The operation type's friendly name (i.e. DELETE, INSERT or UPDATE).</returns>
        public static string GetOperationTypeName(ILogOperation operation)
        {
            if (operation is DmlLogOperation)
            {
                return GetOperationTypeName(((DmlLogOperation)operation).OperationType);
            }

            if (operation is DdlLogOperation)
            {
                // DDL operations report their own name instead of a fixed keyword.
                return ((DdlLogOperation)operation).Name;
            }
            else
            {
                // Unrecognized operation types give UNKNOWN after logging instead of throwing.
                Logger.Error("Unknown operation type {0}", operation.GetType());
                return UNKNOWN_NAME;
            }
        }

        public static string GetOperationTypeName(DmlOperationType type)
        {
            switch (type)
            {
                case DmlOperationType.Insert:
                    return INSERT_OPERATION_NAME;
                case DmlOperationType.Update:
                    return UPDATE_OPERATION_NAME;
                case DmlOperationType.Delete:
                    return DELETE_OPERATION_NAME;
                default:
                    Logger.Error("Unknown operation type {0}", type);
                    return UNKNOWN_NAME;
            }
        }

        /// <summary>
        /// Gets the "0x" prefix only if the given type value corresponds to a binary column.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="xtype">The xtype.</param>
        /// <returns>The "0x" prefix only if the given type value corresponds to a binary column; otherwise, an empty string.</returns>
        public static string GetPrefixOnlyIfBinaryColumn(DatabaseFieldType type, int xtype)
        {
            return IsBinaryColumn(type, xtype) ? BINARY_DATA_PREFIX : string.Empty;
        }

        /// <summary>
        /// Gets a transaction state's friendly name.
        /// </summary>
        /// <param name="state">The transaction state.</param>
        /// <returns>The transaction states's friendly name (i.e. RUNNING, COMMITTED, ABORTED or UNKNOWN).</returns>
        public static string GetTransactionStateName(TransactionState state)
        {
            switch (state)
            {
                case TransactionState.Committed:
                    return COMMITTED_TRANSACTION_STATE_NAME;
                case TransactionState.Aborted:
                    return ABORTED_TRANSACTION_STATE_NAME;
                case TransactionState.Running:
                    return RUNNING_TRANSACTION_STATE_NAME;
                default:
                    Logger.Error("Unknown transaction state {0}", state);
                    return UNKNOWN_NAME;
            }
        }

        /// <summary>
        /// Determines whether the binary column is specified.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="xtype">The xtype.</param>
        /// <returns>True if the binary column is specified; otherwise, false.</returns>
        public static bool IsBinaryColumn(DatabaseFieldType type, int xtype)
        {
            // If this is complex type, we need to determine the real type for setting value properties.
            switch (type)
            {
                // SysName and Ident are never binary and are not resolved through xtype.
                case DatabaseFieldType.SysName:
                case DatabaseFieldType.Ident:
                    break;
                default:
                    // A code at or above USER_DEFINED_TYPE_ID is replaced by its xtype before the
                    // binary check.
                    if ((int)type >= USER_DEFINED_TYPE_ID) type = (DatabaseFieldType)xtype;
                    break;
            }

            switch(type)
            {
                case DatabaseFieldType.SysName: case DatabaseFieldType.Ident: return false;

                // Binary group
                case DatabaseFieldType.Binary:
                case DatabaseFieldType.VarBinary:
                case DatabaseFieldType.Image: return true;
            }

            // A resolved code above USER_DEFINED_TYPE_ID counts as binary; exactly
            // USER_DEFINED_TYPE_ID does not.
            return (int)type > USER_DEFINED_TYPE_ID;
        }
        #endregion

        #region Private helper methods
        /// <summary>
        /// Converts the specified string value.
        /// </summary>
        /// <param name="str">The string value.</param>
        /// <param name="characterSet">The character set.</param>
        /// <param name="handler">The handler.</param>
        /// <returns></returns>
        private static string ConvertCharacterSet(string str, char[] characterSet, ConvertCharEventHandler handler)
        {
            // When no character matches, the same string instance is returned without building a
            // copy.
            int indexOfBadChar = str.IndexOfAny(characterSet, 0);
            if (indexOfBadChar < 0)
            {
                return str;
            }

            var retVal = new StringBuilder();

            int offset = 0;

            while (indexOfBadChar >= 0)
            {
                // Copies the run before the match, then the replacement, and resumes one past it,
                // e.g. "ab\x01c" gives "ab" + "?" + "c".
                retVal.Append(str.Substring(offset, indexOfBadChar - offset));
                retVal.Append(handler((short)str[indexOfBadChar]));
                
                offset = indexOfBadChar + 1;

                indexOfBadChar = str.IndexOfAny(characterSet, offset);
            }

            // Appends the tail after the last match; an empty tail is fine.
            retVal.Append(str.Substring(offset, str.Length - offset));

            return retVal.ToString();
        }

        /// <summary>
        /// Gets the encoding for the column with the specified collation id.
        /// </summary>
        /// <param name="collationId">The collation id.</param>
        /// <returns>Encoding for the column with the specified collation id.</returns>
        private static System.Text.Encoding GetEncoding(int collationId)
        {
            return System.Text.Encoding.GetEncoding(SystemProperties.Instance().GetCollationCodePage(collationId));
        }
        #endregion

        #region Handler declarations
        /// <summary>
        /// Maps one offending character to its replacement.
        /// </summary>
        private delegate char ConvertCharEventHandler(short c);
        #endregion
    }
}
