using System.Text;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Writes into a caller-owned StringBuilder instead of a file. There is nothing to flush or
    /// close.
    /// </summary>
    public sealed class StringBuilderWriterAdapter : WriterAdapter
    {
        private StringBuilder m_builder;

        public StringBuilderWriterAdapter(StringBuilder adaptedBuilder, Formatter formatter)
            : base(formatter)
        {
            m_builder = adaptedBuilder;
        }

        /// <summary>
        /// Writes raw text as a new line. Raw text is 
        /// written as is, without any processing for the 
        /// defined formatter.
        /// </summary>
        /// <param name="value">The raw text to write</param>
        public override void WriteLineRaw(string value)
        {
            // AppendLine uses Environment.NewLine, the same line ending a TextWriter gives by
            // default.
            m_builder.AppendLine(value);
        }

        /// <summary>
        /// Writes raw text. Raw text is written as is, 
        /// without any processing for the defined formatter.
        /// </summary>
        /// <param name="value">The raw text to write</param>
        public override void WriteRaw(string value)
        {
            m_builder.Append(value);
        }
    }
}
