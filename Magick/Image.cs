using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct Image
  {
    /// <summary>
    /// The 8 bytes hold the native image reference; this Int64 only sets 8-byte alignment and is never read.
    /// </summary>
    private Int64 alignment;
  }
}
