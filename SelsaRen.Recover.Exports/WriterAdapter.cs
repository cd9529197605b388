using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using System.Xml;
using SelsaRen.Engine;
using SelsaRen.Common.Logging;
using SelsaRen.Log;

namespace SelsaRen.Recover.Exports
{
	/// <summary>
	/// Base for text output writers. Derived classes supply the raw writes. The Formatter turns
	/// values into raw text, including the prefix, parts and suffix around large values. The
	/// reading and decoding buffers are reused for every value, so one instance must not write two
	/// values at the same time.
	/// </summary>
	public abstract class WriterAdapter
	{
        /// <summary>
        /// This value gives the size of buffers used for reading and decoding binary parts of the BLOB value.
        /// </summary>
        private const int BUFFER_SIZE = 256 * 1024;
        private const int BINARY_DATA_TO_HEX_CHARS_FACTOR = 2; // each byte is encoded using two chars
        /// <summary>
        /// This value determines maximum byte size for XML value, which can be read in memory.
        /// </summary>
        private const int MAX_IN_MEMORY_XML_LENGTH = 10 * 1024 * 1024;
		/// <summary>
		/// A special string appended as separate value part after the output has reached its limit. The string
		/// is added only if blob data is not completely written to output.
		/// </summary>
		private const string LIMIT_CONTINUATION = "...";
		private Formatter m_formatter;

		/// <summary>
		/// Byte buffers for reading binary column values.
		/// </summary>
		private byte[][] m_readingBuffers = new byte[][] { new byte[BUFFER_SIZE], new byte[BUFFER_SIZE] };

        /// <summary>
        /// Character decoding buffer used to decode column values.
        /// </summary>
        /// <remarks>
        /// Single decoding buffer provides acceptable performance, therefore it is not necessary to provide separate decoding buffer for each of the two independent reading buffers.
        /// So two reading buffers can be used while only one decoding buffer is still doing reasonable job.
        /// </remarks>
        private char[] m_decodingBuffer = new char[BUFFER_SIZE];

        protected WriterAdapter(Formatter formatter)
		{
            m_formatter = formatter;
        }

		public Formatter AdapterFormatter { get { return m_formatter; } }

        public void Write(string value)
		{
			WriteRaw(m_formatter.FormatToRaw(value));
		}

        /// <summary>
        /// Output the value associated with a field.
        /// </summary>
        /// <param name="value">Value, which should be output.</param>
        public void Write(Field value)
		{
            // A missing field and a database NULL both write the formatter's null text.
            if (value == null || value.IsNull)
            {
                WriteRaw(m_formatter.RawNull);
                return;
            }

			if (value.IsBlob)
			{
				WriteBlob(value);
				return;
			}

			WriteRaw(m_formatter.FormatToRaw(value));
		}

		/// <summary>
		/// Output value and terminate current output line.
		/// </summary>
		/// <param name="value">Value, which should be output.</param>
		public void WriteLine(string value)
		{
			WriteLineRaw(m_formatter.FormatToRaw(value));
		}

		/// <summary>
		/// Output value and terminate current output line.
		/// </summary>
		/// <param name="value">Value, which should be output.</param>
		public void WriteLine(Field value)
		{
			Write(value);
			// The value is written first. An empty raw line then ends the output line.
			WriteLineRaw(string.Empty);
		}

		/// <summary>
		/// Returns 0 for "no limit". Otherwise it reserves room for LIMIT_CONTINUATION, so the
		/// value plus the marker fits the formatter limit. Example: a limit of 100 gives 97 data
		/// chars, then "..." for 100 in total.
		/// </summary>
		private ulong GetOutputSizeLimitInChars()
		{
			if (m_formatter.ValueSizeOutputLimit == 0)
				return 0; // no limits

			return m_formatter.ValueSizeOutputLimit - (ulong)LIMIT_CONTINUATION.Length;
		}

        private void WriteBlob(Field blob)
        {
            WriteBlobPrefix(blob.Column.Type, blob.Column.TypeId);
            // XML goes through SqlXml parsing. Every other large value is streamed as hex or
            // decoded text.
            if (blob.Column.Type == DatabaseFieldType.SqlXml)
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

        private void WriteBlobPrefix(DatabaseFieldType type, Int32 xtype)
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
                // An empty stream writes nothing between the prefix and the suffix.
                if (blobStream.Length == 0)
                    return;

                // Binary columns are written as hex and need no decoder. Text columns are decoded
                // with the encoding picked from the column collation.
                bool blobIsBinaryData = ExportVisitorHelpers.IsBinaryColumn(column.Type, column.TypeId);
                Decoder decoder = null;
                if (!blobIsBinaryData)
                {
                    decoder = ExportVisitorHelpers.GetDecoderForCollation(column);
                }

                WriteNonXmlBlobData(blobStream, blobIsBinaryData, decoder);
            }
        }

