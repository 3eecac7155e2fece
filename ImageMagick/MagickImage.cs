using System;

namespace ImageMagick
{
    /// <content>
    /// Contains the methods and properties that transform to image.
    /// </content>
    public sealed partial class MagickImage
    {
        /// <summary>
        /// Separates an image into one or more images. Using this method you can split for example the channels of an image into seperate images.
        /// </summary>
        /// <param name="channels">The image channels to separate.</param>
        /// <returns>A MagickImage object that contains the separated images.</returns>
        /// <exception cref="MagickException">Is thrown when the underlying ImageMagick library throws an exception.</exception>
        /// <exception cref="ObjectDisposedException">Is thrown when the underlying native object has been disposed prior to calling this instance.</exception>
        public MagickImageCollection Separate(Channels channels)
        {
            MagickImageCollection separatedImages = new MagickImageCollection();

            MagickCore.ChannelType channelType = channels.ToChannelType();

            IntPtr exceptionInfo = NativeMethods.AcquireExceptionInfo();
            // The channel mask is set only for the separate call; the returned previous mask is
            // kept so the image's own mask can be put back right after, leaving this image
            // unchanged once the method returns.
            MagickCore.ChannelType previousMask = NativeMethods.SetImageChannelMask(_Instance, channelType);
            IntPtr images = NativeMethods.SeparateImages(_Instance, exceptionInfo);
            // Restoring happens before the error check so a failing separate still leaves the
            // original mask in place.
            NativeMethods.SetPixelChannelMask(_Instance, previousMask);

            separatedImages.Clear();
            separatedImages.InsertImages(images);

            // Errors are raised only after the results are inserted and the mask restored; with
            // Quiet set, warnings may not throw.
            try
            {
                NativeMethods.ThrowException(exceptionInfo, Quiet);
            }
            finally
            {
                NativeMethods.DestroyExceptionInfo(exceptionInfo);
            }

            return separatedImages;
        }
    }
}
