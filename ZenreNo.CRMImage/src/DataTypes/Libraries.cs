namespace ZenreNo.DataTypes.Libraries
{
    /// <summary>Resize values stored by the image book settings (same numbers as PicResizeOption).</summary>
    public enum ResizeMode
    {
        FixedWidthAndHeight = 1,
        MaintainAspectFixedWidth = 2
    }

    /// <summary>Repeat direction stored by the image book settings (RepeatDirection value).</summary>
    public enum Direction
    {
        Horizontal = 0
    }
}
