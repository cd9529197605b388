/*
 * Hosts the agent's WCF operations and defines the binding and address that its clients must use.
 * Each operation passes its arguments to the matching event and returns what the subscriber
 * returns. With no subscriber, an operation returns false, an empty array or nothing.
 * InstanceContextMode.Single makes one EngineServer object serve all calls, so handlers attached
 * to it see every client. GetTcpBinding and GetUri are static, so the host and EngineController
 * build identical endpoints.
 */
namespace SelsaRen.Engine.Communication
{
    using SelsaRen.Activation;
    using System;
    using System.ServiceModel;

    public delegate bool FileEventHandler(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName);
    public delegate void CloseFileEventHandler(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName);
    /// <summary>
    /// The handler fills buffer and readBytes, and its bool result says whether the read succeeded.
    /// </summary>
    public delegate bool ReadFileEventHandler(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName, UInt64 offset, UInt32 length, out Byte[] buffer, out UInt32 readBytes);
    public delegate byte[] ActivationReadEventHandler(SelsaRenProducts productId, string instanceName);
    public delegate bool ActivationWriteEventHandler(SelsaRenProducts productId, string instanceName, string data);

    /// <summary>
    /// The agent's service: each operation is handed to the event the agent subscribes to.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EngineServer : IEngineServer
    {
        /// <summary>
        /// Both host and client get the port through GetUri, so changing it moves both.
        /// </summary>
        private const int PORT = 8765;
        private const string PATH = "SelsaRenEngine";
        /// <summary>
        /// 64 × 1024 × 1024 = 67,108,864 bytes is the limit for one message, and so for one
        /// ReadFile buffer plus its envelope.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 64 * 1024 * 1024;

        public event Action OnPing;
        public event Action OnExitEngine;
        public event FileEventHandler OnOpenFile;
        public event CloseFileEventHandler OnCloseFile;
        public event ReadFileEventHandler OnReadFile;
        public event ActivationReadEventHandler OnActivationRead;
        public event ActivationWriteEventHandler OnActivationWrite;

        /// <summary>
        /// Shared by the agent and its clients; the quotas let a ReadFile chunk through.
        /// </summary>
        public static NetTcpBinding GetTcpBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = MAX_MESSAGE_SIZE;
            // Under buffered transfer, which NetTcpBinding uses by default, MaxBufferSize has to
            // equal MaxReceivedMessageSize.
            binding.MaxBufferSize = MAX_MESSAGE_SIZE;
            // The reader quotas limit arrays and strings inside a message; left at their defaults,
            // a large buffer would fail to deserialize even under the message limit.
            binding.ReaderQuotas.MaxArrayLength = MAX_MESSAGE_SIZE;
            binding.ReaderQuotas.MaxStringContentLength = MAX_MESSAGE_SIZE;
            return binding;
        }

        public static string GetUri(string machineName)
        {
            return string.Format("net.tcp://{0}:{1}/{2}", machineName, PORT, PATH);
        }

        public void Ping()
        {
            OnPing?.Invoke();
        }

        public bool OpenFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName)
        {
            // Checking for null first makes an operation with no handler return false instead of
            // throwing. With several handlers, the result is the last one's.
            return OnOpenFile != null && OnOpenFile(sqlProcessId, dbId, fileId, fileName);
        }

        public bool ReadFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName, UInt64 offset, UInt32 length, out Byte[] buffer, out UInt32 readBytes)
        {
            // Out parameters must be assigned on every path, so they are cleared before the
            // handler, which may be absent, runs.
            buffer = null;
            readBytes = 0;
            return OnReadFile != null && OnReadFile(sqlProcessId, dbId, fileId, fileName, offset, length, out buffer, out readBytes);
        }

        public void CloseFile(UInt32 sqlProcessId, Int16 dbId, Int16 fileId, String fileName)
        {
            OnCloseFile?.Invoke(sqlProcessId, dbId, fileId, fileName);
        }

        public void ExitEngine()
        {
            OnExitEngine?.Invoke();
        }

        public byte[] ActivationRead(SelsaRenProducts productId, string instanceName)
        {
            // With no handler, or a handler that returns null, the caller gets an empty array
            // rather than null.
            return OnActivationRead?.Invoke(productId, instanceName) ?? new byte[0];
        }

        public bool ActivationWrite(SelsaRenProducts productId, string instanceName, string data)
        {
            return OnActivationWrite != null && OnActivationWrite(productId, instanceName, data);
        }

        public string ServiceVersion()
        {
            // EngineController.UpdateNeeded compares this string with its own assembly version.
            return typeof(EngineServer).Assembly.GetName().Version.ToString();
        }
    }
}