        /// <summary>
        /// Write the blob data to output one buffer at a time. This method uses in memory buffers for reading and decoding.
        /// </summary>
        /// <param name="blobStream">Stream where the data will be read.</param>
        /// <param name="blobIsBinaryData">Indicates whether the blob data is binary or text</param>
        /// <param name="decoder">Decoder object capable of correctly decoding the contents in blobStream.</param>
        private void WriteNonXmlBlobData(BinaryStream blobStream, bool blobIsBinaryData, Decoder decoder)
        {
            UInt32 streamPosition = 0;
            ulong totalCharsDecoded = 0;

            ulong outputSizeLimitInChars = GetOutputSizeLimitInChars();
            bool outputSizeIsUnlimited = outputSizeLimitInChars == 0;

            Int64 streamLength = blobStream.Length;

            // Read the first part synchronously
            int bytesRead = blobStream.Read(m_readingBuffers[0], 0, BUFFER_SIZE / 4);
            streamPosition += (uint)bytesRead;

            int currentBufferIndex = 0;
            IAsyncResult readResult = null;
            // Two-buffer loop. The first pass starts reading into buffer 1 while it decodes buffer
            // 0, filled by the synchronous read above. Each later pass waits for the pending read
            // and then swaps the buffers. The loop ends when the stream is used up, a read returns
            // 0 bytes or the character limit is reached.
            do
            {
                currentBufferIndex++;

                // Only pending when the previous pass called BeginRead. On the first pass
                // bytesRead still holds the synchronous read count.
                if (readResult != null)
                {
                    bytesRead = blobStream.EndRead(readResult);
                    streamPosition += (uint)bytesRead;
                }

                if (bytesRead == 0)
                    break; // The operation failed or there is no data to be read.

                byte[] bufferForReading = m_readingBuffers[currentBufferIndex % 2];

                // Read-ahead starts only while unread bytes remain, so the final part is decoded
                // without a pending read. The read fills one buffer while the other, filled by the
                // previous read, is decoded below; the parity of currentBufferIndex keeps the two
                // roles apart.
                if (streamPosition < streamLength)
                {
                    // Begin asynchronous reading of the next part only if there are more data to be read
                    readResult = blobStream.BeginRead(bufferForReading, 0, bufferForReading.Length, null, null);
                }

                // Convert a byte array that is read in the previous iteration (if any) to character array and create the
                // .Net string from them.
                byte[] bufferForDecoding = m_readingBuffers[(1 - currentBufferIndex % 2)];

                if (blobIsBinaryData)
                    totalCharsDecoded = OutputBinaryBlobData(bytesRead, outputSizeIsUnlimited, totalCharsDecoded, outputSizeLimitInChars, bufferForDecoding);
                else
                    totalCharsDecoded = OutputTextBlobData(bytesRead, outputSizeIsUnlimited, totalCharsDecoded, outputSizeLimitInChars, bufferForDecoding, decoder);

                // If the output is limited and the limit is reached we shouldn't read any more data from the blob.
                // A read started above is ended first, so the stream is not closed under it.
                if (!outputSizeIsUnlimited && totalCharsDecoded >= outputSizeLimitInChars)
                {
                    if (streamPosition < streamLength)
                        blobStream.EndRead(readResult);
                    break; // limit of characters reached.
                }
            }
            while (streamPosition < streamLength);

            // The continuation marker is written only when output stopped at the limit. A value
            // that ends exactly at the limit therefore also gets it.
            if (!outputSizeIsUnlimited && totalCharsDecoded >= outputSizeLimitInChars)
            {
                WriteBlobPart(LIMIT_CONTINUATION);
            }
        }

