using System;
using ZenreNo.CRMWrapper;
using ZenreNo.Security;

namespace ZenreNo.UI.DataTypes
{
	public partial class BaseDataType
	{
		/// <summary>The CRM wrapper of the request's portal.</summary>
		protected CRMWrapperBase Wrapper
		{
			get { return PortalSecurity.Wrapper; }
		}

		/// <summary>Gives a CRM entity read from the cache the request's wrapper.</summary>
		protected virtual void ResetWrapper(DynEntity dynEnt)
		{
			CRMWrapperBase w = Wrapper;
			if (!dynEnt.HasWrapper(w))
				dynEnt.SetWrapper(w);
		}
	}
}
