namespace ZenreNo.CRMWrapper.Plugins
{
    // The values are the CRM 4 codes the registration records take (the attributes are cast to int).

    /// <summary>Pipeline stage of a plug-in step.</summary>
    public enum PluginStepStage { PreEvent = 10, PostEvent = 50 }

    /// <summary>Execution mode of a plug-in step.</summary>
    public enum PluginStepMode { Synchronous = 0, Asynchronous = 1 }

    /// <summary>Whether the step runs for the parent or the child pipeline.</summary>
    public enum PluginStepInvocationSource { Parent = 0, Child = 1 }

    /// <summary>Where the step runs.</summary>
    public enum PluginStepSupportedDeployment { ServerOnly = 0, OutlookClientOnly = 1, Both = 2 }

    /// <summary>Entity image registered with a step.</summary>
    public enum ImageType { PreImage = 0, PostImage = 1, Both = 2 }
}
