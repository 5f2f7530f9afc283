/*
 * Base class for entities that carry a document, moving file content between the local disk, the
 * record's Base64 body field and the server. LoadFile reads a file under DocumentsFolder and
 * Base64-encodes it; ResetAttachment uses it on the current filename, stores the text in body or
 * documentbody by SchemaName and calls Update. DownloadAttachment formats MakeOpenUrlFmt's result
 * with the primary key and fetches bytes through the wrapper, while DownloadAttachment2 decodes
 * the Base64 already on the record; both can pass the bytes to SaveFile. IsInsideFolder checks the
 * paths of both LoadFile and SaveFile.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Web.Services.Protocols;
using System.Diagnostics;

#endregion

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Classe astratta che gestisce le  entities attachment
    ///  activitymimeattachment      documento attaccato agli eventi
    ///  annotation                  documento attaccato
    ///  salesliteratureitem         documento di corredo.
    /// </summary>
    public abstract class ADNDynCommonDoc : DynEntity
    {

        #region Costruttori

        public ADNDynCommonDoc() { }
        public ADNDynCommonDoc(CRMWrapperBase w, string entName) : base(w, entName) { }
        public ADNDynCommonDoc(CRMWrapperBase w, string entName, Guid CrmId) : base(w, entName, CrmId) { }
        /// <summary>
        /// Overloads taking an entity without descriptors pass null for both the property
        /// descriptors and the column set; every constructor forwards the entity name unchanged to
        /// DynEntity.
        /// </summary>
        public ADNDynCommonDoc(CRMWrapperBase w, string entName, InternalDynamicEntity e) : base(w, entName, e, null, null) { }
        public ADNDynCommonDoc(CRMWrapperBase w, string entName, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, entName, e, prop, s) { }

        public ADNDynCommonDoc(ResetWrapperHandler fn, string entName) : base(fn, entName) { }
        public ADNDynCommonDoc(ResetWrapperHandler fn, string entName, Guid CrmId) : base(fn, entName, CrmId) { }
        public ADNDynCommonDoc(ResetWrapperHandler fn, string entName, InternalDynamicEntity e) : base(fn, entName, e, null, null) { }
        public ADNDynCommonDoc(ResetWrapperHandler fn, string entName, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, entName, e, prop, s) { }

        #endregion

        #region Properties

        /// <summary>
        /// Nome del file allegato
        /// </summary>
        [CrmDyn("salesliteratureitem")]
        [CrmDyn("annotation")]
        [CrmDyn("activitymimeattachment")]
        public string filename
        {
            // Also serves as the local file name: ResetAttachment reads it from DocumentsFolder
            // and both download methods write it under PathToSave.
            get { return StringPropertyValue("filename"); }
            set { AddStringProperty("filename", value); }
        }

        /// <summary>
        /// Dimensione del file
        /// </summary>
        [CrmDyn("annotation")]
        [CrmDyn("activitymimeattachment")]
        [CrmDyn("salesliteratureitem")]
        public int filesize
        {
            // Stored as a number property typed int, so sizes are limited to the int range.
            get { return NumberPropertyValue("filesize"); }
            set { AddNumberProperty("filesize", value); }
        }
        /// <summary>
        /// mime type del file.
        /// </summary>
        [CrmDyn("annotation")]
        [CrmDyn("activitymimeattachment")]
        [CrmDyn("salesliteratureitem")]
        public string mimetype
        {
            get { return StringPropertyValue("mimetype"); }
            set { AddStringProperty("mimetype", value); }
        }

        /// <summary>
        /// Copies the flag into a local, lets the wrapper set it, then copies it back, so the
        /// caller's variable ends with the wrapper's result; the returned bytes are whatever the
        /// wrapper gave.
        /// </summary>
        public byte[] DownLoadFile(string url, ref bool OkDownload)
        {
            bool wOkDownLoadWeb = OkDownload;
            byte[] outBuffer = wrapper.DownLoadFile(url, ref wOkDownLoadWeb);
            OkDownload = wOkDownLoadWeb;
            return outBuffer;
        }

        /// <summary>
        /// Folder dei file da caricare.
        /// Usata per calcolare il path del file da caricare.
        /// </summary>
        private string _DocumentsFolder = string.Empty;
        public string DocumentsFolder
        {
            get { return _DocumentsFolder; }
            set { _DocumentsFolder = value; }
        }
        /// <summary>
        /// Load da file system il file e lo ritorna in base64.
        /// Aggiunge a LoadFile DocumentsFolder come folder del file da caricare.
        /// </summary>
        /// <param name="wDocumentsFolder">Folder fisico del file da caricare</param>
        /// <param name="fileName">Nome del file da caricare</param>
        /// <param name="wOkLoad">True caricamento Ok altrimenti in errore</param>
        /// <returns>Ritorna un stringa contenete il file selezionato codificato in Base64.</returns>
        public string LoadFile(string wDocumentsFolder, string fileName, ref bool wOkLoad)
        {
            // The folder is stored on the instance, so later calls such as ResetAttachment keep
            // reading from it. The caller's flag is copied in and out, but the two-argument
            // overload sets it false at once, so its starting value never matters.
            this.DocumentsFolder = wDocumentsFolder;
            bool wOkLoad1 = wOkLoad;
            var F = LoadFile(fileName, ref wOkLoad1);
            wOkLoad = wOkLoad1;
            return F;
        }

        /// <summary>
        /// Load da file system il file e lo ritorna in base64.
        /// </summary>
        /// <param name="fileName">Nome del file da caricare</param>
        /// <param name="OkLoad">True caricamento Ok altrimenti in errore</param>
        public string LoadFile(string fileName, ref bool OkLoad)
        {
            // Left empty on every failure path, so callers must check OkLoad rather than the
            // string: a rejected path, a missing file, an empty file and a caught exception all
            // return "" with OkLoad false.
            string buffer = String.Empty;
            string physicalPath = Path.Combine(DocumentsFolder, fileName);

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc LoadFile filename '{0}', path: {1}.",
                    fileName, physicalPath), CRMDynTraceSwitch.Sw.Info);
            }
            FileInfo wFileInfo = null;
            FileStream fr = null;
            OkLoad = false;

            // Rejects names that resolve outside the folder: with DocumentsFolder "C:\docs",
            // "..\x.txt" resolves to "C:\x.txt" and is refused; a rooted name such as "D:\f.txt"
            // replaces the folder in Path.Combine and is refused as well.
            if (!IsInsideFolder(DocumentsFolder, physicalPath))
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc LoadFile filename '{0}' is outside folder: {1}.",
                        fileName, DocumentsFolder), CRMDynTraceSwitch.Sw.Info);
                }
                return buffer;
            }

            try
            {
                // A missing file is not treated as an error: nothing is traced and OkLoad stays
                // false.
                if (File.Exists(physicalPath))
                {
                    wFileInfo = new FileInfo(physicalPath);
                    fr = wFileInfo.OpenRead();
                    // A zero-length file also leaves OkLoad false, so an empty attachment cannot
                    // be loaded this way.
                    if (fr.Length > 0)
                    {
                        // The whole file is read into one array sized from the stream length cast
                        // to int.
                        byte[] buff = new byte[(int)fr.Length];
                        fr.Read(buff, 0, (int)fr.Length);
                        fr.Flush();
                        
                        // Base64 turns every 3 bytes into 4 characters, padding the last group: a
                        // 4-byte file gives 8 characters.
                        buffer = Convert.ToBase64String(buff);
                        OkLoad = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed here; the caller only sees OkLoad false and
                // an empty string.
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc LoadFile filename '{0}', ex: {1}.",
                        fileName, ex), CRMDynTraceSwitch.Sw.Info);
                }
            }
            finally
            {
                // Closes the stream on every path, including after an exception.
                if (fr != null)
                    fr.Close();
            }

            return buffer;
        }

        public bool ResetAttachment()
        {
            // Reloads the file named by filename from DocumentsFolder and writes it back to the
            // server; when loading fails it returns false without touching the record or calling
            // Update.
            string buffer = string.Empty;
            bool isOk = false;

            try
            {
                bool wOkLoad = false;
                buffer = LoadFile(filename, ref wOkLoad);

                if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ADNDynCommonDoc ResetAttachment salesliteratureitem download Ok: {0}, File: {1}.",
                        wOkLoad, filename), CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
                }

                if (wOkLoad)
                {
                    //Setto il buffer del file nei fields control
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynCommonDoc ResetAttachment annotation data.Length: {0}.", buffer.Length),
                            CRMDynTraceSwitch.Sw.Info);
                    }

                    // activitymimeattachment keeps its content in body, the other two schemas in
                    // documentbody; any other schema name sets nothing but still reaches Update.
                    switch (SchemaName)
                    {
                        case "activitymimeattachment":
                            AddStringProperty("body", buffer);
                            break;
                        case "annotation":
                        case "salesliteratureitem":
                            AddStringProperty("documentbody", buffer);
                            break;
                        default:
                            break;
                    }

                    // Update runs only after a successful load; if it throws, the exception is
                    // traced and rethrown, and isOk is never returned as true.
                    Update();
                    isOk = true;
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynCommonDoc ResetAttachment END Ok: {0}.", isOk),
                            CRMDynTraceSwitch.Sw.Info);
                    }
                }
            }
            catch (SoapException xEx)
            {
                // The SOAP fault's Detail text is traced along with the exception before it is
                // rethrown.
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc ResetAttachment soap ex : {0}-{1}", xEx, xEx.Detail.InnerText),
                        CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc ResetAttachment  ex : {0}", ex),
                        CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc ResetAttachment END isOk: {0}.", isOk),
                    CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            return isOk;
        }

        public void SaveFile(string PathToSave, string filename, byte[] buffer)
        {
            // Writes buffer to PathToSave combined with filename, replacing any existing file;
            // nothing is reported to the caller, so a rejected path, an old file that cannot be
            // deleted or a failed write leave only a trace.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc SaveFile BEG PathToSave: {0}, filename: {1}",
                    PathToSave, filename), CRMDynTraceSwitch.Sw.Info);
            }

            string physicalPath = Path.Combine(PathToSave, filename);
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc SaveFile physicalPath: {0}", physicalPath), CRMDynTraceSwitch.Sw.Info);

            // Same containment check as LoadFile, with PathToSave as the base; a name such as
            // "..\f.bin" is skipped without writing.
            if (!IsInsideFolder(PathToSave, physicalPath))
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc SaveFile filename '{0}' is outside folder: {1}", filename, PathToSave), CRMDynTraceSwitch.Sw.Info);
                }
                return;
            }

            // The loop ends once the file no longer exists; a file that cannot be deleted is traced
            // and the save is skipped.
            while (File.Exists(physicalPath))
            {
                try
                {
                    File.Delete(physicalPath);
                }
                catch (Exception ex)
                {
                    if (CRMDynTraceSwitch.Sw.TraceError)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[E]ADNDynCommonDoc SaveFile Deleting: {0}, ex: {1}", physicalPath, ex),CRMDynTraceSwitch.Sw.Info);
                    }
                    return;
                }
            }

            FileStream stream = null;
            BinaryWriter bw = null;

            try
            {
                // FileMode.Create creates the file, or truncates it if one appeared again after
                // the delete loop.
                stream = new FileStream(physicalPath, FileMode.Create);
                bw = new BinaryWriter(stream);
                bw.Write(buffer);

                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ADNDynCommonDoc SaveFile Ok buffer.Length: {0}.",buffer.Length), CRMDynTraceSwitch.Sw.Info);
                }
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc SaveFile Saving: {0}, ex: {1}", physicalPath, ex),CRMDynTraceSwitch.Sw.Info);
                }
            }
            finally
            {
                // The writer is closed first so its buffered data reaches the stream before the
                // stream itself is closed.
                if (bw != null)
                    bw.Close();
                if (stream != null)
                    stream.Close();
            }
        }

        private static bool IsInsideFolder(string folder, string physicalPath)
        {
            // A null or empty folder means the current directory; both paths are made absolute so
            // ".." segments are resolved before comparing.
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling folder sharing a prefix from passing: base
            // "C:\docs\" does not prefix "C:\docs2\f.txt", while plain "C:\docs" would.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(physicalPath);
            // The comparison ignores case, so "C:\Docs\f.txt" counts as inside "c:\docs".
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public virtual string MakeOpenUrlFmt()
        {
            // AttachmentType takes ObjectTypeCode; the id placeholder comes out as "{{{0}}}", so a
            // second String.Format with the id yields the id between literal braces. Virtual, and
            // ADNDynAnnotation replaces it.
            string urlFmt = String.Format(@"{0}/Activities/Attachment/download.aspx?AttachmentType={1}&AttachmentId={{{{{{0}}}}}}",
                wrapper.DownloadServerUrl, ObjectTypeCode);

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc MakeOpenUrlFmt salesliteratureitem Url: {0}.",
                           urlFmt), CRMDynTraceSwitch.Sw.Info);
            }

            return urlFmt;
        }

        public byte[] DownloadAttachment(bool save, string PathToSave, ref bool isOk)
        {
            byte[] buffer = null;
            // isOk is forced false first and becomes true only when the wrapper reports a
            // successful download; a failed SaveFile does not clear it.
            isOk = false;

            try
            {
                // The primary key in default Guid format, 32 hex digits with hyphens, becomes the
                // AttachmentId.
                string AttachmentID = PrimaryKeyGuidValue.ToString();
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ADNDynCommonDoc DownloadAttachment attachid: {0}, filename: {1}, fileSize: {2}.",
                        AttachmentID, filename, filesize), CRMDynTraceSwitch.Sw.Info);
                }

                // Formats the id into MakeOpenUrlFmt's result; with id g the URL ends
                // AttachmentId={g}.
                string urlFmt = String.Format(MakeOpenUrlFmt(), AttachmentID);

                bool wOkDownLoad = false;
                buffer = DownLoadFile(urlFmt, ref wOkDownLoad);

                if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc DownloadAttachment download Ok: {0}, File: {1}.",
                    wOkDownLoad, filename), CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
                }

                if (wOkDownLoad)
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                            "[V]ADNDynCommonDoc DownloadAttachment data.Length: {0}.", buffer.Length),
                            CRMDynTraceSwitch.Sw.Info);
                    }


                    // Saving uses the record's filename under PathToSave, so two attachments with
                    // the same filename replace each other in one folder.
                    if (save)
                        SaveFile(PathToSave, filename, buffer);
                    isOk = true;
                }
            }
            catch (SoapException xEx)
            {
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc DownloadAttachment soap ex : {0}-{1}", xEx, xEx.Detail.InnerText),
                        CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc DownloadAttachment  ex : {0}", ex),
                        CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc DownloadAttachment END isOk: {0}.", isOk),
                    CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            // The buffer is returned even when the download flag is false, so callers should check
            // isOk before using it.
            return buffer;
        }

        public string DocumentContent
        {
            get
            {
                // Picks the Base64 field by SchemaName and casts this instance to the matching
                // concrete class; any other name yields string.Empty.
                switch (SchemaName)
                {
                    case "annotation":
                        return ((ADNDynAnnotation)this).documentbody;
                    case "activitymimeattachment":
                        return ((ADNDynActivitymimeattachment)this).body;
                    case "salesliteratureitem":
                        return ((ADNDynSalesliteratureitem)this).documentbody;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Takes the content already held on the record instead of calling the server. The record
        /// holds the document as Base64 text, which is decoded, so the bytes returned and saved are
        /// the file's own.
        /// </summary>
        public byte[] DownloadAttachment2(bool save, string PathToSave)
        {
            // Unlike DownloadAttachment there is no ok flag: a normal return always carries a
            // decoded array, and errors reach the caller as exceptions.
            byte[] buffer = null;

            try
            {
                string AttachmentID = PrimaryKeyGuidValue.ToString();
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ADNDynCommonDoc DownloadAttachment2 attachid: {0}, filename: {1}, fileSize: {2}.",
                        AttachmentID, filename, filesize), CRMDynTraceSwitch.Sw.Info);
                }

                // A null DocumentContent makes FromBase64String throw ArgumentNullException, which
                // the catch below traces and rethrows.
                buffer = Convert.FromBase64String(DocumentContent);

                // An empty DocumentContent, as for an unrecognised schema, decodes to a
                // zero-length array; with save set, SaveFile then writes an empty file.
                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[V]ADNDynCommonDoc DownloadAttachment2 data.Length: {0}.", buffer.Length),
                        CRMDynTraceSwitch.Sw.Info);
                }
                
				// Failures inside SaveFile are only traced, so this method still returns the
				// decoded bytes when the save did not happen.
				if (save)
                    SaveFile(PathToSave, filename, buffer);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError || CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynCommonDoc DownloadAttachment2  ex : {0}", ex),
                        CRMDynTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynCommonDoc DownloadAttachment2 END size: {0}.", buffer == null ? 0 : buffer.Length),
                    CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            return buffer;
        }

        #endregion

    }
}
