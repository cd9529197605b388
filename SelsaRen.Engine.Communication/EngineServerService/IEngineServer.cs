namespace SelsaRen.Engine.Communication.EngineServerService
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;
    using System;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="EngineServerService.IEngineServer")]
    public interface IEngineServer
    {
        /// <summary>
        /// Call this method to check is service available
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/Ping", ReplyAction="http://tempuri.org/IEngineServer/PingResponse")]
        void Ping();

        /// <summary>
        /// Call this method to check is service available
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/Ping", ReplyAction="http://tempuri.org/IEngineServer/PingResponse")]
        System.Threading.Tasks.Task PingAsync();

        /// <summary>
        /// Call this method to open file for reading on server
        /// </summary>
        /// <param name="sqlProcessId">Associate reader with SQL Server process</param>
        /// <param name="dbId">Set the database that involves file</param>
        /// <param name="fileId">Set the file ID of database</param>
        /// <param name="fileName">File name</param>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/OpenFile", ReplyAction="http://tempuri.org/IEngineServer/OpenFileResponse")]
        bool OpenFile(uint sqlProcessId, short dbId, short fileId, string fileName);

        /// <summary>
        /// Call this method to open file for reading on server
        /// </summary>
        /// <param name="sqlProcessId">Associate reader with SQL Server process</param>
        /// <param name="dbId">Set the database that involves file</param>
        /// <param name="fileId">Set the file ID of database</param>
        /// <param name="fileName">File name</param>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/OpenFile", ReplyAction="http://tempuri.org/IEngineServer/OpenFileResponse")]
        System.Threading.Tasks.Task<bool> OpenFileAsync(uint sqlProcessId, short dbId, short fileId, string fileName);

        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ReadFile", ReplyAction="http://tempuri.org/IEngineServer/ReadFileResponse")]
        ReadFileResponse ReadFile(ReadFileRequest request);

        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ReadFile", ReplyAction="http://tempuri.org/IEngineServer/ReadFileResponse")]
        System.Threading.Tasks.Task<ReadFileResponse> ReadFileAsync(ReadFileRequest request);

        /// <summary>
        /// Close database file
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/CloseFile", ReplyAction="http://tempuri.org/IEngineServer/CloseFileResponse")]
        void CloseFile(uint sqlProcessId, short dbId, short fileId, string fileName);

        /// <summary>
        /// Close database file
        /// </summary>
        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/CloseFile", ReplyAction="http://tempuri.org/IEngineServer/CloseFileResponse")]
        System.Threading.Tasks.Task CloseFileAsync(uint sqlProcessId, short dbId, short fileId, string fileName);

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ExitEngine", ReplyAction="http://tempuri.org/IEngineServer/ExitEngineResponse")]
        void ExitEngine();

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ExitEngine", ReplyAction="http://tempuri.org/IEngineServer/ExitEngineResponse")]
        System.Threading.Tasks.Task ExitEngineAsync();

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ActivationRead", ReplyAction="http://tempuri.org/IEngineServer/ActivationReadResponse")]
        byte[] ActivationRead(SelsaRen.Activation.SelsaRenProducts productId, string instanceName);

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ActivationRead", ReplyAction="http://tempuri.org/IEngineServer/ActivationReadResponse")]
        System.Threading.Tasks.Task<byte[]> ActivationReadAsync(SelsaRen.Activation.SelsaRenProducts productId, string instanceName);

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ActivationWrite", ReplyAction="http://tempuri.org/IEngineServer/ActivationWriteResponse")]
        bool ActivationWrite(SelsaRen.Activation.SelsaRenProducts productId, string instanceName, string data);

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ActivationWrite", ReplyAction="http://tempuri.org/IEngineServer/ActivationWriteResponse")]
        System.Threading.Tasks.Task<bool> ActivationWriteAsync(SelsaRen.Activation.SelsaRenProducts productId, string instanceName, string data);

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ServiceVersion", ReplyAction="http://tempuri.org/IEngineServer/ServiceVersionResponse")]
        string ServiceVersion();

        [OperationContractAttribute(Action="http://tempuri.org/IEngineServer/ServiceVersion", ReplyAction="http://tempuri.org/IEngineServer/ServiceVersionResponse")]
        System.Threading.Tasks.Task<string> ServiceVersionAsync();
    }

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EngineServerClient : System.ServiceModel.ClientBase<SelsaRen.Engine.Communication.EngineServerService.IEngineServer>, SelsaRen.Engine.Communication.EngineServerService.IEngineServer
    {
        
        public EngineServerClient()
        {
        }
        
        public EngineServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public EngineServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public EngineServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public EngineServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        /// <summary>
        /// Call this method to check is service available
        /// </summary>
        public void Ping()
        {
            base.Channel.Ping();
        }
        
        /// <summary>
        /// Call this method to check is service available
        /// </summary>
        public System.Threading.Tasks.Task PingAsync()
        {
            return base.Channel.PingAsync();
        }
        
        /// <summary>
        /// Call this method to open file for reading on server
        /// </summary>
        /// <param name="sqlProcessId">Associate reader with SQL Server process</param>
        /// <param name="dbId">Set the database that involves file</param>
        /// <param name="fileId">Set the file ID of database</param>
        /// <param name="fileName">File name</param>
        public bool OpenFile(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            return base.Channel.OpenFile(sqlProcessId, dbId, fileId, fileName);
        }
        
        /// <summary>
        /// Call this method to open file for reading on server
        /// </summary>
        /// <param name="sqlProcessId">Associate reader with SQL Server process</param>
        /// <param name="dbId">Set the database that involves file</param>
        /// <param name="fileId">Set the file ID of database</param>
        /// <param name="fileName">File name</param>
        public System.Threading.Tasks.Task<bool> OpenFileAsync(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            return base.Channel.OpenFileAsync(sqlProcessId, dbId, fileId, fileName);
        }
        
        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        SelsaRen.Engine.Communication.EngineServerService.ReadFileResponse SelsaRen.Engine.Communication.EngineServerService.IEngineServer.ReadFile(SelsaRen.Engine.Communication.EngineServerService.ReadFileRequest request)
        {
            return base.Channel.ReadFile(request);
        }
        
        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        public bool ReadFile(uint sqlProcessId, short dbId, short fileId, string fileName, ulong offset, uint length, out byte[] buffer, out uint readBytes)
        {
            SelsaRen.Engine.Communication.EngineServerService.ReadFileRequest inValue = new SelsaRen.Engine.Communication.EngineServerService.ReadFileRequest();
            inValue.sqlProcessId = sqlProcessId;
            inValue.dbId = dbId;
            inValue.fileId = fileId;
            inValue.fileName = fileName;
            inValue.offset = offset;
            inValue.length = length;
            SelsaRen.Engine.Communication.EngineServerService.ReadFileResponse retVal = ((SelsaRen.Engine.Communication.EngineServerService.IEngineServer)(this)).ReadFile(inValue);
            buffer = retVal.buffer;
            readBytes = retVal.readBytes;
            return retVal.ReadFileResult;
        }
        
        /// <summary>
        /// Call this method to read a chunk of file
        /// </summary>
        public System.Threading.Tasks.Task<SelsaRen.Engine.Communication.EngineServerService.ReadFileResponse> ReadFileAsync(SelsaRen.Engine.Communication.EngineServerService.ReadFileRequest request)
        {
            return base.Channel.ReadFileAsync(request);
        }
        
        /// <summary>
        /// Close database file
        /// </summary>
        public void CloseFile(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            base.Channel.CloseFile(sqlProcessId, dbId, fileId, fileName);
        }
        
        /// <summary>
        /// Close database file
        /// </summary>
        public System.Threading.Tasks.Task CloseFileAsync(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            return base.Channel.CloseFileAsync(sqlProcessId, dbId, fileId, fileName);
        }
        
        public void ExitEngine()
        {
            base.Channel.ExitEngine();
        }
        
        public System.Threading.Tasks.Task ExitEngineAsync()
        {
            return base.Channel.ExitEngineAsync();
        }
        
        public byte[] ActivationRead(SelsaRen.Activation.SelsaRenProducts productId, string instanceName)
        {
            return base.Channel.ActivationRead(productId, instanceName);
        }
        
        public System.Threading.Tasks.Task<byte[]> ActivationReadAsync(SelsaRen.Activation.SelsaRenProducts productId, string instanceName)
        {
            return base.Channel.ActivationReadAsync(productId, instanceName);
        }
        
        public bool ActivationWrite(SelsaRen.Activation.SelsaRenProducts productId, string instanceName, string data)
        {
            return base.Channel.ActivationWrite(productId, instanceName, data);
        }
        
        public System.Threading.Tasks.Task<bool> ActivationWriteAsync(SelsaRen.Activation.SelsaRenProducts productId, string instanceName, string data)
        {
            return base.Channel.ActivationWriteAsync(productId, instanceName, data);
        }
        
        public string ServiceVersion()
        {
            return base.Channel.ServiceVersion();
        }
        
        public System.Threading.Tasks.Task<string> ServiceVersionAsync()
        {
            return base.Channel.ServiceVersionAsync();
        }
    }
}
