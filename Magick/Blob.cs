using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct Blob
  {
    /// <summary>
    /// The 24 bytes hold the data pointer at offset 0, the length at 8 and the Allocator at 16,
    /// which Module1's Length, GetData and UpdateData read and write; this Int64 only sets 8-byte
    /// alignment.
    /// </summary>
    private Int64 alignment;

    /// <summary>
    /// How the blob releases the data that it has taken over.
    /// </summary>
    internal enum Allocator
    {
      NewAllocator,
    }
  }
}
