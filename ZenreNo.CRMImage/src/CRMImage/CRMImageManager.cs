/*
 * Holds the license that LicenseManager returns for the CRM image code, and exposes that license
 * and whether it is a demo license.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.ComponentModel;


using ZenreNo.Security;
using ZenreNo.UI.WebControls;


using ZenreNo.CRMWrapper.CRMImage;
using ZenreNo.Diagnostics;
using ZenreNo.Settings;
using ZenreNo.Settings.CRMImage;


using SELTATIX.ServerControls;

namespace ZenreNo.CRMImage
{
    /// <summary>
    /// LicenseManager.Validate reads this attribute to choose the provider that checks the license
    /// for CRMImageManager.
    /// </summary>
    [LicenseProvider(typeof(TELVELOREncryptedLicenseProvider))]
    internal sealed class CRMImageManager
    {
        /// <summary>
        /// Assigned only in the constructor, so License and DemoMode always read the same license
        /// object.
        /// </summary>
        private TELVELOREncryptedLicense _Lic;
        public CRMImageManager()
        {
            // Validation happens in the constructor, so a CRMImageManager can only exist with a
            // license that LicenseManager accepted.
            _Lic = (TELVELOREncryptedLicense)LicenseManager.Validate(typeof(CRMImageManager), this);
        }

        public bool DemoMode
        {
            get
            {
                return this.License.IsDemo;
            }
        }

        public TELVELOREncryptedLicense License
        {
            get
            {
                return this._Lic;
            }
        }
    }

}
