// Stand-in for FredCK.FCKeditorV2 (the FCKeditor 2 ASP.NET control, not served by NuGet): the editor
// is a plain text area whose posted text is the editor's Value.
using System.Web.UI.WebControls;

namespace FredCK.FCKeditorV2
{
    public class FCKeditor : TextBox
    {
        public FCKeditor() { TextMode = TextBoxMode.MultiLine; }

        public string Value { get { return Text; } set { Text = value; } }
    }
}
