// Stand-in for Telerik.Web.UI's RadTreeView (not served by NuGet): nested lists of nodes kept in view
// state; with drag and drop on, a node dropped on another (of this or another tree) posts back and
// raises NodeDrop.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Xml;
using Telerik.Web;

namespace Telerik.Web.UI
{
    public enum RadTreeViewDropPosition { Over, Above, Below }

    public interface IRadTreeNodeContainer
    {
        RadTreeNodeCollection Nodes { get; }
    }

    public class RadTreeNodeCollection : ItemList<RadTreeNode>
    {
        public RadTreeNodeCollection(Control owner) : base(owner) { }

        /// <summary>Looks among these nodes only, not their children.</summary>
        public RadTreeNode FindNodeByValue(string value) { return FindByValue(value); }
    }

    public class RadTreeNode : ControlItem, IRadTreeNodeContainer
    {
        public RadTreeNode() { Nodes = new RadTreeNodeCollection(this); }
        public RadTreeNode(string text) : this() { Text = text; }
        public RadTreeNode(string text, string value) : this(text) { Value = value; }

        public RadTreeNodeCollection Nodes { get; private set; }
        public bool Expanded { get; set; }
        public bool AllowDrag { get; set; } = true;
        public bool AllowDrop { get; set; } = true;
        public bool AllowEdit { get; set; } = true;

        /// <summary>The parent node, or the tree for a root node.</summary>
        public IRadTreeNodeContainer Owner { get { return OwnerControl as IRadTreeNodeContainer; } }

        public RadTreeView TreeView
        {
            get
            {
                IRadTreeNodeContainer owner = Owner;
                while (owner is RadTreeNode)
                    owner = ((RadTreeNode)owner).Owner;
                return owner as RadTreeView;
            }
        }

        public void Remove()
        {
            if (OwnerList != null)
                OwnerList.Remove(this);
        }

        /// <summary>Places node just before this node, among this node's siblings.</summary>
        public void InsertBefore(RadTreeNode node)
        {
            node.Remove();
            OwnerList.Insert(Index, node);
        }

        public void InsertAfter(RadTreeNode node)
        {
            node.Remove();
            OwnerList.Insert(Index + 1, node);
        }

        public bool IsAncestorOf(RadTreeNode node)
        {
            for (RadTreeNode p = node == null ? null : node.Owner as RadTreeNode; p != null; p = p.Owner as RadTreeNode)
                if (p == this)
                    return true;
            return false;
        }

        /// <summary>The index path from the tree's root, e.g. "0.2".</summary>
        internal string Path { get { var parent = Owner as RadTreeNode; return (parent == null ? string.Empty : parent.Path + ".") + Index; } }
    }

    public class RadTreeNodeDragDropEventArgs : EventArgs
    {
        public RadTreeNodeDragDropEventArgs(RadTreeNode source, RadTreeNode dest, RadTreeViewDropPosition position)
        {
            SourceDragNode = source;
            DestDragNode = dest;
            DropPosition = position;
        }

        public RadTreeNode SourceDragNode { get; private set; }
        public RadTreeNode DestDragNode { get; private set; }
        public RadTreeViewDropPosition DropPosition { get; private set; }
    }

    public delegate void RadTreeViewDragDropEventHandler(object sender, RadTreeNodeDragDropEventArgs e);

