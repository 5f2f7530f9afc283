// Stand-in for Telerik.Web.UI's input controls (not served by NuGet): RadTextBox, RadNumericTextBox
// and RadEditor are plain text boxes / text areas; RadColorPicker is a color input; RadRating is a row
// of radio buttons. Each posts its value back and raises its change event.
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum InputMode { SingleLine, MultiLine, Password }

    public class RadTextBox : TextBox
    {
        public new InputMode TextMode { get { return (InputMode)base.TextMode; } set { base.TextMode = (TextBoxMode)value; } }
        public string EmptyMessage { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(EmptyMessage))
                writer.AddAttribute("placeholder", EmptyMessage);
        }
    }

    public class NumberFormat
    {
        public int DecimalDigits { get; set; } = 2;
        public int GroupSizes { get; set; } = 3;
        public string NegativePattern { get; set; }
        public string PositivePattern { get; set; }
        public string GroupSeparator { get; set; }
        public string DecimalSeparator { get; set; }
    }

    public class IncrementSettings
    {
        public int Step { get; set; } = 1;
        public bool InterceptArrowKeys { get; set; }
        public bool InterceptMouseWheel { get; set; }
    }

    public class RadNumericTextBox : RadTextBox
    {
        public NumberFormat NumberFormat { get; } = new NumberFormat();
        public IncrementSettings IncrementSettings { get; } = new IncrementSettings();
        public double MinValue { get; set; } = double.MinValue;
        public double MaxValue { get; set; } = double.MaxValue;
        /// <summary>
        /// ShowSpinButtons is only stored, as are IncrementSettings and the NumberFormat patterns
        /// and group sizes. No spin buttons or arrow-key stepping are rendered, whereas Telerik's
        /// control draws up and down buttons when ShowSpinButtons is true.
        /// </summary>
        public bool ShowSpinButtons { get; set; }

        /// <summary>The number typed (NumberFormat's separators allowed), rounded to DecimalDigits and
        /// kept within MinValue..MaxValue; null when the box holds no number.</summary>
        public double? Value
        {
            get
            {
                string text = base.Text;
                if (!string.IsNullOrEmpty(NumberFormat.GroupSeparator))
                    text = text.Replace(NumberFormat.GroupSeparator, string.Empty);
                if (!string.IsNullOrEmpty(NumberFormat.DecimalSeparator))
                    text = text.Replace(NumberFormat.DecimalSeparator, ".");
                double value;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    return null;
                return Math.Max(MinValue, Math.Min(MaxValue, Math.Round(value, NumberFormat.DecimalDigits)));
            }
            set { base.Text = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        /// <summary>The value in invariant format, empty when there is none.</summary>
        public override string Text
        {
            get { double? value = Value; return value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty; }
            set { base.Text = value; }
        }
    }

    /// <summary>
    /// Telerik's RadEditor is a rich HTML editor with a toolbar. Here it is a plain multi-line text
    /// area, so Content is just the text as typed.
    /// </summary>
    public class RadEditor : TextBox
    {
        public RadEditor() { TextMode = TextBoxMode.MultiLine; }

        public string Content { get { return Text; } set { Text = value; } }
    }

    public class RadColorPicker : RadWebControl, IPostBackDataHandler
    {
        public bool AutoPostBack { get; set; }
        public Color SelectedColor { get { return (Color?)ViewState["SelectedColor"] ?? Color.Empty; } set { ViewState["SelectedColor"] = value; } }

        public event EventHandler ColorChanged;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Color c = SelectedColor;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "color");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Format("#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B));
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, PostBackScript(string.Empty));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (string.IsNullOrEmpty(posted))
                return false;
            Color c = ColorTranslator.FromHtml(posted);
            if (c.ToArgb() == SelectedColor.ToArgb())
                return false;
            SelectedColor = c;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (ColorChanged != null)
                ColorChanged(this, EventArgs.Empty);
        }
    }

    public enum RatingPrecision { Item, Half, Exact }

    public enum RatingSelectionMode { Single, Continuous }

    public class RadRating : RadWebControl, IPostBackDataHandler
    {
        public int ItemCount { get; set; } = 5;
        public decimal Value { get { return (decimal?)ViewState["Value"] ?? 0m; } set { ViewState["Value"] = value; } }
        public RatingSelectionMode SelectionMode { get; set; }
        /// <summary>
        /// Precision and SelectionMode are ignored. Only whole items can be picked, and a Value
        /// with a fraction shows as the nearest item, whereas Telerik's rating accepts half or
        /// exact values when Precision asks for them.
        /// </summary>
        public RatingPrecision Precision { get; set; }
        public bool IsDirectionReversed { get; set; }
        public Orientation Orientation { get; set; }
        public bool ReadOnly { get; set; }
        // Names of client-side handlers; the plain HTML stand-in has no client object to call them.
        public string OnClientLoad { get; set; }
        public string OnClientRated { get; set; }
        public string OnClientRating { get; set; }

        public event EventHandler Rate;

        /// <summary>One radio button per item; choosing one posts the rating back.</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int n = 1; n <= ItemCount; n++)
            {
                int i = IsDirectionReversed ? ItemCount + 1 - n : n;
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "radio");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString());
                if (i == (int)Math.Round(Value))
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (ReadOnly || !IsEnabled)
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                else
                    writer.AddAttribute(HtmlTextWriterAttribute.Onclick, PostBackScript(string.Empty));
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                if (Orientation == Orientation.Vertical)
                    writer.WriteBreak();
            }
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            decimal value;
            if (ReadOnly || !decimal.TryParse(postCollection[postDataKey], NumberStyles.Number, CultureInfo.InvariantCulture, out value) || value == Value)
                return false;
            Value = value;
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            if (Rate != null)
                Rate(this, EventArgs.Empty);
        }
    }
}
