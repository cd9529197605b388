using System;
using System.Globalization;
using System.IO;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Owns the output TextWriter and routes every write through a WriterAdapter and its Formatter.
    /// SetTextWriterAndFormatter must run before any Write method, because m_writerAdapter is null
    /// until then.
    /// </summary>
    public abstract class TextExportVisitor : LogExportVisitor
    {
        #region Fields

        private TextWriter m_writer;
        private TextWriterAdapter m_writerAdapter;

        #endregion

        #region Constructor

        protected TextExportVisitor(
            string fileName,
            bool isServerUnderEvaluation,
            string productName,
            ExportVisitorColumns includedColumns) : base(isServerUnderEvaluation, productName, includedColumns)
        {
            FileName = fileName;
        }

        #endregion

        #region Properties

        protected string FileName { get; private set; }

        #endregion

        #region Methods

        #region Close

        /// <summary>
        /// Safe to call repeatedly. Clearing m_writer also lets SetTextWriterAndFormatter be called
        /// again afterwards.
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

        #endregion

        #region FlushStreamWriter

        /// <summary>
        /// Does nothing before a writer is set or after Close.
        /// </summary>
        protected void FlushStreamWriter()
        {
            if (m_writer != null)
            {
                m_writer.Flush();
            }
        }

        #endregion

        #region SetTextWriterAndFormatter

        /// <summary>
        /// Throws if a writer is already active, so one visitor writes to one target at a time. The
        /// adapter and the writer are replaced together.
        /// </summary>
        protected void SetTextWriterAndFormatter(TextWriter writer, WriterAdapter.Formatter formatter)
        {
            if (m_writer != null)
            {
                throw new InvalidOperationException("Writer is already initialized.");
            }
            m_writerAdapter = new TextWriterAdapter(writer, formatter);
            m_writer = writer;
        }

        #endregion

        #region Write

        /// <summary>
        /// Writes text and applies the temp defined text formatter.
        /// If the text should be formatted for export or reading,
        /// set the formatter property of this visitor to a formatter
        /// that uses the intended formatting standards.
        /// </summary>
        /// <param name="value">The text to write</param>
        protected void Write(string value)
        {
            m_writerAdapter.Write(value);
        }

        /// <summary>
        /// Writes text and applies the default text formatter
        /// for the field if the getter raw data is false.
        /// If the text should be formatted for export or reading,
        /// set the formatter property of this visitor to a formatter
        /// that uses the intended formatting standards.
        /// If the getter raw data is true, the text is written
        /// in raw format.
        /// </summary>
        /// <param name="value">The field to write text for</param>
        protected void Write(Field value)
        {
            m_writerAdapter.Write(value);
        }

        #endregion

        #region WriteEmptyLine

        /// <summary>
        /// Writes an empty line before ending the line by 
        /// writing the environment new new-line string.
        /// </summary>
        protected void WriteEmptyLine()
        {
            WriteLine(string.Empty);
        }

        #endregion

        #region WriteEmptyLineRaw

        /// <summary>
        /// Writes an empty line before ending the line by 
        /// writing the environment new new-line string, without
        /// calling any text formatter to format the line.
        /// </summary>
        protected virtual void WriteEmptyLineRaw()
        {
            m_writerAdapter.WriteLineRaw(string.Empty);
        }

        #endregion

        #region WriteFormat

        /// <summary>
        /// Writes text with string formatting and applies the 
        /// temp defined text formatter. If the text should be 
        /// formatted for export or reading, set the formatter 
        /// property of this visitor to a formatter that uses 
        /// the intended formatting standards.
        /// </summary>
        /// <param name="format">The format of the text to write</param>
        /// <param name="args">the arguments passed to the format</param>
        protected void WriteFormat(string format, params object[] args)
        {
            // The format string and any non-string arguments use the current culture. Values
            // already produced by the formatter are unaffected.
            m_writerAdapter.Write(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        #endregion

        #region WriteFormatRaw

        /// <summary>
        /// Writes text with string formatting without calling
        /// any text formatter to format the text.
        /// </summary>
        /// <param name="format">The format of the text to write</param>
        /// <param name="args">the arguments passed to the format</param>
        protected void WriteFormatRaw(string format, params object[] args)
        {
            // Used for the partial detail statements that are completed by later Write calls on
            // the same line.
            m_writerAdapter.WriteRaw(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        #endregion

        #region WriteLine

        /// <summary>
        /// Writes a line and ends the line by writing
        /// the environment new-line string. Applies the defined
        /// text formatter .
        /// </summary>
        /// <param name="line">The line to write</param>
        protected void WriteLine(string line)
        {
            m_writerAdapter.WriteLine(line);
        }

        #endregion

        #region WriteLineFormat

        /// <summary>
        /// Writes text with string formatting as a new line and 
        /// applies the temp defined text formatter. If the text 
        /// should be formatted for export or reading, set the 
        /// formatter property of this visitor to a formatter that 
        /// uses the intended formatting standards.
        /// </summary>
        /// <param name="format">The format of the text to write</param>
        /// <param name="args">the arguments passed to the format</param>
        protected void WriteLineFormat(string format, params object[] args)
        {
            WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        #endregion

        #region WriteLineFormatRaw

        /// <summary>
        /// Writes text with string formatting as a new line without
        /// calling any text formatter to format the text.
        /// </summary>
        /// <param name="format">The format of the text to write</param>
        /// <param name="args">the arguments passed to the format</param>
        protected void WriteLineFormatRaw(string format, params object[] args)
        {
            // Most statements go through this method; the arguments are expected to be
            // preformatted SQL literals.
            m_writerAdapter.WriteLineRaw(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        #endregion

        #region WriteLineRaw

        /// <summary>
        /// Writes raw text as a new line. Raw text is 
        /// written as is, without any processing for the 
        /// defined formatter.
        /// </summary>
        /// <param name="value">The raw text to write</param>
        protected void WriteLineRaw(string value)
        {
            m_writerAdapter.WriteLineRaw(value);
        }

        #endregion

        #region WriteRaw

        /// <summary>
        /// Writes raw text. Raw text is written as is, 
        /// without any processing for the defined formatter.
        /// </summary>
        /// <param name="value">The raw text to write</param>
        protected void WriteRaw(string value)
        {
            m_writerAdapter.WriteRaw(value);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Does not own the writer; flushing and closing are done by TextExportVisitor.
    /// </summary>
    internal sealed class TextWriterAdapter : WriterAdapter
    {
        private TextWriter m_writer;

        public TextWriterAdapter(TextWriter adaptedWriter, Formatter formatter)
            : base(formatter)
        {
            m_writer = adaptedWriter;
        }

        public override void WriteLineRaw(string value)
        {
            m_writer.WriteLine(value);
        }

        public override void WriteRaw(string value)
        {
            m_writer.Write(value);
        }
    }
}
