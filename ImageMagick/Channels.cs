using System;

namespace ImageMagick
{
    /// <summary>
    /// The channels of an image that a caller separates, at the native channel values.
    /// </summary>
    [Flags]
    public enum Channels
    {
        Red = MagickCore.ChannelType.Red,
        Green = MagickCore.ChannelType.Green,
        Blue = MagickCore.ChannelType.Blue,
        Alpha = MagickCore.ChannelType.Alpha,
        Black = MagickCore.ChannelType.Black,
        All = MagickCore.ChannelType.All,
    }

    internal static class ChannelsExtensions
    {
        /// <summary>
        /// Channels uses the native values, so each channel maps onto the same bit of ChannelType.
        /// </summary>
        internal static MagickCore.ChannelType ToChannelType(this Channels channels)
        {
            return (MagickCore.ChannelType)channels;
        }
    }
}
