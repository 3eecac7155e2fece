/*
 * Tests Magick.NET's Separate and a NativeMethods helper that turns a native ExceptionInfo into a
 * MagickException. The Separate test splits a single-colour image into channel images and reads
 * them back as PPM files. The exception test uses MagickCore's own ThrowMagickException to record
 * a warning or an error in an ExceptionInfo, then checks whether ThrowException throws it for each
 * value of its quiet flag.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ImageMagick;
using Xunit;

namespace tests
{
    public sealed class SeparateTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("separate").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        // Raises a native exception of the severity into the ExceptionInfo, as the native library does.
        [DllImport("libMagickCore-6.Q16.so.6")]
        private static extern bool ThrowMagickException(IntPtr exceptionInfo, string module, string function, nuint line, int severity, string tag, string format);

        [Fact]
        public void Separate_GivesOneGrayImagePerChannel_AndLeavesTheSource()
        {
            // Every pixel is (200, 100, 50), so any pixel shows the channel values.
            string input = Ppm.Write(Path.Combine(_dir, "in.ppm"), 2, 2, (x, y) => (200, 100, 50));
            var image = new MagickImage(input);

            // Asking for red and blue gives two gray images in that order; each repeats one
            // channel's value in all three components.
            MagickImageCollection channels = image.Separate(Channels.Red | Channels.Blue);

            Assert.Equal(2, channels.Count);
            int index = 0;
            foreach (MagickImage channel in channels)
                channel.Write(Path.Combine(_dir, $"channel{index++}.ppm"));
            Assert.Equal((200, 200, 200), Ppm.Read(Path.Combine(_dir, "channel0.ppm"))[1, 1]);
            Assert.Equal((50, 50, 50), Ppm.Read(Path.Combine(_dir, "channel1.ppm"))[1, 1]);

            // Writing the source after the split shows that its colours are unchanged.
            image.Write(Path.Combine(_dir, "source.ppm"));
            Assert.Equal((200, 100, 50), Ppm.Read(Path.Combine(_dir, "source.ppm"))[1, 1]);
        }

        [Fact]
        public void ThrowException_ThrowsErrors_AndWarningsUnlessQuiet()
        {
            // With nothing recorded, ThrowException returns without throwing.
            IntPtr none = NativeMethods.AcquireExceptionInfo();
            NativeMethods.ThrowException(none, false);

            IntPtr warning = NativeMethods.AcquireExceptionInfo();
            ThrowMagickException(warning, "test", "test", 1, 300, "a warning", "in the test");
            // When quiet is true, a warning is ignored; when it is false, the same warning throws.
            NativeMethods.ThrowException(warning, true);
            Assert.Throws<MagickException>(() => NativeMethods.ThrowException(warning, false));

            IntPtr error = NativeMethods.AcquireExceptionInfo();
            ThrowMagickException(error, "test", "test", 1, 410, "an error", "in the test");
            // An error throws even when quiet is true, and its message begins with the tag
            // followed by the text.
            var exception = Assert.Throws<MagickException>(() => NativeMethods.ThrowException(error, true));
            Assert.StartsWith("an error in the test", exception.Message);

            // Each ExceptionInfo acquired above is released through DestroyExceptionInfo.
            foreach (IntPtr exceptionInfo in new[] { none, warning, error })
                NativeMethods.DestroyExceptionInfo(exceptionInfo);
        }
    }
}
