/*
 * Sends the adapter's raw text and raw lines into a caller-owned StringBuilder, so the formatted
 * output can be collected in memory instead of a file.
 */
using System.Text;

namespace SelsaRen.Recover.Exports
{
    public sealed class StringBuilderWriterAdapter : WriterAdapter
    {
        private StringBuilder m_builder;
        public StringBuilderWriterAdapter(StringBuilder adaptedBuilder, Formatter formatter)
            : base(formatter)
        {
            m_builder = adaptedBuilder;
        }

        public override void WriteLineRaw(string value)
        {
            // AppendLine ends each line with Environment.NewLine.
            m_builder.AppendLine(value);
        }

        public override void WriteRaw(string value)
        {
            m_builder.Append(value);
        }
    }
}
