/*
 * Adapts a TextWriter to WriterAdapter: raw text goes straight to Write and raw lines to
 * WriteLine, and formatting is left to the base adapter and its formatter.
 */
using System.IO;

namespace SelsaRen.Recover.Exports
{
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
            // WriteLine appends the writer's own NewLine string.
            m_writer.WriteLine(value);
        }

        public override void WriteRaw(string value)
        {
            m_writer.Write(value);
        }
    }
}
