namespace SelsaRen.Engine.Communication.EngineServerService
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="ReadFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ReadFileRequest
    {
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=0)]
        public uint sqlProcessId;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=1)]
        public short dbId;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=2)]
        public short fileId;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=3)]
        public string fileName;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=4)]
        public ulong offset;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=5)]
        public uint length;
        
        public ReadFileRequest()
        {
        }
        
        public ReadFileRequest(uint sqlProcessId, short dbId, short fileId, string fileName, ulong offset, uint length)
        {
            this.sqlProcessId = sqlProcessId;
            this.dbId = dbId;
            this.fileId = fileId;
            this.fileName = fileName;
            this.offset = offset;
            this.length = length;
        }
    }
}
