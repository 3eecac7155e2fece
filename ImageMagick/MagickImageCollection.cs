using System;
using System.Collections.ObjectModel;

namespace ImageMagick
{
    /// <summary>
    /// A list of images, each a MagickImage of its own.
    /// </summary>
    public sealed class MagickImageCollection : Collection<MagickImage>
    {
        /// <summary>
        /// Takes each image of a native image list into a MagickImage of its own; a null list adds none.
        /// </summary>
        internal void InsertImages(IntPtr images)
        {
            while (images != IntPtr.Zero)
            {
                Add(new MagickImage(NativeMethods.RemoveFirstImageFromList(ref images)));
            }
        }
    }
}