        /// <summary>
        /// This method writes to the output at most <paramref name="outputSizeLimitInChars"/> chars that it decodes from
        /// the blob part from the <param name="buffer"/> that contains the complete part of the binary blob data from the stream.
        /// Each byte from the buffer is encoded with 2 chars, e.g. d3 byte is encoded as "d3". If the length of this part (totalCharsDecoded)
        /// plus current read <param name="bytesRead"/> will be greater than the output limit then only <paramref name="outputSizeLimitInChars"/> - totalCharsDecoded)
        /// will be written to the output.
        /// </summary>
        /// <param name="bytesRead">Total bytes read in the current iteration, which forms the entire binary blob data part.</param>
        /// <param name="outputSizeIsUnlimited">Indicates whether the output is limited.</param>
        /// <param name="totalCharsDecoded">Number of chars written to the output in the previous outputs.</param>
        /// <param name="outputSizeLimitInChars">Output limit in number of chars.</param>
        /// <param name="buffer">Buffer containing the entire binary update data part.</param>
        /// <returns>The updated total output number of chars.</returns>
        private ulong OutputBinaryBlobData(int bytesRead, bool outputSizeIsUnlimited, ulong totalCharsDecoded, ulong outputSizeLimitInChars, byte[] buffer)
        {
            int bytesToDecode = bytesRead;
            // The cast through long keeps the sum signed before the comparison with the limit.
            if (!outputSizeIsUnlimited && (ulong)((long)totalCharsDecoded + BINARY_DATA_TO_HEX_CHARS_FACTOR * bytesRead) > outputSizeLimitInChars)
            {
                // If there are less bytes to read then we should read only that many bytes so that the output does not exceed the limit.
                bytesToDecode = (int)((outputSizeLimitInChars - totalCharsDecoded) / BINARY_DATA_TO_HEX_CHARS_FACTOR);
                // A char left over by an odd limit holds no byte, so the limit counts as reached.
                totalCharsDecoded = outputSizeLimitInChars - (ulong)(BINARY_DATA_TO_HEX_CHARS_FACTOR * bytesToDecode);
            }

            totalCharsDecoded += (ulong)(BINARY_DATA_TO_HEX_CHARS_FACTOR * bytesToDecode);
            WriteBlobPart(Utility.ConvertBytesToHexString(buffer, bytesToDecode, false));

            return totalCharsDecoded;
        }

        /// <summary>
        /// This method writes to the output at most <paramref name="outputSizeLimitInChars"/> chars that it decodes from
        /// the blob part from the <paramref name="buffer"/> that contains the complete part of the blob data from the stream.
        /// The <paramref name="decoder"/> will be used for decoding the values. If the length of this part (totalCharsDecoded)
        /// plus current read <param name="bytesRead"/> will be greater than the output limit then only <paramref name="outputSizeLimitInChars"/> - totalCharsDecoded)
        /// will be written to the output.
        /// </summary>
        /// <param name="bytesRead">Total bytes read in the current iteration, which forms the entire binary blob data part.</param>
        /// <param name="outputSizeIsUnlimited">Indicates whether the output is limited.</param>
        /// <param name="totalCharsDecoded">Number of chars written to the output in the previous outputs.</param>
        /// <param name="outputSizeLimitInChars">Output limit in number of chars.</param>
        /// <param name="buffer">Buffer containing the entire binary update data part.</param>
        /// <param name="decoder">The decoder that understands data from the binary stream</param>
        /// <returns>The updated total output number of chars.</returns>
        private ulong OutputTextBlobData(int bytesRead, bool outputSizeIsUnlimited, ulong totalCharsDecoded, ulong outputSizeLimitInChars, byte[] buffer, Decoder decoder)
        {
            // Decode the second-to-last array which contains read bytes into the character buffer and write the resulting string to the output stream.
            int charsDecoded = decoder.GetChars(buffer, 0, bytesRead, m_decodingBuffer, 0, false);

            // It is possible to easily exceeded the output limit with multi-byte character set and the limit will have to be enforced so that
            // the output will not hit memory constraints. Forced character limit also makes the result difficult to viewing.
            // Why check conversion and total char limit? Because it is possible to be able to write a char but not the entire string.
            if (!outputSizeIsUnlimited && (ulong)((long)totalCharsDecoded + charsDecoded) > outputSizeLimitInChars)
            {
                // This cuts at a char count, not at a character boundary. Example: limit 97, 95
                // written and 10 decoded keeps only 2 chars.
                charsDecoded = (int)(outputSizeLimitInChars - totalCharsDecoded);
            }

            totalCharsDecoded += (ulong)charsDecoded;
            WriteBlobPart(new string(m_decodingBuffer, 0, charsDecoded));

            return totalCharsDecoded;
        }

