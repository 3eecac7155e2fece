/*
 * Declares a 24-byte sequential value type marked as a native C++ class, with no readable fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct ColorHSL
  {
    /// <summary>
    /// Sets 8-byte alignment, and Size supplies the remaining 16 bytes.
    /// </summary>
    private Int64 alignment;
  }
}
