namespace SyncClientWCF.RSProductionServer {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSilverlightPolicy", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetSilverlightPolicyRequest {
        
        public GetSilverlightPolicyRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSilverlightPolicyResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetSilverlightPolicyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream GetSilverlightPolicyResult;
        
        public GetSilverlightPolicyResponse() {
        }
        
        public GetSilverlightPolicyResponse(System.IO.Stream GetSilverlightPolicyResult) {
            this.GetSilverlightPolicyResult = GetSilverlightPolicyResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFlashPolicy", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetFlashPolicyRequest {
        
        public GetFlashPolicyRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFlashPolicyResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetFlashPolicyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.IO.Stream GetFlashPolicyResult;
        
        public GetFlashPolicyResponse() {
        }
        
        public GetFlashPolicyResponse(System.IO.Stream GetFlashPolicyResult) {
            this.GetFlashPolicyResult = GetFlashPolicyResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetSilverlightPolicyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetSilverlightPolicyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GetFlashPolicyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetFlashPolicyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SyncClientWCF.RSProductionServer.GetFlashPolicyResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SyncClientWCF.RSProductionServer.GetFlashPolicyResponse)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PolicyRetrieverClient : System.ServiceModel.ClientBase<SyncClientWCF.RSProductionServer.IPolicyRetriever>, SyncClientWCF.RSProductionServer.IPolicyRetriever {
        
        private BeginOperationDelegate onBeginGetSilverlightPolicyDelegate;
        
        private EndOperationDelegate onEndGetSilverlightPolicyDelegate;
        
        private System.Threading.SendOrPostCallback onGetSilverlightPolicyCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetFlashPolicyDelegate;
        
        private EndOperationDelegate onEndGetFlashPolicyDelegate;
        
        private System.Threading.SendOrPostCallback onGetFlashPolicyCompletedDelegate;
        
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
        
        public event System.EventHandler<GetSilverlightPolicyCompletedEventArgs> GetSilverlightPolicyCompleted;
        
        public event System.EventHandler<GetFlashPolicyCompletedEventArgs> GetFlashPolicyCompleted;
        
        public SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse GetSilverlightPolicy(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request) {
            return base.Channel.GetSilverlightPolicy(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetSilverlightPolicy(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetSilverlightPolicy(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse EndGetSilverlightPolicy(System.IAsyncResult result) {
            return base.Channel.EndGetSilverlightPolicy(result);
        }
        
        private System.IAsyncResult OnBeginGetSilverlightPolicy(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request = ((SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest)(inValues[0]));
            return this.BeginGetSilverlightPolicy(request, callback, asyncState);
        }
        
        private object[] OnEndGetSilverlightPolicy(System.IAsyncResult result) {
            SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse retVal = this.EndGetSilverlightPolicy(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetSilverlightPolicyCompleted(object state) {
            if ((this.GetSilverlightPolicyCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetSilverlightPolicyCompleted(this, new GetSilverlightPolicyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetSilverlightPolicyAsync(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request) {
            this.GetSilverlightPolicyAsync(request, null);
        }
        
        public void GetSilverlightPolicyAsync(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request, object userState) {
            if ((this.onBeginGetSilverlightPolicyDelegate == null)) {
                this.onBeginGetSilverlightPolicyDelegate = new BeginOperationDelegate(this.OnBeginGetSilverlightPolicy);
            }
            if ((this.onEndGetSilverlightPolicyDelegate == null)) {
                this.onEndGetSilverlightPolicyDelegate = new EndOperationDelegate(this.OnEndGetSilverlightPolicy);
            }
            if ((this.onGetSilverlightPolicyCompletedDelegate == null)) {
                this.onGetSilverlightPolicyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetSilverlightPolicyCompleted);
            }
            base.InvokeAsync(this.onBeginGetSilverlightPolicyDelegate, new object[] {
                        request}, this.onEndGetSilverlightPolicyDelegate, this.onGetSilverlightPolicyCompletedDelegate, userState);
        }
        
        public SyncClientWCF.RSProductionServer.GetFlashPolicyResponse GetFlashPolicy(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request) {
            return base.Channel.GetFlashPolicy(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetFlashPolicy(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetFlashPolicy(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.RSProductionServer.GetFlashPolicyResponse EndGetFlashPolicy(System.IAsyncResult result) {
            return base.Channel.EndGetFlashPolicy(result);
        }
        
        private System.IAsyncResult OnBeginGetFlashPolicy(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request = ((SyncClientWCF.RSProductionServer.GetFlashPolicyRequest)(inValues[0]));
            return this.BeginGetFlashPolicy(request, callback, asyncState);
        }
        
        private object[] OnEndGetFlashPolicy(System.IAsyncResult result) {
            SyncClientWCF.RSProductionServer.GetFlashPolicyResponse retVal = this.EndGetFlashPolicy(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetFlashPolicyCompleted(object state) {
            if ((this.GetFlashPolicyCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetFlashPolicyCompleted(this, new GetFlashPolicyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetFlashPolicyAsync(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request) {
            this.GetFlashPolicyAsync(request, null);
        }
        
        public void GetFlashPolicyAsync(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request, object userState) {
            if ((this.onBeginGetFlashPolicyDelegate == null)) {
                this.onBeginGetFlashPolicyDelegate = new BeginOperationDelegate(this.OnBeginGetFlashPolicy);
            }
            if ((this.onEndGetFlashPolicyDelegate == null)) {
                this.onEndGetFlashPolicyDelegate = new EndOperationDelegate(this.OnEndGetFlashPolicy);
            }
            if ((this.onGetFlashPolicyCompletedDelegate == null)) {
                this.onGetFlashPolicyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetFlashPolicyCompleted);
            }
            base.InvokeAsync(this.onBeginGetFlashPolicyDelegate, new object[] {
                        request}, this.onEndGetFlashPolicyDelegate, this.onGetFlashPolicyCompletedDelegate, userState);
        }
    }
}
