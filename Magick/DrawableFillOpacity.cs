/*
 * Declares a 16-byte sequential value type marked as a native C++ class, with no fields exposed to
 * managed code.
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
  [StructLayout(LayoutKind.Sequential, Size = 16)]
  internal struct DrawableFillOpacity
  {
    /// <summary>
    /// Gives 8-byte alignment; Size adds the second 8 bytes.
    /// </summary>
    private Int64 alignment;
  }
}
