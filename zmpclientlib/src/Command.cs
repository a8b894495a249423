/*
 * Pairs a command line with its sequence number and with the callbacks that run when the response
 * carrying that number arrives.
 */
namespace zmpclientlib
{
    internal sealed class Command
    {
        // counter
        private static int counter;
        // header members
        public int num;
        public string cmdline;
        // response handling
        public InternalCallback internalCallback;
        public CommandCallback callback;

        public Command(string cmdline, InternalCallback internalCallback, CommandCallback callback)
        {
            // set header
            counter++;
            // Numbers run 1 to 255, then wrap to 0, so they fit the two hex digits of the header
            // id.
            if (counter > 255)
            {
                counter = 0;
            }
            num = counter;
            // set command line
            this.cmdline = cmdline;
            // internal callback
            this.internalCallback = internalCallback;
            // application callback
            this.callback = callback;
        }
    }
}
