/*
 * Keeps one static in-memory list of tracks, each an ID3v1 tag plus a path and a length in
 * milliseconds. Items come from a text file with five lines per item, or from scanning folders for
 * .mp3 files, and both paths raise ListChanged. Play(index) records the index and passes the path
 * to Mp3.Play. When Mp3 then raises FileOpened, Mp3_FileOpened stores the measured length on that
 * item, and Save writes it out.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Player
{
    public class PlayListItem : Mp3.Tag
    {
        /// <summary>
        /// stars and group are not part of the saved five-line format.
        /// </summary>
        public string path = "";
        public byte stars = 0;
        public byte group = 0;	
		/// <summary>
		/// Milliseconds. Stays 0 until the file is opened or a saved value is loaded.
		/// </summary>
		public ulong time = 0;
        public PlayListItem() { }
        /// <summary>
        /// The base constructor reads the tag, so the path must exist.
        /// </summary>
        public PlayListItem(string item_path) : base (item_path) {
            path = item_path;
        }
        public string time_string { get { return Mp3.ConvertTime(time); } }
    }

    static class PlayList
    {
        public static List<PlayListItem> items = new List<PlayListItem>();
        private static bool add_subfolders = false;
        /// <summary>
        /// Defaults to 0 even when the list is empty. In that case PlayedItem throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static int played_item = 0;
        public static event EventHandler ListChanged;
        public static bool AddSubfolders
        {
            get { return add_subfolders; }
            set { add_subfolders = value; }
        }
        public static int PlayedItemIndex { get { return played_item; } }
        public static PlayListItem PlayedItem { get { return (items[played_item]); } }
        /// <summary>
        /// Relies on Play setting played_item before Mp3 opens the file, so the length lands on the
        /// item being played. The bounds check skips the update if the index is beyond the list.
        /// </summary>
        public static void Mp3_FileOpened(object sender, EventArgs e)
        {
            if (played_item < items.Count)
            {
                items[played_item].time = Mp3.Time;
            }
        }
        /// <summary>
        /// Overwrites the file. It writes five lines per item in the order Open reads them: path,
        /// title, artist, album, time. A null field becomes an empty line.
        /// </summary>
        public static bool Save(string file_name )
        {
            StreamWriter sw = new StreamWriter(file_name);
            if (sw == null) return false;
            foreach (PlayListItem i in items)
            {
                sw.WriteLine(i.path);
                sw.WriteLine(i.title);
                sw.WriteLine(i.artist);
                sw.WriteLine(i.album);
                sw.WriteLine(Convert.ToString(i.time));
            }
            sw.Close();
            return true;
        }
        /// <summary>
        /// Appends to items rather than replacing them, so loading a file twice duplicates its
        /// entries.
        /// </summary>
        public static bool Open(string file_name)
        {
            if (!File.Exists(file_name)) return false;
            StreamReader sr = new StreamReader(file_name);
            if (sr == null) return false;
            while (!sr.EndOfStream)
            {
                PlayListItem it = new PlayListItem();
                it.path = sr.ReadLine();
                it.title = sr.ReadLine();
                it.artist = sr.ReadLine();
                it.album = sr.ReadLine();
                // A missing last line or non-numeric text reads as 0.
                ulong.TryParse(sr.ReadLine(), out it.time);
                items.Add(it);
            }
            sr.Close();
            if (ListChanged != null) ListChanged(null, null);
            return true;
        }
		/// <summary>
		/// folders works as a queue: the index loop walks it while subfolders are appended, so the
		/// tree is scanned breadth-first. For example, A then A\B then A\B\C.
		/// </summary>
		public static bool AddFolder(string folder_name)
        {
            if (!Directory.Exists(folder_name)) return false;
            List<string> folders = new List<string>();
            folders.Add(folder_name);
            for (int i = 0; i < folders.Count; i++)
            {
                string[] pliki = Directory.GetFiles(folders[i],"*.mp3");
                foreach (string s in pliki)
                {
                    if (File.Exists(s))
                    {
                        items.Add(new PlayListItem(s));
                    }
                }
                string[] foldery = Directory.GetDirectories(folders[i]);
                foreach (string s in foldery)
                {
                    if (s != "." && s != "..") folders.Add(s);
                }
            }
            if (ListChanged != null) ListChanged(null,null);
            return true;
        }
        /// <summary>
        /// A negative index is not rejected and throws on items[index]. played_item is set before
        /// playing so that Mp3_FileOpened updates this item.
        /// </summary>
        public static bool Play(int index)
        {
            if (index >= items.Count) return false;
            played_item = index;
            return Mp3.Play(items[index].path);
        }
    }
}
