/*
 * Reserves the 24 bytes of a native color, which AssignColor copies as one value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct Color
  {
    private Int64 alignment;
  }
}