    public class RadTreeView : RadWebControl, IRadTreeNodeContainer, IPostBackEventHandler
    {
        public RadTreeView() { Nodes = new RadTreeNodeCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadTreeNodeCollection Nodes { get; private set; }
        public bool AllowNodeEditing { get; set; }
        public bool CausesValidation { get; set; }
        public bool EnableDragAndDrop { get; set; }
        /// <summary>
        /// EnableDragAndDropBetweenNodes is not read. A drop in the top or bottom quarter of a node
        /// always reports Above or Below, whereas Telerik reports those positions only when this
        /// setting is true.
        /// </summary>
        public bool EnableDragAndDropBetweenNodes { get; set; }
        /// <summary>
        /// MultipleSelect and AllowNodeEditing are only stored, and nothing here selects or edits
        /// nodes from the page. Telerik's tree supports ctrl-click multi-selection and in-place
        /// text editing when they are set.
        /// </summary>
        public bool MultipleSelect { get; set; }
        public object DataSource { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        /// <summary>Levels bound from the data source; -1 binds all.</summary>
        public int MaxDataBindDepth { get; set; } = -1;
        // Names of client-side handlers; the plain HTML stand-in has no client object to call them.
        public string OnClientNodeClicking { get; set; }
        public string OnClientNodeDropping { get; set; }

        public event RadTreeViewDragDropEventHandler NodeDrop;
        public event EventHandler DataBound;

        private IEnumerable<RadTreeNode> AllNodes
        {
            get
            {
                var stack = new Stack<RadTreeNode>();
                for (int i = Nodes.Count - 1; i >= 0; i--)
                    stack.Push(Nodes[i]);
                while (stack.Count > 0)
                {
                    RadTreeNode node = stack.Pop();
                    yield return node;
                    for (int i = node.Nodes.Count - 1; i >= 0; i--)
                        stack.Push(node.Nodes[i]);
                }
            }
        }

        public IList<RadTreeNode> SelectedNodes { get { return new List<RadTreeNode>(System.Linq.Enumerable.Where(AllNodes, n => n.Selected)); } }

        /// <summary>Looks through the whole tree, depth first.</summary>
        public RadTreeNode FindNodeByValue(string value)
        {
            foreach (RadTreeNode node in AllNodes)
                if (node.Value == value)
                    return node;
            return null;
        }

        public void UnselectAllNodes()
        {
            foreach (RadTreeNode node in AllNodes)
                node.Selected = false;
        }

        public void ExpandAllNodes()
        {
            foreach (RadTreeNode node in AllNodes)
                node.Expanded = true;
        }

        /// <summary>Nodes from an xml file: each element with a Text attribute is a node, nested as in the file.</summary>
        public void LoadContentFile(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file.StartsWith("~") || file.StartsWith("/") ? HttpContext.Current.Server.MapPath(file) : file);
            Nodes.Clear();
            LoadXml(doc.DocumentElement, Nodes);
        }

        private static void LoadXml(XmlElement parent, RadTreeNodeCollection nodes)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                var element = child as XmlElement;
                if (element == null)
                    continue;
                var node = new RadTreeNode(element.GetAttribute("Text"), element.GetAttribute("Value"));
                node.Expanded = element.GetAttribute("Expanded") == "True";
                nodes.Add(node);
                LoadXml(element, node.Nodes);
            }
        }

        /// <summary>DataBinding runs first (handlers may build nodes or set DataSource); a DataSource then
        /// replaces the nodes, rows hanging under the row whose DataFieldID is their DataFieldParentID.</summary>
        public override void DataBind()
        {
            base.DataBind();
            if (DataSource != null)
            {
                Nodes.Clear();
                var rows = new List<object>();
                foreach (object row in DataFieldReader.Rows(DataSource))
                    rows.Add(row);
                BindLevel(rows, null, Nodes, 1);
            }
            if (DataBound != null)
                DataBound(this, EventArgs.Empty);
        }

        private void BindLevel(List<object> rows, string parentId, RadTreeNodeCollection nodes, int depth)
        {
            if (MaxDataBindDepth >= 0 && depth > MaxDataBindDepth)
                return;
            foreach (object row in rows)
            {
                string pid = string.IsNullOrEmpty(DataFieldParentID) ? null : DataFieldReader.Read(row, DataFieldParentID);
                if (string.IsNullOrEmpty(pid) ? parentId != null : pid != parentId)
                    continue;
                var node = new RadTreeNode(DataFieldReader.Read(row, DataTextField), DataFieldReader.Read(row, DataValueField));
                nodes.Add(node);
                if (!string.IsNullOrEmpty(DataFieldID))
                    BindLevel(rows, DataFieldReader.Read(row, DataFieldID), node.Nodes, depth + 1);
            }
        }

