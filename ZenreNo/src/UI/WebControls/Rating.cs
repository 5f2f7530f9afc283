#region Using directives

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Drawing.Design;
using ZenreNo.Diagnostics;
using ZenreNo.Helpers;

#endregion

namespace ZenreNo.UI.WebControls
{

	/// <summary>
	/// Represents Rating control
	/// </summary>
	[ToolboxData("<{0}:Rating runat=server></{0}:Rating>")]
	public class Rating : CompositeControl
	{

		#region Declarations
		private Table InternalTb;
		private Label RatingLabel;
		private Label CommentsLabel;
		private RadRating RadRating1;
		#endregion Declarations


		#region Properties on StateBag

		private TableStyle _RatingTableStyle;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		PersistenceMode(PersistenceMode.InnerProperty),
		Category("Style"),
		Description("The style to be applied to Internal Table")]
		public TableStyle RatingTableStyle
		{
			get
			{
				// Created lazily on first read, so SaveViewState and TrackViewState must test the
				// field rather than this property, or they would allocate an empty style.
				if (_RatingTableStyle == null)
				{
					_RatingTableStyle = new TableStyle();
					// A style created after tracking has begun must start tracking itself,
					// otherwise its changes made now would not be saved to view state.
					if (this.IsTrackingViewState)
					{
						((IStateManager)_RatingTableStyle).TrackViewState();
					}
				}
				return _RatingTableStyle;
			}
		}
		/// <summary>
		/// Gets/sets the Width of the Average table
		/// </summary>
		public Unit AverageWidth
		{
			// Unit.Empty means no width was set; CreateChildControls then adds no width style to
			// the average cell.
			get { return (ViewState["AverageWidth"] != null) ? (Unit)ViewState["AverageWidth"] : Unit.Empty; }
			set { ViewState["AverageWidth"] = value; }
		}
		/// <summary>
		/// Gets/sets the Width of the Comments table
		/// </summary>
		public Unit CommentsWidth
		{
			get { return (ViewState["CommentsWidth"] != null) ? (Unit)ViewState["CommentsWidth"] : Unit.Empty; }
			set { ViewState["CommentsWidth"] = value; }
		}
		/// <summary>
		/// Gets/sets the Width of the Rating part
		/// </summary>
		public Unit RatingWidth
		{
			get { return (ViewState["RatingWidth"] != null) ? (Unit)ViewState["RatingWidth"] : Unit.Empty; }
			set { ViewState["RatingWidth"] = value; }
		}
		
