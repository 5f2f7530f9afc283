using ZenreNo.Settings;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// A folder of the current portal, entered as a path relative to the portal's folder; FullPath
    /// is its web path (application root, portal path, value).
    /// </summary>
    public class PortalUrlDataType : StringDataType
    {
        public override string FullPath
        {
            get { return Path.WebPathCombine(Path.ApplicationRoot + "/", portalSettings == null ? null : portalSettings.PortalPath, Val); }
        }
    }
}
