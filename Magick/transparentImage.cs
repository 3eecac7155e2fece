using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Magick
{
  /// <summary />
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  internal struct transparentImage
  {
    /// <summary>
    /// The Color comes first, so a pointer to this struct is read as a pointer to its Color.
    /// </summary>
    private Color color;
  }
}
