/*
 * Deploys a plugin assembly to a CRM 4 server through the wrapper's admin execution calls. It
 * reads the assembly file into a pluginassembly record and removes any registered assembly with
 * the same name. It then builds one step registration per PluginStepAttribute on the concrete
 * IPlugin classes, with images matched by StepId, and registers the assembly and its steps in a
 * single request. Finally it creates a plugintype record for each attributed workflow activity
 * class, using the assembly id returned by the registration, so the steps must run in this order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;

using ZenreNo.CRMWrapper.CRM4Server;

using Microsoft.Crm.Sdk;
using Microsoft.Crm.Workflow;

namespace ZenreNo.CRMWrapper.Plugins
{
    public class PluginInstaller
    {
        private CrmWrapper4 Wrapper;
        public PluginInstaller(CRMWrapperBase Wrap)
        {
            // The "as" cast gives null when the wrapper is not a CrmWrapper4, and every later call
            // through Wrapper then fails, so a CrmWrapper4 is required.
            Wrapper = Wrap as CrmWrapper4;
        }

        /// <summary>
        /// Unregistration comes before registration so that the same assembly name can be
        /// registered again.
        /// </summary>
        private void DeployPlugin(string pluginAssemblyPath, string crmServer, string organizationName)
        {
            // Load plugin assembly
            pluginassembly pluginAssembly = LoadPluginAssembly(pluginAssemblyPath);

            // Unregister any existing solution
            UnregisterExistingSolution(pluginAssembly.name);

            // Load plugin steps and images from current assembly
            SdkMessageProcessingStepRegistration[] steps = LoadPluginSteps(pluginAssemblyPath);

            // The register request has all of the data for registering a plugin, we pass in the 
            // pluginAssembly object and the steps
            Guid pluginAssemblyId = RegisterSolution(pluginAssembly, steps);

            // Load workflow activities and register
            plugintype[] workflowActivities = LoadWorkflowActivities(pluginAssemblyPath, pluginAssemblyId);
            // Must follow RegisterSolution, because each workflow type refers to the assembly id
            // that registration returns.
            RegisterWorkflowActivities(workflowActivities);
        }

        /// <summary>
        /// Selects the types that derive from the workflow Activity class and carry
        /// CrmWorkflowActivityAttribute; the friendly name comes from that attribute's Name.
        /// </summary>
        private plugintype[] LoadWorkflowActivities(string pluginAssemblyPath, Guid pluginAssemblyId)
        {
            List<plugintype> workflowActivities = new List<plugintype>();

            // GetTypes throws ReflectionTypeLoadException when a type's dependencies cannot be
            // resolved, which stops the deployment at this point.
            Assembly assemblyToLoad = Assembly.LoadFile(pluginAssemblyPath);
            foreach (Type type in assemblyToLoad.GetTypes())
            {
                CrmWorkflowActivityAttribute activityAttribute = (CrmWorkflowActivityAttribute)
                    Attribute.GetCustomAttribute(type, typeof(CrmWorkflowActivityAttribute));
                if ((type.IsSubclassOf(typeof(System.Workflow.ComponentModel.Activity))) 
                    && (activityAttribute != null))
                {
                    plugintype workflowType = new plugintype();
                    workflowType.typename = type.FullName;
                    workflowType.pluginassemblyid = new Lookup() { type = "pluginassembly", Value = pluginAssemblyId };
                    workflowType.isworkflowactivity = new CrmBoolean() { Value = true };
                    workflowType.friendlyname = activityAttribute.Name;

                    workflowActivities.Add(workflowType);
                }
            }

            return workflowActivities.ToArray();
        }

        private void RegisterWorkflowActivities(plugintype[] workflowActivities)
        {
            foreach (plugintype workflowActivity in workflowActivities)
            {
                // Each type is created by a separate call with the admin flag set, so a failure
                // partway through leaves the earlier types created.
                Wrapper.Create(workflowActivity,true);
            }
        }

        private pluginassembly LoadPluginAssembly(string pluginAssemblyPath)
        {
            Assembly assemblyToLoad = Assembly.LoadFile(pluginAssemblyPath);

            pluginassembly pluginAssembly = new pluginassembly();
            pluginAssembly.name = assemblyToLoad.GetName().Name;
            pluginAssembly.sourcetype = new Picklist() { Value = 0 };  // Database
            // An invariant culture gives an empty string here, which the check below replaces with
            // "neutral".
            pluginAssembly.culture = assemblyToLoad.GetName().CultureInfo.ToString();
            pluginAssembly.version = assemblyToLoad.GetName().Version.ToString();
            if (string.IsNullOrEmpty(pluginAssembly.culture))
            {
                pluginAssembly.culture = "neutral";
            }

            byte[] publicKeyToken = assemblyToLoad.GetName().GetPublicKeyToken();
            StringBuilder builder = new StringBuilder();
            foreach (byte part in publicKeyToken)
            {
                // Each token byte becomes two lowercase hex digits; for example, 0x0A formats as
                // "a" and is padded to "0a".
                builder.Append(part.ToString("x").PadLeft(2, '0'));
            }

            pluginAssembly.publickeytoken = builder.ToString();
            // The whole assembly file travels inside the record as base64 text.
            pluginAssembly.content = Convert.ToBase64String(File.ReadAllBytes(pluginAssemblyPath));


            return pluginAssembly;
        }

        /// <summary>
        /// Looks up registered assemblies by name, fetching only the id; only the first match is
        /// unregistered, and no match means nothing is done.
        /// </summary>
        private void UnregisterExistingSolution(string assemblyName)
        {
            QueryByAttribute query = new QueryByAttribute();
            query.EntityName = EntityName.pluginassembly.ToString();
            query.ColumnSet = new ColumnSet() { Attributes = new string[] { "pluginassemblyid" } };
            query.Attributes = new string[] { "name" };
            query.Values = new object[] { assemblyName };

            RetrieveMultipleRequest request = new RetrieveMultipleRequest();
            request.Query = query;

            Console.Write("Searching for existing solution... ");
            RetrieveMultipleResponse response = (RetrieveMultipleResponse)Wrapper.adminExecuteRaw(request);
            Console.WriteLine("Complete");

            if (response.BusinessEntityCollection.BusinessEntities.Length > 0)
            {
                pluginassembly pluginAssembly = (pluginassembly)response.BusinessEntityCollection.BusinessEntities[0];

                Console.Write("Unregistering existing solution {0}... ", pluginAssembly.pluginassemblyid.Value);
                UnregisterSolutionRequest unregisterRequest = new UnregisterSolutionRequest();
                unregisterRequest.PluginAssemblyId = pluginAssembly.pluginassemblyid.Value;
                Wrapper.adminExecuteRaw(unregisterRequest);
                Console.WriteLine("Complete");
            }
        }

        private SdkMessageProcessingStepRegistration[] LoadPluginSteps(string pluginAssemblyPath)
        {
            List<SdkMessageProcessingStepRegistration> steps = new List<SdkMessageProcessingStepRegistration>();

            Assembly assemblyToLoad = Assembly.LoadFile(pluginAssemblyPath);
            foreach (Type item in assemblyToLoad.GetTypes())
            {
                // Only concrete IPlugin implementations are considered; each PluginStepAttribute
                // on a class adds one step, so a class with three attributes yields three steps.
                if (typeof(IPlugin).IsAssignableFrom(item) && !item.IsAbstract)
                {
                    object[] stepsAttributes = item.GetCustomAttributes(typeof(PluginStepAttribute), false);
                    foreach (PluginStepAttribute stepAttribute in stepsAttributes)
                    {
                        steps.Add(CreateStepFromAttribute(item, stepAttribute));
                    }
                }
            }

            return steps.ToArray();
        }

        private SdkMessageProcessingStepRegistration CreateStepFromAttribute(Type pluginType, PluginStepAttribute stepAttribute)
        {
            SdkMessageProcessingStepRegistration step = new SdkMessageProcessingStepRegistration();
            step.Description = stepAttribute.Description;
            step.FilteringAttributes = stepAttribute.FilteringAttributes;
            step.InvocationSource = (int)stepAttribute.InvocationSource;
            step.MessageName = stepAttribute.Message;
            step.Mode = (int)stepAttribute.Mode;
            step.PluginTypeName = pluginType.FullName;
            // The friendly name is the type's full name, the same value as PluginTypeName.
            step.PluginTypeFriendlyName = pluginType.FullName;
            step.PrimaryEntityName = stepAttribute.PrimaryEntityName;
            step.SecondaryEntityName = stepAttribute.SecondaryEntityName;
            step.Stage = (int)stepAttribute.Stage;
            step.SupportedDeployment = (int)stepAttribute.SupportedDeployment;

            if (string.IsNullOrEmpty(step.Description))
            {
                // The default description joins the entity, the message and the stage enum's name,
                // for example "account Create" followed by the stage name.
                step.Description = string.Format("{0} {1} {2}", step.PrimaryEntityName, step.MessageName, stepAttribute.Stage);
            }

            // Attach any images that were referenced by the step
            if (!string.IsNullOrEmpty(stepAttribute.StepId))
            {
                List<SdkMessageProcessingStepImageRegistration> images = new List<SdkMessageProcessingStepImageRegistration>();
                object[] imageAttributes = pluginType.GetCustomAttributes(typeof(PluginImageAttribute), false);

                foreach (PluginImageAttribute imageAttribute in imageAttributes)
                {
                    if (imageAttribute.StepId == stepAttribute.StepId)
                    {
                        images.Add(CreateImageFromAttribute(imageAttribute));
                    }
                }

                // Images stays unset when no image attribute matches the step.
                if (images.Count > 0)
                {
                    step.Images = images.ToArray();
                }
            }

            return step;
        }

        private SdkMessageProcessingStepImageRegistration CreateImageFromAttribute(PluginImageAttribute imageAttribute)
        {
            SdkMessageProcessingStepImageRegistration image = new SdkMessageProcessingStepImageRegistration();

            if (!string.IsNullOrEmpty(imageAttribute.Attributes))
            {
                // Splits on commas only, without trimming: "name,telephone1" gives two names,
                // while "name, telephone1" keeps a leading space on the second.
                image.Attributes = imageAttribute.Attributes.Split(new char[] { ',' });
            }

            image.EntityAlias = imageAttribute.EntityAlias;
            image.ImageType = (int)imageAttribute.ImageType;
            image.MessagePropertyName = imageAttribute.MessagePropertyName;

            return image;
        }

        private Guid RegisterSolution(pluginassembly pluginAssembly,
            SdkMessageProcessingStepRegistration[] steps)
        {
            Console.Write("Registering solution... ");
            RegisterSolutionRequest registerRequest = new RegisterSolutionRequest();
            registerRequest.PluginAssembly = pluginAssembly;
            registerRequest.Steps = steps;

            // The request carries the assembly and all of its steps together, and the response
            // supplies the new assembly id.
            RegisterSolutionResponse response = (RegisterSolutionResponse)Wrapper.adminExecuteRaw(registerRequest);
            Console.WriteLine("Complete");

            return response.PluginAssemblyId;
        }
    }
}
