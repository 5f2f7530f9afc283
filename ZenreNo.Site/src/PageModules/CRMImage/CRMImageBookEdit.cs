/*
 * Edit page for one image-book entry linked to a CRM item, identified by entity name, CRM item id
 * and image database id. On first load it reads the entry, fills the caption, order, descriptions,
 * category combo and thumbnail preview, adds context elements to the metadata XML and keeps the
 * result in MetadataXml so postbacks can reload it. On Update with no upload it writes the
 * descriptions into the metadata and rewrites the existing row. With uploads it stores each file,
 * creates a CRM image record, calls SaveImage, then updates the first row and adds one row per
 * further file. Handlers are attached in OnInit, and the entity name is resolved lazily.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Hosting;
using System.Drawing;
using System.Data.SqlClient;
using Telerik.Web.UI;
using System.Globalization;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections;
using ZenreNo.CRMImage;
using ZenreNo.Security;
using ZenreNo.Configuration;
using ZenreNo.CRMImage.UI;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.Helpers;
using ZenreNo.Settings;


namespace ZenreNo.PageModules.CRMImage
{
    /// <summary>
    /// ItemCrmID, ImageDBID, Metadata, MetadataXml, paths and settings are not declared here and
    /// come from AddEditImagePage; this class supplies the controls, the three event handlers and
    /// the button placeholders the base class asks for.
    /// </summary>
    public class CRMImageBookEdit : AddEditImagePage
    {
        protected Label PageTitleLabel;
        protected PlaceHolder PlaceHolderButtons2;
        protected ScriptManagerProxy SCMPImageBookEdit;
        protected RadProgressManager Radprogressmanager1;
        protected RadScriptBlock RadScriptBlock1;
        protected Label PageTitleCreate;
        protected RadTabStrip RadTabStrip2;
        protected RadMultiPage RadMultiPage2;
        protected RadPageView FilePageView;
        protected RadUpload RadUpload1;
        protected Literal BulkFormatLiteral;
        protected TextBox BulkFormat;
        protected RadPageView ImageParameters;
        protected Literal Literal2;
        protected RadComboBox selFlip;
        protected Literal Literal3;
        protected RadComboBox selRotate;
        protected System.Web.UI.WebControls.Image Img2Edit;
        protected RadProgressArea RadProgressArea1;
        protected RadTabStrip RadTabStrip3;
        protected RadMultiPage RadMultiPage3;
        protected RadPageView RadPageView1;
        protected Literal Literal4;
        protected TextBox Caption;
        protected RadComboBox RadComboCat;
        protected Literal OrderLiteral;
        protected RadNumericTextBox Order;
        protected Literal Literal1;
        protected TextBox KeyWords;
        protected Literal Literal6;
        protected RadEditor RadEditorSD;
        protected RadPageView RadPageView2;
        protected RadEditor RadEditorLD;
        protected Label Message;
        protected PlaceHolder PlaceHolderButtons;

        /// <summary>
        /// Cache for solvedEntityName; an empty string means it has not been resolved yet, so
        /// resolution runs again on each access until a non-empty name is found.
        /// </summary>
        private string _solvedEntityName = string.Empty;

        #region Constructor
        public CRMImageBookEdit() : base(true,true,true,true) { }
        #endregion

        #region Property
        /// <summary>
        /// Tries the request's entity type name first, then the configured EntityName. If both are
        /// empty it traces and throws, so every handler that uses the name stops on a misconfigured
        /// page. Once found, the name is reused for the rest of this page instance.
        /// </summary>
        private string solvedEntityName
        {
            get
            {
                if (_solvedEntityName == string.Empty)
                {
                    _solvedEntityName = RequestEntityTypename;
                    if (_solvedEntityName == string.Empty)
                    {
                        _solvedEntityName = EntityName;
                    }
                    if (_solvedEntityName == string.Empty)
                    {
                        // PageID goes into the message so the page lacking the EntityName setting
                        // can be identified from the trace or the error.
                        var msg = string.Format("[E]CRMImageBookEdit EntityName not defined in settings for Page: {0}", PageID);
                        if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(msg, CrmImageTrace.Sw.Info); }
                        throw new Exception(msg);
                    }
                }
                return _solvedEntityName;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Binds the adn_category picklist of adn_image to the combo, with "val" as item value and
        /// "name" as item text, then marks the item whose value matches the stored category.
        /// </summary>
        void FillCatCombo(Guid CrmId, int catId)
        {
            var pl = Wrapper.Util.ListFromPickList("adn_category", "adn_image");

            RadComboCat.DataSource = pl;
            RadComboCat.DataValueField = "val";
            RadComboCat.DataTextField = "name";
            RadComboCat.DataBind();

            // The stored id is compared as text against the trimmed item value, so catId 3 matches
            // an item valued " 3". If no item matches, the combo keeps its default selection.
            var doToString = catId.ToString();
            foreach (RadComboBoxItem item in RadComboCat.Items)
            {
                if (item.Value.Trim() == doToString)
                {
                    item.Selected = true;
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Both ids must come with the request; if either is empty or zero the page throws before
        /// reading anything. The first request loads the entry from the database, and a postback
        /// only rebuilds Metadata from MetadataXml so the Update and Delete handlers work on the
        /// same metadata.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            if (ItemCrmID==Guid.Empty || ImageDBID == 0)
            {
                var msg = "[E]CRMImageBookEdit Page_Load ItemCrmID or ImageBDID not set in querystring";
                if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(msg, CrmImageTrace.Sw.Info); }
                throw new Exception(msg);
            }

            if (CrmImageTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit Page_Load BEG ItemCrmID: {0}, ImageDBID:{1}, IsPostBack: {2}, RequestEntityName: {3}",
                                                  ItemCrmID, ImageDBID, IsPostBack, RequestEntityTypename), CrmImageTrace.Sw.Info);
            }
            if (!IsPostBack)
            {
                // Localize title
                PageTitleLabel.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGEBOOK_UPDTITLE", "Update an image");

                // The album path is used twice below: as the base of the thumbnail URL and as the
                // AlbumPath metadata element.
                string path = this.AlbumPath;
                RadUpload1.MaxFileInputsCount = 1;

                // Declared outside the try so the finally block can close the reader whether
                // reading succeeds or throws.
                SqlDataReader dr = null;
                try
                {
                    dr = ImageDB.GetSingleCRMImageBook(solvedEntityName, ItemCrmID, ImageDBID);
                    if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                    "[V]CRMImageBookEdit Page_Load HasRows: {0}", dr.HasRows), CrmImageTrace.Sw.Info); }
                    // With no matching row the controls stay empty, yet MetadataXml is still
                    // overwritten below from whatever Metadata holds.
                    if (dr.Read())
                    {
                        // The direct casts need non-null columns; a DBNull value throws an
                        // InvalidCastException, which the catch below traces and rethrows.
                        RadEditorSD.Content = (string)dr["ShortDescription"];
                        Order.Text = dr["DisplayOrder"].ToString();
                        // MetadataXml is set from the row before the XML is parsed; the elements
                        // added further down reach MetadataXml only through the assignment after
                        // the try block.
                        MetadataXml = (string)dr["MetadataXml"];
                        Metadata.LoadXml(MetadataXml);
                        RadEditorLD.Content = GetMetadata("LongDescription");
                        Caption.Text = (string)dr["Caption"];
                        int Cat = (int)dr["Category"];
                        Guid CrmId = (Guid)dr["CrmImageId"];
                        ThumbnailFilename = GetMetadata("ThumbnailFilename");
                        ModifiedFilename = GetMetadata("ModifiedFilename");
                        // The preview is sized from the stored thumbnail dimensions; a value that
                        // is not an integer makes int.Parse throw into the catch below.
                        Img2Edit.Width = int.Parse(GetMetadata("ThumbnailWidth"));
                        Img2Edit.Height = int.Parse(GetMetadata("ThumbnailHeight"));

                        Img2Edit.AlternateText = Caption.Text;

                        // The URL joins the album path with the thumbnail file name taken from the
                        // metadata, not with the modified file.
                        string imgsrc = ZenreNo.Settings.Path.WebPathCombine(path, ThumbnailFilename);
                        if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                        "[V]CRMImageBookEdit PageLoad ImgSrc :{0}", imgsrc), CrmImageTrace.Sw.Info); }
                        Img2Edit.ImageUrl = imgsrc;
                        // The visibility style is set explicitly so the preview shows once an
                        // image is loaded.
                        Img2Edit.Style.Add(HtmlTextWriterStyle.Visibility, "visible");
                        // These context elements go into the metadata so that MetadataXml carries
                        // the album path, ids, module and entity names into later postbacks;
                        // IsEditable is always written as False.
                        Metadata.CreateElement("AlbumPath", path);
                        Metadata.CreateElement("ItemCrmID", ItemCrmID.ToString());
                        Metadata.CreateElement("ImageDBID", ImageDBID.ToString());
                        Metadata.CreateElement("ModuleID", ModuleID.ToString());
                        Metadata.CreateElement("IsEditable", false.ToString());
                        Metadata.CreateElement("RequestEntityName", solvedEntityName);
                        Metadata.CreateElement("EntityID", CrmId.ToString());
                        Metadata.CreateElement("EntityName", EntityName);

                        // The category combo is filled last, after the row has supplied the
                        // category id to select.
                        FillCatCombo(CrmId, Cat);
                    }
                }
                catch (Exception ex)
                {
                    if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[E]CRMImageBookEdit Page_Load ex: {0}", ex), CrmImageTrace.Sw.Info); }
                    // Plain throw keeps the original stack trace after tracing.
                    throw;
                }
                finally
                {
                    if (dr != null)
                    {
                        dr.Close();
                    }
                }
                // Serialises the metadata, including the added context elements, so the postback
                // branch below can restore it.
                MetadataXml = Metadata.OuterXml;
            }
            else
            {
                // On postback an empty MetadataXml leaves Metadata unchanged instead of passing an
                // empty string to LoadXml.
                if (!String.IsNullOrEmpty(MetadataXml))
                {
                    Metadata.LoadXml(MetadataXml);
                }
            }

            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit Page_Load END.", CrmImageTrace.Sw.Info); }
        }

        #region AllowedModules
        /// <summary>
        /// Returns one module GUID as a string with its braces trimmed, so the list holds the bare
        /// 36-character form; a new list is built on every read.
        /// </summary>
        protected override System.Collections.ArrayList AllowedModules
        {
            get
            {
                ArrayList allowedModules = new ArrayList();
                allowedModules.Add(("{661EC290-CADF-4341-976F-854D366B0C3B}").Trim('{', '}'));
                return allowedModules;
            }
        }
        #endregion

        /// <summary>
        /// Setting e.Cancel and returning tells the page's update flow that saving failed, with the
        /// reason shown in Message. Without an upload only the existing row is rewritten; each
        /// uploaded file goes through disk, CRM and database steps in turn.
        /// </summary>
        private void CRMImageBookEdit_Update(object sender, ZenreNo.UI.TELVELORPageEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update BEG ItemCrmID: {0}, ImageDBID:{1}, Order: {2}", ItemCrmID, ImageDBID, Order.Text), CrmImageTrace.Sw.Info); }

            #region test displayorder correct
            // Order.Value is nullable, so an empty box makes .Value throw; that is reported as an
            // invalid order. The cast truncates, so 4.7 becomes 4.
            int displayOrder = 0;
            try
            {
                displayOrder = (int)Order.Value.Value;
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                "[E]CRMImageBookEdit CRMImageBookEdit_Update Parsing displayOder ex: {0}", ex), CrmImageTrace.Sw.Info); }
                Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_ORDER", "Invalid Order");
                e.Cancel = true;
                return;
            }
            #endregion

            // A missing or empty THUMBNAILRESIZE setting falls back to Resample; otherwise the
            // number is cast to the enum without checking it names a defined member.
            PicResizeOption thumbnailResize = (!moduleSettingsDic.ContainsKey("THUMBNAILRESIZE") || moduleSettingsDic["THUMBNAILRESIZE"].Value == string.Empty)
                                                ? PicResizeOption.Resample : (PicResizeOption)moduleSettingsDic["THUMBNAILRESIZE"].ToInt();
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update thumbnailResize: {0}", thumbnailResize), CrmImageTrace.Sw.Info); }

            // Same rule for the original image, falling back to FixedWidth.
            PicResizeOption originalResize = (!moduleSettingsDic.ContainsKey("ORIGINALRESIZE") || moduleSettingsDic["ORIGINALRESIZE"].Value == string.Empty)
                                                ? PicResizeOption.FixedWidth : (PicResizeOption)moduleSettingsDic["ORIGINALRESIZE"].ToInt();
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update originalResize: {0}", originalResize), CrmImageTrace.Sw.Info); }

            // Creates the target folder, with no effect if it already exists; uploaded files are
            // written there below.
            Directory.CreateDirectory(PathToSave);

            // Unlike the resize options, these four size settings are read without a ContainsKey
            // check, and each unit value is truncated to an int.
            int thumbnailWidth = (int)moduleSettingsDic["THUMBNAILWIDTH"].ToUnit().Value;
            int thumbnailHeight = (int)moduleSettingsDic["THUMBNAILHEIGHT"].ToUnit().Value;
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update thumbnailWidth: {0}, thumbnailHeight: {1}", thumbnailWidth, thumbnailHeight), CrmImageTrace.Sw.Info); }
            int originalWidth = (int)moduleSettingsDic["ORIGINALWIDTH"].ToUnit().Value;
            int originalHeight = (int)moduleSettingsDic["ORIGINALHEIGHT"].ToUnit().Value;
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update originalWidth: {0}, originalHeight: {1}", originalWidth, originalHeight), CrmImageTrace.Sw.Info); }

            // The selected category must be a numeric string; this parse sits outside any try
            // block, so a failure leaves the handler as an exception, not as a Message.
            int catId = int.Parse(RadComboCat.SelectedValue);

            // dbId holds the row's current id and is passed as the new id when the first uploaded
            // file rewrites that row.
            int dbId = ImageDBID;
            string format = portalSettings.CustomSettings["IMG_IMAGE_FORMAT"].Value;
            // Only the exact, case-sensitive value "Jpeg" gives the jpg extension; any other
            // format value gives png.
            string ext = (format == "Jpeg") ? "jpg" : "png";
            if (RadUpload1.UploadedFiles.Count > 0)
            {


                // BulkFormatN is the pattern FormatName combines with the display order and the
                // caption text to name each uploaded image.
                string BulkFormatN = Server.HtmlDecode(Server.HtmlEncode(BulkFormat.Text));

                // Counts processed files: while it is 0 the database step updates the existing
                // row, after that it adds new rows.
                int contImgs = 0;
                if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[V]CRMImageBookEdit CRMImageBookEdit_Update BEG Upload Files Count: {0}.", RadUpload1.UploadedFiles.Count), CrmImageTrace.Sw.Info); }
                foreach (UploadedFile file in RadUpload1.UploadedFiles)
                {
                    // A new id per file keeps file names unique and is passed to SaveImage with
                    // the file.
                    Guid fileId = Guid.NewGuid();
                    // The caption is built from the current display order, which is also the
                    // order written to the database below. For example, starting at 3, the first
                    // caption uses 3 and the database entry stores 3.
                    string caption = FormatName(displayOrder, Caption.Text, BulkFormatN);
                    if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                     "[V]CRMImageBookEdit CRMImageBookEdit_Update ImageName: '{0}'", caption), CrmImageTrace.Sw.Info); }
                    // For entity "account" and png the name is "account_<guid>.png"; PathToSave is
                    // joined by plain concatenation, so it must end with a path separator.
                    String fileName = string.Format("{0}_{1}.{2}", solvedEntityName, fileId, ext);
                    string physicalFilepath = PathToSave + fileName;

                    try
                    {
                        file.SaveAs(physicalFilepath);
                        // FileInfo of the stored upload, which SaveImage receives as its source.
                        FileInfo fInfo = new FileInfo(physicalFilepath);
                        // The CRM record is named with the built caption and owned by the current
                        // user.
                        ADNDynImage entImg = new ADNDynImage(Security.PortalSecurity.Wrapper, caption);
                        entImg.SetOwnerFromUserId();
                        Guid newImgId = Guid.Empty;
                        try
                        {
                            // The category is set before Create so it is stored in the new record.
                            entImg.adn_category = catId;
                            newImgId = entImg.Create();
                            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                             "[V]CRMImageBookEdit CRMImageBookEdit_Update created CrmId: {0}.", newImgId), CrmImageTrace.Sw.Info); }
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                            "[E]CRMImageBookEdit CRMImageBookEdit_Update Error adding in CRM ex: {0}", ex)); }
                            // If the CRM record cannot be created, the file already saved to disk
                            // is removed and the error goes to the outer catch, which cancels the
                            // update.
                            File.Delete(physicalFilepath);
                            throw;
                        }
                        try
                        {
                            // SaveImage gets the new CRM id, the size and resize settings, the
                            // descriptions, keywords and the flip and rotate choices. A failure is
                            // traced and rethrown to the outer catch, which cancels the update.
                            SaveImage(newImgId, fInfo, thumbnailWidth, thumbnailHeight,
                                        originalWidth, originalHeight,
                                        RadEditorSD.Content, RadEditorLD.Content,
                                        caption, catId, KeyWords.Text, false,
                                        selFlip.SelectedValue, selRotate.SelectedValue, thumbnailResize, originalResize, fileId, false);
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                            "[E]CRMImageBookEdit CRMImageBookEdit_Update Error in SaveImage ex: {0}", ex)); }
                            throw;
                        }
                        try
                        {
                            // Writes ImageDBID back onto the CRM record; if this fails it is only
                            // traced and the file still goes on to the database step.
                            entImg.adn_externalid = ImageDBID;
                            entImg.Update();
                            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                             "[V]CRMImageBookEdit CRMImageBookEdit_Update updated Crm ImageDBID: {0}.", ImageDBID), CrmImageTrace.Sw.Info); }
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                                "[E]CRMImageBookEdit CRMImageBookEdit_Update Error update in CRM ex: {0}", ex)); }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the disk, CRM or SaveImage steps stops the loop: files
                        // handled earlier keep their stored data, later ones are skipped.
                        if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                 "[E]CRMImageBookEdit CRMImageBookEdit_Update ex: {0}", ex), CrmImageTrace.Sw.Info); }
                        Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_IMAGE_FILE", "Invalid Image File");
                        e.Cancel = true;
                        return;
                    }

                    #region update data
                    try
                    {
                        if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                        "[V]CRMImageBookEdit CRMImageBookEdit_Update updated solvedEntityName: {0}, ItemCrmID: {1}, displayOrder: {2}",
                                                         solvedEntityName, ItemCrmID, displayOrder), CrmImageTrace.Sw.Info); }
                        // The first file replaces the existing row, keeping dbId as its id; every
                        // later file adds a row for the same CRM item with the next display order.
                        if (contImgs == 0)
                        {
                            ImageDB.UpdateCRMImageBook(solvedEntityName, ItemCrmID, ImageDBID, dbId, displayOrder, MetadataXml, RadEditorSD.Content);
                        }
                        else
                        {
                            ImageDB.AddCRMImageBook(solvedEntityName, ItemCrmID, ImageDBID, displayOrder, MetadataXml, RadEditorSD.Content);
                        }
                        if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                        "[V]CRMImageBookEdit CRMImageBookEdit_Update updated solvedEntityName: {0}, ItemCrmID: {1}, displayOrder: {2}",
                                                         solvedEntityName, ItemCrmID, displayOrder), CrmImageTrace.Sw.Info); }
                    }
                    catch (Exception ex)
                    {
                        // A database failure sets the message and cancels but does not return, so
                        // the loop goes on with the next file.
                        if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                        "[E]CRMImageBookEdit CRMImageBookEdit_Update UpdateImageBook ex: {0}", ex), CrmImageTrace.Sw.Info); }
                        Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_ORDER", "Invalid Order");
                        e.Cancel = true;
                    }
                    #endregion
                    // This counts the files that reached the database step, so only the first one
                    // takes the update branch.
                    contImgs++;
                    // Files get consecutive orders: starting at 3, three files use 3, 4 and 5.
                    displayOrder++;
                }
            }
            else
            {
                if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit CRMImageBookEdit_Update update no file change.", CrmImageTrace.Sw.Info); }
                // Without an upload only the text fields change: both descriptions are written
                // into the metadata before the row is updated.
                try
                {
                    SetMetadata("ShortDescription", RadEditorSD.Content);
                    if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                     "[V]CRMImageBookEdit CRMImageBookEdit_Update RadEditorSD.Content: {0}.", RadEditorSD.Content), CrmImageTrace.Sw.Info); }
                    SetMetadata("LongDescription", RadEditorLD.Content);
                    if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                     "[V]CRMImageBookEdit CRMImageBookEdit_Update RadEditorLD.Content: {0}.", RadEditorLD.Content), CrmImageTrace.Sw.Info); }
                    if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                     "[V]CRMImageBookEdit CRMImageBookEdit_Update ImageDBID: {0}.", ImageDBID), CrmImageTrace.Sw.Info); }
                    // ImageDBID is passed as both the current and the new id, so the row keeps its
                    // id while its order, metadata and short description are replaced.
                    ImageDB.UpdateCRMImageBook(solvedEntityName, ItemCrmID, ImageDBID, ImageDBID, displayOrder, MetadataXml, RadEditorSD.Content);
                }
                catch (Exception ex)
                {
                    if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                   "[E]CRMImageBookEdit CRMImageBookEdit_Update Error updating data ex: {0}", ex)); }
                    // The localized text is followed by an HTML line break and the exception
                    // message, so Message shows the cause.
                    Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_DATA", "Invalid Data") + "!<br/>" + ex.Message;
                    e.Cancel = true;
                    return;
                }
            }
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit CRMImageBookEdit_Update END.", CrmImageTrace.Sw.Info); }
        }

        /// <summary>
        /// Deletes the entry identified by entity name, CRM item id and database id. Errors are
        /// traced and rethrown rather than shown in Message, so the Delete flow does not get a
        /// cancelled result.
        /// </summary>
        private void CRMImageBookEdit_Delete(object sender, ZenreNo.UI.TELVELORPageEventArgs e)
        {
            try
            {
                ImageDB.DeleteCRMImageBook(solvedEntityName, ItemCrmID, ImageDBID);
            }
            catch (Exception ex)
            {
                if (CrmImageTrace.Sw.TraceError) { System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                                "[E]CRMImageBookEdit CRMImageBookEdit_Delete ex :{0}", ex), CrmImageTrace.Sw.Info); }
                throw;
            }
        }
        #endregion

        #region Web Form Designer generated code

        /// <summary>
        /// Only traces before and after; the base pre-init runs last.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit OnPreInit BEG.", CrmImageTrace.Sw.Info); }
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit OnPreInit END.", CrmImageTrace.Sw.Info); }
            base.OnPreInit(e);
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load, Update and Delete handlers are
        /// attached before the base class initialises and before the Load event is raised.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit OnInit BEG.", CrmImageTrace.Sw.Info); }
            InitializeComponent();
            base.OnInit(e);
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookEdit OnInit END.", CrmImageTrace.Sw.Info); }
        }

        /// <summary>
        /// Connects page loading and the Update and Delete events raised by the base page to this
        /// class's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.Update += new ZenreNo.UI.PageEventHandler(CRMImageBookEdit_Update);
            this.Delete += new ZenreNo.UI.PageEventHandler(CRMImageBookEdit_Delete);
        }


        #region  PlaceHolderButtons

        /// <summary>
        /// Gives the base class the markup placeholder for its buttons; assignments are ignored, so
        /// the getter always returns PlaceHolderButtons.
        /// </summary>
        protected override PlaceHolder placeHolderForButtons
        {
            get
            {
                return PlaceHolderButtons;
            }
            set
            {
            }
        }
        #endregion


        #region  PlaceHolderButtons2

        /// <summary>
        /// Same for the second button placeholder: the getter returns PlaceHolderButtons2 and the
        /// setter ignores any value.
        /// </summary>
        protected override PlaceHolder placeHolderForButtons2
        {
            get
            {
                return PlaceHolderButtons2;
            }
            set
            {
            }
        }
        #endregion

        #endregion
    }
}
