namespace MagickCore
{
  /// <summary>
  /// The native ChannelType, at its native values.
  /// </summary>
  internal enum ChannelType
  {
    Undefined = 0,
    Red = 0x0001,
    Green = 0x0002,
    Blue = 0x0004,
    Alpha = 0x0008,
    Black = 0x0020,
    All = 0x7ffffff,
  }
}
