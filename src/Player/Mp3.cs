/*
 * Plays one audio file at a time through the Windows MCI string interface in winmm.dll, keeping
 * all state in static fields. Open closes any current file, opens the new one under the fixed
 * alias MediaFile, switches it to milliseconds, reads its length and hooks a 100 ms timer. Play,
 * Pause, Stop and Close then move status between Closed, Ready, Playing and Paused. Each of them
 * refuses a call from the wrong state and returns false when MCI reports an error. While the timer
 * runs it polls the position and raises PositionChange, and PlayingDone at the end. The nested Tag
 * class reads the ID3v1 block at the end of an MP3 file.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace Player
{
    public static class Mp3
    {
        [DllImport("winmm.dll")]
        private static extern int mciSendString(string strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);
        /// <summary>
        /// Changes only after the MCI command for the new state has succeeded, so a failed command
        /// leaves the previous state in place.
        /// </summary>
        private static Mp3Status status;
        private static string path;
        /// <summary>
        /// Length of the open file in milliseconds, read in Open.
        /// </summary>
        private static ulong time = 0;
        /// <summary>
        /// Last polled position in milliseconds. timer_Tick updates it and Stop sets it to 0.
        /// </summary>
        private static ulong position = 0;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so timer_Tick and the events it
        /// raises run there.
        /// </summary>
        private static Timer timer = new Timer();
        /// <summary>
        /// Whole seconds only, with the remainder dropped. For example, 3723000 ms is 3723 s,
        /// giving hh=1, mm=(3723-3600)/60=2 and ss=123%60=3, so "1:02:03". 65000 ms gives hh=0 and
        /// returns "1:05".
        /// </summary>
        public static string ConvertTime(ulong val)
        {
            ulong hh = val / 1000 / 3600;
            ulong mm = ((val / 1000) - hh * 3600) / 60;
            ulong ss = ((val / 1000) - hh * 3600) % 60;
            if (hh == 0) return mm.ToString() + ":" + ss.ToString("00");
            else return hh.ToString() + ":" + mm.ToString("00") + ":" + ss.ToString("00");
        }
        #region Handles
        /// <summary>
        /// Every event in this class is raised with a null sender and null args. Synchronized
        /// accessors on a static event lock on the type while handlers are added or removed.
        /// </summary>
        private static EventHandler playing;
        public static event EventHandler Playing
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { playing += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { playing -= value; }
        }
        private static EventHandler playingDone;
        public static event EventHandler PlayingDone
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { playingDone += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { playingDone -= value; }
        }
        private static EventHandler positionChange;
        public static event EventHandler PositionChange
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { positionChange += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { positionChange -= value; }
        }
        private static EventHandler fileOpened;
        public static event EventHandler FileOpened
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { fileOpened += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { fileOpened -= value; }
        }
        #endregion Handles
        #region Properties
        public static Mp3Status Status { get { return status; } }
        public static ulong Time { get { return time; } }
        public static ulong Position { 
            get { return position; } 
            // Seeks to the given millisecond and then sets status to Ready so that Play's state
            // check passes. Playback therefore resumes even if it was paused or stopped. If the
            // seek fails, nothing changes. The position field itself is refreshed by the next
            // timer tick.
            set { 
                if (!SendString(string.Format("seek MediaFile to {0}", value))) return;
                status = Mp3Status.Ready;
                Play();
            } 
        }
        public static string Position_string {get { return ConvertTime(position);}}
        #endregion Properties

        /// <summary>
        /// MCI returns 0 on success. No reply buffer is passed because these commands only need the
        /// success flag.
        /// </summary>
        private static bool SendString(string pcommand)
        {
            return mciSendString(pcommand, null, 0, IntPtr.Zero) == 0;
        }
        /// <summary>
        /// Every command uses the single alias MediaFile, so any open file is closed first. If that
        /// close fails, Open returns false and the old file stays open.
        /// </summary>
        public static bool Open(string file_name)
        {
            if (status != Mp3Status.Closed)
            {
                if (!Close()) return false;
            }
            if (!SendString("open \"" + file_name + "\" type mpegvideo alias MediaFile")) return false;
            if (!SendString("set MediaFile time format milliseconds")) return false;
            if (!SendString("set MediaFile seek exactly on")) return false;
            StringBuilder len = new StringBuilder(128);
            // The length comes back as text in a 128-char buffer. Convert.ToUInt64 throws
            // FormatException if the reply is not a number.
            mciSendString("status MediaFile length", len, 128, IntPtr.Zero);
            time = Convert.ToUInt64(len.ToString());
            timer.Interval = 100;
            // Removing the handler before adding it keeps exactly one timer_Tick subscription
            // across repeated Open calls, so each tick polls only once.
            timer.Tick -= new EventHandler(timer_Tick);
            timer.Tick += new EventHandler(timer_Tick);
            path = file_name;
            status = Mp3Status.Ready;
            // Raised after time is set, so handlers such as PlayList.Mp3_FileOpened can read Time
            // for the new file.
            if (fileOpened != null) fileOpened(null, null);
            return true;
        }
        public static bool Play(string file_name)
        {
            if (Open(file_name)) return Play();
            else return false;
        }
        /// <summary>
        /// MCI play continues from the current position. That means resuming after Pause, or
        /// starting from the beginning after Stop.
        /// </summary>
        public static bool Play()
        {
            if (status != Mp3Status.Ready && status != Mp3Status.Paused) return false;
            if (!SendString("play MediaFile")) return false;
            status = Mp3Status.Playing;
            timer.Start();
            if (playing != null) playing(null, null);
            return true;
        }
        public static bool Pause()
        {
            // Stopping the timer keeps position frozen while paused.
            if (status != Mp3Status.Playing) return false;
            if (!SendString("pause MediaFile")) return false;
            status = Mp3Status.Paused;
            timer.Stop();
            return true;
        }
        public static bool Stop()
        {
            // Seeks to the start before stopping, so the next Play begins at zero. Because the
            // timer is stopped, PositionChange is raised here to report the reset.
            if (status != Mp3Status.Playing && status != Mp3Status.Paused) return false; 
            if (!SendString("seek MediaFile to start")) return false;
            if (!SendString("stop MediaFile")) return false;
            status = Mp3Status.Ready;
            timer.Stop();
            position = 0;
            if (positionChange != null) positionChange(null, null);
            return true;
        }
        public static bool Close()
        {
            // Returns false when already closed. time and position keep their last values.
            if (status == Mp3Status.Closed) return false;
            if (!SendString("close MediaFile")) return false;
            status = Mp3Status.Closed;
            timer.Stop();
            return true;
        }
        private static void timer_Tick(object sender, EventArgs e)
        {
            // Events fire only when the polled position differs from the last one. PlayingDone is
            // raised on a tick whose new position is at or past the length. Setting Ready then
            // lets Play start the file again. The timer is left running.
            if (status != Mp3Status.Closed)
            {
                StringBuilder pos = new StringBuilder(128);
                mciSendString("status MediaFile position", pos, 128, IntPtr.Zero);
                ulong p = Convert.ToUInt64(pos.ToString());
                if (position != p)
                {
                    position = p;
                    if (positionChange != null) positionChange(null, null);
                    if (position >= time)
                    {
                        status = Mp3Status.Ready;
                        if (playingDone != null) playingDone(null, null);
                    }
                }
            }
        }
        /// <summary>
        /// ID3v1 layout of the last 128 bytes: "TAG" (3), title (30), artist (30), album (30), year
        /// (4), comment (28), then single bytes dummy, track and genre. That is
        /// 3+30+30+30+4+28+1+1+1=128.
        /// </summary>
        public class Tag
        {
            public string tagid;
            public string title;
            public string artist;
            public string album;
            public string year;
            public string comment;
            public byte dummy;
            public byte track;
            public byte genre;
            private static string ReadString(Stream stream, int size)
            {
                string str = "";
                char c;
                for (int i = 0; i < size; i++)
                {
                    c = (char)stream.ReadByte();
                    if (c == '\0') c = ' ';
                    str += c;
                }
                return str.Trim();
            }
            public Tag() { }
            /// <summary>
            /// The file must exist, or the StreamReader constructor throws. Only its BaseStream is
            /// used. For a file of 128 bytes or less, or one without the "TAG" marker, the text
            /// fields stay null.
            /// </summary>
            public Tag(string mp3_file_path)
            {
                StreamReader sr = new StreamReader(mp3_file_path);
                if (sr != null)
                {
                    if (sr.BaseStream.Length > 128)
                    {
                        sr.BaseStream.Position = sr.BaseStream.Length - 128;
                        tagid = ReadString(sr.BaseStream, 3);
                        if (tagid == "TAG")
                        {
                            title = ReadString(sr.BaseStream, 30);
                            artist = ReadString(sr.BaseStream, 30);
                            album = ReadString(sr.BaseStream, 30);
                            year = ReadString(sr.BaseStream, 4);
                            comment = ReadString(sr.BaseStream, 28);
                            dummy = (byte)sr.BaseStream.ReadByte();
                            track = (byte)sr.BaseStream.ReadByte();
                            genre = (byte)sr.BaseStream.ReadByte();
                        }
                    }
                    sr.Close();
                }
            }
        }
    }
}
