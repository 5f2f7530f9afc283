using System.Text.RegularExpressions;

namespace ZenreNo.Helpers
{
	/// <summary>
	/// String comparisons that ignore letter case.
	/// </summary>
	public static class Extensions
	{
		public static bool ContainsIgnoreCase(this string left, string right)
		{
			// right is escaped, so characters such as "." or "(" are matched as literal text.
			Regex reg = new Regex(Regex.Escape(right), RegexOptions.IgnoreCase);
			return reg.IsMatch(left);
		}

		public static bool EqualsIgnoreCase(this string left, string right)
		{
			// Uses the current culture's case rules.
			return string.Compare(left, right, true) == 0;
		}
	}
}
