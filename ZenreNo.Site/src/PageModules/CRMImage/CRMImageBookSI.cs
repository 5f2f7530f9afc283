/*
 * Builds the configuration settings for an image book module. The constructor passes the settings
 * dictionary and its owner to InitSettings. That method lets the base class add its own items
 * first, then appends fifteen image-specific items, each stamped with the owner's resource group
 * and one shared resource file and item. Two of the lists are filled at run time by scanning
 * module folders on the server for .ascx files, so InitSettings needs an active HttpContext and
 * existing folders. The Order values run from 5 to 150 and leave gaps between items.
 */
using System;
using System.Web;
using System.Collections;
using System.IO;
using ZenreNo.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.UI.WebControls;
using ZenreNo.Diagnostics;
using ZenreNo.UI.DataTypes;
using ZenreNo.Helpers;

namespace ZenreNo.PageModules.CRMImage
{
    /// <summary>
    /// Settings definition for the image book; all of its work happens in InitSettings, which both
    /// the constructor and outside callers can use.
    /// </summary>
    public class CRMImageBookSI : PortalCRMModuleControlSI
    {
        /// <summary>
        /// Base settings
        /// </summary>
        public CRMImageBookSI(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
        {
            // The BEG and END trace lines frame the constructor, so a missing END in a verbose
            // trace points to a failure inside InitSettings.
            if (ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSI Ctor BEG.", ModuleTraceSwitch.Sw.Info);
            InitSettings(bSettings, pm);
            if (ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSI Ctor END.", ModuleTraceSwitch.Sw.Info);
        }

        public override void InitSettings(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSI InitSettings BEG.", ModuleTraceSwitch.Sw.Info);
            // The base items are added before any of these, so this method only extends the
            // dictionary the base class fills.
            base.InitSettings(bSettings, pm);

            // Read once and written onto every item below, so all of them appear under the same
            // group.
            string grModule = pm.ExtendedResourcesGroup;

            SettingItemSpecial item = new SettingItemSpecial("CUSTOM_ALBUMPATH", new BooleanDataType());
            // Defaults are stored as strings even for boolean and numeric types. The data type
            // attached to the item decides how the text is read.
            item.Value = "False";
            item.Order = 5;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Use a custom path for images";
            item.Description = "Check to use a different folder from the portal globa folder";
            bSettings.AddSetting(item);

            // Required, with a default folder name of "Album". Per its own description, it only
            // matters when CUSTOM_ALBUMPATH is checked.
            item = new SettingItemSpecial("ALBUMPATH", new PortalUrlDataType());
            item.Required = true;
            item.Value = "Album";
            item.Order = 20;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Répertoire de stockage";
            item.Description = "Nom du répertoire ou stocker les images";
            bSettings.AddSetting(item);

            // The thumbnail choices are options 1 to 3 only. Unlike the ORIGINALRESIZE list below,
            // there is no option 0, so a thumbnail is never left at its source size.
            ArrayList tn = new ArrayList();
            tn.Add(new SettingOption(1, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_FIXED_WIDTH_AND_HEIGHT", "Fixed width and height")));
            tn.Add(new SettingOption(2, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_WIDTH", "Maintain aspect fixed width")));
            tn.Add(new SettingOption(3, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_HEIGHT", "Maintain aspect fixed height")));
            item = new SettingItemSpecial("THUMBNAILRESIZE", new CustomListDataType(tn, "Name", "Val"));
            item.Required = true;
            // The default is the enum member's integer written as text, so it only shows as
            // selected if that number matches one of the option values 1 to 3 above.
            item.Value = ((int)ZenreNo.DataTypes.Libraries.ResizeMode.FixedWidthAndHeight).ToString();
            item.Order = 30;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Adaptation du format pour icones";
            item.Description = "Traitement appliqué aux images collectées pour obtenir des images de taille réduite";
            bSettings.AddSetting(item);

            // The thumbnail defaults of 100 by 75 and the full-size defaults of 800 by 600 share a
            // 4:3 ratio (100/75 = 800/600).
            item = new SettingItemSpecial("THUMBNAILWIDTH", new UnitDataType());
            item.Required = true;
            item.Value = "100";
            item.Order = 40;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Largeur icones";
            item.Description = "Largeur des images de taille réduite (icones)";
            bSettings.AddSetting(item);

            item = new SettingItemSpecial("THUMBNAILHEIGHT", new UnitDataType());
            item.Required = true;
            item.Value = "75";
            item.Order = 50;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Hauteur icones";
            item.Description = "Hauteur des images de taille réduite (icones)";
            bSettings.AddSetting(item);

            // Same numbering as the thumbnail list, with option 0 added so full-size images can be
            // kept unchanged.
            ArrayList ol = new ArrayList();
            ol.Add(new SettingOption(0, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_DONT_RESIZE", "Don't Resize")));
            ol.Add(new SettingOption(1, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_FIXED_WIDTH_AND_HEIGHT", "Fixed width and height")));
            ol.Add(new SettingOption(2, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_WIDTH", "Maintain aspect fixed width")));
            ol.Add(new SettingOption(3, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_HEIGHT", "Maintain aspect fixed height")));
            item = new SettingItemSpecial("ORIGINALRESIZE", new CustomListDataType(ol, "Name", "Val"));
            item.Required = true;
            // Defaults to keeping the aspect ratio at a fixed width. With ORIGINALWIDTH at 800,
            // only the width is fixed and the height follows from the source image.
            item.Value = ((int)ZenreNo.DataTypes.Libraries.ResizeMode.MaintainAspectFixedWidth).ToString();
            item.Order = 60;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Adaptation format pour image";
            item.Description = "Traitement appliqué aux images collectées pour obtenir des images de taille normale";
            bSettings.AddSetting(item);

            item = new SettingItemSpecial("ORIGINALWIDTH", new UnitDataType());
            item.Required = true;
            item.Value = "800";
            item.Order = 70;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Largeur images";
            item.Description = "Largeur des images de taille normale";
            bSettings.AddSetting(item);

            item = new SettingItemSpecial("ORIGINALHEIGHT", new UnitDataType());
            item.Required = true;
            item.Value = "600";
            item.Order = 80;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Hauteur images";
            item.Description = "Hauteur des images de taille normale";
            bSettings.AddSetting(item);

            // Off by default. When on, its description allows loading every image in one server
            // folder at once.
            item = new SettingItemSpecial("ALLOWBULKLOAD", new BooleanDataType());
            item.Value = "false";
            item.Order = 85;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";

            item.EnglishName = "Autoriser le multi-chargement";
            item.Description = "Autorise le chargement de toutes les images contenues dans un répertoire sur le serveur";
            bSettings.AddSetting(item);

            // Maps each layout's bare name, used as the key, to its file name, used as the value;
            // filled from the Thumbnails folder below.
            Hashtable templates = new Hashtable();

            // MapPath goes through HttpContext.Current, so this throws when no request is active.
            // Directory.GetFiles throws if the folder does not exist, and an empty folder yields
            // an empty choice list.
            string[] layouts = Directory.GetFiles(HttpContext.Current.Server.MapPath(ZenreNo.Settings.Config.ModulesPath + "/CRMImageBook/Layout/Thumbnails"), "*.ascx");
            string layoutName, layoutPath;
            foreach (string path in layouts)
            {
                // Splits a full file path into the bare name and the file name, e.g.
                // "...\Layout\Thumbnails\DefaultThumbnailView.ascx" gives key
                // "DefaultThumbnailView" and value "DefaultThumbnailView.ascx".
                layoutName = System.IO.Path.GetFileNameWithoutExtension(path);
                layoutPath = System.IO.Path.GetFileName(path);
                // Hashtable.Add throws on a duplicate key, so two files with the same bare name
                // would stop InitSettings here.
                templates.Add(layoutName, layoutPath);
            }

            // "Key" and "Value" pick the fields of each Hashtable entry, so the list shows bare
            // names and stores file names. Hashtable order is not fixed, so the choices may appear
            // in any order.
            item = new SettingItemSpecial("THUMBNAILLAYOUT", new CustomListDataType(templates, "Key", "Value"));
            item.CouldOverride = false;
            item.Required = true;
            // The default is a file name, matching what the list stores. It selects nothing if
            // DefaultThumbnailView.ascx is absent from the folder.
            item.Value = "DefaultThumbnailView.ascx";
            item.Order = 90;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Mise en pages détails";
            item.Description = "Mise en page pour afficher les images d'une même entité";
            bSettings.AddSetting(item);

            // A fresh table, so thumbnail layouts do not mix into the general layout list.
            templates = new Hashtable();

            // GetFiles without a SearchOption only looks at the top folder. The files in
            // Layout/Thumbnails are therefore not offered here, only the .ascx files directly in
            // Layout.
            layouts = Directory.GetFiles(HttpContext.Current.Server.MapPath(ZenreNo.Settings.Config.ModulesPath + "/CRMImageBook/Layout/"), "*.ascx");
            foreach (string path in layouts)
            {
                layoutName = System.IO.Path.GetFileNameWithoutExtension(path);
                layoutPath = System.IO.Path.GetFileName(path);
                templates.Add(layoutName, layoutPath);
            }

            item = new SettingItemSpecial("IMAGELAYOUT", new CustomListDataType(templates, "Key", "Value"));
            item.CouldOverride = false;
            item.Required = true;
            // Like the thumbnail default, this names a file that must exist in the Layout folder
            // to be selectable.
            item.Value = "DefaultImageView.ascx";
            item.Order = 100;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Mise en page générale";
            item.Description = "Mise en page pour afficher chaque ensemble d'images";
            bSettings.AddSetting(item);

            // Two options: 0 for horizontal and 1 for vertical.
            ArrayList repeat = new ArrayList();
            repeat.Add(new SettingOption(0, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_HORIZONTAL", "Horizontal")));
            repeat.Add(new SettingOption(1, LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_VERTICAL", "Vertical")));

            item = new SettingItemSpecial("REPEATDIRECTION", new CustomListDataType(repeat, "Name", "Val"));
            item.CouldOverride = false;
            item.Required = true;
            // The default is Direction.Horizontal's integer value as text, which must match option
            // 0 or 1 to be selected.
            item.Value = ((int)ZenreNo.DataTypes.Libraries.Direction.Horizontal).ToString();
            item.Order = 110;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.EnglishName = "Direction de répétition";
            item.Description = "Direction de répétition du motif";
            bSettings.AddSetting(item);

            // Column count between 1 and 200, defaulting to 6 per row when the direction is
            // horizontal.
            item = new SettingItemSpecial("REPEATCOLUMNS", new IntegerDataType());
            item.CouldOverride = false;
            item.Required = true;
            item.Value = "6";
            item.Order = 130;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.MinValue = 1;
            item.MaxValue = 200;
            item.EnglishName = "Repeat columns";
            item.Description = "Number of columns";
            bSettings.AddSetting(item);

            item = new SettingItemSpecial("PICTURESPERPAGE", new IntegerDataType());
            item.CouldOverride = false;
            item.Required = true;
            // The default of 9999 equals MaxValue, so out of the box the largest allowed number of
            // entity images fits on one page.
            item.Value = "9999";
            item.Order = 140;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.MinValue = 1;
            item.MaxValue = 9999;
            item.EnglishName = "Images /Page";
            item.Description = "Number of Entity images per page";
            bSettings.AddSetting(item);

            // Same bounds and default as PICTURESPERPAGE, but applied to the detail images of a
            // single entity.
            item = new SettingItemSpecial("PICTURESPERPAGEDETAIL", new IntegerDataType());
            item.CouldOverride = false;
            item.Required = true;
            item.Value = "9999";
            item.Order = 150;
            item.ExtendedGroupName = grModule;
            item.ResourceFile = "ResourcesIMGMAN";
            item.ResourceItem = "ResourcesIMG";
            item.MinValue = 1;
            item.MaxValue = 9999;
            item.EnglishName = "Detail images/Page";
            item.Description = "Number of detail images par page";
            bSettings.AddSetting(item);
            // Only reached if every AddSetting and folder scan above succeeded; an exception
            // leaves a BEG trace with no END.
            if (ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageBookSI InitSettings END.", ModuleTraceSwitch.Sw.Info);
        }
    }
}
