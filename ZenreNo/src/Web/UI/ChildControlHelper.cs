using System.Web.UI;

using ZenreNo.Diagnostics;

namespace ZenreNo.Web.UI
{
    /// <summary>
    /// With this class it is not important how "deep" a control is in the context page.
    /// Dealing with Master pages and child controls lets me do 'softly - loosely 
    /// decoupled' scenarios ~> JavaScript.
    /// </summary>
    public static class ChildControlHelper
    {
        /// <summary>
        /// very similar to: Control.FindControl(ID)
        /// but works for respective "deep" scenario
        /// </summary>
        /// <param name="searcher">a Control from which to begin searching</param>
        /// <param name="ID">the ID of the Control searched for</param>
        /// <returns>Control if found, else the result of a recursive search from the master page or page</returns>
        public static Control FindControlRecursive(Control searcher, string ID)
        {
            // if Present in the Naming Set -> Return it
            Control ctlDirect = searcher.NamingContainer.FindControl(ID);
            // The searcher's own naming container is tried first, since it holds the nearest
            // control with that ID.
            if (ctlDirect != null)
            {
                return ctlDirect;
            }

            Control ctlRoot = null;
            // With a master page the search is rooted at the master, because the content controls
            // sit inside its control tree.
            if (searcher.Page.Master != null)
                ctlRoot = searcher.Page.Master;
            else ctlRoot = searcher.Page;

            Control ctlMaster = ctlRoot.FindControl(ID);
            if (ctlMaster != null)
            {
                return ctlMaster;
            }

            // The page is also searched directly, which matters when the master lookup found
            // nothing.
            Control ctlPageLevel = searcher.Page.FindControl(ID);
            if (ctlPageLevel != null)
            {
                return ctlPageLevel;
            }

            // The searcher itself is returned when the ID given is its UniqueID or ClientID.
            if (searcher.UniqueID == ID || searcher.ClientID == ID)
            {
                return searcher;
            }

            // As a last resort the whole tree below the root is walked; null comes back if nothing
            // matches.
            return FindControlRecursive(ID, ctlRoot);
        }

        /// <summary>
        /// tries to find the Control with the specified ID, starting from Root
        /// </summary>
        /// <param name="ID">the ID of the Control searched for</param>
        /// <param name="root">a recursion node</param>
        /// <returns>the control if found, else null</returns>
        public static Control FindControlRecursive(string ID, Control root)
        {
            Control foundControl = null;

            // Hidden data-bound controls are skipped together with all of their children.
            if (root is System.Web.UI.WebControls.DataBoundControl &&
                !root.Visible) return foundControl;

            foreach (Control particCtl in root.Controls)
            {

                // A naming container can resolve IDs within its own scope, so a hit there ends the
                // walk at once.
                if (particCtl is INamingContainer && particCtl.FindControl(ID) != null)
                {
                    foundControl = particCtl.FindControl(ID);
                    break;
                }
                if (particCtl.HasControls())
                {
                    foundControl = FindControlRecursive(ID, particCtl);

                    if (foundControl != null)
                    {
                        // A deeper result ends the loop only on an exact UniqueID or ID match;
                        // otherwise the walk continues, and a later sibling can overwrite it,
                        // including with null.
                        if ((foundControl.UniqueID == ID || foundControl.ID == ID)) break;
                    }
                }
            }
            return foundControl;
        }
    }
}