        /// <summary>
        /// The XML is written node by node through the reader. Any exception is logged and
        /// swallowed, so the prefix and suffix around the value are still written.
        /// </summary>
        private void WriteXmlBlob(Field xmlBlob)
        {
            // Try reading the XML value and output as text of such reading fails reading it as XML.
            try
            {
                using (BinaryStream stream = xmlBlob.GetBinaryStream())
                {
                    SqlXml sqlXml = new SqlXml(stream);
                    XmlReader unlimitedReader = sqlXml.CreateReader(); // unlimited
                    // ReadOuterXml moves the reader past the element it returns, so the next node
                    // is read only after any other node, whose text is written escaped.
                    unlimitedReader.Read();
                    while (!unlimitedReader.EOF)
                    {
                        string part;
                        if (unlimitedReader.NodeType == XmlNodeType.Element)
                        {
                            part = unlimitedReader.ReadOuterXml();
                        }
                        else
                        {
                            part = System.Security.SecurityElement.Escape(unlimitedReader.Value);
                            unlimitedReader.Read();
                        }

                        if (!string.IsNullOrEmpty(part))
                        {
                            WriteBlobPart(part);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed output of XML value: {0}", e.Message);
            }
        }

        #region Writer Interface
        public abstract void WriteLineRaw(string value);
        public abstract void WriteRaw(string value);
		#endregion

        /// <summary>
        /// Default formatting uses invariant culture for numbers. Derived formats override single
        /// members to add quoting, escaping or a size limit.
        /// </summary>
        public class Formatter :
            IFormatterToRaw<string>,
            IFormatterToRaw<Int64>, IFormatterToRaw<UInt64>,
            IFormatterToRaw<Int32>, IFormatterToRaw<UInt32>,
            IFormatterToRaw<Int16>, IFormatterToRaw<UInt16>,
            IFormatterToRaw<Byte>, IFormatterToRaw<Boolean>,
            IFormatterToRaw<DmlOperationType>, IFormatterToRaw<TransactionState>,
            IFormatterToRaw<DateTime>, IFormatterToRaw<TimeSpan>,
            IFormatterToRaw<Double>
        {
            public virtual string RawNotAvailable { get { return "N/A"; } }
            public virtual string RawNull { get { return "NULL"; } }
            /// <summary>
            /// 0 means unlimited. A derived formatter that returns a positive value turns on
            /// truncation of large values.
            /// </summary>
            public virtual UInt64 ValueSizeOutputLimit { get { return 0; } }
            /// <summary>
            /// Large value parts use plain string formatting unless a derived formatter changes it,
            /// for example to escape each part.
            /// </summary>
            public virtual string FormatBlobPartToRaw(string value) { return FormatToRaw(value); }
            public virtual string FormatToRaw(Boolean value) { return FormatToRaw(ExportVisitorHelpers.BoolToBit(value)); }
            public virtual string FormatToRaw(Byte value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(DateTime value) { return FormatToRaw(ExportVisitorHelpers.DateToString(value)); }
            public virtual string FormatToRaw(DmlOperationType value) { return FormatToRaw(ExportVisitorHelpers.GetOperationTypeName(value)); }
            public virtual string FormatToRaw(Double value) { return FormatToRaw(ExportVisitorHelpers.DoubleToString(value)); }
            public virtual string FormatToRaw(Int32 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(Int64 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(Int16 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            /// <summary>
            /// A null string is written as the null text, never as empty output.
            /// </summary>
            public virtual string FormatToRaw(string value) { return value == null ? RawNull : value; }
            /// <summary>
            /// A duration is written as its total seconds, formatted as a Double.
            /// </summary>
            public virtual string FormatToRaw(TimeSpan value) { return FormatToRaw(value.TotalSeconds); }
            public virtual string FormatToRaw(TransactionState value) { return FormatToRaw(ExportVisitorHelpers.GetTransactionStateName(value)); }
            public virtual string FormatToRaw(UInt32 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(UInt64 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(UInt16 value) { return FormatToRaw(value.ToString(CultureInfo.InvariantCulture)); }
            public virtual string FormatToRaw(object value) { return value == null ? RawNull : FormatToRaw(value.ToString()); }
            /// <summary>
            /// An absent nullable writes RawNotAvailable, not RawNull. This keeps "not available"
            /// apart from a database NULL.
            /// </summary>
            public string FormatToRaw<T>(Nullable<T> value) where T : struct
            {
                if (!value.HasValue)
                    return RawNotAvailable;

                // If this formatter implements the typed interface for T, the typed overload is
                // used. Otherwise the value falls back to ToString through the object overload.
                IFormatterToRaw<T> typedFormatter = this as IFormatterToRaw<T>;
                
                if (typedFormatter != null) 
                    return typedFormatter.FormatToRaw(value.Value);
                
                return FormatToRaw((object)value.Value);
            }
            
            public virtual string FormatToRaw(Field value) 
            {
                if (value == null || value.IsNull)
                    return RawNull;

                // Non-large values are written through the field's own text form.
                return FormatToRaw(value.ToString());
            }

            public virtual string GetRawBlobPrefix(DatabaseFieldType type, int xtype) { return string.Empty; }
            public virtual string GetRawBlobSuffix(IColumn column) { return string.Empty; }
        }
        public interface IFormatterToRaw<T>
        {
            string FormatToRaw(T value);
        }
    }
}
