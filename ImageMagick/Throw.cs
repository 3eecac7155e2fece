/*
 * Checks an argument array before use, throwing the exception type that matches how it fails.
 */
using System;

namespace ImageMagick
{
    internal static class Throw
    {
        /// <summary>
        /// Null throws ArgumentNullException, an empty array ArgumentException.
        /// </summary>
        public static void IfNullOrEmpty(string paramName, Array value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }

            // Runs only after the null check, so reading value.Length cannot throw here.
            if (value.Length == 0)
            {
                throw new ArgumentException("Value cannot be empty.", paramName);
            }
        }
    }
}
