using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace zmpclientlib
{
    /// <summary>
    /// ZMP client which handles all communications within its own thread
    /// </summary>
    public class ClientThread
    {
        // network connection
        private string hostname;
        /// <summary>
        /// Parsed as a numeric IP address in connect(); host names are not resolved.
        /// </summary>
        private int port;
        // network buffer length
        private int bufferLen;
        // network timeout in ms
        private int timeout;
        // network connection
        private Socket clientSocket;
        private NetworkStream networkStream;
        // connection states
        private bool connecting, connected, running, stopRequested;
        // commands
        private List<Command> requests;
        /// <summary>
        /// Commands that were sent and are waiting for a reply with the matching number.
        /// </summary>
        private List<Command> responses;

        /// <summary>
        /// ZMP server hostname
        /// </summary>
        public string Hostname
        {
            set { hostname = value; }
            get { return hostname; }
        }

        /// <summary>
        /// ZMP server port
        /// </summary>
        public int Port
        {
            set { port = value; }
            get { return port; }
        }

        /// <summary>
        /// Timeout
        /// </summary>
        public int Timeout
        {
            set { timeout = value; }
            get { return timeout; }
        }

        public ClientThread()
        {
            bufferLen = 8192;
            timeout = 60000; // ms
            connecting = false;
            connected = false;
            running = false;
            stopRequested = false;
            requests = new List<Command>();
            responses = new List<Command>();
        }

        public ClientThread(string hostname, int port)
            : this()
        {
            this.hostname = hostname;
            this.port = port;
        }

        /// <summary>
        /// Connect to server
        /// </summary>
        public void connect()
        {
            // A second call while connected or connecting does nothing, so only one thread is
            // started.
            if (!connected && !connecting)
            {
                try
                {
                    // set connecting state
                    connecting = true;
                    // open connection
                    IPAddress ip = IPAddress.Parse(Hostname);
                    IPEndPoint ipEndPoint = new IPEndPoint(ip, Port);
                    // IPv4 only, matching InterNetwork; an IPv6 address fails at Connect.
                    clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                    clientSocket.Connect(ipEndPoint);
                    networkStream = new NetworkStream(clientSocket);
                    // update connection state flag
                    connected = true;
                    // a stop request of an earlier connection must not end this one
                    stopRequested = false;
                    // start communication thread
                    start();
                }
                catch (ArgumentNullException e)
                {
                    // Every failure is wrapped in ZMPClientException so callers only need to catch
                    // one type.
                    if (string.IsNullOrEmpty(Hostname))
                        throw new ZMPClientException("Hostname is null. " + e.Message);
                    else
                        throw new ZMPClientException("Can't connect. Network error. " + e.Message);
                }
                catch (FormatException e)
                {
                    throw new ZMPClientException("Invalid hostname format. " + e.Message);
                }
                catch (ArgumentOutOfRangeException e)
                {
                    throw new ZMPClientException("Port number is out of range. " + e.Message);
                }
                catch (SocketException e)
                {
                    throw new ZMPClientException("" + e.Message);
                }
                catch (Exception e)
                {
                    throw new ZMPClientException("" + e.Message);
                }
                finally
                {
                    // reset connecting state
                    connecting = false;
                    // a failed attempt closes its socket
                    if (!connected && clientSocket != null) clientSocket.Close();
                }
            }
        }

        /// <summary>
        /// Verify connection state
        /// </summary>
        public bool isConnected()
        {
            return connected;
        }

        /// <summary>
        /// Disconnect from server
        /// </summary>
        public void disconnect()
        {
            if (isConnected())
            {
                stopRequest();
            }
        }

        /// <summary>
        /// Start communications thread
        /// </summary>
        private void start()
        {
            // Guard against starting a second thread while the first is still running.
            if (isConnected() && (!isRunning()))
            {
                ThreadStart threadDelegate = new ThreadStart(run);
                Thread t = new Thread(threadDelegate);
                t.Start();
            }
        }

        /// <summary>
        /// Verify running state of the communications thread
        /// </summary>
        /// <returns>true, if the communications thread is running</returns>
        public bool isRunning()
        {
            return running;
        }

        /// <summary>
        /// Send command
        /// </summary>
        /// <param name="command"></param>
        internal void sendCommand(Command command)
        {
            // Only queues the command; it is written by the communications thread on its next
            // pass, within about 200 ms.
            // the communications thread takes from the same list
            lock (requests) requests.Add(command);
        }

        /// <summary>
        /// Request the communications thread to stop
        /// </summary>
        public void stopRequest()
        {
            // Only sets a flag; the socket closes when run() next checks the loop condition.
            stopRequested = true;
        }

        /// <summary>
        /// Communications thread
        /// </summary>
        private void run()
        {
            if (!isConnected())
            {
                return;
            }
            // set running state
            running = true;

            // try catch block
            try
            {
                // message definitions
                byte[] headerBytes = new byte[MessageHeader.HEADERLENGTH];
                // These counters persist across reads, so a message split over several network
                // reads is reassembled.
                int numHeaderBytes = 0, numDataBytes = 0, dataLength = 0;
                byte[] dataBytes = null;
                // loop definitions
                long millis0 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                long millis1 = millis0;
                int dataReceived = 0;
                // The loop ends on a stop request or when the idle gap exceeds Timeout ms.
                while (!(stopRequested || ((millis1 - millis0) > Timeout)))
                {
                    // set multi-usage flags
                    bool responseReceived = false;
                    // handle requests, while no other thread adds to them
                    lock (requests) while (requests.Count > 0)
                    {
                        // get the command
                        Command command = requests[0];
                        // get the bytes of the command line
                        byte[] cmdlineBytes = Settings.encoding.GetBytes(command.cmdline);
                        // create a request message
                        MessageHeader req_messageHeader = new MessageHeader(command.num, cmdlineBytes.Length);
                        Message req_message = new Message(req_messageHeader, cmdlineBytes);
                        // output request
                        Log.append("[o>" + command.num + ". " + command.cmdline);
                        // send header
                        networkStream.Write(req_message.MessageHeader.ToBytes(), 0, MessageHeader.HEADERLENGTH);
                        // send command line
                        networkStream.Write(req_message.Data, 0, req_message.MessageHeader.DataLength);
                        // remove command from requests and add to responses
                        requests.Remove(command);
                        // Moved to responses only after the write, so a reply cannot arrive before
                        // its command is registered.
                        responses.Add(command);
                        Log.appendln("<o]");
                        // delay timeout
                        millis0 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        // reset flags to restart request processing immediately
                        responseReceived = true;
                    }
                    // handle responses
                    while (networkStream.DataAvailable)
                    {
                        // receive data
                        byte[] buffer = new byte[bufferLen];
                        dataReceived = networkStream.Read(buffer, 0, buffer.Length);
                        // process data
                        Message rsp_message = null;
                        for (int i = 0; i < dataReceived; i++)
                        {
                            // get byte
                            byte b = buffer[i];
                            // handle header
                            if (numHeaderBytes < MessageHeader.HEADERLENGTH)
                            {
                                headerBytes[numHeaderBytes] = b;
                                numHeaderBytes++;
                                if (numHeaderBytes == MessageHeader.HEADERLENGTH)
                                {
                                    MessageHeader rsp_messageHeader = new MessageHeader(headerBytes);
                                    dataLength = rsp_messageHeader.DataLength;
                                    // A zero-length reply completes at once with an empty payload,
                                    // since no data byte will come.
                                    if (dataLength > 0)
                                    {
                                        // there is data
                                        dataBytes = new byte[dataLength];
                                    }
                                    else
                                    {
                                        // no data to be read, finish message
                                        rsp_message = new Message(rsp_messageHeader, new byte[0]);
                                        // reset for next message
                                        numHeaderBytes = 0;
                                        numDataBytes = 0;
                                        dataLength = 0;
                                        dataBytes = null;
                                    }
                                }
                            }
                            // handle data
                            else if (numDataBytes < dataLength)
                            {
                                dataBytes[numDataBytes] = b;
                                numDataBytes++;
                                // The message completes on its last byte; the state resets so the
                                // next byte starts a new header.
                                if (numDataBytes == dataLength)
                                {
                                    // recreate header just to be safe
                                    MessageHeader rsp_messageHeader = new MessageHeader(headerBytes);
                                    // create message
                                    rsp_message = new Message(rsp_messageHeader, dataBytes);
                                    // reset for next message
                                    numHeaderBytes = 0;
                                    numDataBytes = 0;
                                    dataLength = 0;
                                    dataBytes = null;
                                }
                            }
                            // handle response
                            if (rsp_message != null)
                            {
                                int j = 0;
                                // j advances only on a mismatch, because Remove shifts the next
                                // entry into slot j; every pending command with this number is
                                // answered.
                                while (j < responses.Count)
                                {
                                    Command command = responses[j];
                                    if (command.num == rsp_message.MessageHeader.Id)
                                    {
                                        // output response
                                        Log.append("[i>" + command.num + ". " + command.cmdline);
                                        if (command.callback != null)
                                        {
                                            Log.append(" * ");
                                            // Runs on the communications thread; an exception in a
                                            // decoder or callback ends the loop and closes the
                                            // connection.
                                            command.callback(command.internalCallback(rsp_message.Data));
                                        }
                                        // remove command from responses
                                        responses.Remove(command);
                                        Log.appendln("<i]");
                                    }
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }
                        }
                        // delay timeout
                        millis0 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                        // reset flags to restart request processing immediately
                        responseReceived = true;
                    }
                    // sleep until any data comes in
                    // set new loop time
                    millis1 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                    if (!responseReceived)
                    {
                        // Polls every 200 ms when idle instead of blocking in Read.
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // clean-up
                try
                {
                    // Any exception ends up here, and then the connection state is cleared so
                    // connect() can be called again.
                    networkStream.Close();
                    clientSocket.Close();
                }
                catch (Exception)
                {
                }
            }
            // disconnected
            connected = false;
            // stop
            running = false;
        }
    }
}
