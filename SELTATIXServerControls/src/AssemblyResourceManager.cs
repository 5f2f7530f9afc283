namespace SELTATIX.ServerControls
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    /// Strings of this assembly's resources "SELTATIX.ServerControls.Resources"; null when the
    /// assembly carries none (callers then use their own format).
    /// </summary>
    public static class AssemblyResourceManager
    {
        const string BaseName = "SELTATIX.ServerControls.Resources";

        public static string GetString(string key)
        {
            Assembly asm = typeof(AssemblyResourceManager).Assembly;
            if (Array.IndexOf(asm.GetManifestResourceNames(), BaseName + ".resources") < 0)
                return null;
            return new ResourceManager(BaseName, asm).GetString(key, CultureInfo.CurrentUICulture);
        }
    }
}
