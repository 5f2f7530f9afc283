/*
 * Validates a license for this type at construction through LicenseManager, whose provider is
 * chosen by the LicenseProvider attribute, and exposes the resulting license and its demo flag.
 * Before validating, the constructor hooks CheckCRMUsersCount to the static LicenseCountEvent when
 * IsExternalLicenseCountEventOk reports false; that handler answers with the active user count.
 * Each step is traced when the license trace switch is verbose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SELTATIX.ServerControls;

using ZenreNo.Configuration;

using ZenreNo.Settings;
using ZenreNo.Security;


namespace ZenreNo.Core
{
	[LicenseProvider(typeof(TELVELOREncryptedLicenseProvider))]
	internal sealed class ZenreNo
	{
		/// <summary>
		/// the license
		/// </summary>
		private TELVELOREncryptedLicense _Lic;

		public ZenreNo()
		{
			if (LicenseTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo Ctor BEG at {0}.", DateTime.Now), LicenseTraceSwitch.Sw.Info);
			}

			if (!TELVELORBaseLicense.IsExternalLicenseCountEventOk())
			{
				if (LicenseTraceSwitch.Sw.TraceVerbose)
				{
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo Ctor Adding ExternalLicenseCountHandler at {0}.", DateTime.Now));
				}

				TELVELORBaseLicense.LicenseCountEvent += new ExternalLicenseCountHandler(CheckCRMUsersCount);
			}

			// LicenseManager.Validate throws a LicenseException when no valid license is granted,
			// so a failed check stops construction. Its result is cast to the encrypted license
			// type.
			_Lic = (TELVELOREncryptedLicense)LicenseManager.Validate(typeof(ZenreNo), this);

			if (LicenseTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo Ctor END Info: {0}.", License.Info));
			}
		}
		/// <summary>
		/// Gets a value indicating whether [demo mode].
		/// </summary>
		/// <value><c>true</c> if [demo mode]; otherwise, <c>false</c>.</value>

		public bool DemoMode
		{
			get
			{
				// DemoMode only mirrors License.IsDemo, and the tracing does not change the
				// result.
				bool retVal = License.IsDemo;

				if (LicenseTraceSwitch.Sw.TraceVerbose)
				{
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo DemoMode GET: {0}, Info: {1}.", retVal, License.Info));
				}

				return retVal;
			}
		}

		/// <summary>
		/// Gets the license.
		/// </summary>
		/// <value>The license.</value>
		public TELVELOREncryptedLicense License
		{
			get { return _Lic; }
		}


		public static int CheckCRMUsersCount(TELVELORBaseLicense lic)
		{
			// The result is -1 when there is no current HTTP request or the request carries no
			// "PortalSettings" item, so a real count comes back only inside a portal request.
			int retVal = -1;

			if (LicenseTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo CheckCRMUsersCount enter at {0}.", DateTime.Now), LicenseTraceSwitch.Sw.Info);
			}

			if (System.Web.HttpContext.Current != null &&
				System.Web.HttpContext.Current.Items["PortalSettings"] != null
			)
			{
				var ww = PortalSecurity.Wrapper;
				retVal = ww.ActiveUsersCount;
			}

			if (LicenseTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ZenreNo CheckCRMUsersCount : nb={0} at {1}.", retVal, DateTime.Now), LicenseTraceSwitch.Sw.Info);
			}

			return retVal;

		}

	}
}
