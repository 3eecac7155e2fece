/*
 * Declares a 24-byte sequential value type marked as a native C++ class and flagged with
 * UnsafeValueType.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace MagickCore
{
  /// <summary />
  [UnsafeValueType]
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct _ColorPacket
  {
    /// <summary>
    /// Sets 8-byte alignment; Size pads 16 more bytes.
    /// </summary>
    private Int64 alignment;
  }
}
