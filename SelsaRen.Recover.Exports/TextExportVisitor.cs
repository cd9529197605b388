/*
 * Holds the single TextWriter an export writes to and sends every write through a
 * TextWriterAdapter that carries the subclass's formatter. SetTextWriterAndFormatter must run
 * before any write helper, because the helpers use the adapter directly. It throws if a writer is
 * already set, while Close flushes, closes and clears the writer so that a new one can be set
 * later. The Raw helpers pass text straight through, and the others use the adapter's formatting
 * path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using SelsaRen.Engine;
using SelsaRen.Log;

namespace SelsaRen.Recover.Exports
{
    public abstract class TextExportVisitor : ExportVisitor
    {
        private TextWriter m_writer;
        private TextWriterAdapter m_writerAdapter;

        protected TextExportVisitor(string fileName, bool isServerUnderEvaluation, string productName)
            : base(isServerUnderEvaluation, productName)
        {
            FileName = fileName;
        }

        protected string FileName { get; private set; }

        /// <summary>
        /// Does nothing when no writer is set, so calling it a second time is harmless.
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

        protected void FlushStreamWriter()
        {
            if (m_writer != null)
            {
                m_writer.Flush();
            }
        }

        protected void SetTextWriterAndFormatter(TextWriter writer, WriterAdapter.Formatter formatter)
        {
            // Replacing a live writer would leave the old one unflushed and unclosed, so a second
            // set is refused until Close clears it.
            if (m_writer != null)
            {
                throw new InvalidOperationException("Writer is already initialized.");
            }

            m_writerAdapter = new TextWriterAdapter(writer, formatter);
            m_writer = writer;
        }

        protected void Write(string value)
        {
            m_writerAdapter.Write(value);
        }

        protected void Write(Field value)
        {
            m_writerAdapter.Write(value);
        }

        protected void WriteEmptyLine()
        {
            WriteLine(string.Empty);
        }

        protected virtual void WriteEmptyLineRaw()
        {
            m_writerAdapter.WriteLineRaw(string.Empty);
        }

        /// <summary>
        /// The arguments are formatted with the current culture, so numbers and dates follow the
        /// machine's locale.
        /// </summary>
        protected void WriteFormat(string format, params object[] args)
        {
            m_writerAdapter.Write(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        protected void WriteFormatRaw(string format, params object[] args)
        {
            m_writerAdapter.WriteRaw(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        protected void WriteLine(string line)
        {
            m_writerAdapter.WriteLine(line);
        }

        protected void WriteLineFormat(string format, params object[] args)
        {
            WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        protected void WriteLineFormatRaw(string format, params object[] args)
        {
            m_writerAdapter.WriteLineRaw(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        protected void WriteLineRaw(string value)
        {
            m_writerAdapter.WriteLineRaw(value);
        }

        protected void WriteRaw(string value)
        {
            m_writerAdapter.WriteRaw(value);
        }
    }
}
