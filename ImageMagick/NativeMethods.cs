/*
 * Binds the managed image API to the native MagickCore and MagickWand libraries and holds the one
 * piece of state kept on the managed side. The static constructor loads the libraries and starts
 * MagickWand before any import runs. Reading goes through a temporary wand, and the image is kept
 * after the wand is gone by taking an extra reference to it. Resize, flip, rotate and write pass
 * an ExceptionInfo that ThrowException inspects afterwards. Channel masks live in a process-wide
 * dictionary keyed by image pointer, which SetImageChannelMask writes and SeparateImages reads.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace ImageMagick
{
    /// <summary>
    /// The calls into the native image library 6.9.11 (Q16), MagickCore and MagickWand.
    /// </summary>
    internal static class NativeMethods
    {
        private const string MagickCoreLibrary = "libMagickCore-6.Q16.so.6";
        private const string MagickWandLibrary = "libMagickWand-6.Q16.so.6";

        // ExceptionType: below 300 nothing happened, up to 399 a warning, from 400 an error.
        private const int WarningException = 300;
        /// <summary>
        /// Severity 300 to 399 throws only when the caller is not quiet, and 400 and up always
        /// throws: 350 with quiet set passes, while 450 throws either way.
        /// </summary>
        private const int ErrorException = 400;

        // The channel mask of each image that has one other than all channels.
        private static readonly ConcurrentDictionary<IntPtr, MagickCore.ChannelType> ChannelMasks = new ConcurrentDictionary<IntPtr, MagickCore.ChannelType>();

        /// <summary>
        /// An explicit static constructor runs once before any member is first used, so
        /// MagickWandGenesis has run before ReadImage creates a wand.
        /// </summary>
        static NativeMethods()
        {
            NativeLibraryLoader.Load();
            MagickWandGenesis();
        }

        /// <summary>
        /// Field order and widths follow the native RectangleInfo (width and height as size_t, then
        /// x and y as ssize_t), because SetGeometry writes into it directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct RectangleInfo
        {
            public nuint Width;
            public nuint Height;
            public nint X;
            public nint Y;
        }

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr AcquireExceptionInfo();

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr DestroyExceptionInfo(IntPtr exceptionInfo);

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr AcquireImageInfo();

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr DestroyImageInfo(IntPtr imageInfo);

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr DestroyImage(IntPtr image);

        /// <summary>
        /// Detaches the head of the list and writes the new head back through the ref, which
        /// becomes zero after the last image.
        /// </summary>
        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr RemoveFirstImageFromList(ref IntPtr images);

        [DllImport(MagickCoreLibrary)]
        public static extern void SetGeometry(IntPtr image, out RectangleInfo geometry);

        /// <summary>
        /// Starts from the image's own size, which SetGeometry filled in, and rewrites it from the
        /// text: for a 400x200 image, "100x" gives 100 by 50, while "100x100!" gives exactly 100 by
        /// 100.
        /// </summary>
        [DllImport(MagickCoreLibrary)]
        public static extern uint ParseMetaGeometry(string geometry, ref nint x, ref nint y, ref nuint width, ref nuint height);

        /// <summary>
        /// Returns a new image and leaves the source in place, so Replace destroys the source only
        /// after a non-zero result.
        /// </summary>
        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr ResizeImage(IntPtr image, nuint columns, nuint rows, FilterType filter, double blur, IntPtr exceptionInfo);

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr FlipImage(IntPtr image, IntPtr exceptionInfo);

        [DllImport(MagickCoreLibrary)]
        public static extern IntPtr RotateImage(IntPtr image, double degrees, IntPtr exceptionInfo);

        [DllImport(MagickCoreLibrary)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WriteImages(IntPtr imageInfo, IntPtr images, string fileName, IntPtr exceptionInfo);

        /// <summary>
        /// Adds a reference to the same image, so destroying the wand afterwards leaves the
        /// returned image alive.
        /// </summary>
        [DllImport(MagickCoreLibrary)]
        private static extern IntPtr ReferenceImage(IntPtr image);

        [DllImport(MagickCoreLibrary)]
        private static extern IntPtr SeparateImages(IntPtr image, MagickCore.ChannelType channel, IntPtr exceptionInfo);

        [DllImport(MagickWandLibrary)]
        private static extern void MagickWandGenesis();

        [DllImport(MagickWandLibrary)]
        private static extern IntPtr NewMagickWand();

        [DllImport(MagickWandLibrary)]
        private static extern IntPtr DestroyMagickWand(IntPtr wand);

        [DllImport(MagickWandLibrary)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool MagickReadImage(IntPtr wand, string fileName);

        [DllImport(MagickWandLibrary)]
        private static extern void MagickResetIterator(IntPtr wand);

        [DllImport(MagickWandLibrary)]
        private static extern IntPtr GetImageFromMagickWand(IntPtr wand);

        /// <summary>
        /// The returned description is native memory, which ReadImage copies into a string and then
        /// releases with MagickRelinquishMemory.
        /// </summary>
        [DllImport(MagickWandLibrary)]
        private static extern IntPtr MagickGetException(IntPtr wand, out int severity);

        [DllImport(MagickWandLibrary)]
        private static extern IntPtr MagickRelinquishMemory(IntPtr memory);

        /// <summary>
        /// Reads the file into a native image that outlives the wand that read it: the first image of a
        /// file that holds several.
        /// </summary>
        public static IntPtr ReadImage(string fileName)
        {
            IntPtr wand = NewMagickWand();
            try
            {
                if (!MagickReadImage(wand, fileName))
                {
                    IntPtr description = MagickGetException(wand, out _);
                    string message = Marshal.PtrToStringUTF8(description);
                    MagickRelinquishMemory(description);
                    throw new MagickException(message);
                }

                // Moves the wand back to its first image, so a file with several images yields its
                // first one.
                MagickResetIterator(wand);
                return ReferenceImage(GetImageFromMagickWand(wand));
            }
            finally
            {
                // Runs both on success and on the throw, releasing the wand but not the referenced
                // image.
                DestroyMagickWand(wand);
            }
        }

        /// <summary>
        /// Sets the image's channel mask and returns the one it had.
        /// </summary>
        public static MagickCore.ChannelType SetImageChannelMask(IntPtr image, MagickCore.ChannelType mask)
        {
            MagickCore.ChannelType previous = GetChannelMask(image);
            SetPixelChannelMask(image, mask);
            return previous;
        }

        public static void SetPixelChannelMask(IntPtr image, MagickCore.ChannelType mask)
        {
            // Only masks other than All are stored, so setting All removes the entry: setting Red
            // and then All leaves no entry, and GetChannelMask reports All.
            if (mask == MagickCore.ChannelType.All)
                ChannelMasks.TryRemove(image, out _);
            else
                ChannelMasks[image] = mask;
        }

        /// <summary>
        /// Separates the channels of the image's channel mask into a native image list.
        /// </summary>
        public static IntPtr SeparateImages(IntPtr image, IntPtr exceptionInfo)
        {
            return SeparateImages(image, GetChannelMask(image), exceptionInfo);
        }

        private static MagickCore.ChannelType GetChannelMask(IntPtr image)
        {
            return ChannelMasks.TryGetValue(image, out MagickCore.ChannelType mask) ? mask : MagickCore.ChannelType.All;
        }

        /// <summary>
        /// An error throws a MagickException with the native reason, a warning throws unless quiet.
        /// </summary>
        public static void ThrowException(IntPtr exceptionInfo, bool quiet)
        {
            // ExceptionInfo: int severity, int error_number, char* reason, char* description.
            int severity = Marshal.ReadInt32(exceptionInfo);
            if (severity >= ErrorException || (severity >= WarningException && !quiet))
            {
                // The two leading 4-byte ints fill the first 8 bytes, so the reason pointer sits
                // at offset 8 and the description pointer at 16.
                string reason = Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(exceptionInfo, 8));
                string description = Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(exceptionInfo, 16));
                // A null description leaves the reason on its own; otherwise the two are joined
                // with one space.
                throw new MagickException(description == null ? reason : reason + " " + description);
            }
        }
    }
}
