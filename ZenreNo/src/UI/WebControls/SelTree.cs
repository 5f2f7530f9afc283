/*
 * A composite web control that shows two Telerik tree views side by side. TreeView1 holds the
 * available nodes, which come from DataBind or LoadContentFile. TreeView2 holds a single root, and
 * the chosen nodes sit under it. SelectedValue is those nodes' values joined by semicolons; it is
 * kept in view state and rebuilt from TreeView2 whenever that tree has a root. OnInit creates both
 * trees and wires their drop and bind events, and OnPreRender registers the client drop script and
 * calls SetSelection to move the listed nodes across.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using ZenreNo.Settings;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
	[ToolboxData("<{0}:SelTree runat=server></{0}:SelTree>")]
	public class SelTree : CompositeControl
	{
		string _script=string.Empty;

		/// <summary>
		/// Written into the generated script; when true, the client function handles the drop
		/// itself and cancels it.
		/// </summary>
		public bool ClientSide
		{
			get{return _ClientSide;}
			set{_ClientSide=value;}
		}

		/// <summary>
		/// When true, a drop Over a node nests the source under it; otherwise nodes stay siblings,
		/// both in PerformDragAndDrop and in the client script's flag.
		/// </summary>
		public bool MultiLevel
		{
			get{return _MultiLevel;}
			set{_MultiLevel=value;}
		}

		/// <summary>
		/// Applied to both trees on creation and again in OnPreRender, so a value set after OnInit
		/// still takes effect.
		/// </summary>
		public Unit TreeHeight
		{
			get{return _TreeHeight;}
			set{_TreeHeight=value;}
		}
		public Unit TreeWidth
		{
			get{return  _TreeWidth;}
			set{_TreeWidth=value;}
		}


		/// <summary>
		/// These field-name properties return an empty string when never set and are copied to
		/// TreeView1 in DataBind.
		/// </summary>
		public string DataValueField
		{
			get{object obj=ViewState["DataValueField"]; if (obj!=null) return (string)obj; return string.Empty;}
			set{ViewState["DataValueField"]=value;}
		}
		public string DataTextField
		{
			get{object obj=ViewState["dataTextField"]; if (obj!=null) return (string)obj; return string.Empty;}
			set{ViewState["dataTextField"]=value;}
		}
		public string DataFieldID
		{
			get{object obj=ViewState["dataFieldID"]; if (obj!=null) return (string)obj; return string.Empty;}
			set{ViewState["dataFieldID"]=value;}
		}
		public string DataFieldParentID
		{
			get{object obj=ViewState["dataFieldParentID"]; if (obj!=null) return (string)obj; return string.Empty;}
			set{ViewState["dataFieldParentID"]=value;}
		}
		/// <summary>
		/// Must be set before DataBind reads it: an unset view-state entry is null, and unboxing it
		/// to int throws.
		/// </summary>
		public int MaxDataBindDepth
		{
			get{return (int)ViewState["maxDataBindDepth"];}
			set{ViewState["maxDataBindDepth"]=value;}
		}

		public string SelectedTreeName
		{
			get{ return _SelectedTreeName; }
			set{ _SelectedTreeName=value; }
		}


		public object DataSource
		{
			get{return _DataSource;}
			set{_DataSource=value;}
		}

		/// <summary>
		/// Clears TreeView2 before binding so SelectedValue falls back to its view-state list, and
		/// OnPreRender's SetSelection then pulls those nodes out of the freshly bound TreeView1.
		/// </summary>
		public override void DataBind()
		{
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree DataBind BEG.",WebControlsTraceSwitch.Sw.Info );		
			this.OnDataBinding(EventArgs.Empty);
			EnsureChildControls();
			
			TreeView1.DataSource=DataSource;
			TreeView1.DataTextField=DataTextField;
			TreeView1.DataValueField=DataValueField;
			TreeView1.DataFieldID=DataFieldID;
			TreeView1.DataFieldParentID=DataFieldParentID;
			TreeView1.MaxDataBindDepth=MaxDataBindDepth;

			TreeView2.Nodes.Clear();

			// Binding TreeView1 raises its DataBound event, which expands all its nodes.
			DataBindChildren();
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree DataBind END.",WebControlsTraceSwitch.Sw.Info );		
		}
		
		private bool _ClientSide=true;
		private Unit _TreeHeight=System.Web.UI.WebControls.Unit.Empty;
		private Unit _TreeWidth=new Unit("48%");
		private bool _MultiLevel;
		private string _SelectedTreeName="Tree2";
		private object _DataSource;

		public SelTree()
			:base()
		{
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree Ctor Called.",WebControlsTraceSwitch.Sw.Info );
		}
		
		/// <summary>
		/// Gives each instance its own client handler name, e.g. ClientID ctl00_Sel1 gives
		/// SelTree_ctl00_Sel1_onNodeDropping, so several controls on one page do not clash.
		/// </summary>
		protected virtual string MakeScriptName()
		{
			return string.Format("SelTree_{0}_onNodeDropping",ClientID);
		}

		/// <summary>
		/// Built once and cached, so later changes to ClientSide or MultiLevel do not reach the
		/// text. The generated function returns without acting when there is no destination node or
		/// clientSide is false; otherwise it passes both trees to clientSideEdit and cancels the
		/// drop.
		/// </summary>
		private string MakeScript(string nm)
		{
			if(_script==string.Empty)
			{
				StringBuilder nsb=new StringBuilder();
				nsb.AppendFormat("function {0}(sender, args)\n{{",MakeScriptName());
				nsb.Append("var dest = args.get_destNode();\nif (dest)\n{\n");

				if(ClientSide)
					nsb.Append("var clientSide = true;\n");
				else
					nsb.Append("var clientSide = false;\n");

				if(MultiLevel)
					nsb.Append("var multiLevel = true;\n");
				else
					nsb.Append("var multiLevel = false;\n");
			
				nsb.AppendFormat("var firstTreeView   = $find('{0}');\n",TreeView1.ClientID);
				nsb.AppendFormat("var secondTreeView  = $find('{0}');\n",TreeView2.ClientID);
				nsb.Append("if (clientSide)\n{\nclientSideEdit(firstTreeView,secondTreeView,multiLevel,args);\nargs.set_cancel(true);\nreturn;\n}\n}\n}");

				_script=nsb.ToString();
			}
			return _script;
		}

		/// <summary>
		/// Writes the node's value, or its text when the value is empty, plus a semicolon, then
		/// recurses in pre-order: A (value a) holding B (empty value, text Bee) gives a;Bee;.
		/// </summary>
		private void AppendNode(RadTreeNode nd,StringBuilder sb)
		{
			if(nd.Value==string.Empty)
				sb.AppendFormat("{0};",nd.Text);										
			else
				sb.AppendFormat("{0};",nd.Value);										

			foreach(RadTreeNode snd in nd.Nodes)
				AppendNode(snd,sb);
		}

		/// <summary>
		/// Reads SelectedValue, which is recomputed from TreeView2 rather than read from view state
		/// once that tree has a root.
		/// </summary>
		private void SetSelection() 
		{
			string sval=string.Empty;
			object tv=SelectedValue;
			if(tv!=null)
				sval=(string) tv;
			
			string[] selvals=sval.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
			
			RadTreeNode ndist=null;
			if(TreeView2.Nodes.Count==0)
			{
				ndist=new RadTreeNode(SelectedTreeName);
				TreeView2.Nodes.Add(ndist);
			}
			else
				ndist=TreeView2.Nodes[0];
			
			foreach(string s in selvals)
			{
				if(s==string.Empty)
					continue;
				// Lookup matches values only; a found node moves together with its whole subtree.
				RadTreeNode nd=TreeView1.FindNodeByValue(s);

				if(nd!=null)
				{
					nd.Remove();
					ndist.Nodes.Add(nd);
				}
			}
			// Removes direct children of the root not named in the list, e.g. list a;c with
			// children a, b, c drops b; the index advances only on a kept node because Remove
			// shifts the next one into its slot.
			int ndist_ind=0;
			while(ndist_ind<ndist.Nodes.Count)
			{
				RadTreeNode ndTINode=ndist.Nodes[ndist_ind];
				bool found=false;
				foreach(string s in selvals)
				{
					if(s==string.Empty)
						continue;
					if(s==ndTINode.Value || (ndTINode.Value==string.Empty && s==ndTINode.Text))
					{
						found=true;
						ndist_ind++;
						break;
					}
				}
				if(!found)
					ndTINode.Remove();
			}

		}
		public string SelectedValue
		{
			get
			{
				// With a root in TreeView2 the value is rebuilt from its children and written back
				// to view state, so view state follows whatever the tree holds.
				if(ChildControlsCreated)
				{
					if(TreeView2.Nodes.Count>0)
					{
						StringBuilder sb=new StringBuilder();
						foreach(RadTreeNode nd in TreeView2.Nodes[0].Nodes)
						{
							AppendNode(nd,sb);
						}
						string res=sb.ToString();
						ViewState["SelTreeSelectedValue"]=res;
						return res;
					}
				}
				object tv=ViewState["SelTreeSelectedValue"];
				if(tv!=null)
					return (string) tv;
				
				return string.Empty;
			}
			set
			{
				ViewState["SelTreeSelectedValue"]=value;
				// The nodes chosen so far go back below the available tree's root, so SetSelection
				// finds them again; clearing the selection tree then makes it build a fresh root
				// from the new list during OnPreRender.
				if(ChildControlsCreated)
					if(TreeView2.Nodes.Count>0)
					{
						// Nodes return under TreeView1's first root when it has one, else at its
						// top level.
						RadTreeNodeCollection available=TreeView1.Nodes.Count>0 ? TreeView1.Nodes[0].Nodes : TreeView1.Nodes;
						while(TreeView2.Nodes[0].Nodes.Count>0)
						{
							RadTreeNode nd=TreeView2.Nodes[0].Nodes[0];
							nd.Remove();
							available.Add(nd);
						}
						TreeView2.Nodes.Clear();
					}
			}
		}

		public void LoadContentFile(string file)
		{
			EnsureChildControls();
			TreeView1.LoadContentFile(file);
		}

		RadTreeView TreeView1;
		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}
		protected override void Render(HtmlTextWriter writer)
		{
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree Render BEG.",WebControlsTraceSwitch.Sw.Info );		
			if (DesignMode)
				EnsureChildControls();
			try
			{
				base.Render(writer);
			}
			catch(Exception ex)
			{
				if(WebControlsTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[E]SelTree Render ex: {0}",ex),WebControlsTraceSwitch.Sw.Info );
				throw;
			}
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree Render END.",WebControlsTraceSwitch.Sw.Info );		
		}

		RadTreeView TreeView2;
		/// <summary>
		/// Clearing child view state and controls lets a repeated call rebuild both trees from
		/// scratch.
		/// </summary>
		protected override void CreateChildControls()
		{
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine( string.Format(CultureInfo.InvariantCulture,"[V]SelTree CreateChildControls BEG ClientSide: {0}",ClientSide),WebControlsTraceSwitch.Sw.Info );		

		
			ClearChildViewState();
			Controls.Clear();

			Style.Add(HtmlTextWriterStyle.Margin,"5px");


			HtmlGenericControl div1=new HtmlGenericControl("div");
			div1.Style.Add(HtmlTextWriterStyle.Width,"48%");
			div1.Style.Add(HtmlTextWriterStyle.Position,"relative");	
			div1.Style.Add("float","left");	
			TreeView1=new RadTreeView();
			TreeView1.ID="TreeView1";
			TreeView1.Height=TreeHeight;
			TreeView1.Width=new Unit(100,UnitType.Percentage);
			TreeView1.EnableDragAndDrop=true;
			TreeView1.AllowNodeEditing=false;
			TreeView1.CausesValidation=false;
			TreeView1.CausesValidation=false;
			// Both trees name the same generated client function, so a drop in either runs the
			// same script.
			TreeView1.OnClientNodeDropping=MakeScriptName();

			div1.Controls.Add(TreeView1);

			HtmlGenericControl div2=new HtmlGenericControl("div");
			div2.Style.Add(HtmlTextWriterStyle.Width,"48%");
			div2.Style.Add(HtmlTextWriterStyle.Position,"relative");
			div2.Style.Add("float","left");	
			TreeView2=new RadTreeView();
			TreeView2.ID="TreeView2";
			TreeView2.Style.Add(HtmlTextWriterStyle.Overflow,"hidden");
			TreeView2.Height=TreeHeight;
			TreeView2.Width=new Unit(100,UnitType.Percentage);
			TreeView2.EnableDragAndDrop=true;
			TreeView2.AllowNodeEditing=false;
			TreeView2.CausesValidation=false;
			TreeView2.OnClientNodeDropping=MakeScriptName();
			div2.Controls.Add(TreeView2);
			

			Controls.Add(div1);
			Controls.Add(div2);

			ChildControlsCreated=true;

			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree CreateChildControls END.",WebControlsTraceSwitch.Sw.Info );		
		}		

		protected override void OnPreRender(EventArgs e)
		{
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,"[V]SelTree OnPreRender BEG IsPostBack: {0}",Page.IsPostBack),WebControlsTraceSwitch.Sw.Info );		
			
		
			string script_name=MakeScriptName();

			Type t=this.GetType();
			// Absolute path of the shared SelTree.js include; the page must be an ADNPage or the
			// casts below throw.
			string next_script_name=ZenreNo.Settings.Path.ToAbsolute(Config.PortalScriptsPath + "/SelTree.js");

			((ADNPage) this.Page).RegisterADNClientScriptBlock( t, script_name, MakeScript(script_name),true);
			((ADNPage) this.Page).RegisterADNClientScriptInclude("SelTree",next_script_name);
			
			// Runs after script registration and before base.OnPreRender, so the trees hold the
			// final selection when rendered.
			SetSelection();

			TreeView1.Height=TreeHeight;
			TreeView1.Style.Add(HtmlTextWriterStyle.Overflow,"hidden");
			TreeView2.Height=TreeHeight;
			TreeView2.Style.Add(HtmlTextWriterStyle.Overflow,"hidden");
			
			base.OnPreRender (e);
			if(WebControlsTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine("[V]SelTree OnPreRender END.",WebControlsTraceSwitch.Sw.Info );		
		}

		protected override void OnInit(EventArgs e)
		{
			// Children are created here so the handlers below attach before view state and
			// postback events reach the trees.
			EnsureChildControls();
			
			TreeView1.NodeDrop+=new RadTreeViewDragDropEventHandler(TreeView_NodeDrop);
			TreeView1.DataBound+=new EventHandler(TreeView_DataBound);
			TreeView2.NodeDrop+=new RadTreeViewDragDropEventHandler(TreeView_NodeDrop);
			TreeView2.DataBound+=new EventHandler(TreeView_DataBound);
			
			base.OnInit(e);

		}

		/// <summary>
		/// Expands every node after a tree is data-bound, so all bound items are visible.
		/// </summary>
		private void TreeView_DataBound(object sender, EventArgs e)
		{
			((RadTreeView)sender).ExpandAllNodes();
		}

		/// <summary>
		/// Assumes each tree has a root with at least one child, since both roots are indexed
		/// without checks.
		/// </summary>
		void TreeView_NodeDrop(object sender, RadTreeNodeDragDropEventArgs e)
		{
					
			RadTreeNode sourceNode = e.SourceDragNode;
			RadTreeNode destinationNode = e.DestDragNode;
			RadTreeViewDropPosition destinationPosition = e.DropPosition;

			if (destinationNode == null) 
				return;

			RadTreeNode root1=TreeView1.Nodes[0];

			// A drop onto a root is redirected to that root's first child, so nodes land among the
			// root's children instead of beside the root.
			if (destinationNode == root1)
				destinationNode = root1.Nodes[0];
			
			if (destinationNode == root1)
				destinationNode = root1.Nodes[0];

			RadTreeNode root2=TreeView2.Nodes[0];

			if (destinationNode == root2)
				destinationNode = root2.Nodes[0];

			// With more than one node selected in the source tree, each selected node is moved
			// with the same drop position; afterwards the destination is expanded and the source
			// selection cleared.
			if(sourceNode.TreeView.SelectedNodes.Count<=1)
			{
				PerformDragAndDrop(destinationPosition,sourceNode, destinationNode);
			}
			else if(sourceNode.TreeView.SelectedNodes.Count>1)
			{
				foreach(RadTreeNode nd in sourceNode.TreeView.SelectedNodes)
				{
					PerformDragAndDrop(destinationPosition,nd, destinationNode);
				}
			}
			else if (sourceNode.TreeView.SelectedNodes.Count<=1)
			{
				if(!sourceNode.IsAncestorOf(destinationNode))
				{
					sourceNode.Owner.Nodes.Remove(sourceNode);
					destinationNode.Nodes.Add(sourceNode);
				}
			}
			else if(sourceNode.TreeView.SelectedNodes.Count>1)
			{
				foreach(RadTreeNode nd in TreeView1.SelectedNodes)
				{
				
					if(!nd.IsAncestorOf(destinationNode))
					{
						nd.Owner.Nodes.Remove(nd);
						destinationNode.Nodes.Add(nd);
					}
				}
			}

			destinationNode.Expanded = true;
			sourceNode.TreeView.UnselectAllNodes();
		}
	
		/// <summary>
		/// Ignores drops of a node onto itself or onto its own descendant, which would form a
		/// cycle; otherwise detaches the node before reinserting it.
		/// </summary>
		private void PerformDragAndDrop(RadTreeViewDropPosition dropPosition, RadTreeNode sourceNode, RadTreeNode destNode)
		{
			if ( (sourceNode.Equals(destNode)) || (sourceNode.IsAncestorOf(destNode)))
				return;
			
			sourceNode.Owner.Nodes.Remove(sourceNode);	
	
			switch (dropPosition) 
			{
				case RadTreeViewDropPosition.Over:
					// Over nests the node as a child only in MultiLevel mode; single-level mode
					// places it after the target as a sibling.
					if(MultiLevel)
					{
						if(!sourceNode.IsAncestorOf(destNode))
						{
							destNode.Nodes.Add(sourceNode);
						}
					}
					else
						destNode.InsertAfter(sourceNode);
					break;
				case RadTreeViewDropPosition.Above:
					destNode.InsertBefore(sourceNode);
					break;
				case RadTreeViewDropPosition.Below:
					destNode.InsertAfter(sourceNode);
					break;
			}
		}

	}
}
