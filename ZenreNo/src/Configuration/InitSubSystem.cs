/*
 * Registers or updates a product's initialization class and assembly in a custom "InitSubSystem"
 * section of the root web.config, and reads that section back at runtime. CreateSection opens the
 * root configuration. If the section is missing, it creates it with one InitData entry; if the
 * section exists, it either adds an entry for the product or overwrites the InitClass and
 * LoadAssembly of the entry it finds. It then forces a full save. Because the entry is looked up
 * by product name before adding, a repeated call for the same product updates that entry instead
 * of adding a second one. GetConfig returns the section as loaded through ConfigurationManager.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Web.Configuration;
using System.Web.Security;
using ZenreNo.Diagnostics;

namespace ZenreNo.Configuration
{
  public class InitSubSystem : ConfigurationSection
  {
    /// <summary>
    /// Every path through the try block ends in a forced full save, even when the existing entry
    /// already held the same values. Any exception is traced at error level and rethrown unchanged,
    /// so the caller sees configuration and permission failures.
    /// </summary>
    public static void CreateSection(string productName, string initClass, string loadAssembly)
    {
      if (GlobalTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSection productName: {0}, initClass: {1}, loadAssembly: {2}", productName, initClass, loadAssembly), GlobalTraceSwitch.Sw.Info);
      }
      try
      {
        InitSubSystem iss;
        // "~" opens the configuration of the application root, so the section is written to the
        // root web.config and not to a subfolder's file.
        var config = WebConfigurationManager.OpenWebConfiguration("~");
        // Take ROOT level web.Config.
        if (config.Sections["InitSubSystem"] == null)
        {
          // First time: Section is not available in web.config file.
          if (GlobalTraceSwitch.Sw.TraceVerbose)
          {
            Trace.WriteLine("[V]InitSubSystem CreateSectionInitClass creating group.", GlobalTraceSwitch.Sw.Info);
          }
          iss = new InitSubSystem();
          var initClasses = new InitData(productName, initClass, loadAssembly);
          iss.InitClasses.Add(initClasses);
          config.Sections.Add("InitSubSystem", iss);
          if (GlobalTraceSwitch.Sw.TraceVerbose)
          {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSection name: {0} created", iss.SectionInformation.Name), GlobalTraceSwitch.Sw.Info);
          }
        }
        else
        {
          if (GlobalTraceSwitch.Sw.TraceVerbose)
          {
            Trace.WriteLine("[V]InitSubSystem CreateSectionInitClass section found.", GlobalTraceSwitch.Sw.Info);
          }
          iss = (InitSubSystem)config.Sections["InitSubSystem"];
          if (GlobalTraceSwitch.Sw.TraceVerbose)
          {
            Trace.WriteLine("[V]InitSubSystem CreateSectionInitClass section Company found.", GlobalTraceSwitch.Sw.Info);
          }
          // A null result from the product-name indexer is treated as "no entry for this product".
          if (iss.InitClasses[productName] == null)
          {
            var initClasses = new InitData(productName, initClass, loadAssembly);
            iss.InitClasses.Add(initClasses);
            if (GlobalTraceSwitch.Sw.TraceVerbose)
            {
              Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSectionInitClass added product: {0}, initClass: {1}", productName, initClass), GlobalTraceSwitch.Sw.Info);
            }
          }
          else
          {
            var initClasses = iss.InitClasses[productName];
            if (GlobalTraceSwitch.Sw.TraceVerbose)
            {
              Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSection InitClass found product: {0}, InitClass: {1}", productName, initClasses.InitClass), GlobalTraceSwitch.Sw.Info);
            }
            // The entry is changed in place. Product is the element key, so it stays as it is and
            // only the two other attributes are replaced.
            initClasses.InitClass = initClass;
            initClasses.LoadAssembly = loadAssembly;
            if (GlobalTraceSwitch.Sw.TraceVerbose)
            {
              Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSectionInitClass modified product: {0}, InitClass: {1}", productName, initClass), GlobalTraceSwitch.Sw.Info);
            }
          }
        }

        // ForceSave has the section written even if the configuration system does not see it as
        // modified. Save with Full mode writes all of its properties.
        iss.SectionInformation.ForceSave = true;
        config.Save(ConfigurationSaveMode.Full);
        if (GlobalTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]InitSubSystem CreateSection section saved Name: {0}.", iss.SectionInformation.Name), GlobalTraceSwitch.Sw.Info);
        }
      }
      catch (Exception ex)
      {
        if (GlobalTraceSwitch.Sw.TraceError)
        {
          Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]InitSubSystem CreateSection ex: {0}", ex), GlobalTraceSwitch.Sw.Info);
        }
        throw;
      }
      if (GlobalTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]InitSubSystem CreateSection END", GlobalTraceSwitch.Sw.Info);
      }
    }

    /// <summary>
    /// The "as" cast returns null both when the section is absent and when it is declared with
    /// another type, so callers must check for null.
    /// </summary>
    public static InitSubSystem GetConfig()
    {
      return ConfigurationManager.GetSection("InitSubSystem") as InitSubSystem;
    }

    [ConfigurationProperty("InitClasses")]
    public InitDataCollection InitClasses
    {
      get { return this["InitClasses"] as InitDataCollection; }
    }
  }

  public class InitData : ConfigurationElement
  {

    /// <summary>
    /// Product is the required key attribute. The two other attributes are stored under the
    /// lower-camel-case names "initClass" and "loadAssembly".
    /// </summary>
    [ConfigurationProperty("Product", IsRequired = true, IsKey = true)]
    public string Product
    {
      get { return this["Product"] as string; }
      set { this["Product"] = value; }
    }

    [ConfigurationProperty("initClass", IsRequired = true)]
    public string InitClass
    {
      get { return this["initClass"] as string; }
      set { this["initClass"] = value; }
    }

    [ConfigurationProperty("loadAssembly", IsRequired = true)]
    public string LoadAssembly
    {
      get { return this["loadAssembly"] as string; }
      set { this["loadAssembly"] = value; }
    }

    public InitData()
    {
    }

    /// <summary>
    /// Only Product is set here, so initClass and loadAssembly remain unset although they are
    /// marked required.
    /// </summary>
    public InitData(string productName)
    {
      Product = productName;
    }

    public InitData(string productName, string winitClass, string wLoadAssembly)
    {
      Product = productName;
      InitClass = winitClass;
      LoadAssembly = wLoadAssembly;
    }
  }
}
