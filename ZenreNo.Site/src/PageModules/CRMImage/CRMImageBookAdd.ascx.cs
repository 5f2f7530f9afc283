/*
 * Code-behind for a control that adds images to an image book linked to the requested entity,
 * either from files uploaded in the browser or from files already in a server directory. On the
 * first load it shows or hides the bulk-load inputs according to the module setting and fills the
 * category combo; on postbacks it reloads the stored metadata XML into Metadata. When Update fires
 * with the second tab selected, each file gets a new CRM image record, is stored through the base
 * SaveImage with the resize settings, and is added to the image book with a rising display order.
 * The CRM record is then updated with ImageDBID. Record creation must come first, because
 * SaveImage needs the new CRM id.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Globalization;
using Telerik.Web.UI;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;
using ZenreNo.Security;
using ZenreNo.Helpers;
using ZenreNo.CRMWrapper;
using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.UI;
using ZenreNo.CRMImage;
using ZenreNo.CRMImage.UI;

namespace ZenreNo.PageModules.CRMImage
{
    public partial class CRMImageBookAdd : AddEditImagePage
    {
        /// <summary>
        /// Controls declared in the markup. The ones read in CRMImageBookAdd_Update are the source
        /// of every value written for each image.
        /// </summary>
        protected System.Web.UI.WebControls.Label PageTitleLabel, PageTitleLib, PageTitleCreate, Message;
        protected System.Web.UI.WebControls.PlaceHolder PlaceHolderButtons2;
        protected System.Web.UI.ScriptManagerProxy SCMPImageBookAdd;
        protected RadProgressManager Radprogressmanager1;
        protected RadScriptBlock RadScriptBlock1;
        protected RadTabStrip RadTabStrip1;
        protected RadMultiPage RadMultiPage1;
        protected RadPageView PageView1, PageView2;
        /// <summary>
        /// Selection control for the book. RaisePostBackEvent passes it the action name from grid
        /// postbacks.
        /// </summary>
        protected CRMImageBookSelect ImgeBookSel;
        protected RadTabStrip RadTabStrip2;
        protected RadMultiPage RadMultiPage2;
        protected RadPageView FilePageView;
        protected RadUpload RadUpload1;
        protected System.Web.UI.WebControls.Literal BulkFormatLiteral;
        /// <summary>
        /// Name format text. It is passed with the caption and a display order to FormatName to
        /// build each image name.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox BulkFormat;
        protected RadPageView BulkPageView;
        protected System.Web.UI.WebControls.Literal BulkDirLiteral;
        /// <summary>
        /// Server directory for bulk loading. It is only visible when the ALLOWBULKLOAD module
        /// setting is true, and a non-empty value selects the bulk path when nothing was uploaded.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox BulkDir;
        protected RadPageView ImageParameters;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected RadComboBox selFlip;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected RadComboBox selRotate;
        protected System.Web.UI.WebControls.Image Img2Edit;
        protected RadProgressArea RadProgressArea1;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.TextBox Caption;
        protected System.Web.UI.WebControls.Literal Literal5;
        protected RadComboBox RadComboCat;
        protected System.Web.UI.WebControls.Literal OrderLiteral;
        /// <summary>
        /// Starting display order. In the bulk path it increases by one for each image added.
        /// </summary>
        protected RadNumericTextBox Order;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.TextBox KeyWords;

        protected RadTabStrip RadTabStrip3;
        protected RadMultiPage RadMultiPage3;
        protected RadPageView RadPageView1;
        /// <summary>
        /// Short description editor. Its content goes to SaveImage and is also stored with each
        /// book entry by AddCRMImageBook.
        /// </summary>
        protected RadEditor RadEditorSD;
        protected RadPageView RadPageView2;
        /// <summary>
        /// Long description editor. Its content is passed only to SaveImage.
        /// </summary>
        protected RadEditor RadEditorLD;

        protected System.Web.UI.WebControls.PlaceHolder PlaceHolderButtons;

        #region private methods

        /// <summary>
        /// Binds the category combo to the CategoryList of an ADNDynImage built with the page
        /// Wrapper and an empty Guid. Items take their value from "val" and their text from "name".
        /// The first item is preselected so CRMImageBookAdd_Update can parse a category id. If the
        /// list is empty, nothing is selected.
        /// </summary>
        private void FillCatCombo()
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd FillCatCombo BEG."), CrmImageTrace.Sw.Info);
            ADNDynImage dynImage = new ADNDynImage(Wrapper, Guid.Empty);
            ArrayList catList = dynImage.CategoryList;
            RadComboCat.DataSource = catList;
            RadComboCat.DataValueField = "val";
            RadComboCat.DataTextField = "name";
            RadComboCat.DataBind();
            // Guarded so that an empty category list does not index past the end of Items.
            if (RadComboCat.Items.Count > 0)
                RadComboCat.Items[0].Selected = true;
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd FillCatCombo END count: {0}.", RadComboCat.Items.Count), CrmImageTrace.Sw.Info);
        }

        #endregion

        /// <summary>
        /// Does first-load setup once and restores metadata on every later postback.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd Page_Load BEG IsPostBack: {0}", IsPostBack), CrmImageTrace.Sw.Info);
            if (!IsPostBack)
            {
                // Keeps the metadata as XML text in MetadataXml so that later postbacks can
                // rebuild Metadata from it and AddCRMImageBook receives the same text.
                MetadataXml = Metadata.OuterXml;
                // When bulk loading is not allowed, the directory inputs are hidden and the second
                // tab of RadTabStrip2 is removed, which leaves only the upload tab.
                if (moduleSettingsDic["ALLOWBULKLOAD"].ToBool())
                {
                    BulkDir.Visible = true;
                    BulkDirLiteral.Visible = true;
                }
                else
                {
                    BulkDir.Visible = false;
                    BulkDirLiteral.Visible = false;
                    // Removes the tab at index 1, the second one. This runs only on the first
                    // load.
                    RadTabStrip2.Tabs.Remove(RadTabStrip2.Tabs[1]);
                }
                // Fills the combo only on the first load; on later requests the selection comes
                // from the posted state.
                FillCatCombo();
            }
            else if (!string.IsNullOrEmpty(MetadataXml))
            {
                // Loads only when text was stored, so an empty MetadataXml leaves Metadata
                // unchanged.
                Metadata.LoadXml(MetadataXml);
            }
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd Page_Load END."), CrmImageTrace.Sw.Info);
        }

        /// <summary>
        /// Builds a new list on each read, holding the one module id this page accepts. Trim
        /// removes surrounding braces, so the id is kept in bare form.
        /// </summary>
        protected override ArrayList AllowedModules
        {
            get
            {
                ArrayList allowMod = new ArrayList();
                allowMod.Add("661EC290-CADF-4341-976F-854D366B0C3B".Trim(new char[2] { '{', '}' }));
                return allowMod;
            }
        }

        /// <summary>
        /// In demo mode, marks the event arguments with OverrideDemo before handing them to the
        /// base. The flag must be set before base.OnUpdate so the base sees it.
        /// </summary>
        protected override void OnUpdate(TELVELORPageEventArgs e)
        {
            if (PageTraceSwitch.Sw.TraceVerbose || CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd OnUpdate BEG IsDemo: {0}.", IsDemo), (PageTraceSwitch.Sw.TraceVerbose) ? PageTraceSwitch.Sw.Info : CrmImageTrace.Sw.Info);
            if (IsDemo)
            {
                e.OverrideDemo = true;
            }
            base.OnUpdate(e);
            if (PageTraceSwitch.Sw.TraceVerbose || CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd OnUpdate END."), (PageTraceSwitch.Sw.TraceVerbose) ? PageTraceSwitch.Sw.Info : CrmImageTrace.Sw.Info);
        }


        /// <summary>
        /// Handles Update. Nothing is done unless RadTabStrip1 has its second tab selected (index
        /// 1). In that case one of two paths runs: the bulk path when no files were uploaded and
        /// BulkDir has text, otherwise the upload path. Both paths run the same four steps per
        /// file: create the CRM record, save the image, add the book entry, then write ImageDBID
        /// back to the CRM record.
        /// </summary>
        private void CRMImageBookAdd_Update(object sender, TELVELORPageEventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update BEG RadTabStrip1.SelectedIndex : {0}", RadTabStrip1.SelectedIndex), CrmImageTrace.Sw.Info);
            string picType = portalSettings.CustomSettings["IMG_IMAGE_FORMAT"].Value;
            // Only the exact value "Jpeg" gives "jpg"; any other value, including "jpeg" in lower
            // case or an empty one, gives "png". This extension is used only for names of uploaded
            // files.
            string extchar = (picType == "Jpeg") ? "jpg" : "png";
            // Index 1 is the second tab. With any other selection the handler only writes its
            // trace lines.
            if (RadTabStrip1.SelectedIndex == 1)
            {
                //do upload
                PicResizeOption thumbnailResize = (PicResizeOption)((moduleSettingsDic.ContainsKey("THUMBNAILRESIZE") && moduleSettingsDic["THUMBNAILRESIZE"].Value != string.Empty) ? moduleSettingsDic["THUMBNAILRESIZE"].ToInt() : (int)PicResizeOption.Min);
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update thumbnailResize: {0}", thumbnailResize), CrmImageTrace.Sw.Info);
                // A resize setting that is missing or empty falls back to Min for thumbnails and
                // Max for originals. Otherwise its integer is cast to PicResizeOption, so "2"
                // becomes (PicResizeOption)2.
                PicResizeOption originalResize = (PicResizeOption)((moduleSettingsDic.ContainsKey("ORIGINALRESIZE") && moduleSettingsDic["ORIGINALRESIZE"].Value != string.Empty) ? moduleSettingsDic["ORIGINALRESIZE"].ToInt() : (int)PicResizeOption.Max);
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update originalResize: {0}", originalResize), CrmImageTrace.Sw.Info);
                // Sizes are taken from the numeric part of unit settings and truncated to int, so
                // a setting of "120px" gives 120.
                int thumbnailWidth = (int)moduleSettingsDic["THUMBNAILWIDTH"].ToUnit().Value;
                int thumbnailHeight = (int)moduleSettingsDic["THUMBNAILHEIGHT"].ToUnit().Value;
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update thumbnailWidth: {0}, thumbnailHeight: {1}", thumbnailWidth, thumbnailHeight), CrmImageTrace.Sw.Info);
                int originalWidth = (int)moduleSettingsDic["ORIGINALWIDTH"].ToUnit().Value;
                int originalHeight = (int)moduleSettingsDic["ORIGINALHEIGHT"].ToUnit().Value;
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update originalWidth: {0}, originalHeight: {1}", originalWidth, originalHeight), CrmImageTrace.Sw.Info);
                // Starts at 0 when Order is empty. A value such as 3.7 is cast to 3, since the
                // cast truncates toward zero. A failure here is only traced and leaves the order
                // at 0.
                int displayOrder = 0;
                try
                {
                    if (Order.Value.HasValue)
                        displayOrder = (int)Order.Value.Value;
                }
                catch (Exception ex)
                {
                    if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update displayOrder : {0}, ex :{1}", Order, ex), CrmImageTrace.Sw.Info);
                }
                // Relies on the combo value being an integer string, as bound from the "val" field
                // in FillCatCombo.
                int categoryID = int.Parse(RadComboCat.SelectedValue);
                // The bulk path runs only when no files were posted and a directory was given.
                // Uploaded files take precedence over the directory.
                if (RadUpload1.UploadedFiles.Count == 0 && !string.IsNullOrEmpty(BulkDir.Text))
                {
                    string decodedString = Server.HtmlDecode(Server.HtmlEncode(BulkFormat.Text));
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update BulkUpload BulkDir: '{0}', Caption: '{1}', BulkFormat: '{2}'-'{3}'", BulkDir.Text, Caption.Text, BulkFormat.Text, decodedString), CrmImageTrace.Sw.Info);
                    // Paths of the files to import from the server directory. Each one is
                    // processed in the loop below.
                    string[] listOfServerFiles = GetAllServerFile(BulkDir.Text);
                    // Collects one localized line per file that could not be saved. It is checked
                    // after the loop to decide whether to cancel.
                    StringBuilder sb = new StringBuilder();
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update BEG COPY Server count: {0}.", listOfServerFiles.Length), CrmImageTrace.Sw.Info);
                    // Failures in the bulk path do not stop the loop. A failed CRM create skips
                    // the file silently, a failed save adds a line to sb and skips it, and a
                    // failed update is only traced.
                    foreach (string fileName in listOfServerFiles)
                    {
                        Guid backgroundId = Guid.NewGuid();
                        // Every name here uses the current displayOrder. For example, with Order 5
                        // and three files, the names are built with 5, 6 and 7, because the order
                        // only rises after a successful book entry.
                        string name = FormatName(displayOrder, Caption.Text, decodedString);
                        if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update ImageName: '{0}'", name), CrmImageTrace.Sw.Info);
                        ADNDynImage img = new ADNDynImage(PortalSecurity.Wrapper, name);
                        // Sets the owner on the new record before Create sends it.
                        img.SetOwnerFromUserId();
                        Guid crmID = Guid.Empty;
                        try
                        {
                            img.adn_category = categoryID;
                            // Create returns the new CRM id, which SaveImage needs. Without it the
                            // file is skipped.
                            crmID = img.Create();
                            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update created CrmId: {0}.", crmID), CrmImageTrace.Sw.Info);
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update Error adding in CRM ex: {0}", ex));
                            continue;
                        }
                        try
                        {
                            FileInfo fInfo = new FileInfo(fileName);
                            // Saves the server file itself with the page settings, editor texts,
                            // flip and rotate choices. The trailing false flags are passed
                            // unchanged.
                            base.SaveImage(crmID, fInfo, thumbnailWidth, thumbnailHeight, originalWidth, originalHeight,
                                RadEditorSD.Content, RadEditorLD.Content, name, categoryID, KeyWords.Text, false,
                                selFlip.SelectedItem.Value, selRotate.SelectedItem.Value,
                                thumbnailResize, originalResize, backgroundId, false);
                            // Adds the book entry with ImageDBID as it stands after SaveImage. The
                            // post-increment means the next file gets the next order, so order 5
                            // is stored and 6 is used for the next file.
                            ImageDB.AddCRMImageBook(RequestEntityTypename, EntityID, ImageDBID, displayOrder++, MetadataXml, RadEditorSD.Content);
                            // Because the increment has already happened, this trace line shows
                            // the order for the next file, not the one just stored.
                            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update added RequestEntityTypename: {0}, EntityID: {1}, displayOrder: {2}, EntID: {3}", RequestEntityTypename, EntityID, displayOrder, crmID), CrmImageTrace.Sw.Info);
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update  EntityID: {0}, ex: {1}", crmID, ex), CrmImageTrace.Sw.Info);
                            sb.AppendFormat("{0} : [{1}]<br/>", LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_IMAGE_FILE", "Invalid Image File"), fileName);
                            continue;
                        }
                        try
                        {
                            // Links the CRM record to the image by storing ImageDBID as its
                            // external id. A failure here is traced and does not undo the image or
                            // the book entry.
                            img.adn_externalid = ImageDBID;
                            img.Update();
                            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update updated Crm ImageDBID: {0}.", ImageDBID), CrmImageTrace.Sw.Info);
                        }
                        catch (Exception ex)
                        {
                            if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update Error update in CRM ex: {0}", ex));
                        }
                    }
                    // If any file failed, the collected lines are shown and the update is
                    // cancelled. Images already added in this loop remain.
                    if (sb.Length != 0)
                    {
                        if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update cancel errors : {0}", sb.ToString()), CrmImageTrace.Sw.Info);
                        Message.Text = sb.ToString();
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update BEG Upload Files Count: {0}.", RadUpload1.UploadedFiles.Count), CrmImageTrace.Sw.Info);
                    // Upload path. Unlike the bulk path, the first failure in CRM create or in
                    // save cancels the whole update and returns, and files after it are not
                    // processed.
                    if (RadUpload1.UploadedFiles.Count > 0)
                    {
                        string decodedString = Server.HtmlDecode(Server.HtmlEncode(BulkFormat.Text));
                        foreach (UploadedFile file in RadUpload1.UploadedFiles)
                        {
                            Guid backgroundId = Guid.NewGuid();
                            // A name unique to each upload, built from the entity type name, a new
                            // Guid and the extension. For example, with "contact" and a PNG format
                            // it becomes "contact_upl_<guid>.png" under PathToSave.
                            string filename = String.Format("{0}_upl_{1}.{2}", RequestEntityTypename, backgroundId, extchar);
                            string fullPathAndFilename = PathToSave + filename;
                            // Uploaded image names always use 0 as the order, while the book entry
                            // below still uses the running displayOrder.
                            string name = FormatName(0, Caption.Text, decodedString);
                            if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update ImageName: '{0}'", name), CrmImageTrace.Sw.Info);
                            ADNDynImage img = new ADNDynImage(PortalSecurity.Wrapper, name);
                            img.SetOwnerFromUserId();
                            Guid crmID = Guid.Empty;
                            try
                            {
                                img.adn_category = categoryID;
                                crmID = img.Create();
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update created CrmId: {0}.", crmID), CrmImageTrace.Sw.Info);
                            }
                            catch (Exception ex)
                            {
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update Error adding in CRM ex: {0}", ex));
                                // Cancels without setting Message, so no text is shown for a
                                // failed CRM create.
                                e.Cancel = true;
                                return;
                            }
                            try
                            {
                                // The upload is written to disk first, because SaveImage works
                                // from a FileInfo on the saved path.
                                file.SaveAs(fullPathAndFilename);
                                FileInfo fInfo = new FileInfo(fullPathAndFilename);
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update Saving on disk and db EntityID: {0}, OrgFilename:{1}", crmID, filename), CrmImageTrace.Sw.Info);
                                base.SaveImage(crmID, fInfo, thumbnailWidth, thumbnailHeight, originalWidth, originalHeight,
                                    RadEditorSD.Content, RadEditorLD.Content, name, categoryID, KeyWords.Text, false,
                                    selFlip.SelectedItem.Value, selRotate.SelectedItem.Value,
                                    thumbnailResize, originalResize, backgroundId, false);
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update Saving in crm EntityID: {0}, ImageDBID:{1}", crmID, ImageDBID), CrmImageTrace.Sw.Info);
                                // Same book entry as in the bulk path. Each successful upload
                                // raises the order by one.
                                ImageDB.AddCRMImageBook(RequestEntityTypename, EntityID, ImageDBID, displayOrder++, MetadataXml, RadEditorSD.Content);
                            }
                            catch (Exception ex)
                            {
                                if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update EntityID : {0}, ex :{1}", crmID, ex), CrmImageTrace.Sw.Info);
                                // Shows the invalid-file text followed by the client file name,
                                // then cancels the update.
                                Message.Text = LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "PICTURES_INVALID_IMAGE_FILE", "Invalid Image File") + "!<br/>" + file.FileName;
                                e.Cancel = true;
                                return;
                            }
                            try
                            {
                                // Same write-back as in the bulk path. A failure is only traced,
                                // and the loop goes on to the next upload.
                                img.adn_externalid = ImageDBID;
                                img.Update();
                                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update updated Crm ImageDBID: {0}.", ImageDBID), CrmImageTrace.Sw.Info);
                            }
                            catch (Exception ex)
                            {
                                if (CrmImageTrace.Sw.TraceError) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]CRMImageBookAdd CRMImageBookAdd_Update Error update in CRM ex: {0}", ex));
                            }
                        }
                    }
                }
                if (CrmImageTrace.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookAdd CRMImageBookAdd_Update END."), CrmImageTrace.Sw.Info);
            }
        }
        public CRMImageBookAdd()
            : base(true, true, true, false)
        {
        }
        /// <summary>
        /// Lets the base handle the postback first. When the source is a RadGrid, only the text
        /// before the first colon of the argument is passed to ImgeBookSel.SetAction, so
        /// "Delete:12" gives "Delete". An argument with no colon is passed whole.
        /// </summary>
        protected override void RaisePostBackEvent(System.Web.UI.IPostBackEventHandler sourceControl, string eventArgument)
        {
            if (CrmImageTrace.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMImageBookSelect RaisePostBackEvent eventArg: {0}", eventArgument), CrmImageTrace.Sw.Info);
            base.RaisePostBackEvent(sourceControl, eventArgument);
            if (sourceControl is RadGrid)
            {
                string[] actionResult = eventArgument.Split(':');
                ImgeBookSel.SetAction(actionResult[0]);
            }
        }

        protected override void OnPreInit(System.EventArgs e)
        {
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookAdd OnPreInit Begin", CrmImageTrace.Sw.Info); }
            base.OnPreInit(e);
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookAdd OnPreInit End", CrmImageTrace.Sw.Info); }
        }

        protected override void OnInit(System.EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookAdd OnInit Begin", CrmImageTrace.Sw.Info); }
            // Wires Load and Update before base.OnInit, so both handlers are attached before the
            // page raises those events.
            InitializeComponent();
            base.OnInit(e);
            if (CrmImageTrace.Sw.TraceVerbose) { System.Diagnostics.Trace.WriteLine("[V]CRMImageBookAdd OnInit End", CrmImageTrace.Sw.Info); }

        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.Web.UI.Control)this).Load += new System.EventHandler(Page_Load);
            this.Update += new PageEventHandler(CRMImageBookAdd_Update);
        }

        /// <summary>
        /// Gives the base class the buttons placeholder from the markup. The setter ignores the
        /// value assigned.
        /// </summary>
        protected override System.Web.UI.WebControls.PlaceHolder placeHolderForButtons
        {
            get { return PlaceHolderButtons; }
            set { }
        }
        /// <summary>
        /// Second buttons placeholder for the base class. As above, assignments are ignored.
        /// </summary>
        protected override System.Web.UI.WebControls.PlaceHolder placeHolderForButtons2
        {
            get { return PlaceHolderButtons2; }
            set { }
        }
    }
}
