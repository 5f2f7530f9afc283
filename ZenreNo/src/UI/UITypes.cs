using System;

namespace ZenreNo.UI
{
	/// <summary>Where a tool tip opens relative to its target.</summary>
	public enum TootipPos
	{
		Top,
		Bottom
	}

	public delegate void PageEventHandler(object sender, TELVELORPageEventArgs e);
	public delegate void QueryDateChangedEventHandler(QueryDateChangedEventArgs e);
	public delegate void SortOrderChangedEventHandler(SortOrderChangedEventArgs e);
	public delegate void FilterChangedEventHandler(FilterChangedEventArgs e);
	public delegate void PageSizeChangedEventHandler(PageSizeChangedEventArgs e);
	public delegate void SortDirectionChangedEventHandler(SortDirectionChangedEventArgs e);
}

namespace ZenreNo.UI.Consts
{
	/// <summary>How a text setting is edited.</summary>
	public enum TextMode
	{
		Text,
		MultiLine,
		Password
	}
}
