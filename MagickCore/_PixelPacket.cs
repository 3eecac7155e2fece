/*
 * Declares an 8-byte sequential value type marked as a native C++ class, with no readable fields.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace MagickCore
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct _PixelPacket
  {
    /// <summary>
    /// A 2-byte short gives only 2-byte alignment; Size pads 6 bytes.
    /// </summary>
    private short alignment;
  }
}
