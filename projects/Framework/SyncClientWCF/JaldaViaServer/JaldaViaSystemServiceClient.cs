namespace SyncClientWCF.JaldaViaServer {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class JaldaViaSystemServiceClient : System.ServiceModel.ClientBase<SyncClientWCF.JaldaViaServer.IJaldaViaSystemService>, SyncClientWCF.JaldaViaServer.IJaldaViaSystemService {
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginAddNewChangeItemDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndAddNewChangeItemDelegate;
        
        private System.Threading.SendOrPostCallback onAddNewChangeItemCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginAddNewChangeItemsDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndAddNewChangeItemsDelegate;
        
        private System.Threading.SendOrPostCallback onAddNewChangeItemsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginAddNewChangeItemsProtoDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndAddNewChangeItemsProtoDelegate;
        
        private System.Threading.SendOrPostCallback onAddNewChangeItemsProtoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginAddNewChangeRecievedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndAddNewChangeRecievedDelegate;
        
        private System.Threading.SendOrPostCallback onAddNewChangeRecievedCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetCurrentSettingsDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetCurrentSettingsDelegate;
        
        private System.Threading.SendOrPostCallback onGetCurrentSettingsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginRegisterClientDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndRegisterClientDelegate;
        
        private System.Threading.SendOrPostCallback onRegisterClientCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginRegisterHubDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndRegisterHubDelegate;
        
        private System.Threading.SendOrPostCallback onRegisterHubCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginClientCheckInDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndClientCheckInDelegate;
        
        private System.Threading.SendOrPostCallback onClientCheckInCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginClientCheckInProtoDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndClientCheckInProtoDelegate;
        
        private System.Threading.SendOrPostCallback onClientCheckInProtoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginResetDataModelDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndResetDataModelDelegate;
        
        private System.Threading.SendOrPostCallback onResetDataModelCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginResetDefinitionModelDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndResetDefinitionModelDelegate;
        
        private System.Threading.SendOrPostCallback onResetDefinitionModelCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetDefinitionsDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetDefinitionsDelegate;
        
        private System.Threading.SendOrPostCallback onGetDefinitionsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginLastEntitySetDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndLastEntitySetDelegate;
        
        private System.Threading.SendOrPostCallback onLastEntitySetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginLastDefinitionSetDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndLastDefinitionSetDelegate;
        
        private System.Threading.SendOrPostCallback onLastDefinitionSetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginResetChangesOnClientDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndResetChangesOnClientDelegate;
        
        private System.Threading.SendOrPostCallback onResetChangesOnClientCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetModelPackageDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetModelPackageDelegate;
        
        private System.Threading.SendOrPostCallback onGetModelPackageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetModelSizeDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetModelSizeDelegate;
        
        private System.Threading.SendOrPostCallback onGetModelSizeCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetVersionDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetVersionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginAuthenticateUserDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndAuthenticateUserDelegate;
        
        private System.Threading.SendOrPostCallback onAuthenticateUserCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetServerTimeDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetServerTimeDelegate;
        
        private System.Threading.SendOrPostCallback onGetServerTimeCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetInstallationNumberDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetInstallationNumberDelegate;
        
        private System.Threading.SendOrPostCallback onGetInstallationNumberCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginDisconnectClientDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndDisconnectClientDelegate;
        
        private System.Threading.SendOrPostCallback onDisconnectClientCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginExecutePythonScriptDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndExecutePythonScriptDelegate;
        
        private System.Threading.SendOrPostCallback onExecutePythonScriptCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetZippedModelPackageDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetZippedModelPackageDelegate;
        
        private System.Threading.SendOrPostCallback onGetZippedModelPackageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetZippedDefinitionsDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetZippedDefinitionsDelegate;
        
        private System.Threading.SendOrPostCallback onGetZippedDefinitionsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate onBeginGetWebInterfaceVersionDelegate;
        
        private System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate onEndGetWebInterfaceVersionDelegate;
        
        private System.Threading.SendOrPostCallback onGetWebInterfaceVersionCompletedDelegate;
        
        public JaldaViaSystemServiceClient() {
        }
        public JaldaViaSystemServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public JaldaViaSystemServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public JaldaViaSystemServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public JaldaViaSystemServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<AddNewChangeItemCompletedEventArgs> AddNewChangeItemCompleted;
        
        public event System.EventHandler<AddNewChangeItemsCompletedEventArgs> AddNewChangeItemsCompleted;
        
        public event System.EventHandler<AddNewChangeItemsProtoCompletedEventArgs> AddNewChangeItemsProtoCompleted;
        
        public event System.EventHandler<AddNewChangeRecievedCompletedEventArgs> AddNewChangeRecievedCompleted;
        
        public event System.EventHandler<GetCurrentSettingsCompletedEventArgs> GetCurrentSettingsCompleted;
        
        public event System.EventHandler<RegisterClientCompletedEventArgs> RegisterClientCompleted;
        
        public event System.EventHandler<RegisterHubCompletedEventArgs> RegisterHubCompleted;
        
        public event System.EventHandler<ClientCheckInCompletedEventArgs> ClientCheckInCompleted;
        
        public event System.EventHandler<ClientCheckInProtoCompletedEventArgs> ClientCheckInProtoCompleted;
        
        public event System.EventHandler<ResetDataModelCompletedEventArgs> ResetDataModelCompleted;
        
        public event System.EventHandler<ResetDefinitionModelCompletedEventArgs> ResetDefinitionModelCompleted;
        
        public event System.EventHandler<GetDefinitionsCompletedEventArgs> GetDefinitionsCompleted;
        
        public event System.EventHandler<LastEntitySetCompletedEventArgs> LastEntitySetCompleted;
        
        public event System.EventHandler<LastDefinitionSetCompletedEventArgs> LastDefinitionSetCompleted;
        
        public event System.EventHandler<ResetChangesOnClientCompletedEventArgs> ResetChangesOnClientCompleted;
        
        public event System.EventHandler<GetModelPackageCompletedEventArgs> GetModelPackageCompleted;
        
        public event System.EventHandler<GetModelSizeCompletedEventArgs> GetModelSizeCompleted;
        
        public event System.EventHandler<GetVersionCompletedEventArgs> GetVersionCompleted;
        
        public event System.EventHandler<AuthenticateUserCompletedEventArgs> AuthenticateUserCompleted;
        
        public event System.EventHandler<GetServerTimeCompletedEventArgs> GetServerTimeCompleted;
        
        public event System.EventHandler<GetInstallationNumberCompletedEventArgs> GetInstallationNumberCompleted;
        
        public event System.EventHandler<DisconnectClientCompletedEventArgs> DisconnectClientCompleted;
        
        public event System.EventHandler<ExecutePythonScriptCompletedEventArgs> ExecutePythonScriptCompleted;
        
        public event System.EventHandler<GetZippedModelPackageCompletedEventArgs> GetZippedModelPackageCompleted;
        
        public event System.EventHandler<GetZippedDefinitionsCompletedEventArgs> GetZippedDefinitionsCompleted;
        
        public event System.EventHandler<GetWebInterfaceVersionCompletedEventArgs> GetWebInterfaceVersionCompleted;
        
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemResponse AddNewChangeItem(SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest request) {
            return base.Channel.AddNewChangeItem(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddNewChangeItem(SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddNewChangeItem(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemResponse EndAddNewChangeItem(System.IAsyncResult result) {
            return base.Channel.EndAddNewChangeItem(result);
        }
        
        private System.IAsyncResult OnBeginAddNewChangeItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest product = ((SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest)(inValues[0]));
            return this.BeginAddNewChangeItem(product, callback, asyncState);
        }
        
        private object[] OnEndAddNewChangeItem(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemResponse retVal = this.EndAddNewChangeItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddNewChangeItemCompleted(object state) {
            if ((this.AddNewChangeItemCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.AddNewChangeItemCompleted(this, new AddNewChangeItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddNewChangeItemAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest request) {
            this.AddNewChangeItemAsync(request, null);
        }
        
        public void AddNewChangeItemAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemRequest request, object userState) {
            if ((this.onBeginAddNewChangeItemDelegate == null)) {
                this.onBeginAddNewChangeItemDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginAddNewChangeItem);
            }
            if ((this.onEndAddNewChangeItemDelegate == null)) {
                this.onEndAddNewChangeItemDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndAddNewChangeItem);
            }
            if ((this.onAddNewChangeItemCompletedDelegate == null)) {
                this.onAddNewChangeItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddNewChangeItemCompleted);
            }
            base.InvokeAsync(this.onBeginAddNewChangeItemDelegate, new object[] {
                        request}, this.onEndAddNewChangeItemDelegate, this.onAddNewChangeItemCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemsResponse AddNewChangeItems(SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest request) {
            return base.Channel.AddNewChangeItems(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddNewChangeItems(SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddNewChangeItems(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemsResponse EndAddNewChangeItems(System.IAsyncResult result) {
            return base.Channel.EndAddNewChangeItems(result);
        }
        
        private System.IAsyncResult OnBeginAddNewChangeItems(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest product = ((SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest)(inValues[0]));
            return this.BeginAddNewChangeItems(product, callback, asyncState);
        }
        
        private object[] OnEndAddNewChangeItems(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemsResponse retVal = this.EndAddNewChangeItems(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddNewChangeItemsCompleted(object state) {
            if ((this.AddNewChangeItemsCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.AddNewChangeItemsCompleted(this, new AddNewChangeItemsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddNewChangeItemsAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest request) {
            this.AddNewChangeItemsAsync(request, null);
        }
        
        public void AddNewChangeItemsAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemsRequest request, object userState) {
            if ((this.onBeginAddNewChangeItemsDelegate == null)) {
                this.onBeginAddNewChangeItemsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginAddNewChangeItems);
            }
            if ((this.onEndAddNewChangeItemsDelegate == null)) {
                this.onEndAddNewChangeItemsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndAddNewChangeItems);
            }
            if ((this.onAddNewChangeItemsCompletedDelegate == null)) {
                this.onAddNewChangeItemsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddNewChangeItemsCompleted);
            }
            base.InvokeAsync(this.onBeginAddNewChangeItemsDelegate, new object[] {
                        request}, this.onEndAddNewChangeItemsDelegate, this.onAddNewChangeItemsCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoResponse AddNewChangeItemsProto(SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest request) {
            return base.Channel.AddNewChangeItemsProto(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddNewChangeItemsProto(SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddNewChangeItemsProto(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoResponse EndAddNewChangeItemsProto(System.IAsyncResult result) {
            return base.Channel.EndAddNewChangeItemsProto(result);
        }
        
        private System.IAsyncResult OnBeginAddNewChangeItemsProto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest product = ((SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest)(inValues[0]));
            return this.BeginAddNewChangeItemsProto(product, callback, asyncState);
        }
        
        private object[] OnEndAddNewChangeItemsProto(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoResponse retVal = this.EndAddNewChangeItemsProto(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddNewChangeItemsProtoCompleted(object state) {
            if ((this.AddNewChangeItemsProtoCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.AddNewChangeItemsProtoCompleted(this, new AddNewChangeItemsProtoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddNewChangeItemsProtoAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest request) {
            this.AddNewChangeItemsProtoAsync(request, null);
        }
        
        public void AddNewChangeItemsProtoAsync(SyncClientWCF.JaldaViaServer.AddNewChangeItemsProtoRequest request, object userState) {
            if ((this.onBeginAddNewChangeItemsProtoDelegate == null)) {
                this.onBeginAddNewChangeItemsProtoDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginAddNewChangeItemsProto);
            }
            if ((this.onEndAddNewChangeItemsProtoDelegate == null)) {
                this.onEndAddNewChangeItemsProtoDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndAddNewChangeItemsProto);
            }
            if ((this.onAddNewChangeItemsProtoCompletedDelegate == null)) {
                this.onAddNewChangeItemsProtoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddNewChangeItemsProtoCompleted);
            }
            base.InvokeAsync(this.onBeginAddNewChangeItemsProtoDelegate, new object[] {
                        request}, this.onEndAddNewChangeItemsProtoDelegate, this.onAddNewChangeItemsProtoCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.AddNewChangeRecievedResponse AddNewChangeRecieved(SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest request) {
            return base.Channel.AddNewChangeRecieved(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAddNewChangeRecieved(SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddNewChangeRecieved(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.AddNewChangeRecievedResponse EndAddNewChangeRecieved(System.IAsyncResult result) {
            return base.Channel.EndAddNewChangeRecieved(result);
        }
        
        private System.IAsyncResult OnBeginAddNewChangeRecieved(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest product = ((SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest)(inValues[0]));
            return this.BeginAddNewChangeRecieved(product, callback, asyncState);
        }
        
        private object[] OnEndAddNewChangeRecieved(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.AddNewChangeRecievedResponse retVal = this.EndAddNewChangeRecieved(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddNewChangeRecievedCompleted(object state) {
            if ((this.AddNewChangeRecievedCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.AddNewChangeRecievedCompleted(this, new AddNewChangeRecievedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddNewChangeRecievedAsync(SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest request) {
            this.AddNewChangeRecievedAsync(request, null);
        }
        
        public void AddNewChangeRecievedAsync(SyncClientWCF.JaldaViaServer.AddNewChangeRecievedRequest request, object userState) {
            if ((this.onBeginAddNewChangeRecievedDelegate == null)) {
                this.onBeginAddNewChangeRecievedDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginAddNewChangeRecieved);
            }
            if ((this.onEndAddNewChangeRecievedDelegate == null)) {
                this.onEndAddNewChangeRecievedDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndAddNewChangeRecieved);
            }
            if ((this.onAddNewChangeRecievedCompletedDelegate == null)) {
                this.onAddNewChangeRecievedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddNewChangeRecievedCompleted);
            }
            base.InvokeAsync(this.onBeginAddNewChangeRecievedDelegate, new object[] {
                        request}, this.onEndAddNewChangeRecievedDelegate, this.onAddNewChangeRecievedCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetCurrentSettingsResponse GetCurrentSettings(SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest request) {
            return base.Channel.GetCurrentSettings(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetCurrentSettings(SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCurrentSettings(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetCurrentSettingsResponse EndGetCurrentSettings(System.IAsyncResult result) {
            return base.Channel.EndGetCurrentSettings(result);
        }
        
        private System.IAsyncResult OnBeginGetCurrentSettings(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest product = ((SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest)(inValues[0]));
            return this.BeginGetCurrentSettings(product, callback, asyncState);
        }
        
        private object[] OnEndGetCurrentSettings(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetCurrentSettingsResponse retVal = this.EndGetCurrentSettings(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetCurrentSettingsCompleted(object state) {
            if ((this.GetCurrentSettingsCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetCurrentSettingsCompleted(this, new GetCurrentSettingsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetCurrentSettingsAsync(SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest request) {
            this.GetCurrentSettingsAsync(request, null);
        }
        
        public void GetCurrentSettingsAsync(SyncClientWCF.JaldaViaServer.GetCurrentSettingsRequest request, object userState) {
            if ((this.onBeginGetCurrentSettingsDelegate == null)) {
                this.onBeginGetCurrentSettingsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetCurrentSettings);
            }
            if ((this.onEndGetCurrentSettingsDelegate == null)) {
                this.onEndGetCurrentSettingsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetCurrentSettings);
            }
            if ((this.onGetCurrentSettingsCompletedDelegate == null)) {
                this.onGetCurrentSettingsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCurrentSettingsCompleted);
            }
            base.InvokeAsync(this.onBeginGetCurrentSettingsDelegate, new object[] {
                        request}, this.onEndGetCurrentSettingsDelegate, this.onGetCurrentSettingsCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.RegisterClientResponse RegisterClient(SyncClientWCF.JaldaViaServer.RegisterClientRequest request) {
            return base.Channel.RegisterClient(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRegisterClient(SyncClientWCF.JaldaViaServer.RegisterClientRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRegisterClient(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.RegisterClientResponse EndRegisterClient(System.IAsyncResult result) {
            return base.Channel.EndRegisterClient(result);
        }
        
        private System.IAsyncResult OnBeginRegisterClient(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.RegisterClientRequest product = ((SyncClientWCF.JaldaViaServer.RegisterClientRequest)(inValues[0]));
            return this.BeginRegisterClient(product, callback, asyncState);
        }
        
        private object[] OnEndRegisterClient(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.RegisterClientResponse retVal = this.EndRegisterClient(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRegisterClientCompleted(object state) {
            if ((this.RegisterClientCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.RegisterClientCompleted(this, new RegisterClientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RegisterClientAsync(SyncClientWCF.JaldaViaServer.RegisterClientRequest request) {
            this.RegisterClientAsync(request, null);
        }
        
        public void RegisterClientAsync(SyncClientWCF.JaldaViaServer.RegisterClientRequest request, object userState) {
            if ((this.onBeginRegisterClientDelegate == null)) {
                this.onBeginRegisterClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginRegisterClient);
            }
            if ((this.onEndRegisterClientDelegate == null)) {
                this.onEndRegisterClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndRegisterClient);
            }
            if ((this.onRegisterClientCompletedDelegate == null)) {
                this.onRegisterClientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRegisterClientCompleted);
            }
            base.InvokeAsync(this.onBeginRegisterClientDelegate, new object[] {
                        request}, this.onEndRegisterClientDelegate, this.onRegisterClientCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.RegisterHubResponse RegisterHub(SyncClientWCF.JaldaViaServer.RegisterHubRequest request) {
            return base.Channel.RegisterHub(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRegisterHub(SyncClientWCF.JaldaViaServer.RegisterHubRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRegisterHub(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.RegisterHubResponse EndRegisterHub(System.IAsyncResult result) {
            return base.Channel.EndRegisterHub(result);
        }
        
        private System.IAsyncResult OnBeginRegisterHub(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.RegisterHubRequest product = ((SyncClientWCF.JaldaViaServer.RegisterHubRequest)(inValues[0]));
            return this.BeginRegisterHub(product, callback, asyncState);
        }
        
        private object[] OnEndRegisterHub(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.RegisterHubResponse retVal = this.EndRegisterHub(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRegisterHubCompleted(object state) {
            if ((this.RegisterHubCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.RegisterHubCompleted(this, new RegisterHubCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void RegisterHubAsync(SyncClientWCF.JaldaViaServer.RegisterHubRequest request) {
            this.RegisterHubAsync(request, null);
        }
        
        public void RegisterHubAsync(SyncClientWCF.JaldaViaServer.RegisterHubRequest request, object userState) {
            if ((this.onBeginRegisterHubDelegate == null)) {
                this.onBeginRegisterHubDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginRegisterHub);
            }
            if ((this.onEndRegisterHubDelegate == null)) {
                this.onEndRegisterHubDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndRegisterHub);
            }
            if ((this.onRegisterHubCompletedDelegate == null)) {
                this.onRegisterHubCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRegisterHubCompleted);
            }
            base.InvokeAsync(this.onBeginRegisterHubDelegate, new object[] {
                        request}, this.onEndRegisterHubDelegate, this.onRegisterHubCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ClientCheckInResponse ClientCheckIn(SyncClientWCF.JaldaViaServer.ClientCheckInRequest request) {
            return base.Channel.ClientCheckIn(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginClientCheckIn(SyncClientWCF.JaldaViaServer.ClientCheckInRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClientCheckIn(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ClientCheckInResponse EndClientCheckIn(System.IAsyncResult result) {
            return base.Channel.EndClientCheckIn(result);
        }
        
        private System.IAsyncResult OnBeginClientCheckIn(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ClientCheckInRequest product = ((SyncClientWCF.JaldaViaServer.ClientCheckInRequest)(inValues[0]));
            return this.BeginClientCheckIn(product, callback, asyncState);
        }
        
        private object[] OnEndClientCheckIn(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ClientCheckInResponse retVal = this.EndClientCheckIn(result);
            return new object[] {
                    retVal};
        }
        
        private void OnClientCheckInCompleted(object state) {
            if ((this.ClientCheckInCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ClientCheckInCompleted(this, new ClientCheckInCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ClientCheckInAsync(SyncClientWCF.JaldaViaServer.ClientCheckInRequest request) {
            this.ClientCheckInAsync(request, null);
        }
        
        public void ClientCheckInAsync(SyncClientWCF.JaldaViaServer.ClientCheckInRequest request, object userState) {
            if ((this.onBeginClientCheckInDelegate == null)) {
                this.onBeginClientCheckInDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginClientCheckIn);
            }
            if ((this.onEndClientCheckInDelegate == null)) {
                this.onEndClientCheckInDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndClientCheckIn);
            }
            if ((this.onClientCheckInCompletedDelegate == null)) {
                this.onClientCheckInCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClientCheckInCompleted);
            }
            base.InvokeAsync(this.onBeginClientCheckInDelegate, new object[] {
                        request}, this.onEndClientCheckInDelegate, this.onClientCheckInCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ClientCheckInProtoResponse ClientCheckInProto(SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest request) {
            return base.Channel.ClientCheckInProto(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginClientCheckInProto(SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginClientCheckInProto(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ClientCheckInProtoResponse EndClientCheckInProto(System.IAsyncResult result) {
            return base.Channel.EndClientCheckInProto(result);
        }
        
        private System.IAsyncResult OnBeginClientCheckInProto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest product = ((SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest)(inValues[0]));
            return this.BeginClientCheckInProto(product, callback, asyncState);
        }
        
        private object[] OnEndClientCheckInProto(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ClientCheckInProtoResponse retVal = this.EndClientCheckInProto(result);
            return new object[] {
                    retVal};
        }
        
        private void OnClientCheckInProtoCompleted(object state) {
            if ((this.ClientCheckInProtoCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ClientCheckInProtoCompleted(this, new ClientCheckInProtoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ClientCheckInProtoAsync(SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest request) {
            this.ClientCheckInProtoAsync(request, null);
        }
        
        public void ClientCheckInProtoAsync(SyncClientWCF.JaldaViaServer.ClientCheckInProtoRequest request, object userState) {
            if ((this.onBeginClientCheckInProtoDelegate == null)) {
                this.onBeginClientCheckInProtoDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginClientCheckInProto);
            }
            if ((this.onEndClientCheckInProtoDelegate == null)) {
                this.onEndClientCheckInProtoDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndClientCheckInProto);
            }
            if ((this.onClientCheckInProtoCompletedDelegate == null)) {
                this.onClientCheckInProtoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnClientCheckInProtoCompleted);
            }
            base.InvokeAsync(this.onBeginClientCheckInProtoDelegate, new object[] {
                        request}, this.onEndClientCheckInProtoDelegate, this.onClientCheckInProtoCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ResetDataModelResponse ResetDataModel(SyncClientWCF.JaldaViaServer.ResetDataModelRequest request) {
            return base.Channel.ResetDataModel(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResetDataModel(SyncClientWCF.JaldaViaServer.ResetDataModelRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResetDataModel(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ResetDataModelResponse EndResetDataModel(System.IAsyncResult result) {
            return base.Channel.EndResetDataModel(result);
        }
        
        private System.IAsyncResult OnBeginResetDataModel(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ResetDataModelRequest product = ((SyncClientWCF.JaldaViaServer.ResetDataModelRequest)(inValues[0]));
            return this.BeginResetDataModel(product, callback, asyncState);
        }
        
        private object[] OnEndResetDataModel(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ResetDataModelResponse retVal = this.EndResetDataModel(result);
            return new object[] {
                    retVal};
        }
        
        private void OnResetDataModelCompleted(object state) {
            if ((this.ResetDataModelCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ResetDataModelCompleted(this, new ResetDataModelCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ResetDataModelAsync(SyncClientWCF.JaldaViaServer.ResetDataModelRequest request) {
            this.ResetDataModelAsync(request, null);
        }
        
        public void ResetDataModelAsync(SyncClientWCF.JaldaViaServer.ResetDataModelRequest request, object userState) {
            if ((this.onBeginResetDataModelDelegate == null)) {
                this.onBeginResetDataModelDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginResetDataModel);
            }
            if ((this.onEndResetDataModelDelegate == null)) {
                this.onEndResetDataModelDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndResetDataModel);
            }
            if ((this.onResetDataModelCompletedDelegate == null)) {
                this.onResetDataModelCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResetDataModelCompleted);
            }
            base.InvokeAsync(this.onBeginResetDataModelDelegate, new object[] {
                        request}, this.onEndResetDataModelDelegate, this.onResetDataModelCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ResetDefinitionModelResponse ResetDefinitionModel(SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest request) {
            return base.Channel.ResetDefinitionModel(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResetDefinitionModel(SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResetDefinitionModel(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ResetDefinitionModelResponse EndResetDefinitionModel(System.IAsyncResult result) {
            return base.Channel.EndResetDefinitionModel(result);
        }
        
        private System.IAsyncResult OnBeginResetDefinitionModel(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest product = ((SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest)(inValues[0]));
            return this.BeginResetDefinitionModel(product, callback, asyncState);
        }
        
        private object[] OnEndResetDefinitionModel(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ResetDefinitionModelResponse retVal = this.EndResetDefinitionModel(result);
            return new object[] {
                    retVal};
        }
        
        private void OnResetDefinitionModelCompleted(object state) {
            if ((this.ResetDefinitionModelCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ResetDefinitionModelCompleted(this, new ResetDefinitionModelCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ResetDefinitionModelAsync(SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest request) {
            this.ResetDefinitionModelAsync(request, null);
        }
        
        public void ResetDefinitionModelAsync(SyncClientWCF.JaldaViaServer.ResetDefinitionModelRequest request, object userState) {
            if ((this.onBeginResetDefinitionModelDelegate == null)) {
                this.onBeginResetDefinitionModelDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginResetDefinitionModel);
            }
            if ((this.onEndResetDefinitionModelDelegate == null)) {
                this.onEndResetDefinitionModelDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndResetDefinitionModel);
            }
            if ((this.onResetDefinitionModelCompletedDelegate == null)) {
                this.onResetDefinitionModelCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResetDefinitionModelCompleted);
            }
            base.InvokeAsync(this.onBeginResetDefinitionModelDelegate, new object[] {
                        request}, this.onEndResetDefinitionModelDelegate, this.onResetDefinitionModelCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetDefinitionsResponse GetDefinitions(SyncClientWCF.JaldaViaServer.GetDefinitionsRequest request) {
            return base.Channel.GetDefinitions(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetDefinitions(SyncClientWCF.JaldaViaServer.GetDefinitionsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetDefinitions(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetDefinitionsResponse EndGetDefinitions(System.IAsyncResult result) {
            return base.Channel.EndGetDefinitions(result);
        }
        
        private System.IAsyncResult OnBeginGetDefinitions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetDefinitionsRequest product = ((SyncClientWCF.JaldaViaServer.GetDefinitionsRequest)(inValues[0]));
            return this.BeginGetDefinitions(product, callback, asyncState);
        }
        
        private object[] OnEndGetDefinitions(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetDefinitionsResponse retVal = this.EndGetDefinitions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetDefinitionsCompleted(object state) {
            if ((this.GetDefinitionsCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetDefinitionsCompleted(this, new GetDefinitionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetDefinitionsAsync(SyncClientWCF.JaldaViaServer.GetDefinitionsRequest request) {
            this.GetDefinitionsAsync(request, null);
        }
        
        public void GetDefinitionsAsync(SyncClientWCF.JaldaViaServer.GetDefinitionsRequest request, object userState) {
            if ((this.onBeginGetDefinitionsDelegate == null)) {
                this.onBeginGetDefinitionsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetDefinitions);
            }
            if ((this.onEndGetDefinitionsDelegate == null)) {
                this.onEndGetDefinitionsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetDefinitions);
            }
            if ((this.onGetDefinitionsCompletedDelegate == null)) {
                this.onGetDefinitionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDefinitionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetDefinitionsDelegate, new object[] {
                        request}, this.onEndGetDefinitionsDelegate, this.onGetDefinitionsCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.LastEntitySetResponse LastEntitySet(SyncClientWCF.JaldaViaServer.LastEntitySetRequest request) {
            return base.Channel.LastEntitySet(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLastEntitySet(SyncClientWCF.JaldaViaServer.LastEntitySetRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLastEntitySet(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.LastEntitySetResponse EndLastEntitySet(System.IAsyncResult result) {
            return base.Channel.EndLastEntitySet(result);
        }
        
        private System.IAsyncResult OnBeginLastEntitySet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.LastEntitySetRequest product = ((SyncClientWCF.JaldaViaServer.LastEntitySetRequest)(inValues[0]));
            return this.BeginLastEntitySet(product, callback, asyncState);
        }
        
        private object[] OnEndLastEntitySet(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.LastEntitySetResponse retVal = this.EndLastEntitySet(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLastEntitySetCompleted(object state) {
            if ((this.LastEntitySetCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.LastEntitySetCompleted(this, new LastEntitySetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LastEntitySetAsync(SyncClientWCF.JaldaViaServer.LastEntitySetRequest request) {
            this.LastEntitySetAsync(request, null);
        }
        
        public void LastEntitySetAsync(SyncClientWCF.JaldaViaServer.LastEntitySetRequest request, object userState) {
            if ((this.onBeginLastEntitySetDelegate == null)) {
                this.onBeginLastEntitySetDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginLastEntitySet);
            }
            if ((this.onEndLastEntitySetDelegate == null)) {
                this.onEndLastEntitySetDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndLastEntitySet);
            }
            if ((this.onLastEntitySetCompletedDelegate == null)) {
                this.onLastEntitySetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLastEntitySetCompleted);
            }
            base.InvokeAsync(this.onBeginLastEntitySetDelegate, new object[] {
                        request}, this.onEndLastEntitySetDelegate, this.onLastEntitySetCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.LastDefinitionSetResponse LastDefinitionSet(SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest request) {
            return base.Channel.LastDefinitionSet(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginLastDefinitionSet(SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLastDefinitionSet(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.LastDefinitionSetResponse EndLastDefinitionSet(System.IAsyncResult result) {
            return base.Channel.EndLastDefinitionSet(result);
        }
        
        private System.IAsyncResult OnBeginLastDefinitionSet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest product = ((SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest)(inValues[0]));
            return this.BeginLastDefinitionSet(product, callback, asyncState);
        }
        
        private object[] OnEndLastDefinitionSet(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.LastDefinitionSetResponse retVal = this.EndLastDefinitionSet(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLastDefinitionSetCompleted(object state) {
            if ((this.LastDefinitionSetCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.LastDefinitionSetCompleted(this, new LastDefinitionSetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LastDefinitionSetAsync(SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest request) {
            this.LastDefinitionSetAsync(request, null);
        }
        
        public void LastDefinitionSetAsync(SyncClientWCF.JaldaViaServer.LastDefinitionSetRequest request, object userState) {
            if ((this.onBeginLastDefinitionSetDelegate == null)) {
                this.onBeginLastDefinitionSetDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginLastDefinitionSet);
            }
            if ((this.onEndLastDefinitionSetDelegate == null)) {
                this.onEndLastDefinitionSetDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndLastDefinitionSet);
            }
            if ((this.onLastDefinitionSetCompletedDelegate == null)) {
                this.onLastDefinitionSetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLastDefinitionSetCompleted);
            }
            base.InvokeAsync(this.onBeginLastDefinitionSetDelegate, new object[] {
                        request}, this.onEndLastDefinitionSetDelegate, this.onLastDefinitionSetCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ResetChangesOnClientResponse ResetChangesOnClient(SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest request) {
            return base.Channel.ResetChangesOnClient(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginResetChangesOnClient(SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginResetChangesOnClient(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ResetChangesOnClientResponse EndResetChangesOnClient(System.IAsyncResult result) {
            return base.Channel.EndResetChangesOnClient(result);
        }
        
        private System.IAsyncResult OnBeginResetChangesOnClient(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest product = ((SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest)(inValues[0]));
            return this.BeginResetChangesOnClient(product, callback, asyncState);
        }
        
        private object[] OnEndResetChangesOnClient(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ResetChangesOnClientResponse retVal = this.EndResetChangesOnClient(result);
            return new object[] {
                    retVal};
        }
        
        private void OnResetChangesOnClientCompleted(object state) {
            if ((this.ResetChangesOnClientCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ResetChangesOnClientCompleted(this, new ResetChangesOnClientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ResetChangesOnClientAsync(SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest request) {
            this.ResetChangesOnClientAsync(request, null);
        }
        
        public void ResetChangesOnClientAsync(SyncClientWCF.JaldaViaServer.ResetChangesOnClientRequest request, object userState) {
            if ((this.onBeginResetChangesOnClientDelegate == null)) {
                this.onBeginResetChangesOnClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginResetChangesOnClient);
            }
            if ((this.onEndResetChangesOnClientDelegate == null)) {
                this.onEndResetChangesOnClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndResetChangesOnClient);
            }
            if ((this.onResetChangesOnClientCompletedDelegate == null)) {
                this.onResetChangesOnClientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnResetChangesOnClientCompleted);
            }
            base.InvokeAsync(this.onBeginResetChangesOnClientDelegate, new object[] {
                        request}, this.onEndResetChangesOnClientDelegate, this.onResetChangesOnClientCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetModelPackageResponse GetModelPackage(SyncClientWCF.JaldaViaServer.GetModelPackageRequest request) {
            return base.Channel.GetModelPackage(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetModelPackage(SyncClientWCF.JaldaViaServer.GetModelPackageRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetModelPackage(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetModelPackageResponse EndGetModelPackage(System.IAsyncResult result) {
            return base.Channel.EndGetModelPackage(result);
        }
        
        private System.IAsyncResult OnBeginGetModelPackage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetModelPackageRequest product = ((SyncClientWCF.JaldaViaServer.GetModelPackageRequest)(inValues[0]));
            return this.BeginGetModelPackage(product, callback, asyncState);
        }
        
        private object[] OnEndGetModelPackage(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetModelPackageResponse retVal = this.EndGetModelPackage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetModelPackageCompleted(object state) {
            if ((this.GetModelPackageCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetModelPackageCompleted(this, new GetModelPackageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetModelPackageAsync(SyncClientWCF.JaldaViaServer.GetModelPackageRequest request) {
            this.GetModelPackageAsync(request, null);
        }
        
        public void GetModelPackageAsync(SyncClientWCF.JaldaViaServer.GetModelPackageRequest request, object userState) {
            if ((this.onBeginGetModelPackageDelegate == null)) {
                this.onBeginGetModelPackageDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetModelPackage);
            }
            if ((this.onEndGetModelPackageDelegate == null)) {
                this.onEndGetModelPackageDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetModelPackage);
            }
            if ((this.onGetModelPackageCompletedDelegate == null)) {
                this.onGetModelPackageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetModelPackageCompleted);
            }
            base.InvokeAsync(this.onBeginGetModelPackageDelegate, new object[] {
                        request}, this.onEndGetModelPackageDelegate, this.onGetModelPackageCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetModelSizeResponse GetModelSize(SyncClientWCF.JaldaViaServer.GetModelSizeRequest request) {
            return base.Channel.GetModelSize(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetModelSize(SyncClientWCF.JaldaViaServer.GetModelSizeRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetModelSize(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetModelSizeResponse EndGetModelSize(System.IAsyncResult result) {
            return base.Channel.EndGetModelSize(result);
        }
        
        private System.IAsyncResult OnBeginGetModelSize(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetModelSizeRequest product = ((SyncClientWCF.JaldaViaServer.GetModelSizeRequest)(inValues[0]));
            return this.BeginGetModelSize(product, callback, asyncState);
        }
        
        private object[] OnEndGetModelSize(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetModelSizeResponse retVal = this.EndGetModelSize(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetModelSizeCompleted(object state) {
            if ((this.GetModelSizeCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetModelSizeCompleted(this, new GetModelSizeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetModelSizeAsync(SyncClientWCF.JaldaViaServer.GetModelSizeRequest request) {
            this.GetModelSizeAsync(request, null);
        }
        
        public void GetModelSizeAsync(SyncClientWCF.JaldaViaServer.GetModelSizeRequest request, object userState) {
            if ((this.onBeginGetModelSizeDelegate == null)) {
                this.onBeginGetModelSizeDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetModelSize);
            }
            if ((this.onEndGetModelSizeDelegate == null)) {
                this.onEndGetModelSizeDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetModelSize);
            }
            if ((this.onGetModelSizeCompletedDelegate == null)) {
                this.onGetModelSizeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetModelSizeCompleted);
            }
            base.InvokeAsync(this.onBeginGetModelSizeDelegate, new object[] {
                        request}, this.onEndGetModelSizeDelegate, this.onGetModelSizeCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetVersionResponse GetVersion(SyncClientWCF.JaldaViaServer.GetVersionRequest request) {
            return base.Channel.GetVersion(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetVersion(SyncClientWCF.JaldaViaServer.GetVersionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetVersion(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetVersionResponse EndGetVersion(System.IAsyncResult result) {
            return base.Channel.EndGetVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetVersionRequest product = ((SyncClientWCF.JaldaViaServer.GetVersionRequest)(inValues[0]));
            return this.BeginGetVersion(product, callback, asyncState);
        }
        
        private object[] OnEndGetVersion(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetVersionResponse retVal = this.EndGetVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetVersionCompleted(object state) {
            if ((this.GetVersionCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetVersionCompleted(this, new GetVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetVersionAsync(SyncClientWCF.JaldaViaServer.GetVersionRequest request) {
            this.GetVersionAsync(request, null);
        }
        
        public void GetVersionAsync(SyncClientWCF.JaldaViaServer.GetVersionRequest request, object userState) {
            if ((this.onBeginGetVersionDelegate == null)) {
                this.onBeginGetVersionDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetVersion);
            }
            if ((this.onEndGetVersionDelegate == null)) {
                this.onEndGetVersionDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetVersion);
            }
            if ((this.onGetVersionCompletedDelegate == null)) {
                this.onGetVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetVersionDelegate, new object[] {
                        request}, this.onEndGetVersionDelegate, this.onGetVersionCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.AuthenticateUserResponse AuthenticateUser(SyncClientWCF.JaldaViaServer.AuthenticateUserRequest request) {
            return base.Channel.AuthenticateUser(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginAuthenticateUser(SyncClientWCF.JaldaViaServer.AuthenticateUserRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAuthenticateUser(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.AuthenticateUserResponse EndAuthenticateUser(System.IAsyncResult result) {
            return base.Channel.EndAuthenticateUser(result);
        }
        
        private System.IAsyncResult OnBeginAuthenticateUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.AuthenticateUserRequest product = ((SyncClientWCF.JaldaViaServer.AuthenticateUserRequest)(inValues[0]));
            return this.BeginAuthenticateUser(product, callback, asyncState);
        }
        
        private object[] OnEndAuthenticateUser(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.AuthenticateUserResponse retVal = this.EndAuthenticateUser(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAuthenticateUserCompleted(object state) {
            if ((this.AuthenticateUserCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.AuthenticateUserCompleted(this, new AuthenticateUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AuthenticateUserAsync(SyncClientWCF.JaldaViaServer.AuthenticateUserRequest request) {
            this.AuthenticateUserAsync(request, null);
        }
        
        public void AuthenticateUserAsync(SyncClientWCF.JaldaViaServer.AuthenticateUserRequest request, object userState) {
            if ((this.onBeginAuthenticateUserDelegate == null)) {
                this.onBeginAuthenticateUserDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginAuthenticateUser);
            }
            if ((this.onEndAuthenticateUserDelegate == null)) {
                this.onEndAuthenticateUserDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndAuthenticateUser);
            }
            if ((this.onAuthenticateUserCompletedDelegate == null)) {
                this.onAuthenticateUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAuthenticateUserCompleted);
            }
            base.InvokeAsync(this.onBeginAuthenticateUserDelegate, new object[] {
                        request}, this.onEndAuthenticateUserDelegate, this.onAuthenticateUserCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetServerTimeResponse GetServerTime(SyncClientWCF.JaldaViaServer.GetServerTimeRequest request) {
            return base.Channel.GetServerTime(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetServerTime(SyncClientWCF.JaldaViaServer.GetServerTimeRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetServerTime(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetServerTimeResponse EndGetServerTime(System.IAsyncResult result) {
            return base.Channel.EndGetServerTime(result);
        }
        
        private System.IAsyncResult OnBeginGetServerTime(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetServerTimeRequest product = ((SyncClientWCF.JaldaViaServer.GetServerTimeRequest)(inValues[0]));
            return this.BeginGetServerTime(product, callback, asyncState);
        }
        
        private object[] OnEndGetServerTime(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetServerTimeResponse retVal = this.EndGetServerTime(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetServerTimeCompleted(object state) {
            if ((this.GetServerTimeCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetServerTimeCompleted(this, new GetServerTimeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetServerTimeAsync(SyncClientWCF.JaldaViaServer.GetServerTimeRequest request) {
            this.GetServerTimeAsync(request, null);
        }
        
        public void GetServerTimeAsync(SyncClientWCF.JaldaViaServer.GetServerTimeRequest request, object userState) {
            if ((this.onBeginGetServerTimeDelegate == null)) {
                this.onBeginGetServerTimeDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetServerTime);
            }
            if ((this.onEndGetServerTimeDelegate == null)) {
                this.onEndGetServerTimeDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetServerTime);
            }
            if ((this.onGetServerTimeCompletedDelegate == null)) {
                this.onGetServerTimeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetServerTimeCompleted);
            }
            base.InvokeAsync(this.onBeginGetServerTimeDelegate, new object[] {
                        request}, this.onEndGetServerTimeDelegate, this.onGetServerTimeCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetInstallationNumberResponse GetInstallationNumber(SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest request) {
            return base.Channel.GetInstallationNumber(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetInstallationNumber(SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetInstallationNumber(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetInstallationNumberResponse EndGetInstallationNumber(System.IAsyncResult result) {
            return base.Channel.EndGetInstallationNumber(result);
        }
        
        private System.IAsyncResult OnBeginGetInstallationNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest product = ((SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest)(inValues[0]));
            return this.BeginGetInstallationNumber(product, callback, asyncState);
        }
        
        private object[] OnEndGetInstallationNumber(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetInstallationNumberResponse retVal = this.EndGetInstallationNumber(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetInstallationNumberCompleted(object state) {
            if ((this.GetInstallationNumberCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetInstallationNumberCompleted(this, new GetInstallationNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetInstallationNumberAsync(SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest request) {
            this.GetInstallationNumberAsync(request, null);
        }
        
        public void GetInstallationNumberAsync(SyncClientWCF.JaldaViaServer.GetInstallationNumberRequest request, object userState) {
            if ((this.onBeginGetInstallationNumberDelegate == null)) {
                this.onBeginGetInstallationNumberDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetInstallationNumber);
            }
            if ((this.onEndGetInstallationNumberDelegate == null)) {
                this.onEndGetInstallationNumberDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetInstallationNumber);
            }
            if ((this.onGetInstallationNumberCompletedDelegate == null)) {
                this.onGetInstallationNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetInstallationNumberCompleted);
            }
            base.InvokeAsync(this.onBeginGetInstallationNumberDelegate, new object[] {
                        request}, this.onEndGetInstallationNumberDelegate, this.onGetInstallationNumberCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.DisconnectClientResponse DisconnectClient(SyncClientWCF.JaldaViaServer.DisconnectClientRequest request) {
            return base.Channel.DisconnectClient(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDisconnectClient(SyncClientWCF.JaldaViaServer.DisconnectClientRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDisconnectClient(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.DisconnectClientResponse EndDisconnectClient(System.IAsyncResult result) {
            return base.Channel.EndDisconnectClient(result);
        }
        
        private System.IAsyncResult OnBeginDisconnectClient(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.DisconnectClientRequest product = ((SyncClientWCF.JaldaViaServer.DisconnectClientRequest)(inValues[0]));
            return this.BeginDisconnectClient(product, callback, asyncState);
        }
        
        private object[] OnEndDisconnectClient(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.DisconnectClientResponse retVal = this.EndDisconnectClient(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDisconnectClientCompleted(object state) {
            if ((this.DisconnectClientCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.DisconnectClientCompleted(this, new DisconnectClientCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DisconnectClientAsync(SyncClientWCF.JaldaViaServer.DisconnectClientRequest request) {
            this.DisconnectClientAsync(request, null);
        }
        
        public void DisconnectClientAsync(SyncClientWCF.JaldaViaServer.DisconnectClientRequest request, object userState) {
            if ((this.onBeginDisconnectClientDelegate == null)) {
                this.onBeginDisconnectClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginDisconnectClient);
            }
            if ((this.onEndDisconnectClientDelegate == null)) {
                this.onEndDisconnectClientDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndDisconnectClient);
            }
            if ((this.onDisconnectClientCompletedDelegate == null)) {
                this.onDisconnectClientCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDisconnectClientCompleted);
            }
            base.InvokeAsync(this.onBeginDisconnectClientDelegate, new object[] {
                        request}, this.onEndDisconnectClientDelegate, this.onDisconnectClientCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.ExecutePythonScriptResponse ExecutePythonScript(SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest request) {
            return base.Channel.ExecutePythonScript(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginExecutePythonScript(SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExecutePythonScript(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.ExecutePythonScriptResponse EndExecutePythonScript(System.IAsyncResult result) {
            return base.Channel.EndExecutePythonScript(result);
        }
        
        private System.IAsyncResult OnBeginExecutePythonScript(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest product = ((SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest)(inValues[0]));
            return this.BeginExecutePythonScript(product, callback, asyncState);
        }
        
        private object[] OnEndExecutePythonScript(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.ExecutePythonScriptResponse retVal = this.EndExecutePythonScript(result);
            return new object[] {
                    retVal};
        }
        
        private void OnExecutePythonScriptCompleted(object state) {
            if ((this.ExecutePythonScriptCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.ExecutePythonScriptCompleted(this, new ExecutePythonScriptCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExecutePythonScriptAsync(SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest request) {
            this.ExecutePythonScriptAsync(request, null);
        }
        
        public void ExecutePythonScriptAsync(SyncClientWCF.JaldaViaServer.ExecutePythonScriptRequest request, object userState) {
            if ((this.onBeginExecutePythonScriptDelegate == null)) {
                this.onBeginExecutePythonScriptDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginExecutePythonScript);
            }
            if ((this.onEndExecutePythonScriptDelegate == null)) {
                this.onEndExecutePythonScriptDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndExecutePythonScript);
            }
            if ((this.onExecutePythonScriptCompletedDelegate == null)) {
                this.onExecutePythonScriptCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExecutePythonScriptCompleted);
            }
            base.InvokeAsync(this.onBeginExecutePythonScriptDelegate, new object[] {
                        request}, this.onEndExecutePythonScriptDelegate, this.onExecutePythonScriptCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetZippedModelPackageResponse GetZippedModelPackage(SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest request) {
            return base.Channel.GetZippedModelPackage(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetZippedModelPackage(SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetZippedModelPackage(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetZippedModelPackageResponse EndGetZippedModelPackage(System.IAsyncResult result) {
            return base.Channel.EndGetZippedModelPackage(result);
        }
        
        private System.IAsyncResult OnBeginGetZippedModelPackage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest product = ((SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest)(inValues[0]));
            return this.BeginGetZippedModelPackage(product, callback, asyncState);
        }
        
        private object[] OnEndGetZippedModelPackage(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetZippedModelPackageResponse retVal = this.EndGetZippedModelPackage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetZippedModelPackageCompleted(object state) {
            if ((this.GetZippedModelPackageCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetZippedModelPackageCompleted(this, new GetZippedModelPackageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetZippedModelPackageAsync(SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest request) {
            this.GetZippedModelPackageAsync(request, null);
        }
        
        public void GetZippedModelPackageAsync(SyncClientWCF.JaldaViaServer.GetZippedModelPackageRequest request, object userState) {
            if ((this.onBeginGetZippedModelPackageDelegate == null)) {
                this.onBeginGetZippedModelPackageDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetZippedModelPackage);
            }
            if ((this.onEndGetZippedModelPackageDelegate == null)) {
                this.onEndGetZippedModelPackageDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetZippedModelPackage);
            }
            if ((this.onGetZippedModelPackageCompletedDelegate == null)) {
                this.onGetZippedModelPackageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetZippedModelPackageCompleted);
            }
            base.InvokeAsync(this.onBeginGetZippedModelPackageDelegate, new object[] {
                        request}, this.onEndGetZippedModelPackageDelegate, this.onGetZippedModelPackageCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetZippedDefinitionsResponse GetZippedDefinitions(SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest request) {
            return base.Channel.GetZippedDefinitions(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetZippedDefinitions(SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetZippedDefinitions(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetZippedDefinitionsResponse EndGetZippedDefinitions(System.IAsyncResult result) {
            return base.Channel.EndGetZippedDefinitions(result);
        }
        
        private System.IAsyncResult OnBeginGetZippedDefinitions(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest product = ((SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest)(inValues[0]));
            return this.BeginGetZippedDefinitions(product, callback, asyncState);
        }
        
        private object[] OnEndGetZippedDefinitions(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetZippedDefinitionsResponse retVal = this.EndGetZippedDefinitions(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetZippedDefinitionsCompleted(object state) {
            if ((this.GetZippedDefinitionsCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetZippedDefinitionsCompleted(this, new GetZippedDefinitionsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetZippedDefinitionsAsync(SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest request) {
            this.GetZippedDefinitionsAsync(request, null);
        }
        
        public void GetZippedDefinitionsAsync(SyncClientWCF.JaldaViaServer.GetZippedDefinitionsRequest request, object userState) {
            if ((this.onBeginGetZippedDefinitionsDelegate == null)) {
                this.onBeginGetZippedDefinitionsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetZippedDefinitions);
            }
            if ((this.onEndGetZippedDefinitionsDelegate == null)) {
                this.onEndGetZippedDefinitionsDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetZippedDefinitions);
            }
            if ((this.onGetZippedDefinitionsCompletedDelegate == null)) {
                this.onGetZippedDefinitionsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetZippedDefinitionsCompleted);
            }
            base.InvokeAsync(this.onBeginGetZippedDefinitionsDelegate, new object[] {
                        request}, this.onEndGetZippedDefinitionsDelegate, this.onGetZippedDefinitionsCompletedDelegate, userState);
        }
        
        public SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionResponse GetWebInterfaceVersion(SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest request) {
            return base.Channel.GetWebInterfaceVersion(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetWebInterfaceVersion(SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetWebInterfaceVersion(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionResponse EndGetWebInterfaceVersion(System.IAsyncResult result) {
            return base.Channel.EndGetWebInterfaceVersion(result);
        }
        
        private System.IAsyncResult OnBeginGetWebInterfaceVersion(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest product = ((SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest)(inValues[0]));
            return this.BeginGetWebInterfaceVersion(product, callback, asyncState);
        }
        
        private object[] OnEndGetWebInterfaceVersion(System.IAsyncResult result) {
            SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionResponse retVal = this.EndGetWebInterfaceVersion(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetWebInterfaceVersionCompleted(object state) {
            if ((this.GetWebInterfaceVersionCompleted != null)) {
                System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IJaldaViaSystemService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetWebInterfaceVersionCompleted(this, new GetWebInterfaceVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetWebInterfaceVersionAsync(SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest request) {
            this.GetWebInterfaceVersionAsync(request, null);
        }
        
        public void GetWebInterfaceVersionAsync(SyncClientWCF.JaldaViaServer.GetWebInterfaceVersionRequest request, object userState) {
            if ((this.onBeginGetWebInterfaceVersionDelegate == null)) {
                this.onBeginGetWebInterfaceVersionDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.BeginOperationDelegate(this.OnBeginGetWebInterfaceVersion);
            }
            if ((this.onEndGetWebInterfaceVersionDelegate == null)) {
                this.onEndGetWebInterfaceVersionDelegate = new System.ServiceModel.ClientBase<IJaldaViaSystemService>.EndOperationDelegate(this.OnEndGetWebInterfaceVersion);
            }
            if ((this.onGetWebInterfaceVersionCompletedDelegate == null)) {
                this.onGetWebInterfaceVersionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetWebInterfaceVersionCompleted);
            }
            base.InvokeAsync(this.onBeginGetWebInterfaceVersionDelegate, new object[] {
                        request}, this.onEndGetWebInterfaceVersionDelegate, this.onGetWebInterfaceVersionCompletedDelegate, userState);
        }
    }
}
