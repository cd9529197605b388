namespace SelsaRen.Engine.Communication
{
    using SelsaRen.Activation;
    using System;
    using System.IO;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [ServiceContract()]
    public interface IEngineServer
    {
        /// <summary>
        /// Call this method to check is service available
        /// </summary>
        [OperationContract()]
        void Ping();

        /// <summary>
        /// Call this method to open file for reading on server
        /// </summary>
        /// <param name="sqlProcessId">Associate reader with SQL Server process</param>
        /// <param name="dbId">Set the database that involves file</param>
        /// <param name="fileId">Set the file ID of database</param>
        /// <param name="fileName">File name</param>
        [OperationContract()]
        bool OpenFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName);

        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        [OperationContract()]
        bool ReadFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName, UInt64 offset, UInt32 length, out Byte[] buffer, out UInt32 readBytes);

        /// <summary>
        /// Close database file
        /// </summary>
        [OperationContract()]
        void CloseFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName);

        /// <summary>
        /// This is not marked one-way, so the caller waits for a reply.
        /// </summary>
        [OperationContract()]
        void ExitEngine();

        /// <summary>
        /// Reads return bytes, but ActivationWrite takes a string, so the two calls are not
        /// symmetric.
        /// </summary>
        [OperationContract()]
        byte[] ActivationRead(SelsaRenProducts productId, string instanceName);

        [OperationContract()]
        bool ActivationWrite(SelsaRenProducts productId, string instanceName, string data);

        /// <summary>
        /// The reply element is nullable, so callers may receive null.
        /// </summary>
        [OperationContract()]
        string ServiceVersion();
    }
}
