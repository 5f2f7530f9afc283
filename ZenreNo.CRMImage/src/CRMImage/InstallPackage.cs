using ZenreNo.CRMWrapper;
using ZenreNo.CRMImage;
using ZenreNo.Configuration;
using ZenreNo.UI.DataTypes;
using ZenreNo.Helpers;
using Microsoft.SqlServer.Server;
using ZenreNo.Security;

namespace ZenreNo.CRMImage
{
    /// <summary>
    /// Must implement IPackageInstaller if you need to install 
    /// some particular resources for your Module
    /// </summary>
    public class InstallPackage : IPackageInstaller
    {
        /// <summary>
        /// Nothing is installed for this module; the call always reports success.
        /// </summary>
        public bool Install(CRMWrapperBase wrapper, int portalID)
        {
            return true;
        }
    }
}
