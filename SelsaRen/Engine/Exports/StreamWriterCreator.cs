using System;
using System.IO;
using System.Text;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Creates a StreamWriter for a given path, catching
    /// any IO exceptions that might occur.
    /// </summary>
    /// <remarks>
    /// This class was created so that exceptions caused by specific or
    /// unusual file paths, such as 'nul' in Windows XP, can be handled
    /// centrally.
    /// </remarks>
    internal static class StreamWriterCreator
    {
        /// <summary>
        /// Only the file-name part is compared, and case-sensitively. So dir\nul matches but NUL
        /// does not. A match writes to Stream.Null and discards all output.
        /// </summary>
        public static StreamWriter Create(string path, bool append, Encoding encoding)
        {
            if (Path.GetFileName(path) == "nul" || Path.GetFileName(path) == "con")
            {
                return new StreamWriter(Stream.Null, encoding);
            }
            return new StreamWriter(path, append, encoding);
        }

        public static StreamWriter Create(string path)
        {
            if (Path.GetFileName(path) == "nul" || Path.GetFileName(path) == "con")
            {
                return new StreamWriter(Stream.Null);
            }

            // Only this overload swallows these exceptions and returns a writer that discards
            // output. The other overloads let them propagate.
            try
            {
                return new StreamWriter(path);
            }
            catch (UnauthorizedAccessException) { }
            catch (ArgumentException) { }
            catch (DirectoryNotFoundException) { }
            catch (PathTooLongException) { }
            catch (IOException) { }
            catch (System.Security.SecurityException) { }

            return new StreamWriter(Stream.Null);
        }

        public static StreamWriter Create(string path, bool append)
        {
            if (Path.GetFileName(path) == "nul" || Path.GetFileName(path) == "con")
            {
                return new StreamWriter(Stream.Null);
            }
            return new StreamWriter(path, append);
        }
    }
}
