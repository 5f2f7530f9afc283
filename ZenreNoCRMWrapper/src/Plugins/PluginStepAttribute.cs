using System;

namespace ZenreNo.CRMWrapper.Plugins
{
    /// <summary>
    /// Represents a step with which to register a plug-in in Microsoft Dynamics CRM.
    /// A single plug-in may be registered multiple times for different messages and stages.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PluginStepAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginStepAttribute"/> class.
        /// </summary>
        /// <param name="message">The name of the message for which the plug-in should be triggered.</param>
        /// <param name="stage">The stage of the Microsoft Dynamics CRM pipeline in which to trigger the plug-in.</param>
        public PluginStepAttribute(string message, PluginStepStage stage)
        {
            // Message and Stage can be set only here; the other properties are optional named
            // arguments.
            Message = message;
            Stage = stage;
        }

        /// <summary>
        /// Gets the stage of the Microsoft Dynamics CRM pipeline in which to trigger the plug-in.
        /// </summary>
        /// <value>The stage of the Microsoft Dynamics CRM pipeline in which to trigger the plug-in.</value>
        public PluginStepStage Stage
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the message for which the plug-in should be triggered.
        /// </summary>
        /// <value>The name of the message for which the plug-in should be triggered.</value>
        public string Message
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the name of the primary entity of the message for which the plug-in should be triggered.
        /// </summary>
        /// <value>The name of the primary entity of the message for which the plug-in should be triggered, e.g. "Account", "Contact", etc.</value>
        public string PrimaryEntityName
        {
            // Null unless set as a named argument.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the secondary entity of the message for which the plug-in should be triggered.
        /// </summary>
        /// <value>The name of the secondary entity of the message for which the plug-in should be triggered, e.g. "Account", "Contact", etc.</value>
        public string SecondaryEntityName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the execution mode of the plug-in step.
        /// </summary>
        /// <value>The execution mode of the plug-in step.</value>
        public PluginStepMode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the execution order of the plug-in step among other steps registered for the same event.
        /// </summary>
        /// <value>The execution order of the plug-in step.</value>
        public int Rank
        {
            // Defaults to 0 when not set.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description of the plug-in step.
        /// </summary>
        /// <value>The description of the plug-in step.</value>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a comma-separated list of filtering attributes for the message.
        /// </summary>
        /// <value>A comma-separated list of filtering attributes for the message.</value>
        public string FilteringAttributes
        {
            // Stored as one string; nothing here splits or checks it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the invocation source of the plug-in step.
        /// </summary>
        /// <value>The invocation source of the plug-in step.</value>
        public PluginStepInvocationSource InvocationSource
        {
            // Enum properties left unset hold the default value of their enum.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the supported deployment type of the plug-in step.
        /// </summary>
        /// <value>The supported deployment type of the plug-in step.</value>
        public PluginStepSupportedDeployment SupportedDeployment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the identifier of the plug-in step.
        /// </summary>
        /// <value>The identifier of the plug-in step.</value>
        public string StepId
        {
            // Free-form string; nothing here checks its format or that it is unique.
            get;
            set;
        }
    }
}
