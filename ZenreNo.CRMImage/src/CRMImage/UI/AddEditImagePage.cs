using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using ZenreNo.Settings.CRMImage;

namespace ZenreNo.CRMImage.UI
{
    /// <summary>
    /// Base of the pages that add or edit pictures: the picture's metadata (kept across postbacks),
    /// the album folder of the module, and SaveImage, which writes the full size and thumbnail
    /// files and the picture's row.
    /// </summary>
    public class AddEditImagePage : ZenreNo.UI.StdAuxPage
    {
        public AddEditImagePage() : base() { }

        public AddEditImagePage(bool HasUpd, bool HasCancel, bool HasSaveClose, bool HasDelete)
            : base(HasUpd, HasCancel, HasSaveClose, HasDelete) { }

        private CRMImageDB _ImageDB;
        public CRMImageDB ImageDB
        {
            get { return _ImageDB ?? (_ImageDB = new CRMImageDB()); }
        }

        private ImageMetaData _Metadata;
        /// <summary>Built from MetadataXml when that is set, so postbacks find the picture's data.</summary>
        public ImageMetaData Metadata
        {
            get
            {
                if (_Metadata == null)
                {
                    _Metadata = new ImageMetaData();
                    if (!string.IsNullOrEmpty(MetadataXml))
                        _Metadata.LoadXml(MetadataXml);
                }
                return _Metadata;
            }
        }

        public string MetadataXml
        {
            get { return (string)ViewState["MetadataXml"]; }
            set { ViewState["MetadataXml"] = value; }
        }

        public string GetMetadata(string key)
        {
            return Metadata.GetMetadata(key);
        }

        public void SetMetadata(string key, string val)
        {
            Metadata.SetMetadata(key, val);
            MetadataXml = Metadata.OuterXml;
        }

        private int _ImageDBID = -1;
        /// <summary>The picture's row id: the ImageDBID query argument, then the row SaveImage wrote.</summary>
        public int ImageDBID
        {
            get
            {
                if (_ImageDBID == -1)
                    _ImageDBID = int.TryParse(Request.Params[ImStr.ImageDBID], out int id) ? id : 0;
                return _ImageDBID;
            }
            set { _ImageDBID = value; }
        }

        /// <summary>On the first load of an existing picture, its metadata and keywords come from its row.</summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack && ImageDBID > 0)
            {
                using (SqlDataReader dr = ImageDB.GetCRMImage(ImageDBID))
                {
                    if (dr.Read())
                    {
                        MetadataXml = (string)dr[ImStr.DBMetadataXml];
                        Keywords = dr[ImStr.DBKeywords] as string;
                        _Metadata = null;
                    }
                }
            }
            base.OnLoad(e);
        }

        public string Keywords { get; set; }
        public string ThumbnailFilename { get; set; }
        public string ModifiedFilename { get; set; }

        /// <summary>The module's own album folder when CUSTOM_ALBUMPATH is set, else the portal's.</summary>
        public string AlbumPath
        {
            get
            {
                if (moduleSettingsDic.ContainsKey(ImStr.CustomAlbumPath) && moduleSettingsDic[ImStr.CustomAlbumPath].ToBool())
                    return moduleSettingsDic[ImStr.AlbumPath].FullPath;
                return portalSettings.CustomSettings[ImStr.AlbumPath].FullPath;
            }
        }

        /// <summary>Physical folder of the album, ending with a separator.</summary>
        public string PathToSave
        {
            get { return Path.Combine(Server.MapPath(AlbumPath), string.Empty) + Path.DirectorySeparatorChar; }
        }

        /// <summary>The files of a server folder, for a bulk load.</summary>
        public string[] GetAllServerFile(string dir)
        {
            return Directory.GetFiles(dir);
        }

        /// <summary>The name of the n-th picture of a load: format takes {0} = caption, {1} = n.</summary>
        public string FormatName(int n, string caption, string format)
        {
            return string.IsNullOrEmpty(format) ? caption : string.Format(CultureInfo.InvariantCulture, format, caption, n);
        }

