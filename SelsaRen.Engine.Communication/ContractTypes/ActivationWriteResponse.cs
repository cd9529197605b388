namespace SelsaRen.Engine.Communication.ContractTypes
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("MSBuild", "15.9.21+g9802d43bc3")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/", IsNullable=false)]
    public class ActivationWriteResponse {
        
        private bool activationWriteResultField;
        
        private bool activationWriteResultFieldSpecified;
        
        public bool ActivationWriteResult {
            get {
                return this.activationWriteResultField;
            }
            set {
                this.activationWriteResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActivationWriteResultSpecified {
            get {
                return this.activationWriteResultFieldSpecified;
            }
            set {
                this.activationWriteResultFieldSpecified = value;
            }
        }
    }
}
