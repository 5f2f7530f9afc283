// Stands in for Microsoft.Crm.Sdk.IPlugin of the Microsoft CRM 4.0 SDK (microsoft.crm.sdk.dll):
// the interface a plug-in class implements; the wrapper only tests types against it.
namespace Microsoft.Crm.Sdk
{
    public interface IPlugin
    {
    }
}
