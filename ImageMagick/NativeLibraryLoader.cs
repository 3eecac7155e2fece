/*
 * Empty Load method whose calls remain only where ONLY_HERE_FOR_ANYCPU is defined.
 */
using System.Diagnostics;

namespace ImageMagick
{
    internal static class NativeLibraryLoader
    {
        [Conditional("ONLY_HERE_FOR_ANYCPU")]
        public static void Load()
        {
        }
    }
}
