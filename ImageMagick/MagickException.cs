using System;

namespace ImageMagick
{
    /// <summary>
    /// Is thrown when the native image library reports an error, with the native reason as its message.
    /// </summary>
    public sealed class MagickException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MagickException"/> class.
        /// </summary>
        /// <param name="message">The native reason.</param>
        public MagickException(string message)
            : base(message)
        {
        }
    }
}
