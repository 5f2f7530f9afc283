/*
 * Supplies encrypted license support. License data streams from the base provider are decrypted
 * with DES, and the decrypted text is split on semicolons. Each field is then checked against the
 * requested type, its assembly, the configured company name and a customer PIN. Licenses are
 * created as TELVELOREncryptedLicense, and their IsValid decides whether the expiry message is
 * built. The company name and the per-product PINs come from Company.GetConfig and are cached in
 * instance fields; only non-empty results are kept, so empty ones are looked up again on the next
 * call.
 */
namespace SELTATIX.ServerControls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Web;

    public class TELVELOREncryptedLicenseProvider : TELVELORBaseLicenseProvider
    {
        /// <summary>
        /// Maps product name to PIN. An entry is added only when a non-empty PIN was found, so a
        /// product with no PIN reads the config again on every call.
        /// </summary>
        private Dictionary<string, string> _PinDic = new Dictionary<string, string>();
        /// <summary>
        /// Empty means not yet loaded or not found; CompanyName reloads from config for as long as
        /// it stays empty.
        /// </summary>
        private string _Company = string.Empty;

        /// <summary>
        /// Get Customer Pin from config file.
        /// </summary>
        /// <param name="productName">productName</param>
        /// <returns>Pin Number</returns>
        public string getCustPin(string productName)
        {
            string retval = string.Empty;

            if (!_PinDic.ContainsKey(productName))
            {
                try
                {
                    Company license = null;
                    if (HttpContext.Current == null)
                    {
                        license = Company.GetConfig();
                    }
                    else
                    {
                        license = Company.GetConfig();
                    }

                    if (license != null)
                    {
                        // The first LicenseKey whose Product equals productName wins, compared
                        // with case-sensitive ordinal equality; later duplicates are ignored.
                        foreach (LicenseKey lk in license.Licenses)
                        {
                            if (lk.Product == productName)
                            {
                                retval = lk.LicensePIN;
                                break;
                            }
                        }
                    }

                    if (LicenseTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider getCustPin found: '{0}'", !string.IsNullOrEmpty(retval)), LicenseTraceSwitch.Sw.Info);
     
                    if (!string.IsNullOrEmpty(retval)) _PinDic.Add(productName, retval);
                }
                catch (Exception ex)
                {
                    // Any config failure gives an empty PIN and caches nothing, so the next call
                    // tries again.
                    retval = string.Empty;
                    if (LicenseTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]TELVELOREncryptedLicenseProvider getCustPin ex: {0}", ex), LicenseTraceSwitch.Sw.Info);
                }
            }
            else
            {
                retval = _PinDic[productName];
            }

            return retval;
        }

        /// <summary>
        /// Get company name from config file.
        /// </summary>
        protected string CompanyName
        {
            get
            {
                if (string.IsNullOrEmpty(_Company))
                {
                    try
                    {
                        Company license = null;
                        if (HttpContext.Current == null)
                        {
                            license = Company.GetConfig();
                        }
                        else
                        {
                            license = Company.GetConfig();
                        }

                        if (license != null)
                        {
                            // license.Name may itself be null or empty, in which case the next
                            // read tries the config again.
                            _Company = license.Name;
                            if (LicenseTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider CompanyName: '{0}'", _Company), LicenseTraceSwitch.Sw.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        _Company = string.Empty;
                        if (LicenseTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider CompanyName ex: {0}", ex), LicenseTraceSwitch.Sw.Info);
                    }
                }

                return _Company;
            }
        }

        #region Overrides

        /// <summary>
        /// Every license this provider builds is a TELVELOREncryptedLicense; ValidateLicense sees
        /// it only through the base type's IsValid and LicensedType.
        /// </summary>
        protected override TELVELORBaseLicense CreateLicense(Type type, string key)
        {
            return new TELVELOREncryptedLicense(type, key);
        }

        /// <summary>
        /// Fails only when IsValid is false. In that case errorMessage names the licensed type's
        /// short name, using the SELTATIX_EXPIRED_LIC_FMT resource when present and the built-in
        /// English format otherwise.
        /// </summary>
        protected override bool ValidateLicense(TELVELORBaseLicense license, out string errorMessage)
        {
            errorMessage = null;
            if (!license.IsValid)
            {
                // license is expired
                string format = "The License for {0} has expired.";

                try
                {
                    // The inner try lets a missing or failing resource lookup fall back to the
                    // default format without losing the message.
                    try
                    {
                        string imsg = AssemblyResourceManager.GetString("SELTATIX_EXPIRED_LIC_FMT");
                        if (!string.IsNullOrEmpty(imsg))
                            format = imsg;
                    }
                    catch (Exception ex)
                    {
                        if (LicenseTraceSwitch.Sw.TraceError)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]TELVELOREncryptedLicenseProvider Getting format string, Ex: {0}", ex), LicenseTraceSwitch.Sw.Info);
                    }
                    // With the default format and a type named Grid, this gives "The License for
                    // Grid has expired.". If a resource format is malformed, string.Format throws,
                    // the outer catch logs it, and errorMessage stays null.
                    errorMessage = string.Format(format, license.LicensedType.Name);
                }
                catch (Exception ex)
                {
                    if (LicenseTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]TELVELOREncryptedLicenseProvider ValidateLicense ex: {0}", ex), LicenseTraceSwitch.Sw.Info);
                }

                // Returns false whether or not a message could be built.
                return false;
            }
            return true;
        }

        protected override bool ValidateLicenseData(Type type, string licenseData)
        {
            // Fields are separated by ';'. Because empty entries are dropped, each field must be
            // non-empty to keep its position; for example, "a;;b" gives two parts.
            string[] parts = licenseData.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string assemblyPart = type.Assembly.GetName().Name;
            string versionPart = type.Assembly.GetName().Version.ToString();

            #region Some Debug info

            if (LicenseTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData Type: {0}, assemblyPart: {1}, versionPart: {2}, name: {3}, assembly: {4}, parts.Length: {5}.",
                        type.Name, assemblyPart, versionPart, parts[1], parts[2], parts.Length), LicenseTraceSwitch.Sw.Info);

            #endregion

            // Fewer than ten fields fails the license outright. The fields checked are [1] type
            // short name, [2] assembly short name, [4] edition, [7] company or "Any", and [8]
            // customer PIN; this method looks at no other field.
            if (parts.Length >= 10)
            {
                // Compared against the short type name, not the namespace-qualified one, with
                // case-sensitive ordinal equality.
                if (parts[1] != type.Name)
                {
                    #region Some Debug info

                    if (LicenseTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[1]:{0} ) != ( type.Name:{1} )",
                                parts[1], type.Name), LicenseTraceSwitch.Sw.Info);

                    #endregion
    
                    return false;
                }
                if (parts[2] != assemblyPart)
                {
                    #region Some Debug info

                    if (LicenseTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[2]:{0} ) != ( assemblyPart:{1} )",
                                parts[2], assemblyPart), LicenseTraceSwitch.Sw.Info);

                    #endregion

                    return false;
                }
                // An edition field that contains the substring "Demo" anywhere skips the company
                // check, but it still needs the PIN to match.
                if (parts[4].IndexOf("Demo") == -1)
                {
                    #region Some Debug info

                    if (LicenseTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[4]:{0} ) != 'Demo' )", parts[4]), LicenseTraceSwitch.Sw.Info);

                    #endregion

                    // "Any" licenses every company. Otherwise the configured company name must
                    // equal field 7 exactly, including case.
                    if (parts[7] != "Any")
                    {
                        #region Some Debug info

                        if (LicenseTraceSwitch.Sw.TraceVerbose)
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[7]:{0} ) != 'Any' )", parts[7]), LicenseTraceSwitch.Sw.Info);
                        #endregion

                        // An empty or missing configured company can never match a named license.
                        if(string.IsNullOrEmpty(CompanyName))
                        {
                            #region Some Debug info

                            if (LicenseTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData LicencedCompanyName is Null"), LicenseTraceSwitch.Sw.Info);
                            #endregion

                            return false;
                        }

                        if (CompanyName != parts[7])
                        {
                            #region Some Debug info

                            if (LicenseTraceSwitch.Sw.TraceVerbose)
                                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[7]:{0} ) != ( _Company:{1} )",
                                    parts[7], CompanyName), LicenseTraceSwitch.Sw.Info);

                            #endregion

                            return false;
                        }
                    }
                }
                
                // The PIN is looked up by the type's short name, so the config's Product entry
                // must equal type.Name. For example, data "x;Grid;MyAsm;v;Full;a;b;Any;1234;z" for
                // type Grid in assembly MyAsm passes the name and assembly checks. It has no
                // "Demo" in "Full", skips the company check because of "Any", and is valid only if
                // the configured PIN for Grid is "1234".
                string _CustPin = getCustPin(type.Name);
                if( string.IsNullOrEmpty(_CustPin))
                {
                    #region Some Debug info

                    if (LicenseTraceSwitch.Sw.TraceError)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]TELVELOREncryptedLicenseProvider ValidateLicenseData _CustPin is Null"), LicenseTraceSwitch.Sw.Info);

                    #endregion

                    return false;
                }
                else if (_CustPin != parts[8])
                {
                    #region Some Debug info

                    if (LicenseTraceSwitch.Sw.TraceVerbose)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]TELVELOREncryptedLicenseProvider ValidateLicenseData ( parts[8]) != ( _CustPin )"), LicenseTraceSwitch.Sw.Info);

                    #endregion

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// DES takes an 8-byte key and an 8-byte IV, and this one array fills both in
        /// GetLicenseDataStream. Changing it changes what encryption every stored license must have
        /// used.
        /// </summary>
        private static readonly byte[] encryptionKeyBytes = {
			0x00,
			0x00,
			0x00,
			0x00,
			0x00,
			0x00,
			0x00,
			0x00
		};

        protected override Stream GetLicenseDataStream(Type type)
        {
            // A null stream from the base means there is no license data for the type, and it is
            // passed on as null.
            Stream str = base.GetLicenseDataStream(type);
            if (str == null)
            {
                return null;
            }
            DESCryptoServiceProvider prov = new DESCryptoServiceProvider();
            // Key and IV are the same array, so the data must have been encrypted with DES in its
            // default CBC mode with PKCS7 padding, using those same bytes.
            prov.Key = encryptionKeyBytes;
            prov.IV = encryptionKeyBytes;
            ICryptoTransform transform = prov.CreateDecryptor();
            // Decryption happens as the caller reads, and the caller owns the returned stream. A
            // wrong key or corrupt data can surface as a CryptographicException during reading.
            return new CryptoStream(str, transform, CryptoStreamMode.Read);
        }


        #endregion
    }
}
