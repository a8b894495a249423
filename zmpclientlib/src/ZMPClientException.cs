using System;

namespace zmpclientlib
{
    /// <summary>
    /// ZMP client exception
    /// </summary>
    public class ZMPClientException : Exception
    {
        /// <summary>
        /// The message text is passed through unchanged; connect() prefixes it with a short cause.
        /// </summary>
        public ZMPClientException(string message)
            : base(message)
        {

        }
    }
}
