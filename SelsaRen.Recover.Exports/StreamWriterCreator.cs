/*
 * Creates a StreamWriter for a path, except that a file part exactly "nul" or "con"
 * (case-sensitive) gives a writer over Stream.Null that discards everything.
 */
using System.IO;
using System.Text;

namespace SelsaRen.Recover.Exports
{
    internal static class StreamWriterCreator
    {
        public static StreamWriter Create(string path, bool append, Encoding encoding)
        {
            if (Path.GetFileName(path) == "nul"
                || Path.GetFileName(path) == "con")
            {
                return new StreamWriter(Stream.Null, encoding);
            }

            return new StreamWriter(path, append, encoding);
        }
    }
}
