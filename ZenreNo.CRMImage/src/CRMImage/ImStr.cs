/*
 * Central store of constant strings and sizes for the image module. It holds resource names, CRM
 * entity and field names, portal setting keys, database column names with their matching SQL
 * parameter names, and keys for values passed between page blocks. Two small classes at the end
 * each hold one static trace switch, created when its class is first touched. Code checks these
 * switches before writing verbose or error trace lines.
 */
using System;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Web.UI;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using Telerik.Web.UI;
using SELTATIX.ServerControls;
using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMImage
{
    public class ImStr
    {
        /// <summary>
        /// Used together with ResourceItem on each SettingItem that CRMImageInit adds, to locate
        /// localized text.
        /// </summary>
        public const string ResourceFile = "ResourcesIMGMAN";
        public const string ResourceItem = "ResourcesIMG";

        // dynentity entity names
        public const string adnimage = "adn_image";

        // dynentity field names
        public const string adnimagename = "adn_name";

        public const string ImageDisplayName = "Image";
        public const string ImageDisplayColName = "Images";
        public const string ImagePrimaryDisplayName = "Name";
        /// <summary>
        /// Upper length bound for the primary name field; ImageThumbnailMaxLen below plays the same
        /// role for the thumbnail field.
        /// </summary>
        public const int ImagePrimaryMaxLen = 100;

        // dynentity field names
        public const string adnimageid = "adn_imageid";
        public const string adnexternalid = "adn_externalid";
        public const string adnimagelibid = "adn_imagelibid";
        public const string adncategory = "adn_category";
        public const string adnthumbnail = "adn_thumbnail";

        public const int ImageThumbnailMaxLen = 500;

        //PortalSettings ADDing
        public const string CRMImageSettings = "CRM_IMAGE_SETTINGS";

        public const string IMAGE_MOD_CAT = "IMAGE_MOD_CAT";
        public const string ImageModuleCat = "Image";

        /// <summary>
        /// These are brace-wrapped GUID texts, and some contain lowercase hex digits. Any
        /// comparison against uppercased text, as in SecureImagePage, must therefore uppercase them
        /// too.
        /// </summary>
        public const string CRMImageGuid = "{D76D2022-5C9F-4923-B187-A65D9DC04A06}";
        public const string CRMImageSingleGuid = "{02287BDB-1B05-41b4-85C9-3834A8CCCE57}";
        public const string CRMImageBookGuid = "{661EC290-CADF-4341-976F-854D366B0C3B}";
        public const string CRMAddImageGuid = "{59490794-4C15-476a-B2AD-1B973258295E}";

        /// <summary>
        /// The upper-case keys from here to IFramePageMenu name module settings. AlbumPath,
        /// ImageFormat and IFramePageMenu are the three that CRMImageInit adds with defaults.
        /// </summary>
        public const string RepeatDirection = "REPEATDIRECTION";
        public const string RepeatColumns = "REPEATCOLUMNS";
        public const string PicturePerPage = "PICTURESPERPAGE";
        public const string PicturePerPageDetail = "PICTURESPERPAGEDETAIL";

        public const string AllowBulkLoad = "ALLOWBULKLOAD";

        public const string CustomAlbumPath = "CUSTOM_ALBUMPATH";
        public const string ImageLibId = "IMAGE_IMAGELIBID";

        public const string AlbumPath = "ALBUMPATH";

        public const string ThumbnailResize = "THUMBNAILRESIZE";
        public const string ThumbnailWidth = "THUMBNAILWIDTH";
        public const string ThumbnailHeight = "THUMBNAILHEIGHT";

        public const string OriginalResize = "ORIGINALRESIZE";
        public const string OriginalWidth = "ORIGINALWIDTH";
        public const string OriginalHeight = "ORIGINALHEIGHT";

        public const string ThumbnailLayout = "THUMBNAILLAYOUT";
        public const string ImageLayout = "IMAGELAYOUT";
        public const string ImageFormat = "IMG_IMAGE_FORMAT";
        public const string IFramePageMenu = "IMG_IFRAMEPAGEMENU";

        public const string PICTURES_INVALID_IMAGE_FILE = "PICTURES_INVALID_IMAGE_FILE";
        public const string PICTURES_INVALID_DATA = "PICTURES_INVALID_DATA";
        public const string PICTURES_INVALID_ORDER = "PICTURES_INVALID_ORDER";
        public const string PICTURES_SPECIFY_FILENAME = "PICTURES_SPECIFY_FILENAME";

        public const string DBMetadataXml = "MetadataXml";
        public const string DBCaption = "Caption";
        public const string DBKeywords = "Keywords";
        public const string DBCategory = "Category";
        public const string DBShortDescription = "ShortDescription";
        public const string DBLongDescription = "LongDescription";
        public const string DBCrmImageId = "CrmImageId";
        public const string DBImageId = "ImageId";
        public const string DBEntityName = "EntityName";
        public const string DBDisplayOrder = "DisplayOrder";
        public const string DBPage = "Page";
        public const string DBRecordsPerPage = "RecordsPerPage";
        public const string DBCRMId = "CRMId";

        public const string ATMetadataXml = "@MetadataXml";
        public const string ATCaption = "@Caption";
        public const string ATKeywords = "@Keywords";
        public const string ATCategory = "@Category";
        public const string ATCrmImageId = "@CrmImageId";
        public const string ATShortDescription = "@ShortDescription";
        public const string ATLongDescription = "@LongDescription";
        public const string ATImageId = "@ImageId";
        public const string ATEntityName = "@EntityName";
        public const string ATDisplayOrder = "@DisplayOrder";
        public const string ATPage = "@Page";
        public const string ATRecordsPerPage = "@RecordsPerPage";
        public const string ATCRMId = "@CRMId";

        /// <summary>
        /// MetaAlbumPath is AlbumPath in mixed case, a different key from the settings key
        /// ALBUMPATH. The two are not interchangeable wherever lookups are case-sensitive.
        /// </summary>
        public const string MetaAlbumPath = "AlbumPath";

        //PAGE-BLOCK constants
        //PAGE-BLOCK this is the rawurl that contains also ? parameters
        public const string ItemID = "ItemID";
        //PAGE-BLOCK this is the CRM Guid containing all - no _orig, _thumb etc.
        public const string ItemCrmID = "ItemCrmID";
        //PAGE-BLOCK the ZenreNo Image Database integer primary key
        public const string ImageDBID = "ImageDBID";
        //PAGE-BLOCK Module ID instance - integer primary key in ADN Database
        public const string ModuleID = "ModuleID";
        public const string IsEditable = "IsEditable";
        public const string IsDeletable = "IsDeletable";

        public const string RequestEntityName = "RequestEntityName";
        public const string AttachedName = "AttachedName";
        /// <summary>
        /// The value of MetaDBEntityName is DBEntityName, while the constant named DBEntityName
        /// holds EntityName; go by the values, not the names.
        /// </summary>
        public const string MetaDBEntityName = "DBEntityName";
        public const string EntityID = "EntityID";

        public const string CatId = "CatId";
        public const string CatFilterId = "CatFilterId";
        public const string PageNum = "PageNum";
        public const string ParentPageNum = "ParentPageNum";

        public const string SortKey = "SortKey";

        public const string IsUnderCRM = "IsUnderCRM";
        public const string ThumbnailFilename = "ThumbnailFilename";
        public const string ModifiedFilename = "ModifiedFilename";
        /// <summary>
        /// These metadata keys share words with the THUMBNAILWIDTH-style setting keys but differ in
        /// case, so they name separate entries.
        /// </summary>
        public const string MetaThumbnailWidth = "ThumbnailWidth";
        public const string MetaThumbnailHeight = "ThumbnailHeight";
        public const string MetaModifiedWidth = "ModifiedWidth";
        public const string MetaModifiedHeight = "ModifiedHeight";
    }

    public class CrmImageTrace
    {
        /// <summary>
        /// Created once when CrmImageTrace is first used. CRMImageInit tests its TraceVerbose and
        /// TraceError before formatting trace text, so disabled tracing costs only the flag test.
        /// </summary>
        public static ADNTraceSwitch Sw = new ADNTraceSwitch("CrmImageTrace", "Trace Switch for Crm Image Module");
    }

    public class ImageMetaDataTrace
    {
        /// <summary>
        /// Same pattern as CrmImageTrace, under its own switch name, so the metadata class's trace
        /// level is kept apart.
        /// </summary>
        public static ADNTraceSwitch Sw = new ADNTraceSwitch("ImageMetaDataTrace", "Trace Switch for ImageMetaData class");
    }
}
