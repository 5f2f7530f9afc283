/*
 * Implements the .NET LicenseProvider lookup for a type: GetLicense reads the type's licence file
 * as trimmed text, filters it with ValidateLicenseData, has the subclass build a licence with
 * CreateLicense and keeps it only if ValidateLicense accepts it. Subclasses may override each of
 * these steps. When the caller allows exceptions, a thrown error or a message from ValidateLicense
 * becomes a LicenseException; otherwise the result is null.
 */
namespace SELTATIX.ServerControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Finds a type's licence data (the file &lt;type full name&gt;.lic in the application folder or its bin
    /// folder), reads it through GetLicenseDataStream, checks it with ValidateLicenseData, builds the
    /// licence with CreateLicense and checks it with ValidateLicense.
    /// </summary>
    public abstract class TELVELORBaseLicenseProvider : LicenseProvider
    {
        protected abstract TELVELORBaseLicense CreateLicense(Type type, string key);

        protected virtual bool ValidateLicense(TELVELORBaseLicense license, out string errorMessage)
        {
            errorMessage = null;
            // By default the licence decides its own validity and gives no message, so a refused
            // licence yields null even when exceptions are allowed.
            return license.IsValid;
        }

        protected virtual bool ValidateLicenseData(Type type, string licenseData)
        {
            return !string.IsNullOrEmpty(licenseData);
        }

        /// <summary>The raw licence file of the type, or null when there is none.</summary>
        protected virtual Stream GetLicenseDataStream(Type type)
        {
            string name = type.FullName + ".lic";
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The application folder is searched before its bin folder, and the first existing
            // file wins; for type A.B the files are A.B.lic, then bin/A.B.lic.
            foreach (string path in new string[] { Path.Combine(dir, name), Path.Combine(Path.Combine(dir, "bin"), name) })
            {
                if (File.Exists(path))
                    return File.OpenRead(path);
            }
            return null;
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            string errorMessage = null;
            try
            {
                string key = null;
                // A null stream is accepted by using and leaves key null.
                using (Stream str = GetLicenseDataStream(type))
                {
                    if (str != null)
                        using (StreamReader rd = new StreamReader(str))
                            key = rd.ReadToEnd().Trim();
                }
                if (LicenseTraceSwitch.Sw.TraceVerbose)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELORBaseLicenseProvider GetLicense Type: {0}, found: {1}", type, key != null), LicenseTraceSwitch.Sw.Info);
                if (!string.IsNullOrEmpty(key) && ValidateLicenseData(type, key))
                {
                    TELVELORBaseLicense license = CreateLicense(type, key);
                    if (ValidateLicense(license, out errorMessage))
                        return license;
                    // A refused licence is disposed here because it is not returned to the caller.
                    license.Dispose();
                }
            }
            catch (Exception ex)
            {
                if (LicenseTraceSwitch.Sw.TraceError)
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]TELVELORBaseLicenseProvider GetLicense Type: {0}, ex: {1}", type, ex), LicenseTraceSwitch.Sw.Info);
                if (allowExceptions)
                    throw (ex as LicenseException) ?? new LicenseException(type, instance, ex.Message, ex);
                return null;
            }
            // Reached when no licence was found or accepted; only an error message from
            // ValidateLicense raises an exception here.
            if (allowExceptions && errorMessage != null)
                throw new LicenseException(type, instance, errorMessage);
            return null;
        }
    }
}
