
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Base text output writer.
    /// </summary>
    public abstract class WriterAdapter
    {
        /// <summary>
        /// Defines how many characters text of hex binary data has per data byte.
        /// </summary>
        private const int BINARY_DATA_TO_HEX_CHARS_FACTOR = 2; //Hex string will contain 2 characters for every byte in binary data

        private const int MAX_IN_MEMORY_XML_LENGTH = 10 * 1024 * 1024;

        private const int BUFFER_SIZE = 256 * 1024;

        private const string LIMIT_CONTINUATION = "...";

        /// <summary>
        /// Formatter specified in constructor.
        /// </summary>
        private Formatter m_formatter;

        protected WriterAdapter(Formatter formatter)
        {
            m_formatter = formatter;
            // These buffers and m_decodingBuffer are reused for every blob, so one adapter
            // instance must not write two values at the same time.
            m_readingBuffers[0] = new byte[BUFFER_SIZE];
            m_readingBuffers[1] = new byte[BUFFER_SIZE];
        }

        /// <summary>
        /// Text value formatting adapter.
        /// </summary>
        public interface IFormatterToRaw<T>
        {
            /// <summary>
            /// Formats specified value to the raw string.
            /// </summary>
            /// <param name="value">Value to format</param>
            string FormatToRaw(T value);
        }

        #region new methods and properties
        public Formatter AdapterFormatter
        {
            get
            {
                return m_formatter;
            }
        }

        public void Write(string value)
        {
            WriteRaw(m_formatter.FormatToRaw(value));
        }

        public void Write(Field value)
        {
            if (value == null || value.IsNull)
            {
                WriteRaw(m_formatter.RawNull);
                return;
            }

            // Blobs are streamed in parts instead of being built as one string, so an override of
            // FormatToRaw(Field) does not affect them. Blob output goes through the prefix, suffix
            // and FormatBlobPartToRaw hooks.
            if (value.IsBlob)
            {
                WriteBlob(value);
                return;
            }

            WriteRaw(m_formatter.FormatToRaw(value));
        }

        public void WriteLine(string value)
        {
            WriteLineRaw(m_formatter.FormatToRaw(value));
        }

        public void WriteLine(Field value)
        {
            Write(value);
            // A blob may be written as many parts, so the line terminator is written separately
            // after the whole value.
            WriteLineRaw(string.Empty);
        }

        private ulong GetOutputSizeLimitInChars()
        {
            if (m_formatter.ValueSizeOutputLimit == 0)
            {
                return 0;
            }

            // The ellipsis length is reserved so that content plus "..." fits within the limit.
            // For example, a limit of 100 leaves 97 characters of content. A limit of 0 means
            // unlimited.
            return m_formatter.ValueSizeOutputLimit - (ulong)LIMIT_CONTINUATION.Length;
        }

        private void WriteBlob(Field blob)
        {
            // Prefix and suffix are written even when the stream is empty or the XML output fails,
            // so the value is always framed.
            WriteBlobPrefix(blob.Column.Type, blob.Column.TypeId);
            if (blob.Column.Type == DatabaseFieldType.Xml)
            {
                WriteXmlBlob(blob);
            }
            else
            {
                WriteNonXmlBlob(blob);
            }
            WriteBlobSuffix(blob.Column);
        }

        private void WriteBlobPart(string partValue)
        {
            WriteRaw(m_formatter.FormatBlobPartToRaw(partValue));
        }

        private void WriteBlobPrefix(DatabaseFieldType type, int xtype)
        {
            WriteRaw(m_formatter.GetRawBlobPrefix(type, xtype));
        }

        private void WriteBlobSuffix(IColumn column)
        {
            WriteRaw(m_formatter.GetRawBlobSuffix(column));
        }

        private void WriteNonXmlBlob(Field blob)
        {
            Column column = blob.Column as Column;

            using (BinaryStream blobStream = blob.GetBinaryStream())
            {
                // An empty value produces no data, only the prefix and suffix written by
                // WriteBlob.
                if (blobStream.Length == 0)
                {
                    //nothing was read
                    return;
                }

                // Binary columns are written as hex, and text columns are decoded using the
                // column's collation.
                bool blobIsBinaryData = ExportVisitorHelpers.IsBinaryColumn(column.Type, column.TypeId);
                System.Text.Decoder decoder = null;
                if (!blobIsBinaryData)
                {
                    decoder = ExportVisitorHelpers.GetDecoderForCollation(column);
                }

                WriteNonXmlBlobData(blobStream, blobIsBinaryData, decoder);
            }
        }

        /// <summary>
        /// Writes BLOB data to the output.
        /// Two buffers are used: while one is filled by the asynchronous read, the other one is being output.
        /// After limit is reached, output is stopped.
        /// </summary>
        /// <param name="blobStream">Stream where big object is present.</param>
        /// <param name="blobIsBinaryData">If true,blob is binary data.</param>
        /// <param name="decoder">If blobIsBinaryData is false, decoder to use.</param>
        private void WriteNonXmlBlobData(BinaryStream blobStream, bool blobIsBinaryData, Decoder decoder)
        {
            uint totalUcharsRead = 0;
            ulong totalCharsDecoded = 0;
            ulong outputSizeLimitInChars = GetOutputSizeLimitInChars();
            var outputSizeIsUnlimited = outputSizeLimitInChars == 0;

            long streamLength = blobStream.Length;

            // The first block is read synchronously so there is data to output before any
            // asynchronous read is started. The do-while runs at least once, so a value no longer
            // than this read is still output.
            int bytesRead = blobStream.Read(m_readingBuffers[0], 0, 64 * 1024);
            totalUcharsRead += (uint)bytesRead;

            int blockCounter = 0;
            IAsyncResult asyncReadingRequest = null;
            do
            {
                blockCounter++;

                if (asyncReadingRequest != null)
                {
                    bytesRead = blobStream.EndRead(asyncReadingRequest);
                    totalUcharsRead += (uint)bytesRead;
                }
                if (bytesRead == 0)
                {
                    break;
                }
                // The buffer passed to BeginRead is always the one not being output in this pass.
                // Block 1 reads into buffer 1 while buffer 0 (filled by the synchronous read) is
                // output, and block 2 does the reverse. The read must be started before the output
                // call so the two overlap.
                byte[] readingBuffer = m_readingBuffers[blockCounter % 2];
                //Initiate reading of the next block
                if (totalUcharsRead < streamLength)
                {
                    asyncReadingRequest = blobStream.BeginRead(readingBuffer, 0, readingBuffer.Length, null, null);
                }

                // This is the buffer filled by the previous read (the synchronous one or the last
                // EndRead), so it holds exactly bytesRead valid bytes.
                byte[] decodingBuffer = m_readingBuffers[(1 - (blockCounter % 2))];

                if (blobIsBinaryData)
                {
                    totalCharsDecoded = OutputBinaryBlobData(bytesRead, outputSizeIsUnlimited, totalCharsDecoded, outputSizeLimitInChars, decodingBuffer);
                }
                else
                {
                    totalCharsDecoded = OutputTextBlobData(bytesRead, outputSizeIsUnlimited, totalCharsDecoded, outputSizeLimitInChars, decodingBuffer, decoder);
                }

                // Stops reading further blocks once the limit is reached. The rest of the stream
                // is not read, and a read started above is ended before the stream is closed.
                if (!outputSizeIsUnlimited && totalCharsDecoded >= outputSizeLimitInChars)
                {
                    if (totalUcharsRead < streamLength)
                    {
                        blobStream.EndRead(asyncReadingRequest);
                    }
                    break;
                }
            }
            while (totalUcharsRead < streamLength);

            // Because the check is >=, the ellipsis is also written when content reaches the limit
            // exactly.
            if (!outputSizeIsUnlimited && totalCharsDecoded >= outputSizeLimitInChars)
            {
                //max characters have been started to be output
                WriteBlobPart(LIMIT_CONTINUATION);
            }
        }

        /// <summary>
        /// Calculates number of characters that should be output and outputs them.
        /// </summary>
        /// <param name="bytesRead">Number of bytes read from the stream.</param>
        /// <param name="outputSizeIsUnlimited">If true, all characters read from the stream will be output.</param>
        /// <param name="totalCharsDecoded">Total number of characters decoded</param>
        /// <param name="outputSizeLimitInChars">Max number of characters to decode, if outputSizeIsUnlimited is false.</param>
        /// <param name="buffer">Data to decode.</param>
        /// <returns>Total characters decoded.</returns>
        private ulong OutputBinaryBlobData(
            int bytesRead,
            bool outputSizeIsUnlimited,
            ulong totalCharsDecoded,
            ulong outputSizeLimitInChars,
            byte[] buffer)
        {
            // Despite its name, this counts bytes. Each byte becomes two hex characters, so the
            // total grows by twice this value.
            int charsDecoded = bytesRead; //if '0x' prefix, decoded is twice the bytes of its content

            if (!outputSizeIsUnlimited && (totalCharsDecoded + 2 * (uint)bytesRead > outputSizeLimitInChars))
            {
                //set this to how many chars are to be written so that total does not exceed max
                charsDecoded = (int)((outputSizeLimitInChars - totalCharsDecoded) / 2);
                // A char left over by an odd limit holds no byte, so the limit counts as reached.
                totalCharsDecoded = outputSizeLimitInChars - (ulong)(2 * charsDecoded);
            }

            totalCharsDecoded += (ulong)(2 * charsDecoded); //if '0x' prefix, decoded is twice the bytes of its content

            WriteBlobPart(Utility.ConvertBytesToHexString(buffer, charsDecoded, false));

            return totalCharsDecoded;
        }

        /// <summary>
        /// Calculates number of characters that should be output and decodes and outputs them.
        /// </summary>
        /// <param name="bytesRead">Number of bytes read from the stream.</param>
        /// <param name="outputSizeIsUnlimited">If true, all characters read from the stream will be output.</param>
        /// <param name="totalCharsDecoded">Total number of characters decoded</param>
        /// <param name="outputSizeLimitInChars">Max number of characters to decode, if outputSizeIsUnlimited is false.</param>
        /// <param name="buffer">Data to decode.</param>
        /// <param name="decoder">Decoder to use.</param>
        /// <returns>Total characters decoded.</returns>
        private ulong OutputTextBlobData(int bytesRead,
            bool outputSizeIsUnlimited,
            ulong totalCharsDecoded,
            ulong outputSizeLimitInChars,
            byte[] buffer,
            Decoder decoder)
        {
            // flush is false, so a multi-byte character split across two blocks stays in the
            // decoder and is completed on the next call, rather than being emitted as a
            // replacement character.
            int charsDecoded = decoder.GetChars(buffer, 0, bytesRead, m_decodingBuffer, 0, false);

            if (!outputSizeIsUnlimited && (totalCharsDecoded + (uint)charsDecoded > outputSizeLimitInChars))
            {
                //set this to how many chars are to be written so that total does not exceed max
                charsDecoded = (int)(outputSizeLimitInChars - totalCharsDecoded);
            }

            totalCharsDecoded += (ulong)charsDecoded;

            var charsString = new string(m_decodingBuffer, 0, charsDecoded);

            WriteBlobPart(charsString);

            return totalCharsDecoded;
        }

        /// <summary>
        /// Value of XML blob has been retrieved and needs to be output.
        /// It is treated differently since decoding, codepages and character sets cause errors when read
        /// standard way.
        /// XML is read node by node.
        /// </summary>
        /// <param name="xmlBlob">Blob that contains XML value.</param>
        private void WriteXmlBlob(Field xmlBlob)
        {
            try
            {
                using (BinaryStream xmlStream = xmlBlob.GetBinaryStream())
                {
                    SqlXml sqlXml = new SqlXml(xmlStream);
                    XmlReader reader = sqlXml.CreateReader();

                    // ReadOuterXml advances the reader past the element it returns, so the next
                    // node is read only after any other node, whose text is written escaped.
                    reader.Read();
                    while (!reader.EOF)
                    {
                        string current;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            current = reader.ReadOuterXml();
                        }
                        else
                        {
                            current = System.Security.SecurityElement.Escape(reader.Value);
                            reader.Read();
                        }

                        if (!string.IsNullOrEmpty(current))
                        {
                            WriteBlobPart(current);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so WriteBlob still writes the suffix and
                // the export continues with whatever part of the XML was already written. The
                // output size limit is not applied to XML values.
                SelsaRen.Common.Logging.Logger.Error("Failed output of XML value: {0}", ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Writes raw string value with terminating character sequence to the output.
        /// </summary>
        /// <param name="value">String value to output.</param>
        public abstract void WriteLineRaw(string value);

        /// <summary>
        /// Writes raw string value to the output.
        /// </summary>
        /// <param name="value">String value to output.</param>
        public abstract void WriteRaw(string value);

        private byte[][] m_readingBuffers = new byte[2][];
        private char[] m_decodingBuffer = new char[BUFFER_SIZE];

        /// <summary>
        /// Adapter for converting values to strings.
        /// </summary>
        public class Formatter :
            IFormatterToRaw<string>,
            IFormatterToRaw<Int64>,
            IFormatterToRaw<UInt64>,
            IFormatterToRaw<Int32>,
            IFormatterToRaw<UInt32>,
            IFormatterToRaw<Int16>,
            IFormatterToRaw<UInt16>,
            IFormatterToRaw<byte>,
            IFormatterToRaw<bool>,
            IFormatterToRaw<DmlOperationType>,
            IFormatterToRaw<TransactionState>,
            IFormatterToRaw<DateTime>,
            IFormatterToRaw<TimeSpan>,
            IFormatterToRaw<double>
        {
            /// <summary>
            /// String representation of N/A.
            /// </summary>
            public virtual string RawNotAvailable
            {
                get { return "N/A"; }
            }
            /// <summary>
            /// String representation of SQL NULL.
            /// </summary>
            public virtual string RawNull
            {
                get { return "NULL"; }
            }

            /// <summary>
            /// Gets the output size limited in characters. 
            /// </summary>
            /// <value>The output size limit.</value>
            public virtual UInt64 ValueSizeOutputLimit { get { return 0; } }
            
            #region IFormatterToRaw<string> Members
            /// <summary>
            /// This is called once per blob chunk rather than once per value, so anything
            /// FormatToRaw(string) adds is applied to every chunk.
            /// </summary>
            public virtual string FormatBlobPartToRaw(string value)
            {
                return FormatToRaw(value);
            }

            public virtual string FormatToRaw(bool value)
            {
                return FormatToRaw(ExportVisitorHelpers.BoolToBit(value));
            }

            public virtual string FormatToRaw(byte value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(DateTime value)
            {
                return FormatToRaw(ExportVisitorHelpers.DateToString(value));
            }

            public virtual string FormatToRaw(DmlOperationType value)
            {
                return FormatToRaw(ExportVisitorHelpers.GetOperationTypeName(value));
            }

            public virtual string FormatToRaw(double value)
            {
                return FormatToRaw(ExportVisitorHelpers.DoubleToString(value));
            }

            public virtual string FormatToRaw(Int32 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(Int64 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(Int16 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Every typed overload ends here, so overriding this method changes the output for all
            /// of them. A null string gives RawNull.
            /// </summary>
            public virtual string FormatToRaw(string value)
            {
                if (value == null)
                {
                    return RawNull;
                }

                return value;
            }

            public virtual string FormatToRaw(TimeSpan value)
            {
                // The value is written as total seconds through the double formatting, so 1.5
                // minutes is written as 90.
                return FormatToRaw(value.TotalSeconds);
            }

            public virtual string FormatToRaw(TransactionState value)
            {
                return FormatToRaw(ExportVisitorHelpers.GetTransactionStateName(value));
            }

            public virtual string FormatToRaw(UInt32 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(UInt64 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(UInt16 value)
            {
                return FormatToRaw(value.ToString(CultureInfo.InvariantCulture));
            }

            public virtual string FormatToRaw(object value)
            {
                if (value == null)
                {
                    return RawNull;
                }

                return FormatToRaw(value.ToString());
            }

            public string FormatToRaw<T>(T? value) where T : struct
            {
                // A nullable without a value gives RawNotAvailable ("N/A"), unlike a null
                // reference, which gives RawNull.
                if (value == null || !value.HasValue)
                {
                    return RawNotAvailable;
                }

                // The typed interface lookup picks up subclass overrides. Types with no
                // IFormatterToRaw<T> fall back to their own ToString, which is not forced to
                // invariant culture.
                IFormatterToRaw<T> typedFormatter = this as IFormatterToRaw<T>;
                if (typedFormatter != null)
                {
                    return typedFormatter.FormatToRaw(value.Value);
                }

                return FormatToRaw((object)value.Value);
            }

            public virtual string FormatToRaw(Field value)
            {
                if (value == null || value.IsNull)
                {
                    return RawNull;
                }

                return FormatToRaw(value.ToString());
            }

            #endregion

            #region "IFormatterToRaw<string>"
            public virtual string GetRawBlobPrefix(DatabaseFieldType type, int xtype)
            {
                return string.Empty;
            }

            public virtual string GetRawBlobSuffix(IColumn column)
            {
                return string.Empty;
            }
            #endregion

        }
    }
}