        /// <summary>
        /// Writes the picture in the album as a full size file and a thumbnail (rotated and flipped as
        /// asked, sized by the resize options) in the portal's image format, sets the metadata, and
        /// adds the picture's row (ImageDBID becomes its id) or, with update, rewrites row ImageDBID.
        /// With saveInDB the two files' bytes are stored in the row too.
        /// </summary>
        public void SaveImage(Guid crmId, FileInfo file, int thumbnailWidth, int thumbnailHeight, int originalWidth, int originalHeight,
            string shortDescription, string longDescription, string caption, int category, string keywords, bool saveInDB,
            string flip, string rotate, PicResizeOption thumbnailResize, PicResizeOption originalResize, Guid fileId, bool update)
        {
            bool jpeg = portalSettings.CustomSettings[ImStr.ImageFormat].Value == "Jpeg";
            string ext = jpeg ? "jpg" : "png";
            ModifiedFilename = string.Format("{0}_orig.{1}", fileId, ext);
            ThumbnailFilename = string.Format("{0}_thumb.{1}", fileId, ext);
            string dir = PathToSave;
            Directory.CreateDirectory(dir);
            Size modified, thumbnail;
            using (Bitmap src = new Bitmap(file.FullName))
            {
                src.RotateFlip((RotateFlipType)Enum.Parse(typeof(RotateFlipType),
                    (string.IsNullOrEmpty(rotate) ? "RotateNone" : rotate) + (string.IsNullOrEmpty(flip) ? "FlipNone" : flip)));
                modified = SaveSized(src, originalWidth, originalHeight, originalResize, dir + ModifiedFilename, jpeg);
                thumbnail = SaveSized(src, thumbnailWidth, thumbnailHeight, thumbnailResize, dir + ThumbnailFilename, jpeg);
            }
            SetMetadata(ImStr.DBCaption, caption);
            SetMetadata(ImStr.DBShortDescription, shortDescription);
            SetMetadata(ImStr.DBLongDescription, longDescription);
            SetMetadata(ImStr.CatId, category.ToString());
            SetMetadata(ImStr.EntityID, crmId.ToString());
            SetMetadata(ImStr.ModifiedFilename, ModifiedFilename);
            SetMetadata(ImStr.ThumbnailFilename, ThumbnailFilename);
            SetMetadata(ImStr.MetaModifiedWidth, modified.Width.ToString());
            SetMetadata(ImStr.MetaModifiedHeight, modified.Height.ToString());
            SetMetadata(ImStr.MetaThumbnailWidth, thumbnail.Width.ToString());
            SetMetadata(ImStr.MetaThumbnailHeight, thumbnail.Height.ToString());
            byte[] pic1 = saveInDB ? File.ReadAllBytes(dir + ModifiedFilename) : null;
            byte[] pic2 = saveInDB ? File.ReadAllBytes(dir + ThumbnailFilename) : null;
            int libId = moduleSettingsDic.ContainsKey(ImStr.ImageLibId) ? moduleSettingsDic[ImStr.ImageLibId].ToInt() : 0;
            string user = ZenreNo.Configuration.PortalSettings.CurrentIdentity.Name;
            if (update)
                ImageDB.UpdateCRMImage(ImageDBID, libId, crmId, caption, category, user, MetadataXml, shortDescription, keywords, pic1, pic2);
            else
                ImageDBID = ImageDB.AddCRMImage(crmId, libId, caption, category, MetadataXml, shortDescription, keywords, user, DateTime.Now, pic1, pic2);
        }

        private static Size SaveSized(Image src, int width, int height, PicResizeOption option, string fileName, bool jpeg)
        {
            double rx = (double)width / src.Width, ry = (double)height / src.Height;
            switch (option)
            {
                case PicResizeOption.Resize: break;
                case PicResizeOption.FixedWidth: ry = rx; break;
                case PicResizeOption.FixedHeight: rx = ry; break;
                case PicResizeOption.Min: rx = ry = Math.Max(rx, ry); break;
                case PicResizeOption.Max: rx = ry = Math.Min(rx, ry); break;
                case PicResizeOption.Resample: rx = ry = Math.Min(1, Math.Min(rx, ry)); break;
                default: rx = ry = 1; break;
            }
            Size size = new Size(Math.Max(1, (int)Math.Round(src.Width * rx)), Math.Max(1, (int)Math.Round(src.Height * ry)));
            using (Bitmap b = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(src, 0, 0, size.Width, size.Height);
                }
                b.Save(fileName, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
            }
            return size;
        }
    }
}
