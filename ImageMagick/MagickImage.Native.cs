using System;

namespace ImageMagick
{
    /// <content>
    /// Contains the methods that read, resize, flip, rotate and write the native image.
    /// </content>
    public sealed partial class MagickImage : IDisposable
    {
        private IntPtr _Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="MagickImage"/> class from a file of any format
        /// that the native library reads.
        /// </summary>
        /// <param name="fileName">The file to read.</param>
        /// <exception cref="MagickException">Is thrown when the native library cannot read the file.</exception>
        public MagickImage(string fileName)
        {
            _Instance = NativeMethods.ReadImage(fileName);
        }

        internal MagickImage(IntPtr instance)
        {
            _Instance = instance;
        }

        /// <summary>
        /// Gets or sets the filter that a resize uses.
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether warnings of the native library are not thrown.
        /// </summary>
        public bool Quiet { get; set; }

        /// <summary>
        /// Resizes the image to fit inside width by height, keeping its aspect ratio; a side of 0 is taken
        /// from the other side.
        /// </summary>
        public void Resize(int width, int height)
        {
            Resize(new MagickGeometry(width, height));
        }

        /// <summary>
        /// Resizes the image to the geometry with the image's filter.
        /// </summary>
        public void Resize(MagickGeometry geometry)
        {
            NativeMethods.SetGeometry(_Instance, out NativeMethods.RectangleInfo size);
            NativeMethods.ParseMetaGeometry(geometry.ToString(), ref size.X, ref size.Y, ref size.Width, ref size.Height);
            Replace(exceptionInfo => NativeMethods.ResizeImage(_Instance, size.Width, size.Height, FilterType, 1.0, exceptionInfo));
        }

        /// <summary>
        /// Flips the image top to bottom.
        /// </summary>
        public void Flip()
        {
            Replace(exceptionInfo => NativeMethods.FlipImage(_Instance, exceptionInfo));
        }

        /// <summary>
        /// Rotates the image clockwise by the degrees.
        /// </summary>
        public void Rotate(double degrees)
        {
            Replace(exceptionInfo => NativeMethods.RotateImage(_Instance, degrees, exceptionInfo));
        }

        /// <summary>
        /// Writes the image in the format that the file name gives.
        /// </summary>
        public void Write(string fileName)
        {
            IntPtr imageInfo = NativeMethods.AcquireImageInfo();
            IntPtr exceptionInfo = NativeMethods.AcquireExceptionInfo();
            try
            {
                NativeMethods.WriteImages(imageInfo, _Instance, fileName, exceptionInfo);
                NativeMethods.ThrowException(exceptionInfo, Quiet);
            }
            finally
            {
                NativeMethods.DestroyExceptionInfo(exceptionInfo);
                NativeMethods.DestroyImageInfo(imageInfo);
            }
        }

        /// <summary>
        /// Frees the native image.
        /// </summary>
        public void Dispose()
        {
            if (_Instance != IntPtr.Zero)
                NativeMethods.DestroyImage(_Instance);
            _Instance = IntPtr.Zero;
        }

        // Runs a native call that makes a new image from this one, and puts the new image in its place.
        private void Replace(Func<IntPtr, IntPtr> transform)
        {
            IntPtr exceptionInfo = NativeMethods.AcquireExceptionInfo();
            try
            {
                IntPtr image = transform(exceptionInfo);
                if (image != IntPtr.Zero)
                {
                    NativeMethods.DestroyImage(_Instance);
                    _Instance = image;
                }

                NativeMethods.ThrowException(exceptionInfo, Quiet);
            }
            finally
            {
                NativeMethods.DestroyExceptionInfo(exceptionInfo);
            }
        }
    }
}
