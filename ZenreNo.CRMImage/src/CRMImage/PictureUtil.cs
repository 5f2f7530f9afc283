namespace ZenreNo.CRMImage
{
    /// <summary>
    /// Picture helpers of the image module. The resize modes are the values stored by the
    /// THUMBNAILRESIZE and ORIGINALRESIZE settings.
    /// </summary>
    public static class PictureUtil
    {
        public enum ImageResizeMode
        {
            DO_NOT_RESIZE = 0,
            FIXED_WIDTH_AND_HEIGHT = 1,
            MAINTAIN_ASPECT_FIXED_WIDTH = 2,
            MAINTAIN_ASPECT_FIXED_HEIGHT = 3
        }
    }

    /// <summary>
    /// How AddEditImagePage.SaveImage sizes a picture into a width x height box. The first four
    /// values are those stored by the resize settings (see PictureUtil.ImageResizeMode); the
    /// others are the defaults the pages use when the setting is empty.
    /// </summary>
    public enum PicResizeOption
    {
        KeepSize = 0,     // as loaded
        Resize = 1,       // exactly width x height
        FixedWidth = 2,   // width given, height keeps the aspect
        FixedHeight = 3,  // height given, width keeps the aspect
        Min = 4,          // keeps the aspect, covers the box
        Max = 5,          // keeps the aspect, fits in the box
        Resample = 6      // keeps the aspect, fits in the box, never enlarged
    }
}
