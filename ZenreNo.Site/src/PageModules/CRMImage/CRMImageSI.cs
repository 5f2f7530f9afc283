/*
 * Builds the list of configurable settings for an image module and adds it to the module's
 * settings dictionary. The constructor only traces and passes its arguments to InitSettings.
 * InitSettings first lets the base class register its own settings, then creates one
 * SettingItemSpecial per option. Each item gets a key, a data type that limits what can be
 * entered, a string default, a display order, and the resource file and item used for its labels.
 * All items share the extended group name read from the settings owner. The two layout settings
 * get their choices by listing .ascx files in a folder on disk, so InitSettings needs a live HTTP
 * request.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Web;
using ZenreNo.Configuration.Settings;
using ZenreNo.UI.WebControls;
using ZenreNo.UI.DataTypes;
using ZenreNo.Helpers;
using System.Drawing;
using ZenreNo.Configuration;
using ZenreNo.CRMImage;
using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using System.IO;

namespace ZenreNo.PageModules.CRMImage
{
   /// <summary>
   /// Settings definition for the module; it declares no fields and does all its work through the
   /// dictionary passed to InitSettings.
   /// </summary>
   public class CRMImageSI : PortalCRMModuleControlSI
    {
        /// The constructor of the CRMImageSI instance.
        /// initialize the settings .
        public CRMImageSI(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageSI Ctor BEG.", ModuleTraceSwitch.Sw.Info);

            // Settings are filled in during construction, so once the constructor returns, the
            // dictionary passed in already holds every item added below.
            InitSettings(bSettings, pm);

            if (ModuleTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageSI Ctor END.", ModuleTraceSwitch.Sw.Info);
        }

        #region PUBLIC METHOD

        /// <summary>
        /// initializes the diferent settings corresponding to the module.
        /// </summary>
        /// <param name="bSettings"></param>
        /// <param name="pm"></param>
        public override void InitSettings(ModuleSettingsDictionary bSettings, ISettingsOwner pm)
        {
            if (ModuleTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageSI InitSettings BEG.", ModuleTraceSwitch.Sw.Info);

            // The base call runs before any item here is added, so the base settings are in the
            // dictionary first. The Order values below rise from 2 to 130, leaving room between
            // neighbours.
            base.InitSettings(bSettings, pm);

            // Read once and stamped on each item below, so every setting of this module carries
            // the same extended group name.
            string extGroup = pm.ExtendedResourcesGroup;

           
            #region LIBRARY Setting

            // Not marked Required, and defaults to 0. Value is a string, so the integer default is
            // written with ToString().
            SettingItemSpecial libraryId = new SettingItemSpecial(
                "IMAGE_IMAGELIBID",
                new IntegerDataType());
            libraryId.Value = 0.ToString();
            libraryId.Order = 2;
            libraryId.ExtendedGroupName = extGroup;
            libraryId.ResourceFile = "ResourcesIMGMAN"; ;
            libraryId.ResourceItem = "ResourcesIMG";
            libraryId.EnglishName = "Image library Id";
            libraryId.Description = "Integer which defines the image library associated with this module";
            bSettings.AddSetting(libraryId);

            #endregion

            #region CUSTOM ALBUM PATH Setting

            // Not Required. false.ToString() yields "False" with a capital letter, unlike the
            // literal "false" used for ALLOWBULKLOAD further down.
            SettingItemSpecial useCustomAlbumPath = new SettingItemSpecial(
               "CUSTOM_ALBUMPATH",
               new BooleanDataType());

            useCustomAlbumPath.Value = false.ToString();
            useCustomAlbumPath.Order = 5;
            useCustomAlbumPath.ExtendedGroupName = extGroup;
            useCustomAlbumPath.ResourceFile = "ResourcesIMGMAN";
            useCustomAlbumPath.ResourceItem = "ResourcesIMG";
            useCustomAlbumPath.EnglishName = "Use a custom path for images";
            useCustomAlbumPath.Description = "Check to use a different folder from the portal global folder";
            bSettings.AddSetting(useCustomAlbumPath);

            #endregion

            #region ALBUM PATH Setting

            // Required, and the only item typed as a portal URL. The default "Album" is a bare
            // folder name with no slashes.
            SettingItemSpecial albumPath = new SettingItemSpecial("ALBUMPATH"
                , new PortalUrlDataType());
            albumPath.Required = true;
            albumPath.Value = "Album";
            albumPath.Order = 10;
            albumPath.ExtendedGroupName = extGroup;
            albumPath.ResourceFile = "ResourcesIMGMAN"; ;
            albumPath.ResourceItem = "ResourcesIMG";
            albumPath.EnglishName = "Images Folder";
            albumPath.Description = "Folder where images will be stored after download";
            bSettings.AddSetting(albumPath);

            #endregion

            #region THUMBNAIL RESIZE Setting

            // Each option pairs an enum member, cast to int, with a localized label. This list
            // offers three modes and leaves out DO_NOT_RESIZE, which only the full-size list below
            // includes.
            ArrayList thumbnailResizeMethodOptions = new ArrayList();
            thumbnailResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.FIXED_WIDTH_AND_HEIGHT,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_FIXED_WIDTH_AND_HEIGHT", "Fixed width and height")));
            thumbnailResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.MAINTAIN_ASPECT_FIXED_WIDTH,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_WIDTH", "Maintain aspect fixed width")));
            thumbnailResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.MAINTAIN_ASPECT_FIXED_HEIGHT,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_HEIGHT", "Maintain aspect fixed height")));


            // The two strings after the list name the SettingOption properties the list data type
            // binds to, so the setting stores the numeric code rather than the label.
            SettingItemSpecial thumbnailResizeMethod = new SettingItemSpecial(
                "THUMBNAILRESIZE"
                , new CustomListDataType(thumbnailResizeMethodOptions, "Name", "Val"));

            thumbnailResizeMethod.Required = true;
            // The default is the int code of FIXED_WIDTH_AND_HEIGHT written as a string, the same
            // code the first option in the list was built with.
            thumbnailResizeMethod.Value = ((int)PictureUtil.ImageResizeMode.FIXED_WIDTH_AND_HEIGHT).ToString();
            thumbnailResizeMethod.Order = 20;
            thumbnailResizeMethod.ExtendedGroupName = extGroup;
            thumbnailResizeMethod.ResourceFile = "ResourcesIMGMAN";
            thumbnailResizeMethod.ResourceItem = "ResourcesIMG"; ;
            thumbnailResizeMethod.EnglishName = "Thumbnail resize";
            thumbnailResizeMethod.Description = "Resize mode from downloaded image to full size image";
            bSettings.AddSetting(thumbnailResizeMethod);

            #endregion

            #region THUMBNAIL WIDTH Setting

            // Width and height defaults are bare numbers with no unit suffix. This item is paired
            // with THUMBNAILHEIGHT below, and both default to 200.
            SettingItemSpecial thumbnailWidth = new SettingItemSpecial(
                "THUMBNAILWIDTH"
                , new UnitDataType());
            thumbnailWidth.Required = true;
            thumbnailWidth.Value = "200";
            thumbnailWidth.Order = 30;
            thumbnailWidth.ExtendedGroupName = extGroup;
            thumbnailWidth.ResourceFile = "ResourcesIMGMAN";
            thumbnailWidth.ResourceItem = "ResourcesIMG";
            thumbnailWidth.EnglishName = "Thumbnail width";
            thumbnailWidth.Description = "Width for thumbnail images";
            bSettings.AddSetting(thumbnailWidth);

            #endregion

            #region THUMBNAIL HEIGHT Setting

            SettingItemSpecial ThumbnailHeight = new SettingItemSpecial(
                "THUMBNAILHEIGHT"
                , new UnitDataType());
            ThumbnailHeight.Required = true;
            ThumbnailHeight.Value = "200";
            ThumbnailHeight.Order = 40;
            ThumbnailHeight.ExtendedGroupName = extGroup;
            ThumbnailHeight.ResourceFile = "ResourcesIMGMAN";
            ThumbnailHeight.ResourceItem = "ResourcesIMG"; ;
            ThumbnailHeight.EnglishName = "Thumbnail Height";
            ThumbnailHeight.Description = "Height for thumbnail images";
            bSettings.AddSetting(ThumbnailHeight);

            #endregion
            
            #region ORIGINALRESIZE Setting

            // Four options here against three for thumbnails. DO_NOT_RESIZE is added first, so
            // full-size images can be left unresized.
            ArrayList ResizeMethodOptions = new ArrayList();
            ResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.DO_NOT_RESIZE,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_DONT_RESIZE", "Don't Resize")));
            ResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.FIXED_WIDTH_AND_HEIGHT,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_FIXED_WIDTH_AND_HEIGHT", "Fixed width and height")));
            ResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.MAINTAIN_ASPECT_FIXED_WIDTH,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_WIDTH", "Maintain aspect fixed width")));
            ResizeMethodOptions.Add(new SettingOption((int)PictureUtil.ImageResizeMode.MAINTAIN_ASPECT_FIXED_HEIGHT,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURE_MAINTAIN_ASPECT_FIXED_HEIGHT", "Maintain aspect fixed height")));

            SettingItemSpecial ResizeMethod = new SettingItemSpecial(
                "ORIGINALRESIZE"
                , new CustomListDataType(ResizeMethodOptions, "Name", "Val"));

            ResizeMethod.Required = true;
            // Unlike the thumbnail setting, the default here is MAINTAIN_ASPECT_FIXED_WIDTH, the
            // third option in the list rather than the first.
            ResizeMethod.Value = ((int)PictureUtil.ImageResizeMode.MAINTAIN_ASPECT_FIXED_WIDTH).ToString();
            ResizeMethod.Order = 50;
            ResizeMethod.ExtendedGroupName = extGroup;
            ResizeMethod.ResourceFile = "ResourcesIMGMAN";
            ResizeMethod.ResourceItem = "ResourcesIMG"; ;
            ResizeMethod.EnglishName = "Full size Resize";
            ResizeMethod.Description = "Resize mode from downloaded image to full size image";
            bSettings.AddSetting(ResizeMethod);

            #endregion

            #region ORIGINALWIDTH Setting

            // Together with ORIGINALHEIGHT, the full-size default is 800 by 600; like the
            // thumbnail sizes, these are bare numbers.
            SettingItemSpecial width = new SettingItemSpecial(
                "ORIGINALWIDTH"
                , new UnitDataType());
            width.Required = true;
            width.Value = "800";
            width.Order = 60;
            width.ExtendedGroupName = extGroup;
            width.ResourceFile = "ResourcesIMGMAN";
            width.ResourceItem = "ResourcesIMG"; ;
            width.EnglishName = "Full size Width";
            width.Description = "Width for images displayed in full size";
            bSettings.AddSetting(width);

            #endregion

            #region ORIGINALHEIGHT Setting

            SettingItemSpecial height = new SettingItemSpecial(
                "ORIGINALHEIGHT"
                , new UnitDataType());
            height.Required = true;
            height.Value = "600";
            height.Order = 70;
            height.ExtendedGroupName = extGroup;
            height.ResourceFile = "ResourcesIMGMAN";
            height.ResourceItem = "ResourcesIMG"; ;
            height.EnglishName = "Full size Height";
            height.Description = "Height for images displayed in full size.";
            bSettings.AddSetting(height);

            #endregion

            #region THUMBNAILLAYOUT Setting

            // A Hashtable is used here rather than an ArrayList of SettingOption. Enumerating it
            // yields DictionaryEntry items, which is why both layout list types bind to "Key" and
            // "Value". Its enumeration order is not defined, so the order in which layouts are
            // listed is not fixed.
            Hashtable LayoutsOptions = new Hashtable();

            // MapPath goes through HttpContext.Current, which is null outside a request, so this
            // line throws if InitSettings runs without one. Directory.GetFiles also throws if the
            // Layout folder under the modules path does not exist. An empty folder gives an empty
            // list, while the layout defaults below still name specific files.
            foreach (string file in Directory.GetFiles(HttpContext.Current.Server.MapPath(Config.ModulesPath + "/CRMImage/Layout"), "*.ascx"))
            {
                // For "...\Layout\DefaultThumbnailView.ascx", viewName is "DefaultThumbnailView"
                // and viewUrl is "DefaultThumbnailView.ascx".
                string viewName = System.IO.Path.GetFileNameWithoutExtension(file);
                string viewUrl = System.IO.Path.GetFileName(file);
                // The key is the shown name and the value is the stored file name. Hashtable.Add
                // throws if a key is already present.
                LayoutsOptions.Add(viewName, viewUrl);
            }

            SettingItemSpecial thumbnailLayout = new SettingItemSpecial(
                "THUMBNAILLAYOUT"
                , new CustomListDataType(LayoutsOptions, "Key", "Value"));

            thumbnailLayout.Required = true;
            // The default must equal a stored value, that is, a full file name with its extension,
            // as produced by GetFileName above.
            thumbnailLayout.Value = "DefaultThumbnailView.ascx";
            thumbnailLayout.Order = 80;
            thumbnailLayout.ExtendedGroupName = extGroup;
            thumbnailLayout.ResourceFile = "ResourcesIMGMAN"; ;
            thumbnailLayout.ResourceItem = "ResourcesIMG"; ;
            thumbnailLayout.EnglishName = "Thumbnail Layout";
            thumbnailLayout.Description = "Layout for thumbnail images";
            bSettings.AddSetting(thumbnailLayout);

            #endregion

            #region IMAGELAYOUT Setting

            // Reuses the same LayoutsOptions table, so thumbnail and full-size layouts are chosen
            // from the same set of .ascx files, each with its own default.
            SettingItemSpecial imageLayout = new SettingItemSpecial(
                "IMAGELAYOUT"
                , new CustomListDataType(LayoutsOptions, "Key", "Value"));

            imageLayout.Required = true;
            imageLayout.Value = "DefaultImageView.ascx";
            imageLayout.Order = 90;
            imageLayout.ExtendedGroupName = extGroup;
            imageLayout.ResourceFile = "ResourcesIMGMAN"; ;
            imageLayout.ResourceItem = "ResourcesIMG"; ;
            imageLayout.EnglishName = "Full Size Layout";
            imageLayout.Description = "Layout for images when in full size mode";
            bSettings.AddSetting(imageLayout);

            #endregion

            #region REPEATDIRECTION Setting

            // These options use plain codes 0 and 1 rather than an enum, and the default of 0
            // selects Horizontal.
            ArrayList RepeatDirectionOptions = new ArrayList();
            RepeatDirectionOptions.Add(new SettingOption(0,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_HORIZONTAL", "Horizontal")));
            RepeatDirectionOptions.Add(new SettingOption(1,
                    LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_VERTICAL", "Vertical")));

            SettingItemSpecial repeatDirection = new SettingItemSpecial(
                "REPEATDIRECTION"
                , new CustomListDataType(RepeatDirectionOptions, "Name", "Val"));

            repeatDirection.Required = true;
            repeatDirection.Value = 0.ToString();
            repeatDirection.Order = 100;
            repeatDirection.ExtendedGroupName = extGroup;
            repeatDirection.ResourceFile = "ResourcesIMGMAN"; ;
            repeatDirection.ResourceItem = "ResourcesIMG";
            repeatDirection.EnglishName = "Repeat direction";
            repeatDirection.Description = "Direction for images repetition";
            bSettings.AddSetting(repeatDirection);

            #endregion

            #region REPEATCOLUMNS Setting
            // Bounded from 1 to 200. With the defaults, 12 pictures per page spread over 4 columns
            // fill 3 lines.
            SettingItemSpecial repeatColumns = new SettingItemSpecial(
               "REPEATCOLUMNS"
               , new IntegerDataType());
            repeatColumns.Required = true;
            repeatColumns.Value = "4";
            repeatColumns.Order = 110;
            repeatColumns.ExtendedGroupName = extGroup;
            repeatColumns.ResourceFile = "ResourcesIMGMAN"; ;
            repeatColumns.ResourceItem = "ResourcesIMG";
            repeatColumns.MinValue = 1;
            repeatColumns.MaxValue = 200;
            repeatColumns.EnglishName = "Columns number";
            repeatColumns.Description = "How many columns displayed on a same line";
            bSettings.AddSetting(repeatColumns);

            #endregion

            #region  Pictures per page Settings
            // Bounded from 1 to 999. The default of 12 is a multiple of the default column count
            // of 4, so a full page ends on a complete line.
            SettingItemSpecial picturesPerPage = new SettingItemSpecial(
                  "PICTURESPERPAGE"
                   , new IntegerDataType());
            picturesPerPage.Required = true;
            picturesPerPage.Value = "12";
            picturesPerPage.Order = 120;
            picturesPerPage.ExtendedGroupName = extGroup;
            picturesPerPage.ResourceFile = "ResourcesIMGMAN"; ;
            picturesPerPage.ResourceItem = "ResourcesIMG";
            picturesPerPage.MinValue = 1;
            picturesPerPage.MaxValue = 999;
            picturesPerPage.EnglishName = "Images/Page";
            picturesPerPage.Description = "How many pictures on each page";
            bSettings.AddSetting(picturesPerPage);

            #endregion

            #region  Bulk load
            // Off by default and not Required. Stored as the literal "false" rather than through
            // false.ToString().
            SettingItemSpecial ServerBulkLoad = new SettingItemSpecial(
                  "ALLOWBULKLOAD"
                   , new BooleanDataType());

            ServerBulkLoad.Value = "false";
            ServerBulkLoad.Order = 130;
            ServerBulkLoad.ExtendedGroupName = extGroup;
            ServerBulkLoad.ResourceFile = "ResourcesIMGMAN";
            ServerBulkLoad.ResourceItem = "ResourcesIMG";
            ServerBulkLoad.EnglishName = "Allow server bulk load";
            ServerBulkLoad.Description = "Checked will allow copying all images from a server folder.";
            bSettings.AddSetting(ServerBulkLoad);

            #endregion

            // The closing trace is gated by CrmImageTrace rather than ModuleTraceSwitch, so
            // whether it prints depends on that switch's own level.
            if (CrmImageTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CRMImageSI InitSettings END.", CrmImageTrace.Sw.Info);

        }


        #endregion
    }

}
