namespace ImageMagick
{
    /// <summary>
    /// The size that an image is resized to.
    /// </summary>
    public sealed class MagickGeometry
    {
        private readonly int _width;
        private readonly int _height;

        /// <summary>
        /// Initializes a new instance of the <see cref="MagickGeometry"/> class.
        /// </summary>
        /// <param name="width">The width; 0 takes it from the height and the aspect ratio.</param>
        /// <param name="height">The height; 0 takes it from the width and the aspect ratio.</param>
        public MagickGeometry(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image is resized to the exact size; otherwise it
        /// keeps its aspect ratio and fits inside the size.
        /// </summary>
        public bool IgnoreAspectRatio { get; set; }

        /// <summary>
        /// Returns the geometry's native text: WxH, a side of 0 left out, and ! when the aspect ratio is ignored.
        /// </summary>
        public override string ToString()
        {
            return (_width == 0 ? string.Empty : _width.ToString()) + "x" + (_height == 0 ? string.Empty : _height.ToString()) + (IgnoreAspectRatio ? "!" : string.Empty);
        }
    }
}
