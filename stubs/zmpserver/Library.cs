// Stand-in for the ZMP music player server, which can't be had: the music library, read from a
// tab-separated text file, one song a line: artist, title, album, track, length in seconds, and an
// optional cover image path relative to the file. A song's id is its line number.
using System;
using System.Collections.Generic;
using System.IO;

namespace zmpserver
{
    class Song
    {
        public int Id;
        public string Artist, Title, Album, Track, Cover;
        public int Length;

        /// <summary>
        /// id, artist, title, album, track, length: the row the client's Song decoder reads.
        /// </summary>
        public string Row(int id)
        {
            return id + "\t" + Artist + "\t" + Title + "\t" + Album + "\t" + Track + "\t" + Length;
        }
    }

    class Library
    {
        private string path;
        private DateTime stamp;
        private long size = -1;

        public List<Song> Songs = new List<Song>();
        /// <summary>
        /// Goes up each time the file is read, so a changed file gives a new version.
        /// </summary>
        public int Version = 0;

        public Library(string path)
        {
            this.path = Path.GetFullPath(path);
            Refresh();
        }

        /// <summary>
        /// Re-reads the file when it has changed on disk since it was last read.
        /// </summary>
        public void Refresh()
        {
            FileInfo info = new FileInfo(path);
            if (info.LastWriteTimeUtc == stamp && info.Length == size)
            {
                return;
            }
            stamp = info.LastWriteTimeUtc;
            size = info.Length;
            List<Song> songs = new List<Song>();
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] cols = lines[i].Split('\t');
                if (cols.Length < 5)
                {
                    continue;
                }
                Song song = new Song();
                song.Id = i + 1;
                song.Artist = cols[0];
                song.Title = cols[1];
                song.Album = cols[2];
                song.Track = cols[3];
                int.TryParse(cols[4], out song.Length);
                if (cols.Length > 5 && cols[5].Length > 0)
                {
                    song.Cover = Path.Combine(Path.GetDirectoryName(path), cols[5]);
                }
                songs.Add(song);
            }
            Songs = songs;
            Version++;
        }
    }
}
