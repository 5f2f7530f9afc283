/*
 * Fills a module settings dictionary with the settings every portal module shares, in four groups:
 * layout, advanced layout, button display and culture. Each item gets a key, a data type, a sort
 * order within its group, a default value, an English name, a description and the module setting
 * type. It is then added to the dictionary. The owner given to InitSettings is stored in Owner
 * before any item is built. When all items are added, the dictionary's settings-created event is
 * raised with the dictionary and that owner, so handlers can extend it. Portal settings come from
 * the current request, or from portal 0 when no HTTP context exists. ResetWrapper attaches the
 * security wrapper to an entity that lacks it.
 */
namespace ZenreNo.Configuration.Settings
{
    using ZenreNo.CRMWrapper;
    using ZenreNo.Design;
    using ZenreNo.Diagnostics;
    using ZenreNo.Helpers;
    using ZenreNo.Security;
    using ZenreNo.UI.DataTypes;
    using ZenreNo.UI.WebControls;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.Web;

    /// <summary>
    /// Classe de base pour l'initialisation des settings dans un module portal.
    /// </summary>
    public class PortalModuleControlSI : ISettingsInitializer
    {
        /// <summary>
        /// portalSettings
        /// </summary>
        public PortalSettings portalSettings { get{
            // Inside a request the stored PortalSettings is returned as is; InitSettings
            // dereferences it, so the Items entry must be present.
            if (HttpContext.Current != null)
            {
                return (PortalSettings)HttpContext.Current.Items["PortalSettings"];
            }
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI portalSettings in DESIGN MODE LOADING Portal '0'", ModuleTraceSwitch.Sw.Info);
            }
            // A new PortalSettings(0) is constructed on every access without a context, so
            // InitSettings, which reads portalSettings twice when custom layouts are allowed,
            // builds two instances.
            return new PortalSettings(0);
        } }
        /// <summary>
        /// Owner
        /// </summary>
        protected ISettingsOwner _Owner;
        /// <summary>
        /// Wrapper
        /// </summary>
        protected CRMWrapperBase Wrapper { get { return PortalSecurity.Wrapper; } }
        /// <summary>
        /// Reset du wrapper si besoin.
        /// </summary>
        /// <param name="dynEnt">Entité qu'on doit reseter</param>
        protected virtual void ResetWrapper(DynEntity dynEnt)
        {
            // Wrapper is read once so that HasWrapper and SetWrapper are given the same instance;
            // an entity already holding it is left unchanged.
            CRMWrapperBase w = Wrapper;
            if (!dynEnt.HasWrapper(w))
                dynEnt.SetWrapper(w);
        }

        #region IModuleControl Members
        /// <summary>
        /// Module owner
        /// </summary>
        public virtual ISettingsOwner Owner
        {
            // Set by InitSettings at its start, so overriding setters run during initialization.
            set { _Owner = value; }
            get { return _Owner; }
        }
        #endregion

