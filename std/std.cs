using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Native mirrors of the C++ standard library types that Module1 passes by pointer or by value.
// Each Size carries the native layout; the one field only sets the alignment.
namespace std
{
  /// <summary>The allocator's storage; CopyValue reads its first 8 bytes as a pointer.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct AllocatorRef
  {
    private long alignment;
  }

  /// <summary>An empty allocator.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct AllocatorHandle
  {
    private byte alignment;
  }

  /// <summary>A vector of ChannelType: first, last and end-of-storage pointers.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 24)]
  [UnsafeValueType]
  internal struct ChannelVector
  {
    private long alignment;
  }

  /// <summary>An iterator over a ChannelVector; its first field is the element pointer.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct ChannelIterator
  {
    private long alignment;
  }

  /// <summary>A read-only ChannelIterator.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct ChannelIteratorView
  {
    private long alignment;
  }

  /// <summary>The element pointer of a ChannelIterator.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct ChannelPointerIterator
  {
    private long alignment;
  }

  /// <summary>A cursor whose first field is the element pointer, as ReadValue reads it.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct ValuePointer
  {
    private long alignment;
  }

  /// <summary>A cursor whose first field is the element pointer, as ReadPointer reads it.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct PointerCursor
  {
    private long alignment;
  }

  /// <summary>The empty base of a container.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct _Container_base0
  {
    private byte alignment;
  }

  /// <summary>An empty tag type.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct NilTag
  {
    private byte alignment;
  }

  /// <summary>An empty tag type.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct _Scalar_ptr_iterator_tag
  {
    private byte alignment;
  }

  /// <summary>An empty tag type.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 1)]
  internal struct GenericTag
  {
    private byte alignment;
  }

  /// <summary>Holds a Magick.Image pointer in its first field, as ReadImageHandle reads it.</summary>
  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  internal struct ImageHandleHolder
  {
    private long alignment;
  }
}
