// Stand-in for Telerik.Web.UI's upload and progress controls (not served by NuGet): RadUpload is a
// file input whose files are read from Request.Files; the progress context keeps the values a long
// operation reports for the current request, which RadProgressArea shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Telerik.Web.UI
{
    public class UploadedFile
    {
        private readonly HttpPostedFile _posted;

        internal UploadedFile(HttpPostedFile posted) { _posted = posted; }

        /// <summary>The client's file name, without its folder.</summary>
        public string FileName { get { return Path.GetFileName(_posted.FileName); } }

        public void SaveAs(string fileName) { _posted.SaveAs(fileName); }
    }

    public class RadUpload : RadWebControl
    {
        /// <summary>How many file inputs show; 0 shows one input taking several files.</summary>
        public int MaxFileInputsCount { get; set; }

        /// <summary>The non-empty files posted through this control's inputs.</summary>
        public List<UploadedFile> UploadedFiles
        {
            get
            {
                var files = new List<UploadedFile>();
                HttpFileCollection posted = Page == null ? null : Page.Request.Files;
                for (int i = 0; posted != null && i < posted.Count; i++)
                    if (posted.GetKey(i) == UniqueID && posted[i].ContentLength > 0)
                        files.Add(new UploadedFile(posted[i]));
                return files;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Math.Max(1, MaxFileInputsCount); i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                if (MaxFileInputsCount == 0)
                    writer.AddAttribute("multiple", "multiple");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.WriteBreak();
            }
        }
    }

    public class ProgressAreaStrings
    {
        public string UploadedFiles { get; set; } = "Uploaded files: ";
        public string CurrentFileName { get; set; } = "Uploading file: ";
        public string TotalFiles { get; set; } = "Total files: ";
    }

    /// <summary>Shows the progress reported so far in this request.</summary>
    public class RadProgressArea : RadWebControl
    {
        public ProgressAreaStrings Localization { get; } = new ProgressAreaStrings();

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Upload.RadProgressContext p = Upload.RadProgressContext.Current;
            writer.WriteEncodedText(string.Format("{0}{1} / {2}{3}  {4}{5}", Localization.UploadedFiles, p.SecondaryValue, Localization.TotalFiles, p.SecondaryTotal,
                Localization.CurrentFileName, p.CurrentOperationText));
        }
    }

    /// <summary>Declared on pages that show progress; the stand-in needs no client polling, so it renders nothing.</summary>
    public class RadProgressManager : RadNonVisualControl { }
}

// The progress context sits in the namespace its callers import for it.
namespace Telerik.Web.UI.Upload
{
    /// <summary>The progress of the current request's long operation.</summary>
    public class RadProgressContext
    {
        public static RadProgressContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                    return new RadProgressContext();
                var current = http.Items[typeof(RadProgressContext)] as RadProgressContext;
                if (current == null)
                    http.Items[typeof(RadProgressContext)] = current = new RadProgressContext();
                return current;
            }
        }

        public object PrimaryTotal { get; set; }
        public object PrimaryValue { get; set; }
        public object PrimaryPercent { get; set; }
        public object SecondaryTotal { get; set; }
        public object SecondaryValue { get; set; }
        public object SecondaryPercent { get; set; }
        public object CurrentOperationText { get; set; }
        public bool OperationComplete { get; set; }
    }
}