        /// <summary>
        /// Ctor vide.
        /// </summary>
        public PortalModuleControlSI()
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI Empty Ctor Called.", ModuleTraceSwitch.Sw.Info);
            }
        }

        /// <summary>
        /// Ctor pour les settings dynamiques.
        /// </summary>
        /// <param name="bSettings">Dictionnaire de Settings déjà renseigné</param>
        /// <param name="pm">le Module à initialiser</param>
        public PortalModuleControlSI(ModuleSettingsDictionary bSettings,
            ISettingsOwner pm)
        {
            // InitSettings is virtual and called from the constructor, so a derived override runs
            // before the derived constructor body and cannot rely on fields that body sets.
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI Ctor BEG.", ModuleTraceSwitch.Sw.Info);
            }
            InitSettings(bSettings, pm);
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI Ctor BEG.", ModuleTraceSwitch.Sw.Info);
            }
        }
        #region ISettingsInitializer Members
        /// <summary>
        /// Initialisation du dictionnaire de Settings avec les settings communs à tous les modules
        /// </summary>
        /// <param name="bSettings">Module Settings Dictionary à initialiser</param>
        public virtual void InitSettings(ModuleSettingsDictionary bSettings)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI InitSettings BEG.", ModuleTraceSwitch.Sw.Info);
            }
            // Passes a null owner, so Owner is reset to null and the created-event arguments carry
            // null too.
            InitSettings(bSettings, null);
        }

        /// <summary>
        /// Initialisation du dictionnaire de Settings avec les settings communs à tous les modules
        /// </summary>
        /// <param name="bSettings">Module Settings Dictionary à initialiser</param>
        /// <param name="pm">ISettingsOwner sur laquelle se trouvent les settings</param>
        public virtual void InitSettings(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
        {
            #region

            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI InitSettings BEG.", ModuleTraceSwitch.Sw.Info);
            }
            #region SETTINGS GROUP LAYOUT_SETTINGS
            // Assigned before building items, so Owner is already current for any override or
            // handler that reads it during this call.
            this.Owner = pm;
            SettingItemGroup curGroup = SettingItemGroup.LAYOUT_SETTINGS;
            // Layout orders run 110010, 110020, 110022, (110025), 110030, 110050 to 110080; the
            // optional custom-layout item takes 110025, so the others keep their positions whether
            // it is present or not.
            int nStart = 110000;

            SettingItem fsm = new SettingItem("MODULESETTINGS_APPLY_MODULELAYOUT", new BooleanDataType());
            fsm.Order = nStart + 10;
            fsm.Group = curGroup;
            // Defaults are stored as strings even for boolean types: "True" or "False".
            fsm.Value = "True";
            fsm.EnglishName = "Apply Module Layout";
            fsm.Description = "Check this box to apply selected layout to this module";
            fsm.Type = SettingsType.Module;
            bSettings.AddSetting(fsm);

            ArrayList layout = new ArrayList();
            layout.Add(new SettingOption(0, LocalizeHelper.Localize("MODULESETTINGS_MODULELAYOUT_DEFAULT", "Default")));
            layout.Add(new SettingOption(1, LocalizeHelper.Localize("MODULESETTINGS_MODULELAYOUT_ALT", "Alt")));

            // The default "0" corresponds to the first option, built with 0; the second option is
            // built with 1.
            SettingItem ml = new SettingItem("MODULESETTINGS_MODULELAYOUT", new CustomListDataType(layout, "Name", "Val"));
            ml.Order = nStart + 20;
            ml.Group = curGroup;
            ml.Value = 0.ToString();
            ml.EnglishName = "Module Layout";
            ml.Description = "Choose a layout for this module";
            ml.Type = SettingsType.Module;
            bSettings.AddSetting(ml);

            SettingItem nnml = new SettingItem("MODULESETTINGS_APPLY_LAYOUT_NOSKIN", new BooleanDataType());
            nnml.Order = nStart + 22;
            nnml.Group = curGroup;
            nnml.Value = "False";
            nnml.EnglishName = "No layout skin when no header";
            nnml.Description = "Don't apply layout skin when no header";
            nnml.Type = SettingsType.Module;
            bSettings.AddSetting(nnml);

            // The custom module layout choice is offered only when the portal allows it; otherwise
            // no item with this key is added.
            if (portalSettings.AllowCustomModulesLayout)
            {
                ModulesLayoutManager manager = new ModulesLayoutManager(this.portalSettings.PortalPath);
                ArrayList mplayouts = manager.GetModulesLayouts();
                ModulesLayoutItem mlitem = new ModulesLayoutItem(string.Empty, ItemOrigin.None);
                // A blank entry with an empty name is inserted first, so the list begins with an
                // empty choice; no default Value is set for this item.
                mplayouts.Insert(0, mlitem);
                SettingItem mpl = new SettingItem("MODULESETTINGS_MODULE_MODULELAYOUT", new CustomListDataType(mplayouts, "Name", "Name"));
                mpl.Order = nStart + 25;
                mpl.Group = curGroup;
                mpl.EnglishName = "Custom Module Layout";
                mpl.Description = "Set a custom layout for this module only";
                mpl.Type = SettingsType.Module;
                bSettings.AddSetting(mpl);
            }

            SettingItem ft = new SettingItem("MODULESETTINGS_SHOW_TITLE", new BooleanDataType());
            ft.Order = nStart + 30;
            ft.Group = curGroup;
            ft.Value = "True";
            ft.EnglishName = "Show Title";
            ft.Description = "Switches title display on/off";
            ft.Type = SettingsType.Module;
            bSettings.AddSetting(ft);

            SettingItem ch = new SettingItem("MODULESETTINGS_CONTENT_HEIGHT", new UnitDataType());
            // Required with "0" as default; per its description, 0 means no minimum height. Width
            // below follows the same rule.
            ch.Value = "0";
            ch.Required = true;
            ch.Order = nStart + 50;
            ch.Group = curGroup;
            ch.EnglishName = "Content Height";
            ch.Description = "Minimum height(in pixels) of the content area of this module. (0 for none)";
            ch.Type = SettingsType.Module;
            bSettings.AddSetting(ch);

            SettingItem cw = new SettingItem("MODULESETTINGS_CONTENT_WIDTH", new UnitDataType());
            cw.Value = "0";
            cw.Required = true;
            cw.Order = nStart + 60;
            cw.Group = curGroup;
            cw.EnglishName = "Content Width";
            cw.Description = "Width of the content area of this module. (0 for none)";
            cw.Type = SettingsType.Module;
            bSettings.AddSetting(cw);

            SettingItem cs = new SettingItem("MODULESETTINGS_CONTENT_SCROLLING", new BooleanDataType());
            cs.Value = "False";
            cs.Order = nStart + 70;
            cs.Group = curGroup;
            cs.EnglishName = "Content Scrolling";
            cs.Description = "Set to enable/disable scrolling of Content based on height and width settings.";
            cs.Type = SettingsType.Module;
            bSettings.AddSetting(cs);

            SettingItem ws = new SettingItem("MODULESETTINGS_WIDTH_STRETCHING", new BooleanDataType());
            ws.Value = "True";
            ws.Order = nStart + 80;
            ws.Group = curGroup;
            ws.EnglishName = "Module Auto Stretch";
            ws.Description = "Set to enable/disable automatic stretching of the module's width to fill the empty area to the right of the module.";
            ws.Type = SettingsType.Module;
            bSettings.AddSetting(ws);

            #endregion

            #region ADVANCED LAYOUT SETTINGS
            curGroup = SettingItemGroup.ADVANCED_LAYOUT_SETTINGS;
            // This group's order base is the enum value itself, unlike the literal bases of the
            // other groups, so its items sort at that value plus 10 to 80.
            nStart = (int)curGroup;
            SettingItem outsideDiv = new SettingItem("MODULESETTINGS_USE_INNERDIV", new BooleanDataType());
            outsideDiv.Value = "True";
            outsideDiv.Order = nStart + 10;
            outsideDiv.Group = curGroup;
            outsideDiv.EnglishName = "Use external Div";
            outsideDiv.Description = "Use an external div element around the module div itself.";
            outsideDiv.Type = SettingsType.Module;
            bSettings.AddSetting(outsideDiv);

            SettingItem extCssClass = new SettingItem("MODULESETTINGS_EXTCSSCLASS", new StringDataType());
            extCssClass.Order = nStart + 20;
            extCssClass.Group = curGroup;
            extCssClass.EnglishName = "External Div Css class";
            extCssClass.Description = "This Css class will be applied to the external div element of module.";
            extCssClass.Type = SettingsType.Module;
            bSettings.AddSetting(extCssClass);

            SettingItem extCssStyle = new SettingItem("MODULESETTINGS_EXTSTYLE", new StringDataType());
            extCssStyle.Order = nStart + 30;
            extCssStyle.Group = curGroup;
            extCssStyle.EnglishName = "External Div Style";
            extCssStyle.Description = "This Css style will be applied to the external div element of module.";
            extCssStyle.Type = SettingsType.Module;
            bSettings.AddSetting(extCssStyle);

            SettingItem cssClass = new SettingItem("MODULESETTINGS_CSSCLASS", new StringDataType());
            cssClass.Order = nStart + 40;
            cssClass.Group = curGroup;
            cssClass.EnglishName = "Module Css class";
            cssClass.Description = "This Css class will be applied to the div element of module.";
            cssClass.Type = SettingsType.Module;
            bSettings.AddSetting(cssClass);

            SettingItem cssStyle = new SettingItem("MODULESETTINGS_STYLE", new StringDataType());
            cssStyle.Order = nStart + 50;
            cssStyle.Group = curGroup;
            cssStyle.EnglishName = "Module Style";
            cssStyle.Description = "This Css style will be applied to the div element of module.";
            cssStyle.Type = SettingsType.Module;
            bSettings.AddSetting(cssStyle);

            ArrayList cssPositions = new ArrayList();
            cssPositions.Add(new NameListItem("absolute"));
            cssPositions.Add(new NameListItem("fixed"));
            cssPositions.Add(new NameListItem("relative"));
            cssPositions.Add(new NameListItem("static"));
            SettingItem cssPosition = new SettingItem("MODULESETTINGS_CSSPOSITION", new CustomListDataType(cssPositions, "Name", "Name"));
            cssPosition.Order = nStart + 60;
            // The default "relative" must stay one of the four names added above for the list to
            // match it.
            cssPosition.Value = "relative";
            cssPosition.Group = curGroup;
            cssPosition.EnglishName = "Module Default position";
            cssPosition.Description = "If no css style is defined for module, this position will be used in style for its div.";
            cssPosition.Type = SettingsType.Module;
            bSettings.AddSetting(cssPosition);

            SettingItem useOverflow = new SettingItem("MODULESETTINGS_USE_OVERFLOW", new BooleanDataType());
            useOverflow.Order = nStart + 70;
            useOverflow.Value = "False";
            useOverflow.Group = curGroup;
            useOverflow.EnglishName = "Module use overflow";
            useOverflow.Description = "When the module is not a scrolling one, should we use a css overflow style.";
            useOverflow.Type = SettingsType.Module;
            bSettings.AddSetting(useOverflow);

            SettingItem overflow = new SettingItem("MODULESETTINGS_OVERFLOW", new StringDataType());
            overflow.Order = nStart + 80;
            // Free text with default "auto"; it is used only in the case described for the
            // overflow flag above it.
            overflow.Value = "auto";
            overflow.Group = curGroup;
            overflow.EnglishName = "Module default overflow";
            overflow.Description = "If no css style is defined for module, this overflow parameter will be used in style for its div.";
            overflow.Type = SettingsType.Module;
            bSettings.AddSetting(overflow);
            #endregion

            #region BUTTON_DISPLAY_INFO

            curGroup = SettingItemGroup.BUTTON_DISPLAY_SETTINGS;
            // Button orders are 140030, 140040, 140045 and 140050; no item uses 140010 or 140020.
            nStart = 140000;
            ArrayList buttonDisplay = new ArrayList();
            // Options are added with values 0, 2, 3, 1, so display order differs from value order;
            // the default "0" selects "Image only", the first entry.
            buttonDisplay.Add(new SettingOption(0,
                LocalizeHelper.Localize("MODULESETTINGS_BUTTON_DISPLAY_IMAGE", "Image only")));

            buttonDisplay.Add(new SettingOption(2,
                LocalizeHelper.Localize("MODULESETTINGS_BUTTON_DISPLAY_TEXT", "Text only")));

            buttonDisplay.Add(new SettingOption(3,
                LocalizeHelper.Localize("MODULESETTINGS_BUTTON_DISPLAY_BOTH", "Image and Text (CSS)")));

            buttonDisplay.Add(new SettingOption(1,
                LocalizeHelper.Localize("MODULESETTINGS_BUTTON_DISPLAY_IMAGECSS", "Image only (CSS)")));
            
            SettingItem bd = new SettingItem("MODULESETTINGS_BUTTON_DISPLAY", new CustomListDataType(buttonDisplay,"Name","Val"));
            bd.Order = nStart + 30;
            bd.Group = curGroup;
            bd.Value = 0.ToString();
            bd.EnglishName = "Display Buttons as:";
            bd.Description = "Choose how you want module buttons to be displayed. Note that settings other than 'Image only' may require Zen or special treatment in the ModulesLayout.";
            bd.Type = SettingsType.Module;
            bSettings.AddSetting(bd);

            SettingItem fsa = new SettingItem("MODULESETTINGS_SHOW_ARROW_BUTTONS", new BooleanDataType());
            fsa.Value = "True";
            fsa.Order = nStart + 40;
            fsa.Group = curGroup;
            fsa.EnglishName = "Show Arrow Admin Buttons";
            fsa.Description = "Show Arrow Admin buttons?";
            fsa.Type = SettingsType.Module;
            bSettings.AddSetting(fsa);

            SettingItem bph = new SettingItem("MODULESETTINGS_BUTTONS_AS_POPUP", new BooleanDataType());
            bph.Value = "False";
            bph.Order = nStart + 45;
            bph.Group = curGroup;
            bph.EnglishName = "Buttons as popup";
            bph.Description = "Buttons will be popup ?";
            bph.Type = SettingsType.Module;
            bSettings.AddSetting(bph);

            SettingItem fsh = new SettingItem("MODULESETTINGS_SHOW_HELP_BUTTON", new BooleanDataType());
            fsh.Value = "False";
            fsh.Order = nStart + 50;
            fsh.Group = curGroup;
            fsh.EnglishName = "Show Help Button";
            fsh.Description = "Show help button in title if exists documentation for this module";
            fsh.Type = SettingsType.Module;
            bSettings.AddSetting(fsh);
            #endregion
            #region CULTURE_SETTINGS
            // The culture group's orders start at 130010 for the multi-select and 130011 for the
            // first per-culture title.
            nStart = 130000;
            curGroup = SettingItemGroup.CULTURE_SETTINGS;

            CultureInfo[] cultures = PortalModuleControl.GetLanguageList(true);
            SettingItem si = new SettingItem("MODULESETTINGS_CULTURE", new MultiSelectListDataType(cultures, "DisplayName", "Name"));
            // An empty default means no culture is selected.
            si.Value = string.Empty;
            si.Order = nStart + 10;
            si.Group = curGroup;
            si.EnglishName = "Culture";
            si.Description = "Choose culture. Invariant cultures shows the module always.";
            si.Type = SettingsType.Module;
            bSettings.AddSetting(si);
            // titleStart moves only when an item is actually added, so title orders stay
            // contiguous: for cultures invariant, en-US, fr-FR, the invariant one is skipped and
            // EN_US gets 130011, FR_FR 130012.
            int titleStart = nStart + 11;
            foreach (CultureInfo culture in cultures)
            {
                // Builds the key suffix from the culture name: "en-US" becomes "EN_US", giving the
                // key MODULESETTINGS_TITLE_EN_US.
                string key = culture.Name.ToUpper().Replace('-', '_');
                // The invariant culture gets no title item, nor does a culture whose title item is
                // already in the dictionary.
                if (culture != CultureInfo.InvariantCulture && !bSettings.ContainsUpperKey("MODULESETTINGS_TITLE_" + key))
                {
                    SettingItem si2 = new SettingItem("MODULESETTINGS_TITLE_" + key, new StringDataType());
                    si2.Order = titleStart;
                    si2.Group = curGroup;
                    // The English name shows the raw culture name such as "Title (en-US)", while
                    // the description uses the culture's English display name.
                    si2.EnglishName = "Title (" + culture.Name + ")";
                    si2.Description = "Set title for " + culture.EnglishName + " culture.";
                    si2.Type = SettingsType.Module;
                    bSettings.AddSetting(si2);
                    titleStart++;
                }
            }
            #endregion

            // Raised only after every common item is in the dictionary, so handlers see the
            // complete set and can add or change items; pm may be null when the one-argument
            // overload was used.
            ModuleSettingsCreatedEventArgs bsea = new ModuleSettingsCreatedEventArgs(bSettings, pm);
            bSettings.OnModuleSettingsCreated(bsea);
            if (ModuleTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]PortalModuleControlSI InitSettings END.", ModuleTraceSwitch.Sw.Info);
            }
            #endregion
        }
        #endregion
    }
}
