/*
 * Adds the GO batch separator to the text export base; it is written as its own raw line, and
 * subclasses may override WriteGo.
 */
namespace SelsaRen.Recover.Exports
{
    public abstract class SqlTextExportVisitor : TextExportVisitor
    {
        private const string GO_STATEMENT = "GO";

        protected SqlTextExportVisitor(string fileName, bool isServerUnderEvaluation, string productName)
            : base(fileName, isServerUnderEvaluation, productName)
        {
        }

        protected virtual void WriteGo()
        {
            WriteLineRaw(GO_STATEMENT);
        }
    }
}
