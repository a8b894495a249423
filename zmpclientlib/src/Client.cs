/*
 * Public command API on top of the queued communications of ClientThread. Each method builds a
 * tab-separated command line and queues it. Methods that expect data pair the fitting Callbacks
 * parser with the caller's CommandCallback, which then runs on the communications thread with the
 * parsed result. Commands without a callback are still numbered and matched, but their responses
 * are discarded. Commands queued before connect wait in the queue until the communications thread
 * starts.
 */
using System;

namespace zmpclientlib
{
    public class Client : ClientThread
    {
        // Callbacks
        Callbacks callbacks;

        public Client()
        {
            // Internal callbacks
            callbacks = new Callbacks();
        }

        /// <summary>
        /// Wraps the line in a Command, which takes the next sequence number used to match the
        /// response.
        /// </summary>
        private void sendCommand(string cmdline, InternalCallback internalCallback, CommandCallback commandCallback)
        {
            Command command = new Command(cmdline, internalCallback, commandCallback);
            sendCommand(command);
        }

        private void sendCommand(string cmdline)
        {
            sendCommand(cmdline, null, null);
        }

        /// <summary>
        /// The callback receives a Song[] of the current playlist.
        /// </summary>
        public void playlist(CommandCallback callback)
        {
            sendCommand("playlist", callbacks.SongListCallback, callback);
        }

        public void plsver(CommandCallback callback)
        {
            sendCommand("plsver", callbacks.VersionInfoCallback, callback);
        }

        public void clear()
        {
            sendCommand("clear");
        }

        public void add(int songId)
        {
            sendCommand("add\t" + Convert.ToString(songId));
        }

        /// <summary>
        /// Artist and album go into the line as given, so a tab inside them would split into extra
        /// columns.
        /// </summary>
        public void add_album(string artist, string album)
        {
            sendCommand("add_album" + "\t" + artist + "\t" + album);
        }

        public void add_artist(string artist)
        {
            sendCommand("add_artist" + "\t" + artist);
        }

        public void remove(int id)
        {
            sendCommand("remove" + "\t" + Convert.ToString(id));
        }

        public void swap(int id1, int id2)
        {
            sendCommand("swap" + "\t" + Convert.ToString(id1) + "\t" + Convert.ToString(id2));
        }

        /// <summary>
        /// The callback receives a Song, or null when the server answers with empty text or ERR.
        /// </summary>
        public void plsinfo(int id, CommandCallback callback)
        {
            sendCommand("plsinfo" + "\t" + Convert.ToString(id), callbacks.SongCallback, callback);
        }

        /// <summary>
        /// The callback receives a string[] split on tabs.
        /// </summary>
        public void artists(CommandCallback callback)
        {
            sendCommand("artists", callbacks.StringListCallback, callback);
        }

        public void albums(string artist, CommandCallback callback)
        {
            sendCommand("albums" + "\t" + artist, callbacks.StringListCallback, callback);
        }

        public void songs(string artist, string album, CommandCallback callback)
        {
            sendCommand("songs" + "\t" + artist + "\t" + album, callbacks.SongListCallback, callback);
        }

        public void play()
        {
            sendCommand("play");
        }

        public void play(int id)
        {
            sendCommand("play" + "\t" + Convert.ToString(id));
        }

        public void pause()
        {
            sendCommand("pause");
        }

        public void stop()
        {
            sendCommand("stop");
        }

        public void prev()
        {
            sendCommand("prev");
        }

        public void next()
        {
            sendCommand("next");
        }

        public void random(bool onoff)
        {
            sendCommand("random" + "\t" + ((onoff) ? "on" : "off"));
        }
        
        public void repeat(bool onoff)
        {
            sendCommand("repeat" + "\t" + ((onoff) ? "on" : "off"));
        }

        public void ping()
        {
            sendCommand("ping");
        }

        public void close()
        {
            sendCommand("close");
        }

        public void shutdown()
        {
            sendCommand("shutdown");
        }

        /// <summary>
        /// Parsed like plsver, so the callback gets a VersionInfo that is filled only by a single
        /// key=value reply.
        /// </summary>
        public void stats(CommandCallback callback)
        {
            sendCommand("stats", callbacks.VersionInfoCallback, callback);
        }

        public void status(CommandCallback callback)
        {
            // The callback receives a StatusInfo for key lookups.
            sendCommand("status", callbacks.StatusInfoCallback, callback);
        }

        /// <summary>
        /// Sizes are sent as decimal text; the callback receives an Image, or null when the bytes
        /// don't decode.
        /// </summary>
        public void albumart(int width, int height, CommandCallback callback)
        {
            sendCommand("albumart" + "\t" + Convert.ToString(width) + "\t" + Convert.ToString(height), callbacks.ImageCallback, callback);
        }
    }

    public delegate void CommandCallback(object result);

    internal delegate object InternalCallback(byte[] bytes);
}
