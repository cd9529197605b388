// Stand-in for the maker's DatabaseStreamWriter: a stream that takes UTF-16 script text and sends
// what it holds to the database as one batch at each Flush; errors go to the error stream.
using System;
using System.IO;
using System.Text;

namespace SelsaRen.Common.Db
{
    public class DatabaseStreamWriter : Stream
    {
        private readonly Database m_database;
        private readonly Stream m_errorStream;
        private readonly MemoryStream m_buffer = new MemoryStream();

        public DatabaseStreamWriter(Database database, Stream errorStream)
        {
            m_database = database;
            m_errorStream = errorStream;
        }

        public bool HasExecutionErrors { get; private set; }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return m_buffer.Length; } }
        public override long Position { get { return m_buffer.Length; } set { throw new NotSupportedException(); } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_buffer.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            string batch = Encoding.Unicode.GetString(m_buffer.GetBuffer(), 0, (int)m_buffer.Length).TrimStart('\uFEFF');
            m_buffer.SetLength(0);
            if (batch.Trim().Length == 0)
                return;
            try
            {
                m_database.ExecuteQuery(batch);
            }
            catch (Exception e)
            {
                HasExecutionErrors = true;
                byte[] error = Encoding.UTF8.GetBytes(string.Format("{0}{1}{2}{1}", e.Message, Environment.NewLine, batch));
                m_errorStream.Write(error, 0, error.Length);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Flush();
            base.Dispose(disposing);
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
