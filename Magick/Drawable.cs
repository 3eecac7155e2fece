using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct Drawable
  {
    /// <summary>
    /// Size fixes the struct at the 8 bytes that DisposeDrawable frees; the Int64 only sets its alignment.
    /// </summary>
    private Int64 alignment;
  }
}
