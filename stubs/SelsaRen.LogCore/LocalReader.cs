// Stand-in for the engine's LocalReader: on Windows it reads a database file through a handle
// duplicated from SQL Server's process; here it reads the named file directly.
using System;
using System.IO;

namespace SelsaRen.Engine
{
    public class LocalReader
    {
        private readonly string m_fileName;
        private FileStream m_stream;

        public LocalReader(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            m_fileName = fileName;
        }

        public bool OpenFile()
        {
            if (m_stream == null)
                m_stream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            return true;
        }

        public bool ReadFile(ulong offset, uint length, out byte[] buffer, out uint readBytes)
        {
            OpenFile();
            buffer = new byte[length];
            m_stream.Position = (long)offset;
            int total = 0, read;
            while (total < length && (read = m_stream.Read(buffer, total, (int)length - total)) > 0)
                total += read;
            readBytes = (uint)total;
            if (total < length)
                Array.Resize(ref buffer, total);
            return true;
        }

        public void CloseFile()
        {
            m_stream?.Dispose();
            m_stream = null;
        }
    }
}
