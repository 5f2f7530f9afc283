// Stands in for Microsoft.Crm.Workflow.CrmWorkflowActivityAttribute of the Microsoft CRM 4.0 SDK
// (microsoft.crm.sdk.dll): marks a custom workflow activity and gives its display name.
using System;

namespace Microsoft.Crm.Workflow
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CrmWorkflowActivityAttribute : Attribute
    {
        public CrmWorkflowActivityAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
