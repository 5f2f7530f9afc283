/*
 * Module control for the image category: it reports its category and localized name, and grants
 * licensing and demo mode from a lazily created CRMImageManager combined with the base class
 * checks.
 */
using System.Web;

using SELTATIX.ServerControls;

using ZenreNo.Helpers;
using ZenreNo.CRMImage;

namespace ZenreNo.CRMImage.UI.WebControls
    {
    public class PortalCrmImageModuleControl : ZenreNo.UI.WebControls.PortalCRMModuleControl
        {
        /// <summary>
        /// Created on the first read of CheckLicense or IsDemo and reused after that.
        /// </summary>
        private CRMImageManager _ImM;
        protected override bool CheckLicense
            {
            get
                {
                if (_ImM == null)
                    _ImM = new CRMImageManager();
                // True only when both the manager's license and the base check pass.
                return (_ImM != null && _ImM.License.IsValid && base.CheckLicense);
                }
            }

        public override bool IsDemo
            {
            get
                {
                if (_ImM == null)
                    _ImM = new CRMImageManager();
                // && binds before ||, so once the manager exists this is DemoMode && base.IsDemo.
                return (_ImM == null || _ImM.DemoMode && base.IsDemo);
                }
            }

        public override string Category
            {
            get { return "Image"; }
            }

        public override string CategoryName
            {
            get { return LocalizeHelper.Localize("ResourcesIMGMAN", "ResourcesIMG", "IMAGE_MOD_CAT", "Image"); }
            }
        }
    }
