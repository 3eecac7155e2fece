namespace ImageMagick
{
    /// <summary>
    /// The available methods for determining the bitmap density.
    /// </summary>
    public enum BitmapDensity
    {
        /// <summary>
        /// When converting to a bitmap, or creating a new bitmap from a binary array the density stored in the image will be ignored. The density of the original image will not be applied to the bitmap and the resulting density of the bitmap will be 96 x 96 (DPI).
        /// </summary>
        Ignore,

        /// <summary>
        /// When converting to a bitmap, or creating a new bitmap from a binary array the image density will be used. When needed the image will automatically be converted to use the DPI as density. So if the image was an SVG with an embedded density of 92 x 92 a MagicScaling filter will be applied with a scaling percentage of 125% to match the DPI of a bitmap.
        /// </summary>
        Use,
    }
}
