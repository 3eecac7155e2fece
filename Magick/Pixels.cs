using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 56)]
  internal struct Pixels
  {
    /// <summary>
    /// Size fixes the struct at the 56 bytes that DisposePixels frees; the Int64 only sets its alignment.
    /// </summary>
    private Int64 alignment;
  }
}
