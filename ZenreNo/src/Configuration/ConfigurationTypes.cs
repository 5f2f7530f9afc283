using System;

namespace ZenreNo.Configuration
{
	/// <summary>
	/// Severity a redirect or licence exception is logged with.
	/// </summary>
	public enum InternalLogLevel
	{
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	/// <summary>
	/// Thrown when the portal database cannot be reached; WasOpen tells whether the connection had
	/// been opened before the failure.
	/// </summary>
	public class DatabaseUnreachableException : Exception
	{
		public readonly bool WasOpen;

		public DatabaseUnreachableException(string message, bool wasOpen, Exception inner)
			: base(message, inner)
		{
			WasOpen = wasOpen;
		}
	}
}
