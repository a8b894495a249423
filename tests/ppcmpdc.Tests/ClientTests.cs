/*
 * Tests the client library at three levels. Whole jobs run against a real server process from
 * ServerProcess. The InternalCallback decoders are fed UTF-8 payloads through Decode. The wire
 * framing is checked against a bare TcpListener that stands in for the server. Server tests use
 * Ui.Until to poll for a state and Ui.Ask to block until a command's callback delivers its decoded
 * reply. In the framing test the test plays server itself: it reads each 7-byte request header,
 * made of a two-character id and five hex digits of body length, and answers with frames of the
 * same form.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using zmpclientlib;
using Xunit;

namespace ppcmpdc.Tests
{
    /// <summary>
    /// The client library's jobs, and the decoding and framing they rest on.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// One shared Callbacks instance whose decoders the tests call directly as InternalCallback
        /// delegates.
        /// </summary>
        private static readonly Callbacks callbacks = new Callbacks();

        /// <summary>
        /// Encodes the payload as UTF-8 bytes, the form a reply body has after leaving the socket,
        /// and returns whatever the decoder built from them.
        /// </summary>
        private static object Decode(InternalCallback callback, string payload)
        {
            return callback(Encoding.UTF8.GetBytes(payload));
        }

        [Fact]
        public void ConnectIsConnectedAndDisconnect()
        {
            using (ServerProcess server = new ServerProcess())
            {
                Client client = server.Connect();
                Assert.True(client.isConnected());
                // A stats reply decodes as a VersionInfo; a positive Value shows a real reply
                // arrived.
                Assert.True(Ui.Ask<VersionInfo>(client, client.stats).Value > 0);
                client.disconnect();
                // Disconnecting is not treated as immediate, so the test polls until the client
                // reports it is closed.
                Assert.True(Ui.Until(() => !client.isConnected()));
                // Reconnects the same client, which still holds its Hostname and Port.
                client.connect();
                Assert.Equal("stop", Ui.Ask<StatusInfo>(client, client.status).get("state"));
                // an idle connection closes after Timeout ms
                client.Timeout = 1000;
                // Until allows 5000 ms, several times the 1000 ms timeout.
                Assert.True(Ui.Until(() => !client.isConnected(), 5000));
            }
        }

        [Fact]
        public void PausePingAndShutdown()
        {
            using (ServerProcess server = new ServerProcess())
            {
                Client client = server.Connect();
                client.add(1);
                client.play();
                client.pause();
                Assert.Equal("pause", Ui.Ask<StatusInfo>(client, client.status).get("state"));
                // A second pause toggles back to play, which the status check below confirms.
                client.pause();
                client.ping();
                Assert.Equal("play", Ui.Ask<StatusInfo>(client, client.status).get("state"));
                // The server prints one line per request, so exactly one line starting with "ping"
                // means one ping reached it.
                Assert.True(server.Count("ping") == 1);
                client.shutdown();
                // Shutdown makes the server exit on its own, so Dispose then finds HasExited and
                // skips Kill.
                Assert.True(server.Process.WaitForExit(5000));
                client.disconnect();
            }
        }

        [Fact]
        public void Connect_ThrowsZMPClientExceptionForEachBadTarget()
        {
            Assert.StartsWith("Hostname is null.", Assert.Throws<ZMPClientException>(() => new ClientThread(null, 6600).connect()).Message);
            // A name rather than a numeric address fails the hostname format check.
            Assert.StartsWith("Invalid hostname format.", Assert.Throws<ZMPClientException>(() => new ClientThread("music.local", 6600).connect()).Message);
            // 70000 is above the TCP maximum of 65535.
            Assert.StartsWith("Port number is out of range.", Assert.Throws<ZMPClientException>(() => new ClientThread("127.0.0.1", 70000).connect()).Message);
            // FreePort hands back a port it has just released, so nothing listens there and the
            // connect is refused; the client must still report itself disconnected.
            ClientThread refused = new ClientThread("127.0.0.1", ServerProcess.FreePort());
            Assert.Throws<ZMPClientException>(() => refused.connect());
            Assert.False(refused.isConnected());
        }

        [Fact]
        public void SongList_KeepsPartlyParsedRowsAndDropsRowsWithoutAnId()
        {
            // Rows are tab-separated: id, artist, title, album, track, length. Row "2" has only
            // three fields, the row with id "x" has no numeric id, and row "3" has the length
            // "long".
            Song[] songs = (Song[])Decode(callbacks.SongListCallback, "1\tA\tT\tAl\t2\t100\n2\tB\tShort\nx\tC\tBad\n3\tD\tE\tF\t1\tlong\n");
            Assert.Equal(new[] { 1, 2, 3 }, Array.ConvertAll(songs, s => s.Id));
            // Track stays the string "2", while length is parsed to the int 100.
            Assert.Equal(new object[] { "A", "T", "Al", "2", 100 }, new object[] { songs[0].Artist, songs[0].Title, songs[0].Album, songs[0].Track, songs[0].Length });
            // Missing fields fall back to album "unknown" and length 0.
            Assert.Equal(new object[] { "Short", "unknown", 0 }, new object[] { songs[1].Title, songs[1].Album, songs[1].Length });
            Assert.Equal(0, songs[2].Length);
            // An empty reply gives an empty array, not null.
            Assert.Empty((Song[])Decode(callbacks.SongListCallback, ""));
        }

        [Fact]
        public void Song_IsNullForAnErrOrEmptyReply()
        {
            Assert.Null(Decode(callbacks.SongCallback, "ERR no such entry"));
            Assert.Null(Decode(callbacks.SongCallback, ""));
            Song song = (Song)Decode(callbacks.SongCallback, "7\tA\tT\tAl\t1\t60");
            Assert.Equal(new object[] { 7, "T", 60 }, new object[] { song.Id, song.Title, song.Length });
        }

        [Fact]
        public void VersionInfo_ReadsKeyEqualsValueElseDefaults()
        {
            VersionInfo version = (VersionInfo)Decode(callbacks.VersionInfoCallback, "plsver=12");
            Assert.Equal("plsver", version.Key);
            Assert.Equal(12, version.Value);
            // No '=', two '=', and empty input all give Key "" and Value 0.
            foreach (string other in new[] { "plsver 12", "a=b=1", "" })
            {
                version = (VersionInfo)Decode(callbacks.VersionInfoCallback, other);
                Assert.Equal("", version.Key);
                Assert.Equal(0, version.Value);
            }
        }

        [Fact]
        public void StatusInfo_ReadsKeyTabValueLinesOnly()
        {
            // "broken" has one field and "x\ty\tz" has three, so both are dropped; only lines with
            // exactly two fields are kept.
            StatusInfo status = (StatusInfo)Decode(callbacks.StatusInfoCallback, "state\tplay\nsong\t3\nbroken\nx\ty\tz\nRepeat\ton");
            Assert.Equal("play", status.get("state"));
            Assert.Equal("3", status.get("song"));
            // The line was sent as "Repeat" yet is found under "repeat".
            Assert.Equal("on", status.get("repeat"));
            Assert.Null(status.get("broken"));
            Assert.Null(status.get("x"));
        }

        [Fact]
        public void Image_IsNullForBytesThatAreNoImage()
        {
            Assert.Null(Decode(callbacks.ImageCallback, ""));
            Assert.Null(Decode(callbacks.ImageCallback, "not an image"));
            using (Bitmap bitmap = new Bitmap(5, 3))
            using (MemoryStream png = new MemoryStream())
            {
                bitmap.Save(png, ImageFormat.Png);
                // A real 5×3 PNG decodes to an Image of that size.
                Assert.Equal(new Size(5, 3), ((Image)callbacks.ImageCallback(png.ToArray())).Size);
            }
        }

        /// <summary>
        /// A reply split over several reads, and two replies in one read, each reach their
        /// command's callback.
        /// </summary>
        [Fact]
        public void Run_ReassemblesSplitRepliesAndSeparatesJoinedOnes()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Client client = new Client();
            client.Hostname = "127.0.0.1";
            client.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The connect completes against the listener's backlog; AcceptSocket below picks it up
            // after all three requests are queued.
            client.connect();
            object artists = null, plsver = null, status = null;
            CountdownEvent replies = new CountdownEvent(3);
            client.artists(r => { artists = r; replies.Signal(); });
            client.plsver(r => { plsver = r; replies.Signal(); });
            client.status(r => { status = r; replies.Signal(); });
            using (Socket server = listener.AcceptSocket())
            {
                string[] ids = new string[3];
                for (int i = 0; i < 3; i++)
                {
                    // The first two ASCII bytes are the request id; the next five are its hex body
                    // length.
                    byte[] header = receive(server, 7);
                    ids[i] = Encoding.ASCII.GetString(header, 0, 2);
                    // The body is read and discarded, because only the ids are needed to address
                    // the replies.
                    receive(server, int.Parse(Encoding.ASCII.GetString(header, 2, 5), System.Globalization.NumberStyles.HexNumber));
                }
                // The artists reply "A\tB\tC" (length 00005) is split inside the header and inside
                // the body; each 300 ms pause pushes the next piece into a separate read, so the
                // client must hold partial data.
                foreach (string part in new[] { ids[0] + "000", "05A\tB", "\tC" })
                {
                    server.Send(Encoding.ASCII.GetBytes(part));
                    Thread.Sleep(300);
                }
                // Two whole frames go in one send: "plsver=7" with length 8, and "state\tplay"
                // with length 0000A, which is 10.
                server.Send(Encoding.ASCII.GetBytes(ids[1] + "00008plsver=7" + ids[2] + "0000Astate\tplay"));
                Assert.True(replies.Wait(5000));
            }
            client.disconnect();
            listener.Stop();
            Assert.Equal(new[] { "A", "B", "C" }, (string[])artists);
            Assert.Equal(7, ((VersionInfo)plsver).Value);
            Assert.Equal("play", ((StatusInfo)status).get("state"));
        }

        /// <summary>
        /// Socket.Receive may return fewer bytes than asked for, so this loops until exactly count
        /// bytes are in the buffer.
        /// </summary>
        private static byte[] receive(Socket socket, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                read += socket.Receive(buffer, read, count - read, SocketFlags.None);
            }
            return buffer;
        }
    }
}
