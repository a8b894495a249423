/*
 * Holds the key and integer value of a key=value reply; an unparsed reply leaves the empty key and
 * 0.
 */
namespace zmpclientlib
{
    public class VersionInfo
    {
        private string key;
        private int value;

        public VersionInfo()
        {
            key = "";
            value = 0;
        }

        public string Key
        {
            set { key = value; }
            get { return key; }
        }

        public int Value
        {
            set { this.value = value; }
            get { return value; }
        }
    }
}
