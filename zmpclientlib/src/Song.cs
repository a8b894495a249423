/*
 * Carries one track's fields as parsed from server rows. The default constructor sets Id to -1 and
 * every text field to "unknown", which the parsers rely on: a row whose id never parses keeps -1
 * and the song list drops it.
 */
namespace zmpclientlib
{
    public class Song
    {
        const string unknown = "unknown";

        private int id;
        private string artist;
        private string title;
        private string album;
        /// <summary>
        /// Track is kept as the text received, not parsed to a number.
        /// </summary>
        private string track;
        private int length;

        public Song()
        {
            Id = -1;
            Artist = unknown;
            Title = unknown;
            Album = unknown;
            Track = unknown;
            Length = 0;
        }

        /// <summary>
        /// Runs the defaults first, then overwrites every field with the given values.
        /// </summary>
        public Song(int id, string artist, string title, string album, string track, int length)
            : this()
        {
            Id = id;
            Artist = artist;
            Title = title;
            Album = album;
            Track = track;
            Length = length;
        }

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public string Artist
        {
            set { artist = value; }
            get { return artist; }
        }

        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public string Album
        {
            set { album = value; }
            get { return album; }
        }

        public string Track
        {
            set { track = value; }
            get { return track; }
        }

        public int Length
        {
            set { length = value; }
            get { return length; }
        }
    }
}