        protected override object SaveViewState() { return new object[] { base.SaveViewState(), SaveNodes(Nodes) }; }

        protected override void LoadViewState(object savedState)
        {
            var state = (object[])savedState;
            base.LoadViewState(state[0]);
            Nodes.Clear();
            LoadNodes((object[])state[1], Nodes);
        }

        private static object[] SaveNodes(RadTreeNodeCollection nodes)
        {
            var saved = new object[nodes.Count];
            for (int i = 0; i < saved.Length; i++)
            {
                RadTreeNode n = nodes[i];
                saved[i] = new object[] { n.Text, n.Value, n.Expanded, n.Selected, n.AllowDrag, n.AllowDrop, SaveNodes(n.Nodes) };
            }
            return saved;
        }

        private static void LoadNodes(object[] saved, RadTreeNodeCollection nodes)
        {
            foreach (object[] s in saved)
            {
                var node = new RadTreeNode((string)s[0], (string)s[1]) { Expanded = (bool)s[2], Selected = (bool)s[3], AllowDrag = (bool)s[4], AllowDrop = (bool)s[5] };
                nodes.Add(node);
                LoadNodes((object[])s[6], node.Nodes);
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (EnableDragAndDrop)
                PostBackScript(string.Empty); // makes the page render __doPostBack, which drops call
            RenderNodes(writer, Nodes, true);
        }

        private void RenderNodes(HtmlTextWriter writer, RadTreeNodeCollection nodes, bool expanded)
        {
            if (nodes.Count == 0)
                return;
            if (!expanded)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadTreeNode node in nodes)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (node.Selected)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rtSelected");
                if (EnableDragAndDrop && node.AllowDrag)
                {
                    writer.AddAttribute("draggable", "true");
                    writer.AddAttribute("ondragstart", "event.dataTransfer.setData('text','" + UniqueID + "|" + node.Path + "')");
                }
                if (EnableDragAndDrop && node.AllowDrop)
                {
                    writer.AddAttribute("ondragover", "event.preventDefault()");
                    writer.AddAttribute("ondrop", "var s=event.dataTransfer.getData('text').split('|'),r=this.getBoundingClientRect(),y=event.clientY-r.top;"
                        + "__doPostBack(s[0],'drop|'+s[1]+'|" + UniqueID + "|" + node.Path + "|'+(y<r.height/4?'Above':y>r.height*3/4?'Below':'Over'));return false;");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(node.Text);
                writer.RenderEndTag();
                // Nodes get no expand or collapse toggle and are not clickable, so a node saved as
                // collapsed keeps its children hidden. Telerik's tree draws a plus/minus toggle
                // and raises node click events.
                RenderNodes(writer, node.Nodes, node.Expanded);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private RadTreeNode NodeAt(string path)
        {
            RadTreeNode node = null;
            RadTreeNodeCollection nodes = Nodes;
            foreach (string part in path.Split('.'))
            {
                int i;
                if (!int.TryParse(part, out i) || i < 0 || i >= nodes.Count)
                    return null;
                node = nodes[i];
                nodes = node.Nodes;
            }
            return node;
        }

        /// <summary>A drop: "drop|source path|destination tree's UniqueID|destination path|position".</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] parts = eventArgument.Split('|');
            if (parts.Length != 5 || parts[0] != "drop")
                return;
            RadTreeView destTree = Page == null ? this : Page.FindControl(parts[2]) as RadTreeView ?? this;
            RadTreeViewDropPosition position;
            Enum.TryParse(parts[4], out position);
            RadTreeNode source = NodeAt(parts[1]);
            if (source != null && NodeDrop != null)
                NodeDrop(this, new RadTreeNodeDragDropEventArgs(source, destTree.NodeAt(parts[3]), position));
        }
    }
}
