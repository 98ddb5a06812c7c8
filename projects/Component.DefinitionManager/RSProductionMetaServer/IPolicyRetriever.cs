namespace Component.DefinitionManager.RSProductionMetaServer {
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System;
    using System.IO;
    using Component.DefinitionManager.RSProductionMetaServer;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RSProductionMetaServer.IPolicyRetriever")]
    public interface IPolicyRetriever {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
        System.IO.Stream GetSilverlightPolicy();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetSilverlightPolicyAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
        System.IO.Stream GetFlashPolicy();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetFlashPolicyAsync();
    }
}
