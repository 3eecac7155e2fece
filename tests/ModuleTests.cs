/*
 * Exercises Marshaller and Module1 directly through unmanaged pointers: null and empty inputs,
 * trailing bytes that fill no whole value, an unknown storage type, byte clamping, nested lock
 * scopes and the life of an error-message handle.
 */
using System;
using System.Runtime.InteropServices;
using ImageMagick;
using ImageMagick.Wrapper;
using Xunit;

namespace tests
{
    public sealed unsafe class ModuleTests
    {
        [Fact]
        public void Marshaller_Rules()
        {
            var blob = default(Magick.Blob);
            // A null blob pointer and a default blob, whose data pointer is zero, both marshal to
            // null.
            Assert.True(Marshaller.Marshal((Magick.Blob*)null) == null);
            Assert.True(Marshaller.Marshal(&blob) == null);
            Assert.True(Marshaller.Marshal((double[])null) == null);
            Assert.True(Marshaller.Marshal(new double[0]) == null);
            Assert.True(Marshaller.Marshal((byte[])null) == null);
            Assert.True(Marshaller.Marshal(new byte[0]) == null);

            // Trailing bytes that fill no whole value are dropped, not read past the array.
            byte[] bytes = new byte[20];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)(i * 7 + 1);
            // The 20 bytes hold two whole doubles and the last 4 bytes are dropped, so doubles[1]
            // comes from bytes 8 to 15.
            var doubles = (double*)Marshaller.Marshal(bytes, StorageType.DoublePixel);
            Assert.Equal(BitConverter.ToDouble(bytes, 8), doubles[1]);
            // Seven bytes hold three shorts, so shorts[2] comes from bytes 4 and 5 and the seventh
            // byte is dropped.
            var shorts = (short*)Marshaller.Marshal(bytes[..7], StorageType.ShortPixel);
            Assert.Equal(BitConverter.ToInt16(bytes, 4), shorts[2]);

            // default(StorageType) is 0, which names no member of the enum.
            Assert.Throws<NotImplementedException>(() => Marshaller.Marshal(bytes, default(StorageType)));
            Assert.Throws<ArgumentException>(() => Marshaller.Marshal(new byte[0], StorageType.CharPixel));
            Assert.Throws<ArgumentNullException>(() => Marshaller.Marshal(null, StorageType.CharPixel));
        }

        [Fact]
        public void Module1_Rules()
        {
            // Values round half up and clamp to 0..255: 127.5 gives 128, 127.4 gives 127, and 300
            // gives 255.
            Assert.Equal(128, Module1.ToByteClamped(127.5f));
            Assert.Equal(127, Module1.ToByteClamped(127.4f));
            Assert.Equal(255, Module1.ToByteClamped(254.6f));
            Assert.Equal(0, Module1.ToByteClamped(-3f));
            Assert.Equal(255, Module1.ToByteClamped(300f));

            // With nested scopes, the lock object stays until the outermost ExitLockScope.
            Module1.EnterLockScope();
            Module1.EnterLockScope();
            Module1.ExitLockScope();
            Assert.True(Module1.HasLockObject());
            Module1.ExitLockScope();
            Assert.False(Module1.HasLockObject());

            IntPtr slot = Marshal.AllocHGlobal(sizeof(GCHandleSlot));
            Module1.AllocErrorHandle((GCHandleSlot*)slot);
            Module1.SetErrorMessage((GCHandleSlot*)slot, "stage one");
            Assert.Equal("stage one", Module1.GetErrorMessage((GCHandleSlot*)slot));
            Module1.FreeErrorHandle((GCHandleSlot*)slot);
            // Once the handle is freed it can no longer be read, so the call throws.
            Assert.Throws<InvalidOperationException>(() => Module1.GetErrorMessage((GCHandleSlot*)slot));
            Marshal.FreeHGlobal(slot);
        }
    }
}
