/*
 * Renders one CRM image on a view-only page. On the first request it reads the row for ImageDBID
 * and loads the layout control named by IMAGELAYOUT. It fills that control's metadata from the
 * row's XML plus four added elements, then places it in the Picture placeholder. Any error is
 * logged and swallowed, and the page still data-binds. After base initialization the save and
 * update buttons are hidden, and the base class's button placeholders are pinned to this page's
 * own.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Globalization;

using ZenreNo.Settings.CRMImage;
using ZenreNo.Settings;
using ZenreNo.Configuration;

using ZenreNo.Diagnostics;
using ZenreNo.CRMImage;
using ZenreNo.Helpers;
using ZenreNo.CRMImage.UI;
using ZenreNo.CRMImage.UI.WebControls;


namespace ZenreNo.PageModules.CRMImage{
  public class CRMImageView : ViewItemImagePage {

    #region Page Members

    protected Label PageTitleLabel;
    protected PlaceHolder PlaceHolderButtons2;
    protected ScriptManagerProxy SCMPImageEdit;
    protected PlaceHolder Picture;
    protected PlaceHolder PlaceHolderButtons;

    private string _layoutModule = string.Empty;
    /// <summary>
    /// Built once per instance from the IMAGELAYOUT module setting and cached, with an empty string
    /// meaning not yet built.
    /// </summary>
    private string layoutModule {
      get {
        if (string.IsNullOrEmpty(_layoutModule)) {
          _layoutModule = Config.ModulesPath + "/CRMImage/Layout/" 
            + moduleSettingsDic["IMAGELAYOUT"].Value;
          if (PageTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
              "[V]CRMImage layoutModule: {0}", _layoutModule), PageTraceSwitch.Sw.Info);
          }
        }
        return _layoutModule;
      }
    }
    

    private void Page_Load(object sender, System.EventArgs e){
      if (PageTraceSwitch.Sw.TraceVerbose) {
        System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
          "[V]CRMImageView Page_Load ImageDBID : {0}.", ImageDBID), PageTraceSwitch.Sw.Info);
      }
      // The image control is created only on the first request, so postbacks do not rebuild it.
      if(!IsPostBack){
        System.Data.SqlClient.SqlDataReader dr = null;
        try {
          dr = ImageDB.GetCRMImage(ImageDBID);
          // If there is no row for ImageDBID, nothing is added and Picture stays empty.
          if (dr.Read()) {

            if (PageTraceSwitch.Sw.TraceVerbose) {
              System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "[V]CRMImageView Page_Load layoutModule : {0}.", layoutModule), PageTraceSwitch.Sw.Info);
            }

            CRMImageItem imgItem = (CRMImageItem)this.Page.LoadControl(layoutModule);

            // The XML is loaded first, and the extra elements are appended afterwards.
            Metadata.LoadXml((string)dr["MetadataXml"]);
            // add required elements
            Metadata.CreateElement("AlbumPath", AlbumPath);
            Metadata.CreateElement("ItemCrmID", ItemCrmID.ToString());
            Metadata.CreateElement("ImageDBID", ((int)dr["ImageId"]).ToString());
            Metadata.CreateElement("ModuleID", this.ModuleID.ToString());
            imgItem.Metadata = Metadata;
            imgItem.DataBind();
            this.Picture.Controls.Add(imgItem);
          }
        } catch (Exception ex) {
          // Exceptions are logged but not rethrown, so a failed lookup renders the page without a
          // picture rather than an error.
          if (PageTraceSwitch.Sw.TraceError) {
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
              "[E]CRMImageView Page_Load ex: {0}", ex), PageTraceSwitch.Sw.Info);
          }
        } finally {
          if (dr != null) {
            dr.Close();
          }
        }

        this.DataBind();
      }
    }
    #endregion // Page Members

    // Trusted modules for this library allowed as refererrs
    protected override ArrayList AllowedModules {
      // A new list is built on each read. Braces are trimmed from each GUID literal, so the
      // entries are bare GUID strings.
      get {
        ArrayList modules = new ArrayList();
        char[] InvalidCharacters = { '}', '{' };
        modules.Add("{D76D2022-5C9F-4923-B187-A65D9DC04A06}".Trim(InvalidCharacters)); // CRMImage
        modules.Add("{02287BDB-1B05-41b4-85C9-3834A8CCCE57}".Trim(InvalidCharacters)); // CRMImageSingle
        modules.Add("{661EC290-CADF-4341-976F-854D366B0C3B}".Trim(InvalidCharacters)); // ADNImageGallery
        return modules;
      }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e){
      InitializeComponent();
      base.OnInit(e);
      // The buttons are hidden after base.OnInit, leaving the page view-only.
      this.saveAndCloseButton.Visible = false;
      this.saveAndCloseButton2.Visible = false;

      this.updateButton.Visible = false;
      this.updateButton2.Visible = false;
    }
    
    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// The setter discards its value, so the base class always receives PlaceHolderButtons.
    /// </summary>
    protected override PlaceHolder placeHolderForButtons {
      get {
        return PlaceHolderButtons;
      }
      set {
        // ignore, use mine
      }
    }

    /// <summary>
    /// As with placeHolderForButtons, assignments are ignored and PlaceHolderButtons2 is always
    /// returned.
    /// </summary>
    protected override PlaceHolder placeHolderForButtons2 {
      get {
        return PlaceHolderButtons2;
      }
      set {
        // ignore, use mine
      }
    }
  }
}
