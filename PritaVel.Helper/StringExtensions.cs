using System;

namespace PritaVel.Helper
{
    /// <summary>
    /// String helpers used when reading device descriptions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Finds start at or after fromIndex, then end after it, and gives the text between.
        /// </summary>
        /// <returns>false when start or end is missing.</returns>
        public static bool ExtractDelimitedString(this string text, string start, string end, int fromIndex, out string value)
        {
            value = null;
            var startIndex = text.IndexOf(start, fromIndex, StringComparison.Ordinal);
            if (startIndex < 0)
            {
                return false;
            }

            startIndex += start.Length;
            var endIndex = text.IndexOf(end, startIndex, StringComparison.Ordinal);
            if (endIndex < 0)
            {
                return false;
            }

            value = text.Substring(startIndex, endIndex - startIndex);
            return true;
        }

        public static bool ContainsIgnoreCase(this string text, string value)
        {
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
