namespace ZenreNo.MasterPages
{
    public partial class CrmImagesMaster
    {
        protected global::Telerik.Web.UI.RadStyleSheetManager RSSManager;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Telerik.Web.UI.RadScriptManager ADNScriptManager;
        protected global::Telerik.Web.UI.RadToolTipManager RTTManager1;
        protected global::Telerik.Web.UI.RadToolTipManager RTTManager2;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentTitle;
        protected global::ZenreNo.UI.WebControls.DemoMark TxtDemo;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderButtons2;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ImageContent;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderMessage;
        protected global::System.Web.UI.WebControls.Label MasterDemoLbl;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderButtons1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel AjaxDefaultLoadingPanel1;
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
    }
}
