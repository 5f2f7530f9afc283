namespace ZenreNo.BLL.Utils
{
	/// <summary>
	/// How a user shows a module window.
	/// </summary>
	public enum WindowStateEnum
	{
		Normal,
		Minimized,
		Maximized,
		Closed
	}
}
