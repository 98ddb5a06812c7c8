// Stand-in for the UnifiedAutomation OPC UA .NET SDK base library (namespace UnifiedAutomation.UaBase):
// node ids, data values, status codes and the process-wide application instance, with only the
// members that the IO interface devices call. No OPC UA server can be reached here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnifiedAutomation.UaBase
{
    public enum IdType { Numeric, String, Guid, Opaque }

    /// <summary>Built-in data types, numbered as in the OPC UA specification (part 6).</summary>
    public enum BuiltInType
    {
        Null, Boolean, SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Float, Double, String,
        DateTime, Guid, ByteString, XmlElement, NodeId, ExpandedNodeId, StatusCode, QualifiedName,
        LocalizedText, ExtensionObject, DataValue, Variant, DiagnosticInfo
    }

    public enum NodeClass { Unspecified = 0, Object = 1, Variable = 2, Method = 4, ObjectType = 8, VariableType = 16, ReferenceType = 32, DataType = 64, View = 128 }

    public enum BrowseDirection { Forward, Inverse, Both }

    public enum UserIdentityType { Anonymous, UserName, Certificate }

    /// <summary>
    /// Only the Value and DataType attribute ids are defined here, unlike the SDK's Attributes
    /// class, which has constants for every attribute of the OPC UA specification.
    /// </summary>
    public static class Attributes
    {
        public const uint DataType = 14;
        public const uint Value = 13;
    }

    public class NodeId : IEquatable<NodeId>
    {
        /// <summary>
        /// Only numeric and string node ids can be built in this stub, although IdType also lists
        /// Guid and Opaque as the real SDK's NodeId supports.
        /// </summary>
        public NodeId(uint identifier) : this(identifier, 0) { }

        public NodeId(uint identifier, ushort namespaceIndex)
        {
            Identifier = identifier;
            NamespaceIndex = namespaceIndex;
            IdType = IdType.Numeric;
        }

        public NodeId(string identifier, ushort namespaceIndex)
        {
            Identifier = identifier;
            NamespaceIndex = namespaceIndex;
            IdType = IdType.String;
        }

        public ushort NamespaceIndex { get; }
        public IdType IdType { get; }
        public object Identifier { get; }

        public bool Equals(NodeId other) => !ReferenceEquals(other, null) && NamespaceIndex == other.NamespaceIndex && IdType == other.IdType && Equals(Identifier, other.Identifier);
        public override bool Equals(object obj) => Equals(obj as NodeId);
        public override int GetHashCode() => NamespaceIndex ^ Identifier.GetHashCode();
        public static bool operator ==(NodeId a, NodeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(NodeId a, NodeId b) => !(a == b);

        public override string ToString() => (NamespaceIndex != 0 ? "ns=" + NamespaceIndex + ";" : "") + (IdType == IdType.String ? "s=" : "i=") + Identifier;
    }

    /// <summary>A node id as a server returns it in references; may name its namespace by URI.</summary>
    public class ExpandedNodeId : IEquatable<ExpandedNodeId>
    {
        public ExpandedNodeId(NodeId nodeId, string namespaceUri = null)
        {
            InnerNodeId = nodeId;
            NamespaceUri = namespaceUri;
        }

        public NodeId InnerNodeId { get; }
        public string NamespaceUri { get; }
        public ushort NamespaceIndex => InnerNodeId.NamespaceIndex;
        public IdType IdType => InnerNodeId.IdType;
        public object Identifier => InnerNodeId.Identifier;

        /// <summary>Resolves the namespace URI, when there is one, against the server's table.</summary>
        public NodeId ToNodeId(NamespaceTable namespaceUris)
        {
            if (NamespaceUri == null)
                return InnerNodeId;
            int index = namespaceUris.IndexOf(NamespaceUri);
            if (index < 0)
                return null;
            return InnerNodeId.IdType == IdType.String
                ? new NodeId((string)InnerNodeId.Identifier, (ushort)index)
                : new NodeId((uint)InnerNodeId.Identifier, (ushort)index);
        }

        public static implicit operator ExpandedNodeId(NodeId nodeId) => nodeId == null ? null : new ExpandedNodeId(nodeId);

        public bool Equals(ExpandedNodeId other) => !ReferenceEquals(other, null) && NamespaceUri == other.NamespaceUri && InnerNodeId == other.InnerNodeId;
        public override bool Equals(object obj) => Equals(obj as ExpandedNodeId);
        public override int GetHashCode() => InnerNodeId.GetHashCode();
        public static bool operator ==(ExpandedNodeId a, ExpandedNodeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ExpandedNodeId a, ExpandedNodeId b) => !(a == b);

        public override string ToString() => (NamespaceUri != null ? "nsu=" + NamespaceUri + ";" : "") + InnerNodeId;
    }

    public static class ObjectTypeIds
    {
        public static readonly NodeId FolderType = new NodeId(61u);
    }

    /// <summary>The server's namespace URIs; the position of a URI is its namespace index.</summary>
    public class NamespaceTable : List<string>
    {
    }

    public class LocalizedText
    {
        public LocalizedText(string text) { Text = text; }
        public string Text { get; }
        public override string ToString() => Text;
    }

    public struct StatusCode
    {
        public StatusCode(uint code, string message = null)
        {
            Code = code;
            Message = message;
        }

        public uint Code { get; }
        public string Message { get; }

        /// <summary>The top two bits give the severity: 00 good, 01 uncertain, 10 bad.</summary>
        public bool IsBad() => (Code & 0x80000000) != 0;
        public bool IsGood() => (Code & 0xC0000000) == 0;
        public static bool IsBad(StatusCode code) => code.IsBad();
        public static bool IsGood(StatusCode code) => code.IsGood();

        public override string ToString() => Message ?? "0x" + Code.ToString("X8");
    }

    public static class StatusCodes
    {
        /// <summary>
        /// Only three status codes are defined here, whereas the SDK's StatusCodes class carries a
        /// constant for each code of the OPC UA specification.
        /// </summary>
        public const uint Good = 0;
        public const uint BadCommunicationError = 0x80050000;
        public const uint BadNotConnected = 0x808A0000;
    }

    public class StatusException : Exception
    {
        public StatusException(uint code, string message) : base(message)
        {
            StatusCode = new StatusCode(code, message);
        }

        public StatusCode StatusCode { get; }
    }

    public struct Variant
    {
        public Variant(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class DataValue
    {
        public object Value { get; set; }
        public Variant WrappedValue => new Variant(Value);
        public StatusCode StatusCode { get; set; }
        public DateTime SourceTimestamp { get; set; }
        public DateTime ServerTimestamp { get; set; }
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public object UserData { get; set; }
    }

    public class ReadValueIdCollection : List<ReadValueId>
    {
    }

    public class WriteValue
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
        public DataValue Value { get; set; }
    }

    public class ReferenceDescription
    {
        public ExpandedNodeId NodeId { get; set; }
        public NodeClass NodeClass { get; set; }
        public LocalizedText DisplayName { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
    }

    public class RequestSettings
    {
        public int OperationTimeout { get; set; }
    }

    public static class TypeUtils
    {
        /// <summary>Data type node ids in namespace 0 carry the number of their built-in type.</summary>
        public static BuiltInType GetBuiltInType(NodeId dataTypeId)
        {
            if (dataTypeId != null && dataTypeId.NamespaceIndex == 0 && dataTypeId.IdType == IdType.Numeric
                && (uint)dataTypeId.Identifier <= (uint)BuiltInType.DiagnosticInfo)
                return (BuiltInType)(uint)dataTypeId.Identifier;
            return BuiltInType.Null;
        }

        /// <summary>Converts a value to the .NET type of a built-in type; text that does not parse throws FormatException.</summary>
        public static object Cast(object value, BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case BuiltInType.SByte: return Convert.ToSByte(value, CultureInfo.InvariantCulture);
                case BuiltInType.Byte: return Convert.ToByte(value, CultureInfo.InvariantCulture);
                case BuiltInType.Int16: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case BuiltInType.UInt16: return Convert.ToUInt16(value, CultureInfo.InvariantCulture);
                case BuiltInType.Int32: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case BuiltInType.UInt32: return Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                case BuiltInType.Int64: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case BuiltInType.UInt64: return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                case BuiltInType.Float: return value is string f ? float.Parse(f, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToSingle(value, CultureInfo.InvariantCulture);
                case BuiltInType.Double: return value is string d ? double.Parse(d, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case BuiltInType.String: return Convert.ToString(value, CultureInfo.InvariantCulture);
                case BuiltInType.DateTime: return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                case BuiltInType.Guid: return value as Guid? ?? Guid.Parse(value.ToString());
                default: return value;
            }
        }
    }

    public class UserIdentity
    {
        public UserIdentityType IdentityType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public interface ISecurityProvider
    {
    }

    /// <summary>
    /// An empty class in this stub, with none of the cryptography the SDK's provider of this name
    /// supplies for certificates and secure channels.
    /// </summary>
    public class BouncyCastleSecurityProvider : ISecurityProvider
    {
    }

    public class UntrustedCertificateEventArgs : EventArgs
    {
        public bool Accept { get; set; }
        public bool Persist { get; set; }
    }

    public delegate void UntrustedCertificateEventHandler(object sender, UntrustedCertificateEventArgs e);

    /// <summary>Process-wide application settings that sessions are created from.</summary>
    public class ApplicationInstanceBase
    {
        public static ApplicationInstanceBase Default { get; } = new ApplicationInstanceBase();

        public bool AutoCreateCertificate { get; set; }
        public ISecurityProvider SecurityProvider { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationUri { get; set; }
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Never raised in this stub, since no connection is made, unlike the SDK, which raises it
        /// when a server presents a certificate that is not trusted.
        /// </summary>
        public event UntrustedCertificateEventHandler UntrustedCertificate;

        /// <summary>
        /// Only sets IsStarted in this stub: AutoCreateCertificate, SecurityProvider and the
        /// application name and URI are stored and not acted on, unlike the SDK, whose Start
        /// readies the application's security and certificate set-up.
        /// </summary>
        public void Start()
        {
            IsStarted = true;
        }
    }

    /// <summary>Takes the licence file an application embeds; nothing here is licensed or checked.</summary>
    public static class ApplicationLicenseManager
    {
        public static void AddProcessLicenses(Assembly assembly, string resourceName)
        {
        }
    }
}
