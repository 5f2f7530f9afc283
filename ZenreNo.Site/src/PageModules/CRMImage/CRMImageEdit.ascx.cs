/*
 * Drives the add, edit and delete form for one image that is stored both in the image database and
 * as a CRM image record. On the first request Page_Load chooses create or edit mode from ImageDBID
 * and fills the form from the image metadata. It keeps that mode in ViewState so that later
 * postbacks see the same value. OnInit wires CRMImageEdit_Update and CRMImageEdit_Delete to the
 * base page's Update and Delete events. Update takes one of three paths: a bulk import from a
 * server directory, saving uploaded files, or a metadata-only change. Errors that reach the user
 * go into Message and set e.Cancel.
 */
namespace ZenreNo.PageModules.CRMImage
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Data.SqlClient;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Microsoft.SqlServer.Server;
    using ZenreNo.CRMWrapper;
    using Telerik.Web.UI;
    using ZenreNo.CRMWrapper.CRMImage;
    using ZenreNo.Configuration;
    using ZenreNo.Helpers;
    using ZenreNo.Security;
    using System.Drawing.Imaging;
    using System.Drawing;
    using ZenreNo.UI;
    using ZenreNo.CRMImage;
    
    #endregion

    /// <summary>
    /// Edit page for one image record; the base AddEditImagePage supplies ImageDBID, Metadata,
    /// PathToSave, AlbumPath, moduleSettingsDic and SaveImage, which this class combines with its
    /// own form controls.
    /// </summary>
    public class CRMImageEdit : ZenreNo.CRMImage.UI.AddEditImagePage
    {
        #region Controls

        protected System.Web.UI.WebControls.Label PageTitleLabel;
        protected System.Web.UI.WebControls.PlaceHolder PlaceHolderButtons2;
        protected System.Web.UI.ScriptManagerProxy SCMPImageEdit;
        protected Telerik.Web.UI.RadProgressManager Radprogressmanager1;
        protected Telerik.Web.UI.RadTabStrip RadTabStrip2;
        protected Telerik.Web.UI.RadMultiPage RadMultiPage2;
        protected Telerik.Web.UI.RadPageView FilePageView;
        /// <summary>
        /// Holds files posted by the user; whether it has any files decides between the bulk path
        /// and the upload path in CRMImageEdit_Update.
        /// </summary>
        protected Telerik.Web.UI.RadUpload RadUpload1;
        protected System.Web.UI.WebControls.Literal BulkFormatLiteral;
        /// <summary>
        /// Name pattern given to FormatName for each bulk-imported file, together with Caption and
        /// a running counter.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox BulkFormat;
        protected Telerik.Web.UI.RadPageView BulkPageView;
        protected System.Web.UI.WebControls.Literal BulkDirLiteral;
        /// <summary>
        /// Server directory read by GetAllServerFile; a non-empty value with no uploaded files in
        /// create mode selects the bulk path.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox BulkDir;
        protected Telerik.Web.UI.RadPageView ImageParameters;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected Telerik.Web.UI.RadComboBox selFlip;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected Telerik.Web.UI.RadComboBox selRotate;
        protected System.Web.UI.WebControls.Literal Literal5;
        /// <summary>
        /// Optional image library id; when it is left empty, CRMImageEdit_Update falls back to the
        /// IMAGE_IMAGELIBID module setting.
        /// </summary>
        protected Telerik.Web.UI.RadNumericTextBox TbImageLib;
        protected System.Web.UI.WebControls.Image Img2Edit;
        protected Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected Telerik.Web.UI.RadTabStrip RadTabStrip1;
        protected Telerik.Web.UI.RadMultiPage RadMultiPage1;
        protected Telerik.Web.UI.RadPageView RadPageView1;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.TextBox Caption;
        protected Telerik.Web.UI.RadComboBox RadComboCat;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.TextBox KeyWords;
        protected System.Web.UI.WebControls.Literal Literal6;
        protected Telerik.Web.UI.RadEditor RadEditorSD;
        protected Telerik.Web.UI.RadPageView RadPageView2;
        protected Telerik.Web.UI.RadEditor RadEditorLD;
        /// <summary>
        /// Receives the localized error text shown to the user whenever Update cancels.
        /// </summary>
        protected System.Web.UI.WebControls.Label Message;
        protected System.Web.UI.WebControls.PlaceHolder PlaceHolderButtons;

        #endregion

        /// <summary>
        /// Rebuilds the category combo from the adn_category picklist of the adn_image entity and
        /// selects catId; it is called on the first load only, so later postbacks keep the user's
        /// choice.
        /// </summary>
        private void FillCatCombo(int catId)
        {
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit FillCatCombo catId:{0}", catId), CrmImageTrace.Sw.Info);
            ArrayList alCategories = this.Wrapper.Util.ListFromPickList("adn_category", "adn_image");
            // Clearing the selection and the items before DataBind stops items from an earlier
            // fill from being appended to or kept selected in the new list.
            this.RadComboCat.ClearSelection();
            this.RadComboCat.Items.Clear();
            this.RadComboCat.DataSource = alCategories;
            // Each picklist entry is bound with its val as the item value and its name as the
            // visible text, so SelectedValue later holds the numeric category code.
            this.RadComboCat.DataValueField = "val";
            this.RadComboCat.DataTextField = "name";
            this.RadComboCat.DataBind();
            // A catId of 0 is treated as no category, such as a new image whose metadata has no
            // CatId, and the first picklist entry is selected.
            if (catId == 0)
            {
                this.RadComboCat.SelectedIndex = 0;
            }
            else
            {
                // Items are matched by their string value, so catId 3 is looked up as "3"; if no
                // item has that value, this method selects nothing itself.
                string catString = catId.ToString();
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit FillCatComboSelected FindItemByValue: [{0}], catId:{1}", catString, catId ), CrmImageTrace.Sw.Info);
                RadComboBoxItem rrrr = this.RadComboCat.Items.FindItemByValue(catString);
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit FillCatComboSelected FindItemByValue found : {0}", (rrrr != null)), CrmImageTrace.Sw.Info);
                if (null != rrrr)
                {
                    rrrr.Selected = true;
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit FillCatCombo Selected Item: {0}, catId: '{1}'", rrrr.Text, rrrr.Value), CrmImageTrace.Sw.Info);
                }
            }
        }

        #region Properties

        /// <summary>
        /// True when the page creates a new image, false when it edits an existing one. The getter
        /// casts ViewState directly, so it depends on Page_Load having set the value on the first
        /// request.
        /// </summary>
        public bool IsModeCreate
        {
            get
            {
                return (bool)this.ViewState["ModeCreate"];
            }
            set
            {
                this.ViewState["ModeCreate"] = value;
            }
        }

        /// <summary>
        /// Builds a new list on each call with two module ids. Trim removes only the leading and
        /// trailing braces, so each stored string is the bare hyphenated id.
        /// </summary>
        protected override System.Collections.ArrayList AllowedModules
        {
            get
            {
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                char[] trimChars = {'}', '{'};
                al.Add("{02287BDB-1B05-41b4-85C9-3834A8CCCE57}".Trim(trimChars));
                al.Add("{D76D2022-5C9F-4923-B187-A65D9DC04A06}".Trim(trimChars));
                return al;
            }
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // The mode and the form values are set only on the first request; on postbacks the
            // controls keep what the user entered and the mode comes back from ViewState.
            if (!IsPostBack)
            {
                // no picture id: a new picture; else the picture's data (read by AddEditImagePage) fills the form
                IsModeCreate = ImageDBID == 0;
                FillCatCombo(Metadata.GetIntMetadata("CatId"));
                Caption.Text = GetMetadata("Caption");
                KeyWords.Text = Keywords;
                RadEditorSD.Content = GetMetadata("ShortDescription");
                RadEditorLD.Content = GetMetadata("LongDescription");
                // The preview points at the thumbnail inside the album folder, e.g. AlbumPath
                // "/album" and ThumbnailFilename "t1.png" give "/album/t1.png".
                Img2Edit.ImageUrl = AlbumPath + "/" + GetMetadata("ThumbnailFilename");
            }
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit Page_Load IsModeCreate: {0}, ImageUrl: '{1}'", IsModeCreate, Img2Edit.ImageUrl), CrmImageTrace.Sw.Info);
            // Visibility is set on every request, not only the first, so the create-only upload,
            // bulk and parameter views stay shown across postbacks while the preview stays hidden.
            if (IsModeCreate)
            {
                RadProgressArea1.Visible = true;
                this.FilePageView.Enabled = true;
                this.FilePageView.Visible = true;
                this.BulkPageView.Enabled = true;
                this.BulkPageView.Visible = true;
                this.ImageParameters.Enabled = true;
                this.ImageParameters.Visible = true;
                this.Img2Edit.Visible = false;

            }
            else
            {
                RadProgressArea1.Visible = false;
                this.Img2Edit.Visible = true;
            }
        }

        /// <summary>
        /// Saves the form. Bulk import runs in create mode when no file is uploaded and BulkDir is
        /// filled. Uploaded files are saved whenever there are any, in either mode. Otherwise edit
        /// mode changes only the metadata, and create mode cancels with a "specify a filename"
        /// message.
        /// </summary>
        protected void CRMImageEdit_Update(object sender, TELVELORPageEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update IsModeCreate: {0}", IsModeCreate), CrmImageTrace.Sw.Info);
            // The entity name comes from the request type name first, then the CRM entity name
            // module setting, then EntityName, and finally the literal adn_image. Only the upload
            // path uses it, as the prefix of the temporary file name.
            string entityName = string.IsNullOrEmpty(this.RequestEntityTypename) ? this.moduleSettingsDic["MODULESETTINGS_CRM_ENTITYNAME_SETTINGS"].Value : this.RequestEntityTypename;
            if (string.IsNullOrEmpty(entityName))
            {
                entityName = this.EntityName;
            }
            if (string.IsNullOrEmpty(entityName))
            {
                entityName = "adn_image";
            }
            if (string.IsNullOrEmpty(entityName))
            {
                string errmsg = "[E]CRMImageEdit CRMImageEdit_Update No EntityName.";
                if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(errmsg, CrmImageTrace.Sw.Info);
                throw new Exception(errmsg);
            }

            // A missing or empty THUMBNAILRESIZE setting means Resize; any other value is read as
            // an integer and cast to PicResizeOption, e.g. "1" becomes the option whose value is
            // 1.
            PicResizeOption thumbnailResize = !this.moduleSettingsDic.ContainsKey("THUMBNAILRESIZE") || this.moduleSettingsDic["THUMBNAILRESIZE"].Value == string.Empty ? PicResizeOption.Resize : (PicResizeOption)this.moduleSettingsDic["THUMBNAILRESIZE"].ToInt();
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update thumbnailResize: {0}", thumbnailResize), CrmImageTrace.Sw.Info);
            // The original image defaults to KeepSize rather than Resize when ORIGINALRESIZE is
            // missing or empty, so by default only the thumbnail is scaled.
            PicResizeOption originalResize = !this.moduleSettingsDic.ContainsKey("ORIGINALRESIZE") || this.moduleSettingsDic["ORIGINALRESIZE"].Value == string.Empty ? PicResizeOption.KeepSize : (PicResizeOption)this.moduleSettingsDic["ORIGINALRESIZE"].ToInt();
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update originalResize: {0}", originalResize), CrmImageTrace.Sw.Info);
            // The target folder is created before any branch runs, because the upload path writes
            // its temporary file into PathToSave straight away. CreateDirectory does nothing if
            // the folder already exists.
            Directory.CreateDirectory(this.PathToSave);
            // These four size settings are read without a ContainsKey check, unlike the resize
            // options, so every path needs THUMBNAILWIDTH, THUMBNAILHEIGHT, ORIGINALWIDTH and
            // ORIGINALHEIGHT to be present.
            int thumbnailWidth = (int)this.moduleSettingsDic["THUMBNAILWIDTH"].ToUnit().Value;
            int thumbnailHeight = (int)this.moduleSettingsDic["THUMBNAILHEIGHT"].ToUnit().Value;
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update thumbnailWidth: {0}, thumbnailHeight: {1}", thumbnailWidth, thumbnailHeight), CrmImageTrace.Sw.Info);
            int originalWidth = (int)this.moduleSettingsDic["ORIGINALWIDTH"].ToUnit().Value;
            int originalHeight = (int)this.moduleSettingsDic["ORIGINALHEIGHT"].ToUnit().Value;
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update originalWidth: {0}, originalHeight: {1}", originalWidth, originalHeight), CrmImageTrace.Sw.Info);

            // int.Parse throws a FormatException if the selected value is empty or not numeric.
            // That happens before any branch, so the exception leaves this handler without setting
            // Message.
            int category = int.Parse(RadComboCat.SelectedValue);
            // A value typed into the library box wins, e.g. 7 gives libId 7; an empty box uses the
            // IMAGE_IMAGELIBID module setting. Only the upload path in create mode sends libId to
            // CRM.
            int libId = (TbImageLib.Value.HasValue) ? (int)TbImageLib.Value.Value : this.moduleSettingsDic["IMAGE_IMAGELIBID"].ToInt();
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update Category: {0}", category), CrmImageTrace.Sw.Info);
            if (IsModeCreate && RadUpload1.UploadedFiles.Count == 0 && this.BulkDir.Text != string.Empty)  //	BULK UPLOAD ONLY	
            {
                // Encoding and then decoding the format text gives a string that is then used as
                // the naming pattern for every file in the batch.
                string nameFormat = Server.HtmlDecode(Server.HtmlEncode(BulkFormat.Text));
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update BulkUpload BulkDir: '{0}', Caption: '{1}', BulkFormat: '{2}'-'{3}'", BulkDir.Text, Caption.Text, BulkFormat.Text, nameFormat), CrmImageTrace.Sw.Info);
                string[] serverFiles = GetAllServerFile(BulkDir.Text);
                StringBuilder sberr = new StringBuilder();
                // The counter starts at 1 and goes up once per server file, even when the file
                // later fails, so a name is never given to two files of one batch.
                int cpt = 1;
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update BEG COPY Server count: {0}.", serverFiles.Length), CrmImageTrace.Sw.Info);
                foreach (string serverFile in serverFiles)
                {
                    // A fresh GUID per file gives SaveImage a unique name, so files with the same
                    // source name do not overwrite each other.
                    Guid uniqueName = Guid.NewGuid();
                    string imageName = FormatName(cpt++, Caption.Text, nameFormat);
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update BulkUpload ImageName: '{0}'", imageName), CrmImageTrace.Sw.Info);
                    // One CRM record is created per file before its image is saved, which gives
                    // SaveImage the CRM id it needs.
                    ADNDynImage imgCRM = new ADNDynImage(PortalSecurity.Wrapper, imageName);
                    imgCRM.SetOwnerFromUserId();
                    Guid crmId = Guid.Empty;
                    try
                    {
                        imgCRM.adn_category = category;
                        crmId = imgCRM.Create();
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update created CrmId: {0}.", crmId), CrmImageTrace.Sw.Info);
                    }
                    catch (Exception exc)
                    {
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error adding in CRM ex: {0}", exc));
                        // If the CRM record cannot be created, the file is skipped after tracing;
                        // it is not added to sberr, so it does not cause the batch to cancel.
                        continue;
                    }
                    try
                    {
                        FileInfo fInfo = new FileInfo(serverFile);
                        // Files are read straight from the bulk directory, with no temporary copy.
                        // The last argument is false, as in create mode on the upload path.
                        SaveImage(crmId,
                                    fInfo,
                                    thumbnailWidth, thumbnailHeight, originalWidth, originalHeight,
                                    RadEditorSD.Content,
                                    RadEditorLD.Content,
                                    imageName, category, KeyWords.Text, false,
                                    selFlip.SelectedValue, selRotate.SelectedValue,
                                    thumbnailResize,
                                    originalResize,
        		                        uniqueName, false);
                    }
                    catch (Exception exc) //Its not an image
                    {
                        // The localized heading is written once, before the first bad file; each
                        // failing file then adds its path and exception, so one message lists
                        // every file that failed in the batch.
                        if (sberr.Length == 0) { sberr.Append(LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_IMAGE_FILE", "Invalid Image File")); }
                        sberr.AppendFormat(" {0} : {1}<br/>", serverFile, exc);
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error in SaveImage ex: {0}", exc));
                        continue;
                    }
                    // The CRM record gets ImageDBID as its external id after SaveImage has run, so
                    // it links to whatever ImageDBID holds at that point.
                    try
                    {
                        imgCRM.adn_externalid = this.ImageDBID;
                        imgCRM.Update();
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update updated Crm ImageDBID: {0}.", this.ImageDBID), CrmImageTrace.Sw.Info);
                    }
                    catch (Exception exc)
                    {
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error update in CRM ex: {0}", exc));
                        continue;
                    }
                }// next file!
                // Files that already succeeded stay saved; the batch is cancelled only so that the
                // user sees the list of files that failed.
                if (sberr.Length != 0)
                {
                    this.Message.Text = sberr.ToString();
                    e.Cancel = true;
                    return;
                }
            }
            else if (RadUpload1.UploadedFiles.Count > 0)
            {
                // Each uploaded file is written to a temporary file in PathToSave before it is
                // processed, because SaveImage works from a FileInfo on disk.
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update BEG Upload Files Count: {0}.", RadUpload1.UploadedFiles.Count), CrmImageTrace.Sw.Info);
                // The format setting must be exactly "Jpeg" to give JPEG with the jpg extension;
                // any other value, including "jpeg", gives PNG with png.
                string strImageFormat = this.portalSettings.CustomSettings["IMG_IMAGE_FORMAT"].Value;
                ImageFormat imageFormat = strImageFormat == "Jpeg" ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png;
                string extension = strImageFormat == "Jpeg" ? "jpg" : "png";
                foreach (UploadedFile file in RadUpload1.UploadedFiles)
                {
                    Guid uniqueName = Guid.NewGuid();
                    // With entity adn_image and the png format, the name looks like
                    // adn_image_upl_<guid>.png. PathToSave is joined without a separator, so it
                    // has to end with one.
                    string temporaryfileName = string.Format("{0}_upl_{1}.{2}", entityName, uniqueName, extension);
                    string physicalPath = PathToSave + temporaryfileName;
                    try
                    {
                        // Save the file in TEMPORARY repository
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update Saving file physicalPath: {0}", physicalPath), CrmImageTrace.Sw.Info);
                        file.SaveAs(physicalPath);
                        FileInfo fInfo = new FileInfo(physicalPath);
                        // Under CRM, or when editing, the existing EntityID is kept; only a
                        // standalone create makes a new CRM record, with its category and library.
                        Guid crmId = EntityID;
                        ADNDynImage imgCRM = null;
                        if (!IsUnderCRM && IsModeCreate)
                        {
                            imgCRM = new ADNDynImage(PortalSecurity.Wrapper, Caption.Text);
                            imgCRM.SetOwnerFromUserId();
                            try
                            {
                                imgCRM.adn_category = category;
                                imgCRM.adn_imagelib = libId;
                                crmId = imgCRM.Create();
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update created CrmId: {0}.", crmId), CrmImageTrace.Sw.Info);

                            }
                            catch (Exception exc)
                            {
                                if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error adding in CRM ex: {0}", exc));
                                // The temporary file is removed before rethrowing; the rethrow is
                                // caught by the outer catch of this loop, which reports it as an
                                // invalid image file and cancels.
                                File.Delete(physicalPath);
                                throw;
                            }
                        }
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update RadEditorSD.Content:{0}", RadEditorSD.Content), CrmImageTrace.Sw.Info);
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update RadEditorLD.Content:{0}", RadEditorLD.Content), CrmImageTrace.Sw.Info);
                        // The last argument is true only in edit mode, which is the only
                        // difference between this call for create and for edit.
                        SaveImage(crmId,
                                    fInfo,
                                    thumbnailWidth, thumbnailHeight, originalWidth, originalHeight,
                                    RadEditorSD.Content,
                                    RadEditorLD.Content,
                                    Caption.Text, category, KeyWords.Text, false,
                                    selFlip.SelectedValue, selRotate.SelectedValue,
                                    thumbnailResize,
                                    originalResize,
                                    uniqueName, !IsModeCreate);
                        // The external id link repeats the bulk path's rule; a failure here is
                        // only traced, so the image stays saved while the CRM record has no link.
                        if (!IsUnderCRM && IsModeCreate)
                        {
                            try
                            {
                                imgCRM.adn_externalid = this.ImageDBID;
                                imgCRM.Update();
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update updated Crm ImageDBID: {0}.", this.ImageDBID), CrmImageTrace.Sw.Info);

                            }
                            catch (Exception exc)
                            {
                                if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error update in CRM ex: {0}", exc));
                            }
                        }
                    }
                    catch (Exception exc) // Its not an image
                    {
                        // Reports the exception message under the invalid image heading and
                        // cancels; the loop then carries on with any remaining uploaded files.
                        this.Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_IMAGE_FILE", "Invalid Image File") + "!<br/>" + exc.Message;
                        e.Cancel = true;
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error in SaveImage ex: {0}", exc));
                    }
                }
            }
            else
            {
                // Create mode with neither an uploaded file nor a bulk directory has nothing to
                // save, so it cancels here before any write.
                if (IsModeCreate)
                {
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageEdit CRMImageEdit_Update Create and no file", CrmImageTrace.Sw.Info);
                    //				no file, if create give error !
                    this.Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_SPECIFY_FILENAME", "Please specify a filename") + "!<br/>";
                    e.Cancel = true;
                    return;
                }
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageEdit CRMImageEdit_Update update no file change.", CrmImageTrace.Sw.Info);
                //we update metadata only and not image

                // update xml
                try
                {
                    // The three metadata values are set before UpdateCRMImageData, because that
                    // call stores MetadataXml and must see the new caption and descriptions.
                    this.SetMetadata("ShortDescription", RadEditorSD.Content);
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update RadEditorSD.Content: {0}.", RadEditorSD.Content), CrmImageTrace.Sw.Info);
                    this.SetMetadata("LongDescription", RadEditorLD.Content);
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update RadEditorLD.Content: {0}.", RadEditorLD.Content), CrmImageTrace.Sw.Info);
                    this.SetMetadata("Caption", Caption.Text);
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update MetadataXml: {0}.", this.MetadataXml), CrmImageTrace.Sw.Info);
                    // update data
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update ImageDBID: {0}.", this.ImageDBID), CrmImageTrace.Sw.Info);
                    // The short description is passed both inside MetadataXml and as its own
                    // value, and the current user name is recorded with the change.
                    ImageDB.UpdateCRMImageData(this.ImageDBID,
                                                Caption.Text,
                                                category,
                                                Configuration.PortalSettings.CurrentIdentity.Name,
                                                this.MetadataXml,
                                                RadEditorSD.Content,
                                                KeyWords.Text);
                    // The CRM id comes from the EntityID stored in the metadata. A missing or
                    // malformed value makes the Guid constructor throw, which the outer catch
                    // reports as invalid data.
                    Guid imgCrmId = new Guid(this.GetMetadata("EntityID"));
                    ADNDynImage imgToUpdate = new ADNDynImage(PortalSecurity.Wrapper, imgCrmId);
                    // A failure to update the CRM category is only traced, so the database change
                    // above is still kept and the update is not cancelled.
                    try
                    {
                        imgToUpdate.adn_category = category;
                        imgToUpdate.Update();
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Update updated Crm Category: {0}.", category), CrmImageTrace.Sw.Info);
                    }
                    catch (Exception exc)
                    {
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error updating Crm category ex: {0}", exc));	
                    }
                }
                catch (Exception exc)
                {
                    if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Update Error updating data ex: {0}", exc));
                    this.Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_DATA", "Invalid Data") + "!<br/>" + exc.Message;
                    e.Cancel = true;
                    return;
                }
            }
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]CRMImageEdit CRMImageEdit_Update END.", CrmImageTrace.Sw.Info);
        }
        /// <summary>
        /// Removes an existing image: it reads the stored row for the CRM id and file names,
        /// deletes the CRM record, then the database row, then the two files. In create mode there
        /// is nothing stored, so the handler does nothing.
        /// </summary>
        protected void CRMImageEdit_Delete(object sender, TELVELORPageEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CRMImageEdit CRMImageEdit_Delete IsModeCreate :{0}", IsModeCreate),  CrmImageTrace.Sw.Info);
            if (!IsModeCreate)
            {
                string path = this.PathToSave;
                SqlDataReader dr = null;
                string modifiedFilename = string.Empty;
                string thumbnailFilename = string.Empty;
                Guid imgCRMId = Guid.Empty;
                try
                {
                    // Metadata is reloaded from the stored row rather than taken from the form, so
                    // the file names deleted below are the ones saved in the database.
                    dr = ImageDB.GetCRMImage(this.ImageDBID);
                    if (dr.Read())
                    {
                        // If no row is found, imgCRMId stays empty and both file names stay empty
                        // strings; the CRM step is then skipped and the file deletes target
                        // PathToSave itself.
                        imgCRMId = (Guid)dr["CrmImageId"];
                        this.Metadata.LoadXml((string)dr["MetadataXml"]);
                        modifiedFilename = this.GetMetadata("ModifiedFilename");
                        thumbnailFilename = this.GetMetadata("ThumbnailFilename");
                    }
                }
                catch (Exception exc)
                {
                    if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Delete ex :{0}", exc), CrmImageTrace.Sw.Info);
                    throw;
                }
                finally
                {
                    // The reader is closed in finally, so the connection is released whether
                    // reading succeeded or threw.
                    if (dr != null) { dr.Close(); }
                }
                // Under CRM the record is left alone; a failed CRM delete is only traced, so the
                // database row and the files are still removed.
                if (!this.IsUnderCRM && imgCRMId != Guid.Empty)
                {
                    try
                    {
                        ADNDynImage imgCRM = new ADNDynImage(PortalSecurity.Wrapper, imgCRMId);
                        imgCRM.Delete();
                    }
                    catch (Exception exc)
                    {
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Delete Delete ADNDynImage ex :{0}", exc), CrmImageTrace.Sw.Info);
                    }
                }
                // Errors from the database delete are rethrown, which stops the handler before the
                // files are touched, so the files stay in place for a row that still exists.
                try
                {
                    ImageDB.DeleteCRMImage(this.ImageDBID);
                }
                catch (Exception exc)
                {
                    if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImageEdit CRMImageEdit_Delete DeleteCRMImage ex :{0}", exc), CrmImageTrace.Sw.Info);
                    throw;
                }
                // The files are deleted last, and any error is only traced, so a locked or missing
                // file does not undo the database delete. File.Delete does not throw for a file
                // that does not exist.
                try
                {
                    File.Delete(path + modifiedFilename);
                    File.Delete(path + thumbnailFilename);
                }
                catch (Exception exc) {
                    if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]CRMImage DeleteImage Error deleting physical files ex :{0}", exc), CrmImageTrace.Sw.Info);
                }
            }
        }

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The handlers are attached before base.OnInit, so the Load, Update and Delete events
            // are wired before the base page raises any of them.
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.Update += new PageEventHandler(this.CRMImageEdit_Update);
            this.Delete += new PageEventHandler(this.CRMImageEdit_Delete);
        }
        /// <summary>
        /// Gives the base page this form's button placeholder; the setter ignores any assigned
        /// value, so the getter always returns PlaceHolderButtons.
        /// </summary>
        override protected PlaceHolder placeHolderForButtons
        {
            get
            {
                return this.PlaceHolderButtons;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same as the first placeholder for the second button area; assignments are ignored and
        /// the getter always returns PlaceHolderButtons2.
        /// </summary>
        override protected PlaceHolder placeHolderForButtons2
        {
            get
            {
                return this.PlaceHolderButtons2;
            }
            set
            {
            }
        }
    }
}
