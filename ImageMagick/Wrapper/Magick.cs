/*
 * Copies data between managed arrays and native memory for the image wrapper. The
 * managed-to-native overloads allocate a buffer with Module1.NativeAlloc, copy the array into it
 * and return the raw pointer, which the caller then has to release. The byte[]-to-Blob overload
 * hands its buffer to the blob instead. The native-to-managed overload reads a blob's length and
 * data pointer and copies the bytes into a new array. The pixel overload picks an element width
 * from the storage type and copies only whole elements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ImageMagick.Wrapper
{
  internal static class Marshaller
  {
    /// <summary>
    /// Returns null when the blob pointer is null or its length is 0, so callers must handle null
    /// rather than an empty array. Convert.ToInt32 throws OverflowException for a length above
    /// int.MaxValue.
    /// </summary>
    public static unsafe byte[] Marshal(Magick.Blob* value)
    {
      if (value != null)
      {
        ulong length = global::Module1.Length(value);
        if (length != 0)
        {
          byte[] bytes = new byte[System.Convert.ToInt32(length)];
          var ptr = new IntPtr(global::Module1.GetData(value));
          System.Runtime.InteropServices.Marshal.Copy(ptr, bytes, 0, System.Convert.ToInt32(length));

          return bytes;
        }
      }

      return null;
    }

    /// <summary>
    /// A null or empty array yields a null pointer and allocates nothing. Otherwise count * 8 bytes
    /// are allocated, and each double keeps its native bit layout.
    /// </summary>
    public static unsafe double* Marshal(double[] values)
    {
      if (values != null)
      {
        int count = values.Length;
        if (count != 0)
        {
          var handle = (double*)global::Module1.NativeAlloc((ulong)count * sizeof(double));

          var unManagedMemPoolPtr = new IntPtr(handle);
          System.Runtime.InteropServices.Marshal.Copy(values, 0, unManagedMemPoolPtr, values.Length);

          return handle;
        }
      }

      return null;
    }

    /// <summary>
    /// Throw.IfNullOrEmpty rejects null or empty input before dispatch, so the typed helpers below
    /// never see an empty array. A storage type with no case here throws NotImplementedException.
    /// </summary>
    public static unsafe void* Marshal(byte[] bytes, StorageType storageType)
    {
      Throw.IfNullOrEmpty("values", bytes);

      switch (storageType)
      {
        case StorageType.CharPixel:
          return Marshal(bytes);
        case StorageType.DoublePixel:
          return MarshalDoubles(bytes);
        case StorageType.FloatPixel:
          return MarshalFloats(bytes);
        case StorageType.IntegerPixel:
          return MarshalIntegers(bytes);
        case StorageType.LongPixel:
          return MarshalLongs(bytes);
        case StorageType.ShortPixel:
          return MarshalShorts(bytes);
        case StorageType.QuantumPixel:
          return MarshalQuantums(bytes);
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// A null or empty array leaves the blob unchanged. Otherwise the fresh native copy goes to the
    /// blob through UpdateData with NewAllocator, so the blob holds that buffer and the caller must
    /// not release it.
    /// </summary>
    public static unsafe void Marshal(byte[] bytes, Magick.Blob* value)
    {
      if (bytes != null)
      {
        int length = bytes.Length;
        if (length != 0)
        {
          var unManagedMemPool = (byte*)global::Module1.NativeAlloc((ulong)length);
          var unManagedMemPoolPtr = new IntPtr(unManagedMemPool);
          System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, bytes.Length);

          global::Module1.UpdateData(value, (void*)unManagedMemPool, (ulong)bytes.Length, Magick.Blob.Allocator.NewAllocator);
        }
      }
    }

    public static unsafe byte* Marshal(byte[] bytes)
    {
      if (bytes != null)
      {
        int length = bytes.Length;
        if (length != 0)
        {
          var handle = (byte*)global::Module1.NativeAlloc((ulong)length);

          var unManagedMemPoolPtr = new IntPtr(handle);
          System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, bytes.Length);

          return handle;
        }
      }

      return null;
    }

    /// <summary>
    /// The shift counts whole 8-byte doubles and drops any trailing bytes. For example, 20 bytes
    /// give count 2, so 16 bytes are allocated and copied.
    /// </summary>
    private static unsafe double* MarshalDoubles(byte[] bytes)
    {
      var count = (ulong)(bytes.Length >> 3);

      var handle = (double*)global::Module1.NativeAlloc(count * sizeof(double));

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, (int)(count * sizeof(double)));

      return handle;
    }

    /// <summary>
    /// Works the same way with 4-byte elements. For example, 10 bytes give count 2, and 8 bytes are
    /// copied.
    /// </summary>
    private static unsafe float* MarshalFloats(byte[] bytes)
    {
      var count = (ulong)(bytes.Length >> 2);
      var handle = (float*)global::Module1.NativeAlloc(count * sizeof(float));

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, (int)(count * sizeof(float)));

      return handle;
    }

    private static unsafe int* MarshalIntegers(byte[] bytes)
    {
      var count = (ulong)(bytes.Length >> 2);
      var handle = (int*)global::Module1.NativeAlloc(count * sizeof(uint));

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, (int)(count * sizeof(uint)));

      return handle;
    }

    /// <summary>
    /// Sizes elements as 4-byte int, the same as MarshalIntegers, so both produce an identical
    /// buffer for the same input.
    /// </summary>
    private static unsafe int* MarshalLongs(byte[] bytes)
    {
      ulong count = (ulong)(bytes.Length >> 2);
      var handle = (int*)global::Module1.NativeAlloc(count * sizeof(int));

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, (int)(count * sizeof(int)));

      return handle;
    }

    /// <summary>
    /// Copies every byte unchanged, with no rounding down to whole elements.
    /// </summary>
    private static unsafe byte* MarshalQuantums(byte[] bytes)
    {
      var handle = (byte*)global::Module1.NativeAlloc((ulong)bytes.Length);

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, bytes.Length);

      return handle;
    }

    /// <summary>
    /// Uses 2-byte elements. For example, 7 bytes give count 3, so 6 bytes are copied and the last
    /// byte is dropped.
    /// </summary>
    private static unsafe short* MarshalShorts(byte[] bytes)
    {
      var count = (ulong)(bytes.Length >> 1);
      var handle = (short*)global::Module1.NativeAlloc(count * sizeof(short));

      var unManagedMemPoolPtr = new IntPtr(handle);
      System.Runtime.InteropServices.Marshal.Copy(bytes, 0, unManagedMemPoolPtr, (int)(count * sizeof(short)));

      return handle;
    }
  }
}

namespace std
{
  /// <summary>
  /// The layout is fixed at 32 bytes even though only 8 bytes are declared, so native code can use
  /// the full size. ConstructInPlace initializes the proxy at an address the caller supplies.
  /// </summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 32)]
  [UnsafeValueType]
  internal struct ContainerProxy
  {
    private long _Storage;

    public static unsafe void ConstructInPlace(ContainerProxy* value)
    {
      global::Module1.ConstructContainer(value, true, 0ul);
    }
  }
}
