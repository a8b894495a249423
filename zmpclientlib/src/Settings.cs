/*
 * One text encoding, the platform default, for headers, command lines and every response payload.
 */
using System.Text;

namespace zmpclientlib
{
    internal static class Settings
    {
        public static Encoding encoding = Encoding.Default;
    }
}
