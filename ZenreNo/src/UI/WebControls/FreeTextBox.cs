/*
 * Adapts the FreeTextBox editor control to the portal's IHtmlEditor contract by forwarding text,
 * height and width to the base control. It adds an image folder path resolved from portal
 * settings.
 */
using System;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FreeTextBoxControls;
using ZenreNo.Configuration;

namespace ZenreNo.UI.WebControls
{
    public class FreeTextBox : FreeTextBoxControls.FreeTextBox, IHtmlEditor
    {
        private string _imageFolder = String.Empty;

        public string ImageFolder
        {
            get
            {
                // An empty field means not yet resolved, so the value is read from the
                // PortalSettings object stored in the request items under "PortalSettings", which
                // must be present. If the setting stays empty, the lookup repeats on every read.
                if (_imageFolder == String.Empty)
                {
                    PortalSettings ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];
                    if (ps.CustomSettings != null)
                        _imageFolder = ps.CustomSettings["SITESETTINGS_DEFAULT_IMAGE_FOLDER"].Value;
                }
                // The result is always under "/images/", and is just "/images/" when no custom
                // settings exist.
                return "/images/" + _imageFolder;
            }
            set
            {
                // Assigning an empty string brings back the lookup from portal settings on the
                // next read.
                _imageFolder = value;
            }
        }

        #region IHtmlEditor Members

        public string TextContent
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// This property and TextContent both read and write the same base Text.
        /// </summary>
        public string TextNoContent
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Always reports false, and assignments are ignored.
        /// </summary>
        public bool SupportsTranslator
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        #endregion


        /// <summary>
        /// These explicit implementations forward to the control's own Height and Width.
        /// </summary>
        Unit IHtmlEditor.Height
        {
            get
            {
                return base.Height;
            }

            set
            {
                base.Height = value;
            }
        }

        Unit IHtmlEditor.Width
        {
            get
            {
                return base.Width;
            }

            set
            {
                base.Width = value;
            }
        }
    }
}
