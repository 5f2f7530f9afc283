/*
 * A composite control pairing a drop-down of existing folders with a text box for a new folder
 * name. Both child controls are created as fields and added as children on demand. SelectedValue,
 * NewFolder and DataBind call EnsureChildControls before using them.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ZenreNo.UI.DataTypes
{
	/// <summary>Picks a folder among DataSource's, or takes a new folder name typed in (NewFolder).</summary>
	public class FolderInput : WebControl, INamingContainer
	{
		/// <summary>
		/// The fixed IDs are prefixed by this naming container, so the posted values come back to
		/// the same child controls.
		/// </summary>
		private readonly DropDownList _list = new DropDownList { ID = "lst" };
		private readonly TextBox _new = new TextBox { ID = "new" };

		public object DataSource { get { return _list.DataSource; } set { _list.DataSource = value; } }
		public string DataTextField { get { return _list.DataTextField; } set { _list.DataTextField = value; } }
		public string DataValueField { get { return _list.DataValueField; } set { _list.DataValueField = value; } }

		public string SelectedValue
		{
			get { EnsureChildControls(); return _list.SelectedValue; }
			// The setter clears the selection first. If the value is not in the list, no item is
			// left marked selected.
			set { EnsureChildControls(); ListItem it = _list.Items.FindByValue(value); _list.ClearSelection(); if (it != null) it.Selected = true; }
		}

		/// <summary>The new folder typed in, or "".</summary>
		public string NewFolder
		{
			// Because the text is trimmed, input of only whitespace gives "".
			get { EnsureChildControls(); return _new.Text.Trim(); }
		}

		protected override void CreateChildControls()
		{
			Controls.Add(_list);
			Controls.Add(_new);
		}

		public override void DataBind()
		{
			EnsureChildControls();
			// Enabled is copied to both children on each bind, so binding again is needed after
			// Enabled changes.
			_list.Enabled = _new.Enabled = Enabled;
			_list.DataBind();
		}
	}
}
