using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace ZenreNo.Configuration
{
    /// <summary>
    /// Defines the EventArgs for the SettingsTable when Load or PreRender is raised
    /// </summary>
    public class SettingsTableEventArgs : System.EventArgs
    {

        /// <summary>
        /// Contains the SettingsTable that raised the event
        /// </summary>
        public SettingsTable CurrentTable;
        /// <summary>
        /// The constructor
        /// </summary>
        public SettingsTableEventArgs(SettingsTable tb)
        {
            // The field is public and writable, so a handler can replace the table reference seen
            // by later handlers.
            CurrentTable = tb;
        }
    }

    /// <summary>
    /// Defines the EventArgs for the SettingsTable when item is databound
    /// </summary>
    public class SettingsTableItemEventArgs : System.EventArgs
    {
        private SettingItem _currentItem;
        /// <summary>
        /// Defaults to Module, but the constructor always overwrites it.
        /// </summary>
        private SettingsTableType _SettingType = SettingsTableType.Module;
        /// <summary>
        /// The constructor
        /// </summary>
        public SettingsTableItemEventArgs(SettingItem item, SettingsTableType tp)
        {
            _currentItem = item;
            _SettingType = tp;
        }
        
        /// <summary>
        /// Contains the SettingItem that was databound
        /// 
        /// This property can be modified which means that if
        /// a different SettingItem is set this will replace
        /// the current SettingItem. This is mostly usefull if
        /// you create controls programatically in the handler
        /// </summary>
        public SettingItem CurrentItem
        {
            get { return _currentItem; }
            // Handlers may swap the item; whoever raised the event must read CurrentItem back
            // afterwards to pick up the replacement.
            set { _currentItem = value; }
        }
        /// <summary>
        /// Contains the type of the item.
        /// </summary>
        /// <remarks></remarks>
        public SettingsTableType SettingType
        {
            // Read-only, so handlers cannot change the type of the item being bound.
            get { return _SettingType; }
        }
    }
    /// <summary>
    /// Defines the EventArgs for the SettingsTable when a Command is raised
    /// </summary>
    public class SettingsTableItemCommandEventArgs : System.Web.UI.WebControls.CommandEventArgs
    {
        private SettingItem _item;
        private object _commandSource;
        /// <summary>
        /// The constructor
        /// </summary>
        public SettingsTableItemCommandEventArgs(SettingItem item, object commandSource, System.Web.UI.WebControls.CommandEventArgs cea) : base(cea)
        {
            _item = item;
            _commandSource = commandSource;
        }

        /// <summary>
        /// Contains the SettingItem that raised the event
        /// </summary>
        public SettingItem Item
        {
            get { return _item; }
        }

        /// <summary>
        /// Create a convinience property for read only access to CommandSource
        /// </summary>
        /// <remarks></remarks>
        public object CommandSource
        {
            // Exposes the control that raised the command alongside the SettingItem it belongs to.
            get { return _commandSource; }
        }
    }

    /// <summary>
    /// The main debug class for this library, it contains a switch used to control the tracing.
    /// </summary>
    public class SettingsTableTrace : ZenreNo.Diagnostics.ADNTraceSwitch
    {
        /// <summary>
        /// The default constructor. Used to initialize the switch controlling the tracing in this class.
        /// </summary>
        /// <remarks></remarks>
        public SettingsTableTrace()
        {
        }

        /// <summary>
        /// The class specific switch.
        /// </summary>
        /// <remarks></remarks>
        public static ZenreNo.Diagnostics.ADNTraceSwitch Sw = new ZenreNo.Diagnostics.ADNTraceSwitch("SettingsTableTrace", "Trace Switch for Settingstable");

    }
}
