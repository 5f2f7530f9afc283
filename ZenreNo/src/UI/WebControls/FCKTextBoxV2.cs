/*
 * Wraps the FCKeditor control so it can be used wherever an IHtmlEditor is expected. The
 * interface's text, size and translator members map onto the editor's own Value, Height and Width,
 * and the image folder is resolved from portal settings.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;

namespace ZenreNo.UI.WebControls {
	/// <summary>
	/// FCKeditor shouldn't have a textbox behind it, 
	/// </summary>
    public class FCKTextBoxV2 : FredCK.FCKeditorV2.FCKeditor, IHtmlEditor 
    {
        /// <summary>
        /// TextContent and TextNoContent both read and write the same editor Value.
        /// </summary>
        public string TextContent {
			get {
				return Value;
			}
			set {
				Value = value;
			}
		}
		public string TextNoContent {
			get {
				return Value;
			}
			set {
				Value = value;
			}
		}

        Unit IHtmlEditor.Height {
            get {
                return base.Height;
            }
            set {
                base.Height = value;
            }
        }

        Unit IHtmlEditor.Width {
            get {
                return base.Width;
            }
            set {
                base.Width = value;
            }
        }


		/// <summary>
		/// Always reports false; assigned values are discarded.
		/// </summary>
		public bool SupportsTranslator {
			get {
				return false;
			}
			set {
			}
		}

		#region property ImageFolder
		private string _imageFolder = string.Empty;

		/// <value>ImageFolder</value>
		public string ImageFolder {
			// default value of the module, able to set directly otherwise
			get {

				// An empty folder is looked up in the current portal's custom settings and kept,
				// so later reads skip the lookup unless the setting itself is empty.
				if (_imageFolder == string.Empty) {
					PortalSettings pSettings = (PortalSettings) 
						HttpContext.Current.Items["PortalSettings"];
					if (pSettings.CustomSettings != null) {
						_imageFolder = pSettings.CustomSettings[
							"SITESETTINGS_DEFAULT_IMAGE_FOLDER"].Value;
					}
				}
				// The result always starts with /images/, so a folder of gallery yields
				// /images/gallery.
				return "/images/" + _imageFolder;
			}
			set { _imageFolder = value; }
		}
		#endregion

	}
}
