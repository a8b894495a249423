/*
 * Static logging calls made by the communications thread around each request and response.
 */
namespace zmpclientlib
{
    public static class Log
    {
        public static string text = "";

        public static void appendln(string str)
        {
        }

        public static void append(string str)
        {
        }
    }
}
