/*
 * Exception that carries a log level, an HTTP status code and a redirect URL along with its
 * message, for a handler to log, answer or redirect. Each constructor overwrites only the values
 * it is given and leaves the field defaults for the rest.
 */
using System;

using ZenreNo.Settings;

namespace ZenreNo.Configuration
{
		public class SELTATIXNoLicense : Exception
	{
		private InternalLogLevel _level;
		/// <summary>
		/// This NotFound default is kept by the two constructors that take no status code.
		/// </summary>
		private System.Net.HttpStatusCode _statusCode = System.Net.HttpStatusCode.NotFound;

		/// <summary>
		/// Read from Config.SmartErrorRedirect when the instance is created and kept by the
		/// constructor that takes no redirect URL. A null passed to any other constructor replaces
		/// it.
		/// </summary>
		private string _redirectUrl = ZenreNo.Settings.Config.SmartErrorRedirect;

		public SELTATIXNoLicense(string redirectUrl, InternalLogLevel level, string message)
			: base(message)
		{
			this.Level = level;
			this.RedirectUrl = redirectUrl;
		}

		public SELTATIXNoLicense(InternalLogLevel level, System.Net.HttpStatusCode statusCode, string message, Exception inner)
			: base(message, inner)
		{
			this.Level = level;
			this.StatusCode = statusCode;
		}

		public SELTATIXNoLicense(string redirectUrl, InternalLogLevel level, string message, Exception inner)
			: base(message, inner)
		{
			this.Level = level;
			this.RedirectUrl = redirectUrl;
		}

		public SELTATIXNoLicense(string redirectUrl, InternalLogLevel level, System.Net.HttpStatusCode statusCode, string message, Exception inner)
			: base(message, inner)
		{
			this.Level = level;
			this.StatusCode = statusCode;
			this.RedirectUrl = redirectUrl;
		}

		public System.Net.HttpStatusCode StatusCode
		{
			get { return _statusCode; }
			set { _statusCode = value; }
		}

		public InternalLogLevel Level
		{
			get { return _level; }
			set { _level = value; }
		}

		public string RedirectUrl
		{
			get { return _redirectUrl; }
			set { _redirectUrl = value; }
		}
	}
}
