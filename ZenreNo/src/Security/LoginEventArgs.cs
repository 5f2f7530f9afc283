/*
 * Carries the portal settings, user identity, log type and callback flag for a login-related
 * event. All four are set once in the constructor and exposed only through read-only getters.
 */
using System;
using ZenreNo.Configuration;

namespace ZenreNo.Security
{
	public class LoginEventArgs : EventArgs 
	{
		private PortalSettings _portalSettings;
		private ZenreNoIdentity _usr;
		private LogType _IsLogin;
		private bool _IsCallBack;

		
		public PortalSettings portalSettings
		{
			get{ return _portalSettings;}
		}
		public ZenreNoIdentity User
		{
			get{ return _usr;}
		}
		public LogType IsLogin
		{
			get{ return _IsLogin;}
		}
		public bool IsCallBack
		{
			get{ return _IsCallBack;}
		}
		
		/// <summary>
		/// Stores each argument exactly as passed, with no null checks.
		/// </summary>
		public LoginEventArgs(PortalSettings p, ZenreNoIdentity usr, LogType IsLog, bool isCallBack)
		{
			_portalSettings = p;
			_usr = usr;
			_IsLogin = IsLog;
			_IsCallBack = isCallBack;
		}
	}
}
