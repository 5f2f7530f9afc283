namespace ZenreNo.PageModules.CRMImage
{
    public partial class CRMImageBookSelect
    {
        protected global::System.Web.UI.ScriptManagerProxy SCMPBookSelect;

        protected global::Telerik.Web.UI.RadAjaxManagerProxy RAMPBookSelect;

        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;

        protected global::System.Web.UI.WebControls.Literal Litereal1;

        protected global::System.Web.UI.WebControls.Image imgTop;

        protected global::Telerik.Web.UI.RadGrid ImageSelectGrid;

        protected global::System.Web.UI.WebControls.Image GridBottom;

        protected global::Telerik.Web.UI.RadGrid DetailsGrid;

        protected global::Telerik.Web.UI.GridTextBoxColumnEditor TextEditor;

        protected global::Telerik.Web.UI.GridTextBoxColumnEditor TextEditor2;
    }
}
