// The messages of the service contract (IRSProductionSystemService) that the service reference
// lacks: each request carries the operation's parameters, each response its result, wrapped as
// the other messages of the reference are.
namespace SyncClientWCF.RSProductionServer {
    /// <summary>
    /// With IsWrapped set, the body is a single element named by WrapperName in WrapperNamespace,
    /// and the members are its children. The wrapper name is what tells this operation's body apart
    /// from the others, so it must match what the service expects.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItem", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemRequest {
        /// <summary>
        /// No Name is given, so each child element takes the field's own name. Order fixes their
        /// sequence inside the wrapper, counting from 0.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public DataRepositoryShared.Syncronization.ChangeBase NewChange;
        /// <summary>
        /// InstallationID follows the change as the second element. Renaming or reordering either
        /// field changes the XML the service receives.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public long InstallationID;
    }

    /// <summary>
    /// Sends a list of changes in one message instead of one AddNewChangeItem call per change. The
    /// members otherwise mirror AddNewChangeItemRequest.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItems", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemsRequest {
        /// <summary>
        /// The list is written as a collection of ChangeBase, with each item serialized through
        /// that type's own data contract. An empty list becomes an empty element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.List<DataRepositoryShared.Syncronization.ChangeBase> NewChanges;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public long InstallationID;
    }

    /// <summary>
    /// The proto variant carries ChangeBaseProto items from ProtoTypes.cs plus two source Guids,
    /// with the installation number last at Order 3.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItemsProto", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemsProtoRequest {
        /// <summary>
        /// Items may be any ChangeBaseProto subtype listed as a KnownType. Each one is written with
        /// a type attribute so the service can rebuild the right subtype.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.List<ChangeBaseProto> NewChanges;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public System.Guid SourceClientID;
        /// <summary>
        /// Orders 1 and 2 put SourceClientID before SourceID, and the service reads the elements in
        /// that sequence. Both Guids must keep these positions.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public System.Guid SourceID;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public long InstallationID;
    }

    /// <summary>
    /// Reports a single change by its Guid rather than as a full change object, together with the
    /// client and installation ids.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeRecieved", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeRecievedRequest {
        /// <summary>
        /// Here NewChange is only a Guid, unlike the ChangeBase object of the same name in
        /// AddNewChangeItemRequest.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid NewChange;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public System.Guid ClientID;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public long InstallationID;
    }

    /// <summary>
    /// This request and the next five each carry only InstallationID at Order 0. Their bodies
    /// differ only in the wrapper name.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCurrentSettings", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCurrentSettingsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    /// <summary>
    /// ResetDataModelRequest and ResetDefinitionModelRequest have identical members. Only the
    /// wrapper element tells the two bodies apart.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDataModel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetDataModelRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDefinitionModel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetDefinitionModelRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDefinitions", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetDefinitionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LastEntitySet", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LastEntitySetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LastDefinitionSet", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class LastDefinitionSetRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    /// <summary>
    /// ResetChangesOnClient is keyed by the client's Guid rather than by an installation number.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetChangesOnClient", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetChangesOnClientRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid ClientID;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVersion", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetVersionRequest {
        /// <summary>
        /// The element is named installationID with a lower-case i, because member names come from
        /// the field. Renaming the field to match the other requests would change the name on the
        /// wire.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long installationID;
    }

    /// <summary>
    /// Has no members, so the body is an empty GetServerTime wrapper. The time comes back in
    /// GetServerTimeResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServerTime", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetServerTimeRequest {
    }

    /// <summary>
    /// Also has no members. The installation number comes back as a long in
    /// GetInstallationNumberResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetInstallationNumber", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetInstallationNumberRequest {
    }

    /// <summary>
    /// Identifies the client to disconnect by its Guid alone.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="DisconnectClient", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class DisconnectClientRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid ClientID;
    }

    /// <summary>
    /// Asks for one packet of a zipped model. The six members go in Orders 0 to 5, and the answer
    /// is the byte array in GetZippedModelPackageResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZippedModelPackage", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetZippedModelPackageRequest {
        /// <summary>
        /// The three int members come first, at Orders 0 to 2, ahead of InstallationID and the two
        /// Guids at Orders 4 and 5.
        /// </summary>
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
    }

    /// <summary>
    /// Sends only the installation number. The answer is the byte array in
    /// GetZippedDefinitionsResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZippedDefinitions", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetZippedDefinitionsRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long InstallationID;
    }

    /// <summary>
    /// An empty request whose answer is the int in GetWebInterfaceVersionResponse.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWebInterfaceVersion", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetWebInterfaceVersionRequest {
    }

    /// <summary>
    /// Each response has one member, named after the operation plus Result, at Order 0. It sits
    /// inside a wrapper named after the operation plus Response. Here the outcome is a bool.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItemResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool AddNewChangeItemResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItemsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool AddNewChangeItemsResult;
    }

    /// <summary>
    /// The answer to AddNewChangeItemsProtoRequest takes the same bool form as the non-proto batch.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeItemsProtoResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeItemsProtoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool AddNewChangeItemsProtoResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddNewChangeRecievedResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AddNewChangeRecievedResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool AddNewChangeRecievedResult;
    }

    /// <summary>
    /// The two register responses, like the add and reset ones, carry nothing but a bool result.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterClientResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RegisterClientResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool RegisterClientResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RegisterHubResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RegisterHubResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool RegisterHubResult;
    }

    /// <summary>
    /// Unlike the bool responses, the proto check-in returns a CheckInMessageProto. That object is
    /// read through the data contracts in ProtoTypes.cs.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ClientCheckInProtoResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ClientCheckInProtoResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public CheckInMessageProto ClientCheckInProtoResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDataModelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetDataModelResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool ResetDataModelResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetDefinitionModelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetDefinitionModelResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool ResetDefinitionModelResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ResetChangesOnClientResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ResetChangesOnClientResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool ResetChangesOnClientResult;
    }

    /// <summary>
    /// The model size comes back as an int.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetModelSizeResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetModelSizeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int GetModelSizeResult;
    }

    /// <summary>
    /// The version arrives as a string, not a System.Version, so it is text formatted by the
    /// service.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVersionResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetVersionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string GetVersionResult;
    }

    /// <summary>
    /// Authentication answers with a Guid rather than a bool.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="AuthenticateUserResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AuthenticateUserResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Guid AuthenticateUserResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServerTimeResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetServerTimeResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.DateTime GetServerTimeResult;
    }

    /// <summary>
    /// The installation number is a long, the same type that the requests send as InstallationID.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetInstallationNumberResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetInstallationNumberResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public long GetInstallationNumberResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DisconnectClientResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class DisconnectClientResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool DisconnectClientResult;
    }

    /// <summary>
    /// The script's result comes back as text.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ExecutePythonScriptResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ExecutePythonScriptResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string ExecutePythonScriptResult;
    }

    /// <summary>
    /// In text-encoded XML a byte array travels as base64. A packet of 3 bytes is therefore sent as
    /// 4 characters, about a third larger on the wire.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZippedModelPackageResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetZippedModelPackageResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] GetZippedModelPackageResult;
    }

    /// <summary>
    /// The definitions come back in the same form, as one byte array.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZippedDefinitionsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetZippedDefinitionsResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] GetZippedDefinitionsResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWebInterfaceVersionResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetWebInterfaceVersionResponse {
        /// <summary>
        /// The web interface version is an int, unlike the string in GetVersionResult.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int GetWebInterfaceVersionResult;
    }
}
