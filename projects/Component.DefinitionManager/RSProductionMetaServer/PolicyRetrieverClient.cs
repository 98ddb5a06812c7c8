namespace Component.DefinitionManager.RSProductionMetaServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class PolicyRetrieverClient : System.ServiceModel.ClientBase<IPolicyRetriever>, IPolicyRetriever {
        public PolicyRetrieverClient() {
        }

        public PolicyRetrieverClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public PolicyRetrieverClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public PolicyRetrieverClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public PolicyRetrieverClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public System.IO.Stream GetSilverlightPolicy() {
            return base.Channel.GetSilverlightPolicy();
        }

        public System.Threading.Tasks.Task<System.IO.Stream> GetSilverlightPolicyAsync() {
            return base.Channel.GetSilverlightPolicyAsync();
        }

        public System.IO.Stream GetFlashPolicy() {
            return base.Channel.GetFlashPolicy();
        }

        public System.Threading.Tasks.Task<System.IO.Stream> GetFlashPolicyAsync() {
            return base.Channel.GetFlashPolicyAsync();
        }
    }
}
