/*
 * Serves CSS by concatenating every stylesheet under an App_Themes theme folder and/or a given
 * directory tree into the response, optionally compressed. ProcessRequest reads the query string
 * and wraps the output through the base Compress. ProcessByTheme and ProcessByDirectory then both
 * pass through CombineFromDirectory, which turns each folder into an app-relative '~/' path for
 * Combine. Combine keeps the concatenated text for each path in HttpRuntime.Cache and inlines
 * @import rules through Check4Import. It writes through a StreamWriter that is flushed but left
 * open, so both sources can share the stream until ProcessRequest disposes it.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ZenreNo.Helpers;
using ZenreNo.Diagnostics;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Collections;
using System.Web.Caching;

namespace ZenreNo.HttpHandlers
{
    public class CssHandler : CompressionHandler
    {
        public const string ContentType = "text/css";

        #region IHttpHandler Members

        public override void ProcessRequest(HttpContext context)
        {
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CssHandler ProcessRequest BEG.", HttpHandlerTrace.Sw.Info);

            // Query keys: c turns on public caching headers, t names a theme folder, d gives a
            // directory path and p asks for compression. For c and p only non-emptiness matters,
            // not the value.
            string clientCache = context.Request.QueryString["c"];
            string theme = context.Request.QueryString["t"];
            string directory = context.Request.QueryString["d"];
            string compress = context.Request.QueryString["p"];
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CssHandler ProcessRequest cltCache: {0}, theme: {1}, directory: {2}, compress: {3}.", clientCache, theme, directory, compress), HttpHandlerTrace.Sw.Info);

            HttpResponse response = context.Response;
            response.ContentType = CssHandler.ContentType;

            Stream output = response.OutputStream;
            if (!String.IsNullOrEmpty(compress))
            {
                // Compress returns the same stream when the request has no gzip or deflate in
                // Accept-Encoding, and plain CSS is written then.
                output = Compress(context, response, output);
            }

            // Theme and directory are independent. If both are given, theme CSS is written first
            // and directory CSS follows in the same response.
            if (!String.IsNullOrEmpty(theme))
            {
                ProcessByTheme(context, theme, output);
            }

            if (!String.IsNullOrEmpty(directory))
            {
                ProcessByDirectory(context, directory, output);
            }
            // When output is a GZip or Deflate wrapper, disposing it writes the final compressed
            // block, so this must come after both Combine passes.
            output.Dispose();

            if (!String.IsNullOrEmpty(clientCache))
            {
                // enables caching in proxy servers
                HttpCachePolicy cache = response.Cache;
                // Marks the response as cacheable by shared caches, with Last-Modified and ETag
                // derived from the response's file dependencies.
                cache.SetCacheability(HttpCacheability.Public);
                cache.SetValidUntilExpires(true);
                cache.SetLastModifiedFromFileDependencies();
                cache.SetETagFromFileDependencies();
            }

            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CssHandler ProcessRequest END.", HttpHandlerTrace.Sw.Info);
        }
        #endregion

        /// <summary>
        /// Turns a physical path back into an app-relative URL by removing the application root and
        /// switching to forward slashes. For example, root 'C:\site\' trims to 'C:\site', and
        /// 'C:\site\App_Themes\Blue' becomes '\App_Themes\Blue', then '/App_Themes/Blue', then
        /// '~/App_Themes/Blue'. Without a current request or a physical root, it returns an empty
        /// string.
        /// </summary>
        public string MapPathReverse(string path)
        {
            // reverse mapping
            HttpContext context = HttpContext.Current;
            if (context != null && context.Request.PhysicalApplicationPath != null)
            {
                string appRootPath = context.Request.PhysicalApplicationPath.TrimEnd('\\', '/');
                string tmp = path.Replace(appRootPath, String.Empty);
                string tmp2 = tmp.Replace('\\', '/');
                return tmp2.Insert(0, "~");
            }

            return String.Empty;
        }

        private void ProcessByDirectory(HttpContext context, string directory, Stream output)
        {
            if (!String.IsNullOrEmpty(directory))
            {
                // The directory value is mapped as given, so it may be '~/'-based or relative to
                // the current request.
                string path = context.Server.MapPath(directory);
                CombineFromDirectory(context, output, path);
            }
        }

        private void ProcessByTheme(HttpContext context, string theme, Stream output)
        {
            if (!String.IsNullOrEmpty(theme))
            {
                // The root gets exactly one trailing separator, so the prefix test below can't
                // match a sibling folder whose name merely starts with App_Themes.
                string themesRoot = Path.GetFullPath(context.Server.MapPath("~/App_Themes")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string path = context.Server.MapPath(String.Format("~/App_Themes/{0}", theme));
                // GetFullPath resolves '..' segments. A theme value that lands outside App_Themes
                // writes nothing and returns quietly.
                if (!Path.GetFullPath(path).StartsWith(themesRoot, StringComparison.OrdinalIgnoreCase))
                    return;
                if (HttpHandlerTrace.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler ProcessByTheme BEG path: {0}.", path), HttpHandlerTrace.Sw.Info);
                CombineFromDirectory(context, output, path);
            }
        }

        /// <summary>
        /// Combines all css in directory and its subdirectories to output stream
        /// </summary>
        /// <param name="context"></param>
        /// <param name="output"></param>
        /// <param name="directory"></param>
        private void CombineFromDirectory(HttpContext context, Stream output, string directory)
        {
            // Subdirectories come from a recursive search and the starting folder is appended
            // last, so its own CSS is written after all nested CSS.
            List<string> directories = Directory.GetDirectories(directory, "*", SearchOption.AllDirectories).ToList<string>();
            directories.Add(directory);
            for (int i = 0; i < directories.Count; i++)
            {
                // Combine uses this app-relative form both as the cache key and to map back to
                // disk.
                directories[i] = MapPathReverse(directories[i]);
            }

            Combine(context, output, directories);
        }

        /// <summary>
        /// Combines all css in relative path to output stream
        /// </summary>
        /// <param name="context"></param>
        /// <param name="output"></param>
        /// <param name="relativePath"></param>
        private void Combine(HttpContext context, Stream output, string relativePath)
        {
            // This overload and the params one only wrap their arguments and forward to the
            // IEnumerable overload, which does the work.
            Combine(context, output, new[] { relativePath });
        }

        /// <summary>
        /// Combines all css in relative paths to output stream
        /// </summary>
        /// <param name="context"></param>
        /// <param name="output"></param>
        /// <param name="relativePaths"></param>
        private void Combine(HttpContext context, Stream output, params string[] relativePaths)
        {
            Combine(context, output, relativePaths.ToList<string>());
        }

        /// <summary>
        /// Combines all css in relative paths to output stream
        /// </summary>
        /// <param name="context"></param>
        /// <param name="output"></param>
        /// <param name="relativePaths"></param>
        private void Combine(HttpContext context, Stream output, IEnumerable<string> relativePaths)
        {
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Combine BEG Count: {0}.", relativePaths.Count()), HttpHandlerTrace.Sw.Info);
            // The writer is flushed but never disposed, because disposing it would close output,
            // which later writes and ProcessRequest still need.
            StreamWriter writer = new StreamWriter(output);
            try
            {
                Cache cache = HttpRuntime.Cache;
                foreach (string relativePath in relativePaths)
                {
                    if (HttpHandlerTrace.Sw.TraceVerbose)
                        Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Combine relativePath: '{0}'", relativePath), HttpHandlerTrace.Sw.Info);
                    // check if css string is in cache
                    if (cache[relativePath] == null)
                    {
                        // On a cache miss, the text for this path is rebuilt from disk.
                        StringBuilder sb = new StringBuilder();
                        string path = context.Server.MapPath(relativePath);

                        List<string> files = new List<string>();
                        // For a folder, only its top-level .css files are read; nested folders get
                        // their own entries from CombineFromDirectory. Any other path is treated
                        // as one file and read directly, so a missing file throws.
                        if (Directory.Exists(path))
                        {
                            // directory
                            files.AddRange(Directory.GetFiles(path, "*.css"));
                        }
                        else
                        {
                            files.Add(path);
                        }

                        foreach (string cssFile in files)
                        {
                            if (HttpHandlerTrace.Sw.TraceVerbose)
                                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Combine file: '{0}'", cssFile), HttpHandlerTrace.Sw.Info);
                            // Each file's @import rules are inlined before its text is appended.
                            string css = Check4Import(context, File.ReadAllText(cssFile));
                            sb.Append(css);
                        }

                        string s = sb.ToString();
                        // The entry is tied to the files just read, so changing or deleting one of
                        // them evicts it. A folder with no CSS still caches an empty string.
                        CacheDependency dependencies = new CacheDependency(files.ToArray());

                        // Sliding expiration: an entry unused for one day is removed, and each
                        // read renews it.
                        cache.Insert(relativePath, s, dependencies, Cache.NoAbsoluteExpiration, TimeSpan.FromDays(1));
                        writer.Write(s);
                    }
                    else
                    {
                        // Cache[relativePath] contains css string
                        if (HttpHandlerTrace.Sw.TraceVerbose)
                            Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Combine found in cache relativePath: '{0}'", relativePath), HttpHandlerTrace.Sw.Info);
                        // On a cache hit, the stored string is written without touching the file
                        // system.
                        string s = cache[relativePath].ToString();
                        writer.Write(s);
                    }
                }
            }
            finally
            {
                // Flushing in finally pushes already-written text into output even if a later read
                // fails partway through.
                if (writer != null)
                    writer.Flush();
            }

            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CompressionHandler Combine END.", HttpHandlerTrace.Sw.Info);
        }

        /// <summary>
        /// Loads css with import
        /// </summary>
        /// <param name="context"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Check4Import(HttpContext context, string input)
        {
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CompressionHandler Check4Import BEG.", HttpHandlerTrace.Sw.Info);
            // Matches rules such as @import url('x'); or the double-quoted form, ignoring case.
            // The url group is a run of characters other than quotes, parentheses and '|'.
            var regex = new Regex(@"@import\s+url\(\s*(""|\')(?<url>[^(""|\')]+)(""|\')\s*\)\s*;",
                                        RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Match match = regex.Match(input);
            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Check4Import match: {0}", match.Success), HttpHandlerTrace.Sw.Info);
            // With no import rule, the text is returned unchanged and no rebuild happens.
            if (!match.Success)
                return input;

            StringBuilder output = new StringBuilder();
            foreach (Match importMatch in regex.Matches(input))
            {
                string importUrl = importMatch.Groups["url"].Value;
                // Each URL is mapped with Server.MapPath, and a missing file makes
                // File.ReadAllText throw.
                string path = context.Server.MapPath(importUrl);
                if (HttpHandlerTrace.Sw.TraceVerbose)
                    Trace.WriteLine(String.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]CompressionHandler Check4Import path: '{0}'", path), HttpHandlerTrace.Sw.Info);
                string importCss = File.ReadAllText(path);
                // Imported text is added in rule order ahead of the rest and is not itself scanned
                // for further imports.
                output.Append(importCss);
            }

            // All rules are stripped and the remainder appended. For example, "@import
            // url('a.css'); body{}" becomes the text of a.css followed by " body{}".
            input = regex.Replace(input, String.Empty);
            output.Append(input);

            if (HttpHandlerTrace.Sw.TraceVerbose)
                Trace.WriteLine("[V]CompressionHandler Check4Import END.", HttpHandlerTrace.Sw.Info);
            return output.ToString();
        }
    }
}
