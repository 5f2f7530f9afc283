/*
 * Single-image view page that adds module licensing, demo mode and per-entity permission checks on
 * top of the secured image page.
 */
using System.Data;               // per dataset
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

using SELTATIX.ServerControls;

using ZenreNo.Security;

namespace ZenreNo.CRMImage.UI
{
    /// <summary>
    /// Page displaying a single image.
    /// </summary>
    public class ViewItemImagePage : SecureImagePage
    {
        private CRMImageManager _ImM;

        protected override bool CheckLicense
        {
            get
            {
                // The manager is created lazily on first access and shared by CheckLicense and
                // IsDemo. The license counts as valid only when both the manager's license and the
                // base check agree.
                if (_ImM == null)
                    _ImM = new CRMImageManager();
                return _ImM == null ? false : _ImM.License.IsValid && base.CheckLicense;
            }
        }

        public override bool IsDemo
        {
            get
            {
                if (_ImM == null)
                    _ImM = new CRMImageManager();
                // Demo mode applies only when both the manager and the base page report it.
                return _ImM == null ? true : _ImM.DemoMode && base.IsDemo;
            }
        }


        #region Override UI
        protected override void OnUpdate(ZenreNo.UI.TELVELORPageEventArgs e)
        {
            // With no entity name the permission check is skipped; otherwise it runs before the
            // base update.
            if (this.EntityName != null && this.EntityName.Length > 0)  //entityname
            {
                if (!PortalSecurity.HasPropertiesPermissions(this.EntityName))
                    PortalSecurity.AccessDeniedEdit();
            }
            	
            base.OnUpdate(e);
        }
        protected override void LoadSettings()
        {
            if (this.EntityName != null && this.EntityName.Length > 0)  //entityname
            {
                if (!(PortalSecurity.HasViewPermissions(this.EntityName)))
                    PortalSecurity.AccessDenied();
            }

            base.LoadSettings();
        }

        #endregion
    }
}
