namespace SyncClientWCF.RSProductionServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RSProductionServer.IPolicyRetriever")]
    public interface IPolicyRetriever {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
        SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse GetSilverlightPolicy(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
        System.IAsyncResult BeginGetSilverlightPolicy(SyncClientWCF.RSProductionServer.GetSilverlightPolicyRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetSilverlightPolicyResponse EndGetSilverlightPolicy(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
        SyncClientWCF.RSProductionServer.GetFlashPolicyResponse GetFlashPolicy(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
        System.IAsyncResult BeginGetFlashPolicy(SyncClientWCF.RSProductionServer.GetFlashPolicyRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetFlashPolicyResponse EndGetFlashPolicy(System.IAsyncResult result);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RSProductionServer.IRSProductionSystemService")]
    public interface IRSProductionSystemService {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItem", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Data.RSField>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<System.Guid>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Data.ChangeData>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Data.RSEntity>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaField>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaMethod>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaMethodParameter>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<System.Collections.Generic.List<System.Guid>>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<string>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Syncronization.ChangeBase>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Syncronization.RSClientConnection>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Syncronization.RSHubConnection>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<DataRepositoryShared.Syncronization.RSMetaEntity>))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSXAMLString))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSStringValueBase))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSAddress))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSHTMLString))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSPathString))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.RSWorkflowXmlString))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<ChangeBaseProto>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<ChangeUpdateProto>))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<RSProtoEntity>))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Data.RSEntity))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Data.RSField))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Data.SyncDataItem))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Data.ChangeData))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSMetaEntity))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSMetaField))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSMetaMethod))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSMetaMethodParameter))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.ReferenceChangeMode))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.CheckInMessage))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.CurrentModelSettings))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.SyncronizationSettings))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSClientConnection))]
        [System.ServiceModel.ServiceKnownType(typeof(DataRepositoryShared.Syncronization.RSHubConnection))]
        [System.ServiceModel.ServiceKnownType(typeof(Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeBaseProtoField))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeBaseProto))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeBaseProtoNewEntity))]
        [System.ServiceModel.ServiceKnownType(typeof(RSProtoEntity))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeBaseProtoReference))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeBaseProtoDelete))]
        [System.ServiceModel.ServiceKnownType(typeof(CheckInMessageProto))]
        [System.ServiceModel.ServiceKnownType(typeof(ChangeUpdateProto))]
        SyncClientWCF.RSProductionServer.AddNewChangeItemResponse AddNewChangeItem(SyncClientWCF.RSProductionServer.AddNewChangeItemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItem", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemResponse")]
        System.IAsyncResult BeginAddNewChangeItem(SyncClientWCF.RSProductionServer.AddNewChangeItemRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.AddNewChangeItemResponse EndAddNewChangeItem(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItems", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsResponse")]
        SyncClientWCF.RSProductionServer.AddNewChangeItemsResponse AddNewChangeItems(SyncClientWCF.RSProductionServer.AddNewChangeItemsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItems", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsResponse")]
        System.IAsyncResult BeginAddNewChangeItems(SyncClientWCF.RSProductionServer.AddNewChangeItemsRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.AddNewChangeItemsResponse EndAddNewChangeItems(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProtoResponse")]
        SyncClientWCF.RSProductionServer.AddNewChangeItemsProtoResponse AddNewChangeItemsProto(SyncClientWCF.RSProductionServer.AddNewChangeItemsProtoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProtoResponse")]
        System.IAsyncResult BeginAddNewChangeItemsProto(SyncClientWCF.RSProductionServer.AddNewChangeItemsProtoRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.AddNewChangeItemsProtoResponse EndAddNewChangeItemsProto(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecieved", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecievedResponse")]
        SyncClientWCF.RSProductionServer.AddNewChangeRecievedResponse AddNewChangeRecieved(SyncClientWCF.RSProductionServer.AddNewChangeRecievedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecieved", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecievedResponse")]
        System.IAsyncResult BeginAddNewChangeRecieved(SyncClientWCF.RSProductionServer.AddNewChangeRecievedRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.AddNewChangeRecievedResponse EndAddNewChangeRecieved(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetCurrentSettings", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetCurrentSettingsResponse")]
        SyncClientWCF.RSProductionServer.GetCurrentSettingsResponse GetCurrentSettings(SyncClientWCF.RSProductionServer.GetCurrentSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetCurrentSettings", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetCurrentSettingsResponse")]
        System.IAsyncResult BeginGetCurrentSettings(SyncClientWCF.RSProductionServer.GetCurrentSettingsRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetCurrentSettingsResponse EndGetCurrentSettings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterClientResponse")]
        SyncClientWCF.RSProductionServer.RegisterClientResponse RegisterClient(SyncClientWCF.RSProductionServer.RegisterClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/RegisterClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterClientResponse")]
        System.IAsyncResult BeginRegisterClient(SyncClientWCF.RSProductionServer.RegisterClientRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.RegisterClientResponse EndRegisterClient(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterHub", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterHubResponse")]
        SyncClientWCF.RSProductionServer.RegisterHubResponse RegisterHub(SyncClientWCF.RSProductionServer.RegisterHubRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/RegisterHub", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterHubResponse")]
        System.IAsyncResult BeginRegisterHub(SyncClientWCF.RSProductionServer.RegisterHubRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.RegisterHubResponse EndRegisterHub(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckIn", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInResponse")]
        SyncClientWCF.RSProductionServer.ClientCheckInResponse ClientCheckIn(SyncClientWCF.RSProductionServer.ClientCheckInRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ClientCheckIn", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInResponse")]
        System.IAsyncResult BeginClientCheckIn(SyncClientWCF.RSProductionServer.ClientCheckInRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ClientCheckInResponse EndClientCheckIn(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckInProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInProtoResponse")]
        SyncClientWCF.RSProductionServer.ClientCheckInProtoResponse ClientCheckInProto(SyncClientWCF.RSProductionServer.ClientCheckInProtoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ClientCheckInProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInProtoResponse")]
        System.IAsyncResult BeginClientCheckInProto(SyncClientWCF.RSProductionServer.ClientCheckInProtoRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ClientCheckInProtoResponse EndClientCheckInProto(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDataModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDataModelResponse")]
        SyncClientWCF.RSProductionServer.ResetDataModelResponse ResetDataModel(SyncClientWCF.RSProductionServer.ResetDataModelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ResetDataModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDataModelResponse")]
        System.IAsyncResult BeginResetDataModel(SyncClientWCF.RSProductionServer.ResetDataModelRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ResetDataModelResponse EndResetDataModel(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModelResponse")]
        SyncClientWCF.RSProductionServer.ResetDefinitionModelResponse ResetDefinitionModel(SyncClientWCF.RSProductionServer.ResetDefinitionModelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModelResponse")]
        System.IAsyncResult BeginResetDefinitionModel(SyncClientWCF.RSProductionServer.ResetDefinitionModelRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ResetDefinitionModelResponse EndResetDefinitionModel(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetDefinitionsResponse")]
        SyncClientWCF.RSProductionServer.GetDefinitionsResponse GetDefinitions(SyncClientWCF.RSProductionServer.GetDefinitionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetDefinitionsResponse")]
        System.IAsyncResult BeginGetDefinitions(SyncClientWCF.RSProductionServer.GetDefinitionsRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetDefinitionsResponse EndGetDefinitions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastEntitySet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastEntitySetResponse")]
        SyncClientWCF.RSProductionServer.LastEntitySetResponse LastEntitySet(SyncClientWCF.RSProductionServer.LastEntitySetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/LastEntitySet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastEntitySetResponse")]
        System.IAsyncResult BeginLastEntitySet(SyncClientWCF.RSProductionServer.LastEntitySetRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.LastEntitySetResponse EndLastEntitySet(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastDefinitionSet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastDefinitionSetResponse")]
        SyncClientWCF.RSProductionServer.LastDefinitionSetResponse LastDefinitionSet(SyncClientWCF.RSProductionServer.LastDefinitionSetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/LastDefinitionSet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastDefinitionSetResponse")]
        System.IAsyncResult BeginLastDefinitionSet(SyncClientWCF.RSProductionServer.LastDefinitionSetRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.LastDefinitionSetResponse EndLastDefinitionSet(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClientResponse")]
        SyncClientWCF.RSProductionServer.ResetChangesOnClientResponse ResetChangesOnClient(SyncClientWCF.RSProductionServer.ResetChangesOnClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClientResponse")]
        System.IAsyncResult BeginResetChangesOnClient(SyncClientWCF.RSProductionServer.ResetChangesOnClientRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ResetChangesOnClientResponse EndResetChangesOnClient(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelPackageResponse")]
        SyncClientWCF.RSProductionServer.GetModelPackageResponse GetModelPackage(SyncClientWCF.RSProductionServer.GetModelPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelPackageResponse")]
        System.IAsyncResult BeginGetModelPackage(SyncClientWCF.RSProductionServer.GetModelPackageRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetModelPackageResponse EndGetModelPackage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelSize", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelSizeResponse")]
        SyncClientWCF.RSProductionServer.GetModelSizeResponse GetModelSize(SyncClientWCF.RSProductionServer.GetModelSizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetModelSize", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelSizeResponse")]
        System.IAsyncResult BeginGetModelSize(SyncClientWCF.RSProductionServer.GetModelSizeRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetModelSizeResponse EndGetModelSize(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetVersionResponse")]
        SyncClientWCF.RSProductionServer.GetVersionResponse GetVersion(SyncClientWCF.RSProductionServer.GetVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetVersionResponse")]
        System.IAsyncResult BeginGetVersion(SyncClientWCF.RSProductionServer.GetVersionRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetVersionResponse EndGetVersion(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AuthenticateUser", ReplyAction="http://tempuri.org/IRSProductionSystemService/AuthenticateUserResponse")]
        SyncClientWCF.RSProductionServer.AuthenticateUserResponse AuthenticateUser(SyncClientWCF.RSProductionServer.AuthenticateUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/AuthenticateUser", ReplyAction="http://tempuri.org/IRSProductionSystemService/AuthenticateUserResponse")]
        System.IAsyncResult BeginAuthenticateUser(SyncClientWCF.RSProductionServer.AuthenticateUserRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.AuthenticateUserResponse EndAuthenticateUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetServerTime", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetServerTimeResponse")]
        SyncClientWCF.RSProductionServer.GetServerTimeResponse GetServerTime(SyncClientWCF.RSProductionServer.GetServerTimeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetServerTime", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetServerTimeResponse")]
        System.IAsyncResult BeginGetServerTime(SyncClientWCF.RSProductionServer.GetServerTimeRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetServerTimeResponse EndGetServerTime(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetInstallationNumber", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetInstallationNumberResponse")]
        SyncClientWCF.RSProductionServer.GetInstallationNumberResponse GetInstallationNumber(SyncClientWCF.RSProductionServer.GetInstallationNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetInstallationNumber", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetInstallationNumberResponse")]
        System.IAsyncResult BeginGetInstallationNumber(SyncClientWCF.RSProductionServer.GetInstallationNumberRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetInstallationNumberResponse EndGetInstallationNumber(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/DisconnectClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/DisconnectClientResponse")]
        SyncClientWCF.RSProductionServer.DisconnectClientResponse DisconnectClient(SyncClientWCF.RSProductionServer.DisconnectClientRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/DisconnectClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/DisconnectClientResponse")]
        System.IAsyncResult BeginDisconnectClient(SyncClientWCF.RSProductionServer.DisconnectClientRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.DisconnectClientResponse EndDisconnectClient(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ExecutePythonScript", ReplyAction="http://tempuri.org/IRSProductionSystemService/ExecutePythonScriptResponse")]
        SyncClientWCF.RSProductionServer.ExecutePythonScriptResponse ExecutePythonScript(SyncClientWCF.RSProductionServer.ExecutePythonScriptRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/ExecutePythonScript", ReplyAction="http://tempuri.org/IRSProductionSystemService/ExecutePythonScriptResponse")]
        System.IAsyncResult BeginExecutePythonScript(SyncClientWCF.RSProductionServer.ExecutePythonScriptRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.ExecutePythonScriptResponse EndExecutePythonScript(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackageResponse")]
        SyncClientWCF.RSProductionServer.GetZippedModelPackageResponse GetZippedModelPackage(SyncClientWCF.RSProductionServer.GetZippedModelPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackageResponse")]
        System.IAsyncResult BeginGetZippedModelPackage(SyncClientWCF.RSProductionServer.GetZippedModelPackageRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetZippedModelPackageResponse EndGetZippedModelPackage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitionsResponse")]
        SyncClientWCF.RSProductionServer.GetZippedDefinitionsResponse GetZippedDefinitions(SyncClientWCF.RSProductionServer.GetZippedDefinitionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitionsResponse")]
        System.IAsyncResult BeginGetZippedDefinitions(SyncClientWCF.RSProductionServer.GetZippedDefinitionsRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetZippedDefinitionsResponse EndGetZippedDefinitions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersionResponse")]
        SyncClientWCF.RSProductionServer.GetWebInterfaceVersionResponse GetWebInterfaceVersion(SyncClientWCF.RSProductionServer.GetWebInterfaceVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersionResponse")]
        System.IAsyncResult BeginGetWebInterfaceVersion(SyncClientWCF.RSProductionServer.GetWebInterfaceVersionRequest request, System.AsyncCallback callback, object asyncState);
        
        SyncClientWCF.RSProductionServer.GetWebInterfaceVersionResponse EndGetWebInterfaceVersion(System.IAsyncResult result);
    }
}
