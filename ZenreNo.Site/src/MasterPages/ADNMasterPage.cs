namespace ZenreNo.UI
{
    /// <summary>Base of the portal's master pages.</summary>
    public class ADNMasterPage : System.Web.UI.MasterPage
    {
    }
}
