namespace SyncClientWCF.RSProductionServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCurrentSettingsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCurrentSettingsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DataRepositoryShared.Syncronization.SyncronizationSettings GetCurrentSettingsResult;
        
        public GetCurrentSettingsResponse() {
        }
        public GetCurrentSettingsResponse(DataRepositoryShared.Syncronization.SyncronizationSettings GetCurrentSettingsResult) {
            this.GetCurrentSettingsResult = GetCurrentSettingsResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterClient", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RegisterClientRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid ClientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string Name;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long InstallationID;
        
        public RegisterClientRequest() {
        }
        public RegisterClientRequest(System.Guid ClientID, string Name, long InstallationID) {
            this.ClientID = ClientID;
            this.Name = Name;
            this.InstallationID = InstallationID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterHub", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RegisterHubRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid HubID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string Name;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string URL;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public int priority;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public long InstallationID;
        
        public RegisterHubRequest() {
        }
        public RegisterHubRequest(System.Guid HubID, string Name, string URL, int priority, long InstallationID) {
            this.HubID = HubID;
            this.Name = Name;
            this.URL = URL;
            this.priority = priority;
            this.InstallationID = InstallationID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ClientCheckIn", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ClientCheckInRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid ClientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public System.DateTime LastChangeUpdate;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long InstallationID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public System.Collections.Generic.List<System.Guid> SeenChanges;
        
        public ClientCheckInRequest() {
        }
        public ClientCheckInRequest(System.Guid ClientID, System.DateTime LastChangeUpdate, long InstallationID, System.Collections.Generic.List<System.Guid> SeenChanges) {
            this.ClientID = ClientID;
            this.LastChangeUpdate = LastChangeUpdate;
            this.InstallationID = InstallationID;
            this.SeenChanges = SeenChanges;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ClientCheckInResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ClientCheckInResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DataRepositoryShared.Syncronization.CheckInMessage ClientCheckInResult;
        
        public ClientCheckInResponse() {
        }
        public ClientCheckInResponse(DataRepositoryShared.Syncronization.CheckInMessage ClientCheckInResult) {
            this.ClientCheckInResult = ClientCheckInResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ClientCheckInProto", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ClientCheckInProtoRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid ClientID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public System.DateTime LastChangeUpdate;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public System.Collections.Generic.List<System.Guid> SeenChanges;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string version;
        
        public ClientCheckInProtoRequest() {
        }
        public ClientCheckInProtoRequest(System.Guid ClientID, System.DateTime LastChangeUpdate, System.Collections.Generic.List<System.Guid> SeenChanges, string version) {
            this.ClientID = ClientID;
            this.LastChangeUpdate = LastChangeUpdate;
            this.SeenChanges = SeenChanges;
            this.version = version;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDefinitionsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetDefinitionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.List<DataRepositoryShared.Syncronization.RSMetaEntity> GetDefinitionsResult;
        
        public GetDefinitionsResponse() {
        }
        public GetDefinitionsResponse(System.Collections.Generic.List<DataRepositoryShared.Syncronization.RSMetaEntity> GetDefinitionsResult) {
            this.GetDefinitionsResult = GetDefinitionsResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LastEntitySetResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LastEntitySetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Nullable<System.Guid> LastEntitySetResult;
        
        public LastEntitySetResponse() {
        }
        public LastEntitySetResponse(System.Nullable<System.Guid> LastEntitySetResult) {
            this.LastEntitySetResult = LastEntitySetResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="LastDefinitionSetResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LastDefinitionSetResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Nullable<System.Guid> LastDefinitionSetResult;
        
        public LastDefinitionSetResponse() {
        }
        public LastDefinitionSetResponse(System.Nullable<System.Guid> LastDefinitionSetResult) {
            this.LastDefinitionSetResult = LastDefinitionSetResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetModelPackage", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetModelPackageRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int PacketNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int PacketSize;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public int LoadType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public long InstallationID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public System.Guid LoadSessionID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public System.Guid ModuleID;
        
        public GetModelPackageRequest() {
        }
        public GetModelPackageRequest(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID) {
            this.PacketNumber = PacketNumber;
            this.PacketSize = PacketSize;
            this.LoadType = LoadType;
            this.InstallationID = InstallationID;
            this.LoadSessionID = LoadSessionID;
            this.ModuleID = ModuleID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetModelPackageResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetModelPackageResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.List<RSProtoEntity> GetModelPackageResult;
        
        public GetModelPackageResponse() {
        }
        public GetModelPackageResponse(System.Collections.Generic.List<RSProtoEntity> GetModelPackageResult) {
            this.GetModelPackageResult = GetModelPackageResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetModelSize", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetModelSizeRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int LoadType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public long InstallationID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public System.Guid LoadSessionID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public System.Guid ModuleID;
        
        public GetModelSizeRequest() {
        }
        public GetModelSizeRequest(int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID) {
            this.LoadType = LoadType;
            this.InstallationID = InstallationID;
            this.LoadSessionID = LoadSessionID;
            this.ModuleID = ModuleID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AuthenticateUser", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AuthenticateUserRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long InstallationID;
        
        public AuthenticateUserRequest() {
        }
        public AuthenticateUserRequest(string userName, string password, long InstallationID) {
            this.userName = userName;
            this.password = password;
            this.InstallationID = InstallationID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExecutePythonScript", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ExecutePythonScriptRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string Script;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string Authenication;
        
        public ExecutePythonScriptRequest() {
        }
        public ExecutePythonScriptRequest(string Script, string Authenication) {
            this.Script = Script;
            this.Authenication = Authenication;
        }
    }
}
