/*
 * Sets the culture used to look up strings in the project's Resources, from either a CultureInfo
 * or a culture name.
 */
using System.Globalization;

namespace PritaVel.Helper
{
    using Properties;

    public class Main
    {
        public static void SetResourcesCultureInfo(CultureInfo resourceCulture)
        {
            Resources.Culture = resourceCulture;
        }

        public static void SetResourcesCultureInfo(string name)
        {
            // An unknown culture name makes the CultureInfo constructor throw before
            // Resources.Culture changes.
            Resources.Culture = new CultureInfo(name);
        }
    }
}
