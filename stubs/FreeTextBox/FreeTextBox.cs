// Stand-in for FreeTextBox (FreeTextBoxControls.FreeTextBox, not served by NuGet): the editor is a
// plain text area that posts its Text back.
using System.Web.UI.WebControls;

namespace FreeTextBoxControls
{
    public class FreeTextBox : TextBox
    {
        public FreeTextBox() { TextMode = TextBoxMode.MultiLine; }
    }
}
