#define TRACE
using System;
using System.Text;
using System.Web;
using ZenreNo.Helpers;
using ZenreNo.Diagnostics;
using System.IO;
using System.Diagnostics;
using System.IO.Compression;

namespace ZenreNo.HttpHandlers
{
    /// <summary>
    ///  Browsers that request compressed content include a header like this 
    /// one with their requests: 
    /// "Accept-Encoding: gzip,deflate" 
    /// When a browser requests compressed content, an HttpHandler should inspect the header 
    /// as well, to see if it contains zipping methods such as "gzip" or "deflate". If it does, 
    /// the HttpHandler can compress the content, using the managed compress classes in the 
    /// System.IO.Compression namespace.
    /// </summary>
    public abstract class CompressionHandler : IHttpHandler
    {
        #region IHttpHandler Members
        public abstract void ProcessRequest(HttpContext context);
        #endregion

        /// <summary>
        /// Compress the stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Stream Compress(HttpContext context, HttpResponse response, Stream stream)
        {
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CompressionHandler Compress BEG.", HttpHandlerTrace.Sw.Info);
            // With no Accept-Encoding header, or one naming neither method, the stream comes back
            // unchanged and no Content-Encoding header is added.
            Stream txn = stream;
            string content = context.Request.Headers["Accept-Encoding"];
            if (!String.IsNullOrEmpty(content))
            {
                if (HttpHandlerTrace.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Compress encoding: {0}.", content), HttpHandlerTrace.Sw.Info);
                // gzip is tested first, so a browser sending "gzip,deflate" gets gzip. The match
                // is a case-insensitive substring test.
                if(content.ContainsIgnoreCase("gzip"))
                {
                    // The header must be added before any body is flushed, since headers cannot
                    // change once sent.
                    response.AddHeader("Content-Encoding", "gzip");
                    // The caller must close the returned wrapper so the compressed data is fully
                    // written. Closing it also closes the wrapped stream.
                    txn = new GZipStream(stream, CompressionMode.Compress);
                    if (HttpHandlerTrace.Sw.TraceVerbose)
                        Trace.WriteLine("[V]CompressionHandler Compress GZip.", HttpHandlerTrace.Sw.Info);
                }
                else if (content.ContainsIgnoreCase("deflate"))
                {
                    response.AddHeader("Content-Encoding", "deflate");
                    txn = new DeflateStream(stream, CompressionMode.Compress);
                    if (HttpHandlerTrace.Sw.TraceVerbose)
                        Trace.WriteLine("[V]CompressionHandler Compress Deflate.", HttpHandlerTrace.Sw.Info);
                }
            }

            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CompressionHandler Compress END.", HttpHandlerTrace.Sw.Info);
            return txn;
        }

        /// <summary>
        /// Gets a value indicating whether another request can use the <see cref="T:System.Web.IHttpHandler"></see> instance.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Web.IHttpHandler"></see> instance is reusable; otherwise, false.</returns>
        public virtual bool IsReusable
        {
            // Instances are reused across requests, so subclasses must keep no per-request state
            // in fields.
            get { return true; }
        }
    }
}
