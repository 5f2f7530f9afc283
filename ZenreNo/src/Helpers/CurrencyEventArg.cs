using System;
using ZenreNo.UI.WebControls;

namespace ZenreNo.Helpers
{
	/// <summary>Asks for the currency list on behalf of a currency and price list chooser.</summary>
	public class CurrencyEventArg : EventArgs
	{
		public CurrencyPricingChooser CPChooser;
	}
}
