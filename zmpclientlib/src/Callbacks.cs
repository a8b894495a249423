/*
 * Turns the payload bytes of a server response into the object handed to an application callback.
 * Each public InternalCallback field wraps one private parser. Client picks the field that fits a
 * command, and the communications thread calls it with the received data before passing the result
 * on. Every parser decodes text with Settings.encoding, where tabs separate columns and newlines
 * separate rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

namespace zmpclientlib
{
    internal sealed class Callbacks
    {
        
        public InternalCallback StringListCallback;
        public InternalCallback SongListCallback;
        public InternalCallback VersionInfoCallback;
        public InternalCallback StatusInfoCallback;
        public InternalCallback SongCallback;
        public InternalCallback ImageCallback;

        public Callbacks()
        {
            StringListCallback = new InternalCallback(processStringList);
            SongListCallback = new InternalCallback(processSongList);
            VersionInfoCallback = new InternalCallback(processVersionInfo);
            StatusInfoCallback = new InternalCallback(processStatusInfo);
            SongCallback = new InternalCallback(processSong);
            ImageCallback = new InternalCallback(processImage);
        }

        private object processStringList(byte[] bytes)
        {
            string str;
            str = Settings.encoding.GetString(bytes, 0, bytes.Length);
            return str.Split('\t');
        }

        /// <summary>
        /// Builds a Song[] from newline rows of id, artist, title, album, track and length. A row
        /// that stops parsing keeps what was already set: "7\tA\tB" yields Id 7, Artist A, Title B,
        /// the rest unknown and Length 0, and is kept. A row whose id doesn't parse, such as an
        /// empty last row, keeps Id -1 and is dropped.
        /// </summary>
        private object processSongList(byte[] bytes)
        {
            string str;
            str = Settings.encoding.GetString(bytes, 0, bytes.Length);
            List<Song> songs = new List<Song>();
            string[] rows = str.Split('\n');
            foreach (string row in rows)
            {
                string[] cols = row.Split('\t');
                Song song = new Song();
                try
                {
                    song.Id = int.Parse(cols[0]);
                    song.Artist = cols[1];
                    song.Title = cols[2];
                    song.Album = cols[3];
                    song.Track = cols[4];
                    song.Length = int.Parse(cols[5]);
                }
                catch (Exception)
                {
                }
                if (song.Id > -1)
                {
                    songs.Add(song);
                }
            }
            return songs.ToArray();
        }

        private object processVersionInfo(byte[] bytes)
        {
            string str;
            str = Settings.encoding.GetString(bytes, 0, bytes.Length);
            VersionInfo versionInfo = new VersionInfo();
            // Only text with exactly one '=' fills the result; "plsver=12" gives Key plsver and
            // Value 12, and anything else returns the empty default.
            string[] cols = str.Split('=');
            if (cols.Length == 2)
            {
                versionInfo.Key = cols[0];
                versionInfo.Value = int.Parse(cols[1]);
            }
            return versionInfo;
        }

        private object processStatusInfo(byte[] bytes)
        {
            string str;
            str = Settings.encoding.GetString(bytes, 0, bytes.Length);
            return new StatusInfo(str);
        }

        private object processSong(byte[] bytes)
        {
            string str;
            str = Settings.encoding.GetString(bytes, 0, bytes.Length);
            // Empty text or an ERR reply yields null. Otherwise the same partial parse as a song
            // list row applies, but the Song is returned even when its Id stays -1.
            if (!string.IsNullOrEmpty(str) && !str.StartsWith("ERR"))
            {
                string[] cols = str.Split('\t');
                Song currentSong = new Song();
                try
                {
                    currentSong.Id = int.Parse(cols[0]);
                    currentSong.Artist = cols[1];
                    currentSong.Title = cols[2];
                    currentSong.Album = cols[3];
                    currentSong.Track = cols[4];
                    currentSong.Length = int.Parse(cols[5]);
                }
                catch (Exception)
                {
                }
                return currentSong;
            }
            return null;
        }

        private object processImage(byte[] bytes)
        {
            // Any failure to decode the bytes as an image returns null instead of throwing.
            try
            {
                MemoryStream ms = new MemoryStream(bytes);
                Image image = new Bitmap(ms);
                // Mono defers the error of bytes that aren't an image to the Bitmap's first use,
                // so its size is read here, inside the try.
                Size size = image.Size;
                return image;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
