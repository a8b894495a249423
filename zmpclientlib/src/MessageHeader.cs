/*
 * Formats and parses the seven-character header of each message: two hex digits of message id
 * followed by five hex digits of payload length, as text in Settings.encoding.
 */
using System;
using System.Text;
using System.Globalization;

namespace zmpclientlib
{
    internal sealed class MessageHeader
    {
        public const int HEADERLENGTH = 7;
        private const string ADDITIONAL_CHARACTER = "0";
        private int id;
        private int dataLength;

        /// <summary>
        /// Reads the id from the first two bytes and the length from the next five.
        /// </summary>
        public MessageHeader(byte[] headerBytes)
        {
            id = getIntValue(headerBytes, 0, 2);
            dataLength = getIntValue(headerBytes, 2, 5);
        }

        public MessageHeader(int id, int dataLength)
        {
            this.id = id;
            this.dataLength = dataLength;
        }

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public int DataLength
        {
            set { dataLength = value; }
            get { return dataLength; }
        }

        public override string ToString()
        {
            // Pads with leading zeros; id 10 and length 300 give "0A" and "0012C", so the header
            // is "0A0012C".
            string str1 = Id.ToString("X");
            while (2 - str1.Length > 0)
            {
                str1 = ADDITIONAL_CHARACTER + str1;
            }
            string str2 = DataLength.ToString("X");
            while (5 - str2.Length > 0)
            {
                str2 = ADDITIONAL_CHARACTER + str2;
            }
            return str1 + str2;
        }

        public byte[] ToBytes()
        {
            return Settings.encoding.GetBytes(ToString());
        }

        /// <summary>
        /// Text that isn't valid hex yields 0, so an unreadable header reads as id 0 with no data.
        /// </summary>
        private static int getIntValue(byte[] bytes, int index, int count)
        {
            int value = 0;
            try
            {
                string str = Settings.encoding.GetString(bytes, index, count);
                value = int.Parse(str, NumberStyles.HexNumber);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }
}
