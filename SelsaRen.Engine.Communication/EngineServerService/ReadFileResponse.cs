namespace SelsaRen.Engine.Communication.EngineServerService
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="ReadFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ReadFileResponse
    {
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=0)]
        public bool ReadFileResult;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=1)]
        public byte[] buffer;
        
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order=2)]
        public uint readBytes;
        
        public ReadFileResponse()
        {
        }
        
        public ReadFileResponse(bool ReadFileResult, byte[] buffer, uint readBytes)
        {
            this.ReadFileResult = ReadFileResult;
            this.buffer = buffer;
            this.readBytes = readBytes;
        }
    }
}
