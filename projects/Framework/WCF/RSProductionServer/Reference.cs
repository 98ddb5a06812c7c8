using Library.Data;

namespace WCF.RSProductionServer
{


	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[ System.ServiceModel.ServiceContractAttribute(ConfigurationName="RSProductionServer.IPolicyRetriever")]
	public interface IPolicyRetriever
	{
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
		System.IO.Stream GetSilverlightPolicy();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetSilverlightPolicyResponse")]
		System.Threading.Tasks.Task<System.IO.Stream> GetSilverlightPolicyAsync();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
		System.IO.Stream GetFlashPolicy();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPolicyRetriever/GetFlashPolicy", ReplyAction="http://tempuri.org/IPolicyRetriever/GetFlashPolicyResponse")]
		System.Threading.Tasks.Task<System.IO.Stream> GetFlashPolicyAsync();
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(ConfigurationName="RSProductionServer.IRSProductionSystemService")]
	public interface IRSProductionSystemService
	{
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItem", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.RSEntity))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.RSField))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.SyncDataItem))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.ChangeData[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.ChangeData))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Data.RSEntity[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Data.RSField>))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Guid[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaField>))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaMethod>))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<System.Guid, DataRepositoryShared.Syncronization.RSMetaMethodParameter>))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(System.Guid[][]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSMetaEntity))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSMetaField))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSMetaMethod))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSMetaMethodParameter))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.ReferenceChangeMode))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.CheckInMessage))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.CurrentModelSettings))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.ChangeBase[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.SyncronizationSettings))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSClientConnection[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSClientConnection))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSHubConnection[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSHubConnection))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.Syncronization.RSMetaEntity[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSXAMLString))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSStringValueBase))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSAddress))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSHTMLString))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSPathString))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataRepositoryShared.RSWorkflowXmlString))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(Library.DataRepositoryShared.Syncronization.Changes.ChangeUpdate))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProtoField))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProto))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProtoNewEntity))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(RSProtoEntity))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProtoReference))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProtoDelete))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeBaseProto[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(CheckInMessageProto))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeUpdateProto[]))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChangeUpdateProto))]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(RSProtoEntity[]))]
		bool AddNewChangeItem(DataRepositoryShared.Syncronization.ChangeBase NewChange, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItem", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemResponse")]
		System.Threading.Tasks.Task<bool> AddNewChangeItemAsync(DataRepositoryShared.Syncronization.ChangeBase NewChange, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItems", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsResponse")]
		bool AddNewChangeItems(DataRepositoryShared.Syncronization.ChangeBase[] NewChanges, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItems", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsResponse")]
		System.Threading.Tasks.Task<bool> AddNewChangeItemsAsync(DataRepositoryShared.Syncronization.ChangeBase[] NewChanges, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProtoResponse")]
		bool AddNewChangeItemsProto(ChangeBaseProto[] NewChanges, System.Guid SourceClientID, System.Guid SourceID, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeItemsProtoResponse")]
		System.Threading.Tasks.Task<bool> AddNewChangeItemsProtoAsync(ChangeBaseProto[] NewChanges, System.Guid SourceClientID, System.Guid SourceID, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecieved", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecievedResponse")]
		bool AddNewChangeRecieved(System.Guid NewChange, System.Guid ClientID, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecieved", ReplyAction="http://tempuri.org/IRSProductionSystemService/AddNewChangeRecievedResponse")]
		System.Threading.Tasks.Task<bool> AddNewChangeRecievedAsync(System.Guid NewChange, System.Guid ClientID, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetCurrentSettings", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetCurrentSettingsResponse")]
		DataRepositoryShared.Syncronization.SyncronizationSettings GetCurrentSettings(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetCurrentSettings", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetCurrentSettingsResponse")]
		System.Threading.Tasks.Task<DataRepositoryShared.Syncronization.SyncronizationSettings> GetCurrentSettingsAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterClientResponse")]
		bool RegisterClient(System.Guid ClientID, string Name, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterClientResponse")]
		System.Threading.Tasks.Task<bool> RegisterClientAsync(System.Guid ClientID, string Name, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterHub", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterHubResponse")]
		bool RegisterHub(System.Guid HubID, string Name, string URL, int priority, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/RegisterHub", ReplyAction="http://tempuri.org/IRSProductionSystemService/RegisterHubResponse")]
		System.Threading.Tasks.Task<bool> RegisterHubAsync(System.Guid HubID, string Name, string URL, int priority, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckIn", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInResponse")]
		DataRepositoryShared.Syncronization.CheckInMessage ClientCheckIn(System.Guid ClientID, System.DateTime LastChangeUpdate, long InstallationID, System.Guid[] SeenChanges);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckIn", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInResponse")]
		System.Threading.Tasks.Task<DataRepositoryShared.Syncronization.CheckInMessage> ClientCheckInAsync(System.Guid ClientID, System.DateTime LastChangeUpdate, long InstallationID, System.Guid[] SeenChanges);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckInProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInProtoResponse")]
		CheckInMessageProto ClientCheckInProto(System.Guid ClientID, System.DateTime LastChangeUpdate, System.Guid[] SeenChanges, string version);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ClientCheckInProto", ReplyAction="http://tempuri.org/IRSProductionSystemService/ClientCheckInProtoResponse")]
		System.Threading.Tasks.Task<CheckInMessageProto> ClientCheckInProtoAsync(System.Guid ClientID, System.DateTime LastChangeUpdate, System.Guid[] SeenChanges, string version);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDataModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDataModelResponse")]
		bool ResetDataModel(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDataModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDataModelResponse")]
		System.Threading.Tasks.Task<bool> ResetDataModelAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModelResponse")]
		bool ResetDefinitionModel(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModel", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetDefinitionModelResponse")]
		System.Threading.Tasks.Task<bool> ResetDefinitionModelAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetDefinitionsResponse")]
		DataRepositoryShared.Syncronization.RSMetaEntity[] GetDefinitions(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetDefinitionsResponse")]
		System.Threading.Tasks.Task<DataRepositoryShared.Syncronization.RSMetaEntity[]> GetDefinitionsAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastEntitySet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastEntitySetResponse")]
		System.Nullable<System.Guid> LastEntitySet(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastEntitySet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastEntitySetResponse")]
		System.Threading.Tasks.Task<System.Nullable<System.Guid>> LastEntitySetAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastDefinitionSet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastDefinitionSetResponse")]
		System.Nullable<System.Guid> LastDefinitionSet(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/LastDefinitionSet", ReplyAction="http://tempuri.org/IRSProductionSystemService/LastDefinitionSetResponse")]
		System.Threading.Tasks.Task<System.Nullable<System.Guid>> LastDefinitionSetAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClientResponse")]
		bool ResetChangesOnClient(System.Guid ClientID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/ResetChangesOnClientResponse")]
		System.Threading.Tasks.Task<bool> ResetChangesOnClientAsync(System.Guid ClientID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelPackageResponse")]
		RSProtoEntity[] GetModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelPackageResponse")]
		System.Threading.Tasks.Task<RSProtoEntity[]> GetModelPackageAsync(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelSize", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelSizeResponse")]
		int GetModelSize(int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetModelSize", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetModelSizeResponse")]
		System.Threading.Tasks.Task<int> GetModelSizeAsync(int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AuthenticateUser", ReplyAction="http://tempuri.org/IRSProductionSystemService/AuthenticateUserResponse")]
		System.Guid AuthenticateUser(string userName, string password, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/AuthenticateUser", ReplyAction="http://tempuri.org/IRSProductionSystemService/AuthenticateUserResponse")]
		System.Threading.Tasks.Task<System.Guid> AuthenticateUserAsync(string userName, string password, long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetServerTime", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetServerTimeResponse")]
		System.DateTime GetServerTime();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetServerTime", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetServerTimeResponse")]
		System.Threading.Tasks.Task<System.DateTime> GetServerTimeAsync();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetInstallationNumber", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetInstallationNumberResponse")]
		long GetInstallationNumber();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetInstallationNumber", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetInstallationNumberResponse")]
		System.Threading.Tasks.Task<long> GetInstallationNumberAsync();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/DisconnectClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/DisconnectClientResponse")]
		bool DisconnectClient(System.Guid ClientID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/DisconnectClient", ReplyAction="http://tempuri.org/IRSProductionSystemService/DisconnectClientResponse")]
		System.Threading.Tasks.Task<bool> DisconnectClientAsync(System.Guid ClientID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ExecutePythonScript", ReplyAction="http://tempuri.org/IRSProductionSystemService/ExecutePythonScriptResponse")]
		string ExecutePythonScript(string Script, string Authenication);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/ExecutePythonScript", ReplyAction="http://tempuri.org/IRSProductionSystemService/ExecutePythonScriptResponse")]
		System.Threading.Tasks.Task<string> ExecutePythonScriptAsync(string Script, string Authenication);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackageResponse")]
		byte[] GetZippedModelPackage(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackage", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedModelPackageResponse")]
		System.Threading.Tasks.Task<byte[]> GetZippedModelPackageAsync(int PacketNumber, int PacketSize, int LoadType, long InstallationID, System.Guid LoadSessionID, System.Guid ModuleID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitionsResponse")]
		byte[] GetZippedDefinitions(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitions", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetZippedDefinitionsResponse")]
		System.Threading.Tasks.Task<byte[]> GetZippedDefinitionsAsync(long InstallationID);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersionResponse")]
		int GetWebInterfaceVersion();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersion", ReplyAction="http://tempuri.org/IRSProductionSystemService/GetWebInterfaceVersionResponse")]
		System.Threading.Tasks.Task<int> GetWebInterfaceVersionAsync();
	}
}
