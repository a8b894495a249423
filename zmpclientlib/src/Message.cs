/*
 * Holds one framed message, a header with id and payload length plus the payload bytes, used both
 * for sent requests and received responses.
 */
namespace zmpclientlib
{
    internal sealed class Message
    {
        #region " Private Members "

        private MessageHeader messageHeader;
        /// <summary>
        /// The sender writes MessageHeader.DataLength bytes of this array.
        /// </summary>
        private byte[] data;

        #endregion

        #region " Constructors "

        public Message(MessageHeader messageHeader, byte[] data)
        {
            this.messageHeader = messageHeader;
            this.data = data;
        }

        #endregion

        #region " Properties "

        public MessageHeader MessageHeader
        {
            set { messageHeader = value; }
            get { return messageHeader; }
        }

        public byte[] Data
        {
            set { data = value; }
            get { return data; }
        }

        #endregion

    }
}
