/*
 * Shows the images attached to the current CRM entity in a one-column DataList. On each load it
 * checks that the module takes its settings from another module. If it doesn't, it inserts an
 * error label and stops. Otherwise, when running under CRM, BindData reads the entity's image rows
 * and binds them. Each bound row loads a layout user control, fills it from the data record, and
 * registers a hover tooltip and a delete confirmation for it. A DeleteImage command reads the
 * image's metadata to get its file names, deletes the database row, removes the modified and
 * thumbnail files, and rebinds. OnInit wires all the event handlers before the base class
 * initializes.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

using ZenreNo.Settings.CRMImage;

using Telerik.Web.UI;
using ZenreNo.Configuration;
using ZenreNo.Settings;
using ZenreNo.Helpers;
using System.Collections.Generic;
using ZenreNo.Diagnostics;
using ZenreNo.CRMImage;
using ZenreNo.CRMImage.UI.WebControls;

#endregion // Using Directives

namespace ZenreNo.PageModules.CRMImage {
  /// <summary>
  /// Portal module that lists images for one CRM entity and hides the Add button once any image
  /// exists.
  /// </summary>
  public class CRMImageSingle : PortalCrmImageModuleControl {
    protected RadFormDecorator FormDecorator1;
    protected ScriptManagerProxy SCMPCRMImage;
    protected RadToolTipManager RadToolTipManager1;
    /// <summary>
    /// Its rows are filled by dynamically loaded CRMImageItem controls, not by templates.
    /// </summary>
    protected DataList dlPictures;

    /// <summary>
    /// A new Guid is parsed from the same literal on every read, so the value is constant across
    /// calls.
    /// </summary>
    public override Guid GuidID {
      get {
        return new Guid("{02287BDB-1B05-41b4-85C9-3834A8CCCE57}");
      }
    }

    public override bool DependsFromCustomCrmEntities {
      get {
        return true;
      }
    }

    /// <summary>
    /// A new list is built on every read, holding one entry: the entity adn_image at version "1.0".
    /// </summary>
    public override SortedList<string, string> RelatedCustomEntities {
      get {
        SortedList<string, string> sl = new SortedList<string, string>();
        sl.Add("adn_image", "1.0");
        return sl;
      }
    }

    /// <summary>
    /// Add is allowed only when the module uses another module's settings, and then only if the
    /// base class also allows it. Otherwise the result is false regardless of roles.
    /// </summary>
    public override bool CanAdd {
      get {
        bool bRet = false;
        if (base.UseSettingsFromAnotherModule) {
          bRet = base.CanAdd;
        }
        if (CrmImageTrace.Sw.TraceInfo) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[I]CRMImageSingle CanAdd GET ModuleId: {0}, CanAdd: {1}, AuthorizedAddRoles : {2}",
            ModuleID, bRet, ModuleBaseConfiguration.AuthorizedAddRoles), CrmImageTrace.Sw.Info);
        }
        return bRet;
      }
    }
    

    /// <summary>
    /// Settings are filtered by CRMImageGuidId rather than by GuidID, so this module reads its
    /// settings under that other identifier.
    /// </summary>
    public override Guid ModuleSettingsFilterGuid {
      get {
        return CRMImageGuidId;
      }
    }

    #region Private Members

    /// <summary>
    /// The same GUID text appears in CRMImageView.AllowedModules.
    /// </summary>
    private Guid CRMImageGuidId = new Guid("{D76D2022-5C9F-4923-B187-A65D9DC04A06}");

    private string _layoutModule = string.Empty;
    /// <summary>
    /// Built on first use and cached per instance, with an empty string meaning not yet built. For
    /// example, if ModulesPath were "/M" and THUMBNAILLAYOUT were "T.ascx", the result would be
    /// "/M/CRMImage/Layout/T.ascx".
    /// </summary>
    private string layoutModule {
      get {
        if (string.IsNullOrEmpty(_layoutModule)) {
          _layoutModule = Config.ModulesPath + "/CRMImage/Layout/" + Settings["THUMBNAILLAYOUT"].Value;
          if (CrmImageTrace.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
              "[V]CRMImageSingle layoutModule GET cached: {0}",_layoutModule), CrmImageTrace.Sw.Info);
          }
        }
        return _layoutModule;
      }
    }

    private string _AlbumPath = string.Empty;
    /// <summary>
    /// When CUSTOM_ALBUMPATH is true the module's own ALBUMPATH is used; otherwise the site's
    /// custom ALBUMPATH is used. If the resolved path is empty, it is recomputed on every read.
    /// </summary>
    public string AlbumPath {
      get {
        if (string.IsNullOrEmpty(_AlbumPath)) {
          if (Settings["CUSTOM_ALBUMPATH"].ToBool()) {
            _AlbumPath = Settings["ALBUMPATH"].FullPath;
          } else {
            // Site settings
            _AlbumPath = portalSettings.CustomSettings["ALBUMPATH"].FullPath;
          }
          if(CrmImageTrace.Sw.TraceVerbose){
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
              "[V]CRMImageSingle AlbumPath GET cached: {0}", _AlbumPath), CrmImageTrace.Sw.Info);
          }
        }
        return _AlbumPath;
      }
    }

    /// <summary>
    /// Must be called after the item has been added to the control tree, so that the ClientID
    /// values it reads include the item's naming containers.
    /// </summary>
    private void AddToolTipImage(CRMImageItem ImgItem) {

      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
        "[V]CRMImageSingle AddToolTipImage BEG ImgItem.ID: {0}, ClientID: {1}.",
          ImgItem.ID, ImgItem.ClientID), CrmImageTrace.Sw.Info);
      }

      // Layouts without a CrmImg control get no tooltip. FindControl returns null and that step is
      // skipped.
      Image img = (Image)ImgItem.FindControl("CrmImg");
      if (!object.Equals(img, null)) {
        string url = ImgItem.imageModifiedSrc;
        if (CrmImageTrace.Sw.TraceVerbose) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[V]CRMImageSingle AddToolTipImage img.ClientID: {0}, url: {1}.",
            img.ClientID, url), CrmImageTrace.Sw.Info);
        }
        RadToolTipManager1.TargetControls.Add(img.ClientID, url, true);
      }

      // The delete button is optional in a layout. When it is present, it gets a localized
      // client-side confirmation before posting back.
      ImageButton btn = (ImageButton)ImgItem.FindControl("BtnDelImage");
      if (!object.Equals(btn, null)) {
        string confirmTitle = LocalizeHelper.Localize("CONFIRM_DELETE", "Confirm Delete");
        string textOnOk = LocalizeHelper.Localize("DELETE", "Delete");
        ADNPage.setClientConfirmAttributes(btn, confirmTitle, textOnOk);
      }
    }

    #endregion // Private Members

    #region Page Events

    private void Page_Load(object sender, EventArgs e) {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[V]CRMImageSingle Page_Load IsPostBack: {0}, IsInAsyncPostBack: {1}.",
            IsPostBack, IsInAsyncPostBack), CrmImageTrace.Sw.Info);
      }
      // A module not attached to another module's settings never binds data. It shows a message in
      // the list's place instead.
      if (!UseSettingsFromAnotherModule) {
        if (CrmImageTrace.Sw.TraceVerbose) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[V]CRMImageSingle Page_Load module not installes with its settings ModuleID: {0}," +
            " Title: {1}.", ModuleID, TitleText), CrmImageTrace.Sw.Info);
        }
        Label lbl = new Label();
        lbl.CssClass = "Error";
        lbl.Text = "Installation for this module is not finalized, attach it to a CRMImage module before use";
        // The label goes at the list's position in Controls, so it renders where the images would.
        int idx = Controls.IndexOf(this.dlPictures);
        Controls.AddAt(idx, lbl);
        return;
      }
      // The layout properties are set only on the first request; view state carries them across
      // postbacks.
      if (!IsPostBack) {
        dlPictures.RepeatDirection = RepeatDirection.Vertical;
        dlPictures.RepeatColumns = 1;
        dlPictures.DataKeyField = "ImageId";
      }
      // Binding also runs on postbacks, which recreates the dynamically loaded item controls so
      // their buttons can raise ItemCommand.
      if (IsUnderCRM) {
        BindData();
      }
    }

    /// <summary>
    /// Gives each item a predictable ID based on its index. For example, item 2 becomes "Itm_2",
    /// and an item with ItemIndex -1 becomes "Itm_-1".
    /// </summary>
    private void dlPictures_ItemCreated(object sender, DataListItemEventArgs e) {

      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[V]CRMImageSingle dlPictures_ItemCreated BEG IsUnderCRM: {0}, IsInAsyncPostBack: {1}, "+
          "ItemIndex: {2}, Item.ItemType: {3}, Item.ID: {4}, Item.HasControls: {5}.",
            IsUnderCRM, IsInAsyncPostBack, e.Item.ItemIndex, e.Item.ItemType, e.Item.ID,
            e.Item.HasControls()), CrmImageTrace.Sw.Info);
      }

      e.Item.ID = string.Format("Itm_{0}", e.Item.ItemIndex);
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[V]CRMImageSingle dlPictures_ItemCreated END Item.ID: {0}.", e.Item.ID), CrmImageTrace.Sw.Info);
      }
    }

    /// <summary>
    /// Replaces each item's content with a freshly loaded layout control bound to that row.
    /// </summary>
    private void CRMImageSingle_ItemDataBound(object sender, System.Web.UI.WebControls.DataListItemEventArgs e) {

      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[V]CRMImageSingle CRMImageSingle_ItemDataBound BEG IsUnderCRM: {0}, IsInAsyncPostBack: {1}, ItemIndex: {2}, Item.ItemType: {3}, Item.ID: {4}, Item.HasControls: {5}.",
            IsUnderCRM, IsInAsyncPostBack, e.Item.ItemIndex, e.Item.ItemType, e.Item.ID, e.Item.HasControls()), CrmImageTrace.Sw.Info);
      }

      try {
        if (CrmImageTrace.Sw.TraceVerbose) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[V]CRMImageSingle CRMImageSingle_ItemDataBound LoadControl: {0}.",layoutModule), CrmImageTrace.Sw.Info);
        }
        CRMImageItem crmImgItem = (CRMImageItem)this.Page.LoadControl(layoutModule);

        // Because the data source is a SqlDataReader, each DataItem arrives as a DbDataRecord for
        // the current row.
        System.Data.Common.DbDataRecord rd = (System.Data.Common.DbDataRecord)(e.Item.DataItem);

        crmImgItem.BindFromDB(
          rd, AlbumPath, 0, IsEditable, IsDeletable,RequestEntityTypename,
          EntityName, base.ModuleID,
          e.Item.ItemIndex, 0, -1, "ASC"
        );

        // The control is added before DataBind and AddToolTipImage, so it is inside the item's
        // naming container when IDs are resolved.
        e.Item.Controls.Add(crmImgItem);
        crmImgItem.DataBind();

        AddToolTipImage(crmImgItem);
        if (CrmImageTrace.Sw.TraceVerbose) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[V]CRMImageSingle CRMImageSingle_ItemDataBound CRMImgItem added to Item.ID: {0}.",
              e.Item.ID), CrmImageTrace.Sw.Info);
        }
      } catch (Exception ex) {
        if (CrmImageTrace.Sw.TraceError) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[E]CRMImageSingle CRMImageSingle_ItemDataBound ex : {0}.", ex), CrmImageTrace.Sw.Info);
        }
        // A bare throw rethrows the exception with its original stack trace after it has been
        // logged.
        throw;
      }
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle CRMImageSingle_ItemDataBound END.", CrmImageTrace.Sw.Info); 
      }
    }

    private void BindData() {

      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
        "[V]CRMImageSingle BindData BEG IsInAsyncPostBack: {0}, IsUnderCRM: {1}.", 
          IsInAsyncPostBack, IsUnderCRM), CrmImageTrace.Sw.Info);
      }
      // Declared outside the try so the finally block can close it whether binding succeeds or
      // fails.
      System.Data.SqlClient.SqlDataReader rd = null;
      try {
        CRMImageDB ImageDB = new CRMImageDB();
        rd = ImageDB.GetCRMImageByEntityId(EntityID);
        if (rd != null) {
          // Hiding Add whenever at least one image exists limits the entity to a single image
          // through this module. With no rows, the button keeps its current visibility.
          if (rd.HasRows && AddButton != null) {
            AddButton.Visible = false;
          }

          // DataBind consumes the reader, so it has to run before the finally block closes it.
          dlPictures.DataSource = rd;
          dlPictures.DataBind();
        }
      } catch (Exception ex) {
        if (CrmImageTrace.Sw.TraceError) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[E]CRMImageSingle BindData ex: {0}", ex), CrmImageTrace.Sw.Info);
        }
        throw;
      } finally {
        if (rd != null) {
          rd.Close();
        }
      }
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle BindData END.", CrmImageTrace.Sw.Info); 
      }
    }

    /// <summary>
    /// The argument must be the numeric ImageId; int.Parse throws FormatException on anything else.
    /// </summary>
    private void DeleteImage(string arg) {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
        "[V]CRMImageSingle DeleteImage BEG args :{0}", arg), CrmImageTrace.Sw.Info);
      }

      CRMImageDB ImageDB = new CRMImageDB();
      int ImageId = int.Parse(arg);
      // A trailing separator is appended so that the stored file names can be concatenated
      // directly.
      string AbsoluteAlbumPath = Server.MapPath(AlbumPath) + System.IO.Path.DirectorySeparatorChar;

      System.Data.SqlClient.SqlDataReader rd = null;

      string ModifiedPath = string.Empty;
      string ThumbnailPath = string.Empty;

      Guid crmImageId = Guid.Empty;
      try {
        rd = ImageDB.GetCRMImage(ImageId);
        // If no row matches, both file names stay empty and the metadata is never read.
        if (rd.Read()) {
          crmImageId = (Guid)rd["CrmImageId"];
          ZenreNo.CRMImage.UI.ImageMetaData metadataXml = new ZenreNo.CRMImage.UI.ImageMetaData();
          metadataXml.LoadXml((string)rd["MetadataXml"]);
          ModifiedPath = metadataXml.GetMetadata("ModifiedFilename");
          ThumbnailPath = metadataXml.GetMetadata("ThumbnailFilename");
        }
      } catch (Exception ex) {
        if (CrmImageTrace.Sw.TraceError) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[E]CRMImageSingle DeleteImage ex :{0}", ex), CrmImageTrace.Sw.Info);
        }
        throw;
      } finally {
        if (rd != null) {
          rd.Close();
        }
      }
      try {
        // The row is deleted only after its metadata has been read, because the file names exist
        // only in that row.
        ImageDB.DeleteCRMImage(ImageId);
      } catch (Exception ex) {
        if (CrmImageTrace.Sw.TraceError) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[E]CRMImageSingle DeleteImage ex :{0}", ex), CrmImageTrace.Sw.Info);
        }
        throw;
      }

      // Errors while deleting files are logged and not rethrown, so the row removal stands even if
      // a file remains. File.Delete does not throw when a file is absent.
      try {
        System.IO.File.Delete(AbsoluteAlbumPath + ModifiedPath);
        System.IO.File.Delete(AbsoluteAlbumPath + ThumbnailPath);
      } catch (Exception ex) {
        if (CrmImageTrace.Sw.TraceError) {
          System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[E]CRMImageSingle DeleteImage Error deleting physical files ex :{0}", ex), CrmImageTrace.Sw.Info);
        }
      }

      // Rebinding refreshes the list without the deleted image and lets BindData decide again
      // whether to hide Add.
      BindData();
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle DeleteImage END", CrmImageTrace.Sw.Info);
      }
    }

    private void dlPictures_ItemCommand(object source, DataListCommandEventArgs e) {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
        "[V]CRMImageSingle dlPictures_ItemCommand BEG CommandName: {0}, CommandArgument: {1}",
        e.CommandName, e.CommandArgument), CrmImageTrace.Sw.Info);
      }
      // Only the "DeleteImage" command is handled; any other command name passes through
      // untouched.
      if (e.CommandName == "DeleteImage") {
        DeleteImage(e.CommandArgument.ToString());
      }

      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
        "[V]CRMImageSingle dlPictures_ItemCommand END CommandName: {0}, CommandArgument: {1}",
        e.CommandName, e.CommandArgument), CrmImageTrace.Sw.Info);
      }
    }
    #endregion

    #region Page Overrides

    public CRMImageSingle()
      : base() {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle Ctor Called.", CrmImageTrace.Sw.Info);
      }
    }

    public override void Page_PreInit(object sender, EventArgs e) {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle Page_PreInit BEG.", CrmImageTrace.Sw.Info);
      }
      // Both values are set before base.Page_PreInit runs, so the base class sees them during its
      // own setup.
      this.AddText = "ADD";
      this.AddUrl = Config.ModulesPath + "/CRMImage/CRMImageEdit.aspx";
      base.Page_PreInit(sender, e);
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle Page_PreInit END.", CrmImageTrace.Sw.Info);
      }
    }

    override protected void OnInit(EventArgs e) {
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle OnInit BEG.", CrmImageTrace.Sw.Info);
      }
      // Handlers are wired before base.OnInit, so the Load subscription exists before the page's
      // Load event fires.
      InitializeComponent();
      base.OnInit(e);
      if (CrmImageTrace.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine("[V]CRMImageSingle OnInit END.", CrmImageTrace.Sw.Info);
      }
    }
    #endregion

    #region Web Form Designer Generated Code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {

      dlPictures.ItemCreated += new DataListItemEventHandler(this.dlPictures_ItemCreated);
      this.dlPictures.ItemDataBound += new System.Web.UI.WebControls.DataListItemEventHandler(this.CRMImageSingle_ItemDataBound);
      this.dlPictures.ItemCommand += new DataListCommandEventHandler(dlPictures_ItemCommand);

      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }
}
