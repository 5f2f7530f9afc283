/*
 * Wires the CRM image module into portal startup in two stages. The static constructor runs once,
 * before the class is first used. It scans the executing assembly for DynEntity subclasses that
 * carry a non-public nested Ftor type and constructs one instance of each, so their static setup
 * runs. Each constructed CRMImageInit instance then subscribes to the static
 * portal-settings-created event. The handler adds the module's settings group and three default
 * settings (images path, image format, iframe page menu) to the dictionary the event carries.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using ZenreNo.Configuration;
using ZenreNo.UI.DataTypes;
using System.Reflection;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMImage
{
    public class CRMImageInit
    {
        // in the static ctor, we analyse all DynEntities present in this module.
        // The static ctor is called when the first DynEntity inheritor is called from Executingassembly.
        static CRMImageInit()
        {
            // analise all the classes in the assembly being compiled = called from the current module
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageInit static Ctor BEG.", CRMDynTraceSwitch.Sw.Info);

            // Only the assembly holding this code is scanned, so DynEntity subclasses defined in
            // other assemblies are not touched here.
            Assembly currasm = System.Reflection.Assembly.GetExecutingAssembly();
            foreach (Type type in currasm.GetTypes())
            {
                // type will surely be a class
                if (type.IsSubclassOf(typeof(DynEntity)) && type.IsClass)
                {
                    // check if it has an intermediary class and invoke its ctor
                    Type myIntermediaryClass = type.GetNestedType("Ftor", BindingFlags.NonPublic);
                    // True means no Ftor was found. The trace below prints this flag under the
                    // label Intermediary class, so True there means the class is absent.
                    bool bNoIntermediaryClass = (myIntermediaryClass == null);
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageInit static Ctor found Name: {0}, Intermediary class: {1}.", type.Name, bNoIntermediaryClass), CRMDynTraceSwitch.Sw.Info);
                    if (!bNoIntermediaryClass)
                    {
                        // GetConstructor with Type.EmptyTypes looks only for a public
                        // parameterless constructor of the entity type itself, not of Ftor.
                        // Creating that instance forces the entity's static constructor to run
                        // before Invoke returns.
                        ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
                        ci.Invoke(new object[0]);
                        if (CRMDynTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]DynEntity static Ctor after invoke Name: {0}.", type.Name), CRMDynTraceSwitch.Sw.Info);
                    }
                }
            }
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageInit static Ctor END.", CRMDynTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Each instance adds its own handler to the static event, so every instance constructed
        /// makes the handler run once more on each raise of the event.
        /// </summary>
        public CRMImageInit()
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageInit Ctor called at: {0}", DateTime.UtcNow.ToLongTimeString()), CrmImageTrace.Sw.Info);
            //
            // hook relevant events
            //
            PortalSettingsDictionary.PortalSettingsCreatedEvent += PortalSettings_PortalSettingsCreatedEvent;

        }

        private void PortalSettings_PortalSettingsCreatedEvent(ZenreNo.Configuration.PortalSettingsCreatedEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageInit PortalSettings_PortalSettingsCreatedEvent BEG BaseSettings.Count: {0}", e.BaseSettings.Count), CrmImageTrace.Sw.Info);

            // settings is the same dictionary object as e.BaseSettings, so the Count in the END
            // trace includes whatever AddSetting added.
            SettingsDictionary settings = e.BaseSettings;
            try
            {

                // The group is registered in the global AllGroups table under its integer value,
                // and only when that key is absent, so repeated events do not add it twice.
                SettingItemGroup group = SettingItemGroup.CRM_IMAGE_SETTINGS;

                // add to AllGroups if not present
                if (!SettingItemGroups.AllGroups.ContainsKey((int)group))
                    SettingItemGroups.AllGroups.Add((int)group, ImStr.CRMImageSettings);
                // The three settings take consecutive orders starting at the group's integer
                // value. For example, a group value of 10 would give them 10, 11 and 12, which
                // keeps them together in display order.
                int Order = (int)group;

                // 
                // add module-specific settings
                //

                //
                // Module Defaults
                //

                SettingItem set = new SettingItem(ImStr.AlbumPath, new PortalUrlDataType());
                set.Required = true;
                set.Value = "Album";
                set.Group = group;
                set.Order = Order;
                set.ResourceFile = ImStr.ResourceFile;
                set.ResourceItem = ImStr.ResourceItem;
                set.EnglishName = "Images path";
                set.Description = "Folder under current portal where all images files are physically stored.";
                settings.AddSetting(set);

                // Drop-down
                ListDataType formatType = new ListDataType("Jpeg;Png");

                SettingItem imgFmt = new SettingItem(ImStr.ImageFormat, formatType);
                imgFmt.Required = true;
                // The default Png is one of the two entries of the semicolon-separated list above.
                imgFmt.Value = "Png";
                imgFmt.Group = group;
                imgFmt.Order = Order + 1;
                imgFmt.ResourceFile = ImStr.ResourceFile;
                imgFmt.ResourceItem = ImStr.ResourceItem;
                imgFmt.EnglishName = "Images format";
                imgFmt.Description = "Image format used to save image files.";
                settings.AddSetting(imgFmt);

                SettingItem iFrameMenu = new SettingItem(ImStr.IFramePageMenu, new IntegerDataType());
                iFrameMenu.Required = true;
                // The integer setting holds its default as text, the string form of
                // StStr.PageImageManMenuID.
                iFrameMenu.Value = StStr.PageImageManMenuID.ToString();
                iFrameMenu.Group = group;
                iFrameMenu.Order = Order + 2;
                iFrameMenu.ResourceFile = ImStr.ResourceFile;
                iFrameMenu.ResourceItem = ImStr.ResourceItem;
                iFrameMenu.EnglishName = "IFrame Page Menu";
                iFrameMenu.Description = "Page menu dedicated to CrmImage Iframes.";
                settings.AddSetting(iFrameMenu);

            }
            catch (Exception exc)
            {
                if (CrmImageTrace.Sw.TraceError)
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageInit PortalSettings_PortalSettingsCreatedEvent ex:{0}", exc), CrmImageTrace.Sw.Info);
                // throw; rethrows with the original stack trace kept. The END trace below is
                // written only when all three settings were added without an exception.
                throw;
            }
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageInit PortalSettings_PortalSettingsCreatedEvent END ok Count: {0}", e.BaseSettings.Count), CrmImageTrace.Sw.Info);
        }
    }
}
