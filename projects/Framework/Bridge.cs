// The code's old container namespaces; the build maps them to the served packages (Unity 5, CommonServiceLocator 2).
namespace Microsoft.Practices.Unity { }
namespace Microsoft.Practices.ServiceLocation { }
