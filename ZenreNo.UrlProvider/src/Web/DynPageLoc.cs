namespace ZenreNo.Web
{
    /// <summary>
    /// The base page a built URL goes to: DefaultPage, LoginPage or SecurePage of the provider.
    /// The values are those of the page flags LoginLoc and SecureLoc.
    /// </summary>
    public enum DynPageLoc
    {
        Normal = 0,
        Login = 4,
        Secure = 8
    }
}