		/// <summary>
		/// Gets/sets the font size of the label which displays average
		/// </summary>
		public FontUnit LabelFontSize
		{
			get { return (ViewState["LabelFontSize"]!=null)? (FontUnit)ViewState["LabelFontSize"] : FontUnit.Empty; }
			set { ViewState["LabelFontSize"] = value;
			// The label exists only after CreateChildControls has run with ShowAverage true;
			// before that, the value in view state is applied when the label is built.
			if (RatingLabel != null)
				RatingLabel.Font.Size = value;
			}
		}
		/// <summary>
		/// Gets/sets the forecolor of the label which displays average
		/// </summary>
		public System.Drawing.Color LabelForeColor
		{
			get { return (ViewState["LabelForeColor"] != null) ? (System.Drawing.Color)ViewState["LabelForeColor"] : System.Drawing.Color.Empty; }
			set {
				ViewState["LabelForeColor"] = value;
				if (RatingLabel != null)
					RatingLabel.ForeColor = value;
			}
		}
		/// <summary>
		/// Gets/sets the font size of the label which displays comments
		/// </summary>
		public FontUnit CommentsFontSize
		{
			get { return (ViewState["CommentsFontSize"] != null) ? (FontUnit)ViewState["CommentsFontSize"] : FontUnit.Empty; }
			set {
				ViewState["CommentsFontSize"] = value;
				if (CommentsLabel != null)
					CommentsLabel.Font.Size = value;
			}
		}
		/// <summary>
		/// Gets/sets the forecolor of the label which displays comments
		/// </summary>
		public System.Drawing.Color CommentsForeColor
		{
			get { return (ViewState["CommentsForeColor"] != null) ? (System.Drawing.Color)ViewState["CommentsForeColor"] : System.Drawing.Color.Empty; }
			set
			{
				ViewState["CommentsForeColor"] = value;
				if (CommentsLabel != null)
					CommentsLabel.ForeColor = value;
			}
		}
		/// <summary>
		/// Gets/sets whether the comments shall be displayed in italics or not
		/// </summary>
		public bool CommentsItalic{
			get
			{
				object o = ViewState["CommentsItalic"];
				return (o==null)? false : (bool)o;
			}
			set { ViewState["CommentsItalic"]=value;
			if (CommentsLabel != null)
				CommentsLabel.Font.Italic = value;
			}
		}
		/// <summary>
		/// Gets/sets whether the average shall be displayed (true) or not (false)
		/// </summary>
		public bool ShowAverage
		{
			get
			{
				object o = ViewState["ShowAverage"];
				return (o == null) ? false : (bool)o;
			}
			set { ViewState["ShowAverage"] = value; }
		}
		/// <summary>
		/// Gets/sets whether the comments shall be displayed (true) or not (false)
		/// </summary>
		public bool ShowComments
		{
			get
			{
				object o = ViewState["ShowComments"];
				return (o == null) ? false : (bool)o;
			}
			set { ViewState["ShowComments"] = value; }
		}
		/// <summary>
		/// Gets/sets an optional CssClass for StaticTextLabel control
		/// </summary>
		public string LabelClass
		{
			get { return (ViewState["LabelClass"] != null) ? (string)ViewState["LabelClass"] : string.Empty; }
			set { ViewState["LabelClass"] = value;
				if (RatingLabel != null)
					RatingLabel.CssClass = value;
			}
		}
		/// <summary>
		/// Gets/sets the LabelText
		/// </summary>
		public string LabelText
		{
			// With nothing stored this returns "0.0"; CreateChildControls copies LabelText to the
			// label when it builds it, and the setter updates an existing label.
			get { return (ViewState["LabelText"] != null) ? (string)ViewState["LabelText"] : "0.0"; }
			set { ViewState["LabelText"] = value;
				if (RatingLabel != null)
					RatingLabel.Text = value;
			}
		}
		/// <summary>
		/// Get/set the client script that will run when the RadRating client object has been created and initialized.
		/// </summary>
		public string OnClientLoad
		{
			get { return (ViewState["OnClientLoad"] != null) ? (string)ViewState["OnClientLoad"] : string.Empty; }
			set { ViewState["OnClientLoad"] = value;
				if (RadRating1 != null)
					RadRating1.OnClientLoad = value;
			}
		}
		/// <summary>
		/// Get/set the client script on the RadRating client-side Rated event.
		/// </summary>
		public string OnClientRated
		{
			get { return (ViewState["OnClientRated"] != null) ? (string)ViewState["OnClientRated"] : string.Empty; }
			set
			{
				ViewState["OnClientRated"] = value;
				if (RadRating1 != null)
					RadRating1.OnClientRated = value;
			}
		}
		/// <summary>
		/// Get/set the client script on the RadRating client-side Rating event. 
		/// </summary>
		public string OnClientRating
		{
			get { return (ViewState["OnClientRating"] != null) ? (string)ViewState["OnClientRating"] : string.Empty; }
			set
			{
				ViewState["OnClientRating"] = value;
				if (RadRating1 != null)
					RadRating1.OnClientRating = value;
			}
		}
		/// <summary>
		/// Gets/sets the maximum ItemCount of RadRating
		/// </summary>
		public int ItemCount
		{
			// Defaults to eight items when nothing is stored; the value reaches the inner control
			// when it is built or, after that, through the setter.
			get { return (ViewState["ItemCount"] != null) ? (int)ViewState["ItemCount"] : 8; }
			set
			{
				ViewState["ItemCount"] = value;
				if (RadRating1 != null)
					RadRating1.ItemCount = value;
			}
		}
		/// <summary>
		/// Gets/sets the selection mode of RadRating(single or continuous)
		/// </summary>
		public RatingSelectionMode SelectionMode
		{
			get { return (ViewState["SelectionMode"] != null) ? (RatingSelectionMode)ViewState["SelectionMode"] : RatingSelectionMode.Continuous; }
			set
			{
				ViewState["SelectionMode"] = value;
				if (RadRating1 != null)
					RadRating1.SelectionMode = value;
			}
		}
		/// <summary>
		/// Gets/sets the precision of the rating(half item, exact or whole item)
		/// </summary>
		public RatingPrecision Precision
		{
			get { return (ViewState["Precision"] != null) ? (RatingPrecision)ViewState["Precision"] : RatingPrecision.Exact; }
			set
			{
				ViewState["Precision"] = value;
				if (RadRating1 != null)
					RadRating1.Precision = value;
			}
		}
		/// <summary>
		/// Gets/sets the  orientation of RadRating(horizontal or vertical)
		/// </summary>
		public Orientation RatingOrientation
		{
			get { return (ViewState["Orientation"] != null) ? (Orientation)ViewState["Orientation"] : Orientation.Horizontal; }
			set
			{
				ViewState["Orientation"] = value;
				if (RadRating1 != null)
					RadRating1.Orientation = value;
			}
		}
		/// <summary>
		/// Gets/sets whether the RadRating value is readonly(true) or can be selected(false)
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				object o = ViewState["ReadOnly"];
				return (o == null) ? false : (bool)o;
			}
			set
			{
				ViewState["ReadOnly"] = value;
				if (RadRating1 != null)
					RadRating1.ReadOnly = value;
			}
		}
		/// <summary>
		/// Gets/sets whether the rating start comes from left(false) or from right(true).
		/// </summary>
		public bool IsDirectionReversed
		{
			get
			{
				object o = ViewState["IsDirectionReversed"];
				return (o == null) ? false : (bool)o;
			}
			set
			{
				ViewState["IsDirectionReversed"] = value;
				if (RadRating1 != null)
					RadRating1.IsDirectionReversed = value;
			}
		}
		#endregion Properties on StateBag

		#region Methods

		/// <summary>
		/// Binds a data source to the invoked server control and all its child controls
		/// </summary>
		public override void DataBind()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating DataBind BEG.", WebControlsTraceSwitch.Sw.Info);

			// Raises DataBinding for this control itself before the children are bound, matching
			// the order of Control.DataBind.
			OnDataBinding(EventArgs.Empty);

			// Children must exist before DataBindChildren, or there is nothing to bind.
			EnsureChildControls();
			DataBindChildren();

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating DataBind END.", WebControlsTraceSwitch.Sw.Info);
		}
		#endregion Methods

		#region Overriding standard properties and methods of WebControl
		/// <summary>
		/// Gets the HtmlTextWriterTag value that corresponds to this Web server control.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}
		/// <summary>
		/// Default constructor call
		/// </summary>
		public Rating()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating Ctor Called.", WebControlsTraceSwitch.Sw.Info);
		}
		/// <summary>
		/// Raises the Render event
		/// </summary>
		/// <param name="writer">An HtmlTextWriter that represents the output stream to render HTML content on the client</param>
		protected override void Render(HtmlTextWriter writer)
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating Render BEG.", WebControlsTraceSwitch.Sw.Info);
			// The designer does not run the page life cycle that calls OnInit, so the children are
			// built here before rendering.
			if (DesignMode)
				EnsureChildControls();
			try
			{
				base.Render(writer);
			}
			catch (Exception exc)
			{
				if (WebControlsTraceSwitch.Sw.TraceError)
					System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]Rating Render ex: {0}", exc), WebControlsTraceSwitch.Sw.Info);
				// Rethrows with the stack trace intact after logging, so callers still see the
				// failure.
				throw;
			}
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating Render END.", WebControlsTraceSwitch.Sw.Info);
		}
		/// <summary>
		/// Creates the contained controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rating CreateChildControls BEG ShowAverage: {0}, ShowComments: {1}", ShowAverage, ShowComments), WebControlsTraceSwitch.Sw.Info);

			// Drops view state held for earlier children so it is not loaded into the newly built
			// controls.
			this.ClearChildViewState();
			this.Controls.Clear();
			
			InternalTb = new Table();
			InternalTb.Width = new Unit("100%");
			TableRow tr = new TableRow();
			TableCell tc = null;
			// Cells are added in a fixed order: average, then comments, then the rating cell,
			// which is always present.
			if (ShowAverage) {
				tc = new TableCell();
				tc.VerticalAlign = VerticalAlign.Top;
				if (AverageWidth != Unit.Empty)
					tc.Style.Add(HtmlTextWriterStyle.Width, AverageWidth.ToString());

				Literal ltc = new Literal();
				// The second argument is the text used when no localized entry is found.
				ltc.Text = LocalizeHelper.Localize("CRMRATING_AVERAGE_RATING", "AverageRating RatingAnswerCrmID");
				tc.Controls.Add(ltc);
				tc.Controls.Add(new LiteralControl("<br />"));
				RatingLabel = new System.Web.UI.WebControls.Label();
				// Fixed IDs keep the children's client IDs and view state stable across postbacks.
				RatingLabel.ID = "RatingLabel";
				RatingLabel.CssClass = LabelClass;
				RatingLabel.Text = LabelText;
				if (LabelFontSize != FontUnit.Empty)
					RatingLabel.Font.Size = LabelFontSize;
				if (LabelForeColor != System.Drawing.Color.Empty)
					RatingLabel.ForeColor = LabelForeColor;
				tc.Controls.Add(RatingLabel);
				tc.Controls.Add(new LiteralControl("<br />"));
				tc.Controls.Add(new LiteralControl("<br />"));
				tr.Cells.Add(tc);
			}
			if(ShowComments)
			{
				tc = new TableCell();
				tc.VerticalAlign = VerticalAlign.Top;
				if (CommentsWidth != Unit.Empty)
					tc.Style.Add(HtmlTextWriterStyle.Width, CommentsWidth.ToString());
				System.Web.UI.HtmlControls.HtmlGenericControl div = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
				div.Style.Add(HtmlTextWriterStyle.PaddingTop, "30px");
				CommentsLabel = new System.Web.UI.WebControls.Label();
				CommentsLabel.ID = "lblComments";
				if (CommentsFontSize != FontUnit.Empty)
					CommentsLabel.Font.Size = CommentsFontSize;
				if (CommentsForeColor != System.Drawing.Color.Empty)
					CommentsLabel.ForeColor = CommentsForeColor;
				CommentsLabel.Font.Italic = CommentsItalic;
				div.Controls.Add(CommentsLabel);
				tc.Controls.Add(div);
				tr.Cells.Add(tc);
			}
			// The rating cell is always built, so RadRating1 is never null once child controls
			// exist.
			tc = new TableCell();
			tc.VerticalAlign = VerticalAlign.Top;
			if (RatingWidth != Unit.Empty)
				tc.Style.Add(HtmlTextWriterStyle.Width, RatingWidth.ToString());
			tc.Controls.Add(new LiteralControl("<br />"));
			System.Web.UI.HtmlControls.HtmlGenericControl div2 = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			div2.Style.Add("float", "right");
			Literal lbrt = new Literal();
			lbrt.Text = LocalizeHelper.Localize("CRMRATING_RATE_THIS", "Rate this");
			tc.Controls.Add(lbrt);
			RadRating1 = new RadRating();
			RadRating1.ID = "RadRating1";
			// Copies every stored setting to the new inner control; the setters above only reach
			// an existing one.
			RadRating1.ItemCount = ItemCount;
			RadRating1.SelectionMode = SelectionMode;
			RadRating1.Precision = Precision;
			RadRating1.IsDirectionReversed = IsDirectionReversed;
			RadRating1.Orientation = RatingOrientation;
			RadRating1.ReadOnly = ReadOnly;
			RadRating1.OnClientLoad = OnClientLoad;
			RadRating1.OnClientRated = OnClientRated;
			RadRating1.OnClientRating = OnClientRating;
			tc.Controls.Add(RadRating1);
			
			tr.Cells.Add(tc);
			InternalTb.Rows.Add(tr);
			this.Controls.Add(InternalTb);
			// Set here so EnsureChildControls does not rebuild the hierarchy on a later call.
			this.ChildControlsCreated = true;

			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating CreateChildControls END.", WebControlsTraceSwitch.Sw.Info);
		}

		#region Events

		private EventHandler RateEvent;

		/// <summary>
		/// Declare the Rate event
		/// </summary>
		public event EventHandler Rate
		{
			// Lock-free add: repeats the combine until no other thread has replaced RateEvent
			// between the read and the swap.
			add
			{
				EventHandler handler = RateEvent;
				EventHandler prevHandler;
				do
				{
					prevHandler = handler;
					EventHandler newHandler = (EventHandler)
						System.Delegate.Combine(prevHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref RateEvent, newHandler, prevHandler);
				} while (handler != prevHandler);
			}
			// Same compare-and-swap loop as add; removing a handler that was never added leaves
			// the list unchanged.
			remove
			{
				EventHandler handler = RateEvent;
				EventHandler prevHandler;
				do
				{
					prevHandler = handler;
					EventHandler newHandler = (EventHandler)
						System.Delegate.Remove(prevHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref RateEvent, newHandler, prevHandler);
				} while (handler != prevHandler);
			}
		}
		/// <summary>
		/// Raises the Rate event of the control.
		/// </summary>
		protected virtual void OnRate(EventArgs e)
		{
			// Reads the field twice, so a handler removed on another thread between the test and
			// the call could leave it null.
			if (RateEvent != null)
				RateEvent(this, e);
		}
		/// <summary>
		/// The handler of the Rate event that is raised from the inner RadRating control.
		/// </summary>
		private void RadRating1_Rate(object sender, EventArgs e)
		{
			OnRate(e);
		}
		#endregion Events
		/// <summary>
		/// Prepares the internal member controls.
		/// </summary>
		private void PrepareControlHierarchy()
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rating PrepareControlHierarchy BEG ChildControlsCreated: {0}", this.ChildControlsCreated), WebControlsTraceSwitch.Sw.Info);
			EnsureChildControls();
			
			
			// With no table style given, the table gets fixed layout so the cell widths set in
			// CreateChildControls hold; a given style is merged in place of that.
			if (RatingTableStyle.IsEmpty)
				InternalTb.Style.Add("table-layout", "fixed");
			else
				InternalTb.MergeStyle(RatingTableStyle);
			
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating PrepareControlHierarchy END.", WebControlsTraceSwitch.Sw.Info);
		}

		#region State Management
		/// <summary>
		/// Restores view-state information from a previous request that was saved by the System.Web.UI.WebControls.WebControl.SaveViewState() method.
		/// </summary>
		/// <param name="savedState">An System.Object that represents the control state to be restored.</param>
		protected override void LoadViewState(object savedState)
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating LoadViewState BEG.", PageTraceSwitch.Sw.Info);
			if (savedState != null)
			{
				// The array layout must match SaveViewState: index 0 is the base state, index 1
				// the table style state.
				object[] myState = (object[])savedState;
				if (myState[0] != null)
					base.LoadViewState(myState[0]);
				if (myState[1] != null)
					((IStateManager)RatingTableStyle).LoadViewState(myState[1]);
			}
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating LoadViewState END.", PageTraceSwitch.Sw.Info);
		}
		/// <summary>
		/// Saves any server control view-state changes that have occurred since the time the page was posted back to the server.
		/// </summary>
		/// <returns>Returns the server control's current view state. If there is no view state associated with the control, it returns null.</returns>
		protected override object SaveViewState()
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating SaveViewState BEG.", PageTraceSwitch.Sw.Info);
			object baseState = base.SaveViewState();
			// Uses the field so saving does not create an empty style; a null slot is then skipped
			// on load.
			object _RatingTableStyleState = (_RatingTableStyle != null) ? ((IStateManager)_RatingTableStyle).SaveViewState() : null;
			object[] myState = new object[2];
			myState[0] = baseState;
			myState[1] = _RatingTableStyleState;

			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating SaveViewState END.", PageTraceSwitch.Sw.Info);
			return myState;
		}
		/// <summary>
		/// Enables a server control to track changes to its view state.
		/// </summary>
		protected override void TrackViewState()
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating TrackViewState BEG.", PageTraceSwitch.Sw.Info);

			base.TrackViewState();
			// A style not yet created starts tracking from its getter instead.
			if (_RatingTableStyle != null)
				((IStateManager)_RatingTableStyle).TrackViewState();
		}
		#endregion State Management
		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rating OnPreRender BEG IsPostBack: {0}", this.Page.IsPostBack), WebControlsTraceSwitch.Sw.Info);

			base.OnPreRender(e);
			// Runs after the base PreRender so style changes made by page code during earlier
			// stages are applied before rendering.
			PrepareControlHierarchy();
			
			if (WebControlsTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]Rating OnPreRender END.", WebControlsTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Rating override of OnInit method
		/// </summary>
		/// <param name="e">The EventArgs that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			// Children are built during Init so RadRating1 exists for the handler below and can
			// take part in postback and event handling later in the request.
			this.EnsureChildControls();
			// Subscribes once per request; the control tree is rebuilt on every request, so no
			// handler stays attached across postbacks.
			RadRating1.Rate += new EventHandler(RadRating1_Rate);
			base.OnInit(e);
		}	
		#endregion Overriding standard properties and methods of WebControl
	}
}
