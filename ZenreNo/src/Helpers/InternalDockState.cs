/*
 * Holds the layout of one dockable item as plain settable values: collapse and pin flags, zone and
 * index, position and width as Units, and a unique name. One constructor fills every field at
 * once. The parameterless one leaves the defaults for the setters to fill in, which is the pattern
 * serializers such as JavaScriptSerializer follow.
 */
using System;
using System.Web.UI.WebControls;
using System.Globalization;
using ZenreNo.Diagnostics;

namespace ZenreNo.Helpers
{
    public class InternalDockState
    {
        #region Private members

        private bool _Collapsed;
        private string _DockZoneID = string.Empty;
        private int _Index;
        private Unit _Left;
        private Unit _Top;
        private string _UniqueName = string.Empty;
        private bool _Pinned;
        private Unit _Width;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies each argument straight into its field. Unlike the DockZoneID and UniqueName
        /// setters, it does not screen out null, so a null zone ID or name passed here is stored as
        /// is.
        /// </summary>
        public InternalDockState(bool wCollapsed, string wDockZoneID, int wIndex, Unit wLeft, Unit wTop, string wUniqueName, bool wPinned, Unit wWidth)
        {
            if (CoreTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                        "[V]InternalDockState Ctor wCollapsed: {0}, DockZoneID: {1}, Index: {2}, Left: {3}, Top: {4}, UniqueName: {5}, Pinned: {6}, Width: {7}.",
                        wCollapsed, wDockZoneID, wIndex, wLeft, wTop, wUniqueName, wPinned, wWidth),
                    CoreTraceSwitch.Sw.Info);

            _Collapsed = wCollapsed;
            _DockZoneID = wDockZoneID;
            _Index = wIndex;
            _Left = wLeft;
            _Top = wTop;
            _UniqueName = wUniqueName;
            _Pinned = wPinned;
            _Width = wWidth;
        }

        /// <summary>
        /// Leaves both strings empty, the flags false, Index at 0 and the three Units at their
        /// default empty value until the setters run.
        /// </summary>
        public InternalDockState()
        {
            if (CoreTraceSwitch.Sw.TraceVerbose)
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                        "[V]InternalDockState Parameterless Ctor called."),
                    CoreTraceSwitch.Sw.Info);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The two strings are quoted so that an empty DockZoneID or UniqueName shows as '' instead
        /// of vanishing from the text.
        /// </summary>
        public override String ToString()
        {
            return String.Format("Collapsed: {0}, DockZoneID: '{1}', Index: {2}, Left: {3}, Top: {4}, UniqueName: '{5}', Pinned: {6}, Width: {7}.",
                Collapsed, DockZoneID, Index, Left, Top, UniqueName, Pinned, Width);
        }

        #endregion
        #region Properties

        public bool Collapsed
        {
            get { return _Collapsed; }
            set
            {
                _Collapsed = value;
            }
        }

        public string DockZoneID
        {
            get { return _DockZoneID; }
            // A null value is ignored and the previous zone ID is kept, so once a non-null ID is
            // stored, later assignments cannot make it null.
            set
            {
                if (value != null)
                {
                    _DockZoneID = value;
                }
            }
        }

        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        public Unit Left
        {
            get { return _Left; }
            set { _Left = value; }
        }

        public Unit Top
        {
            get { return _Top; }
            set { _Top = value; }
        }

        public Unit Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        public string UniqueName
        {
            get { return _UniqueName; }
            // Same null rule as DockZoneID: assigning null leaves the current name in place.
            set
            {
                if (value != null)
                {
                    _UniqueName = value;
                }
            }
        }

        public bool Pinned
        {
            get { return _Pinned; }
            set { _Pinned = value; }
        }

        #endregion

    }
}
