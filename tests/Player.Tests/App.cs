using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Mp3 and PlayList are static, and a WinForms timer ticks only on the thread that started it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Player.Tests
{
    /// <summary>
    /// Runs Program.Main on a thread of its own, with the static state a new process has.
    /// Dispose exits through the tray menu, as a user does.
    /// </summary>
    public class App : IDisposable
    {
        public static readonly string Cfg = Application.StartupPath + @"\player.cfg";
        public static readonly string SavedList = Application.StartupPath + @"\auto.playlistv1-0";
        private Thread thread;

        public App(bool keep_files = false)
        {
            if (!keep_files)
            {
                File.Delete(Cfg);
                File.Delete(SavedList);
            }
            // What a new process starts with: no handlers, no filter, an empty list.
            Unhook(typeof(Mp3), typeof(PlayList), typeof(Hook));
            if (Hook.filter != null) Application.RemoveMessageFilter(Hook.filter);
            typeof(PlayList).GetField("played_item", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            typeof(Mp3).GetField("position", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0ul);
            PlayList.items.Clear();
            Program.ticon = new NotifyIcon();
            Program.fm = null;
            thread = new Thread(() => typeof(Program).Assembly.EntryPoint.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(WaitFor(() => Program.fm != null && Program.fm.Visible));
        }

        /// <summary>
        /// Drops every handler of the types' static events.
        /// </summary>
        public static void Unhook(params Type[] types)
        {
            foreach (Type type in types)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
        }

        /// <summary>
        /// Runs f on the program's thread; a program that hangs fails the test.
        /// </summary>
        public T Do<T>(Func<T> f)
        {
            IAsyncResult result = Program.fm.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(10000), "the program does not answer");
            return (T)Program.fm.EndInvoke(result);
        }

        public void Do(Action a)
        {
            Do(() => { a(); return 0; });
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Raises a protected Control handler such as OnMouseDown, as a mouse event would.
        /// </summary>
        public static void Mouse(Control control, string handler, int x)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0) });
        }

        public static void Click(Control control)
        {
            Mouse(control, "OnMouseDown", 5);
            Mouse(control, "OnMouseUp", 5);
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// Writes an MP3 of MPEG-1 Layer III frames at 128 kbit/s and 44.1 kHz, 26.12 ms each,
        /// with an ID3v1 tag when a title is given.
        /// </summary>
        public static void WriteMp3(string path, int frames, string title = null, string artist = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
            {
                byte[] frame = new byte[417];
                frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
                for (int i = 0; i < frames; i++) file.Write(frame, 0, frame.Length);
                if (title == null) return;
                byte[] tag = new byte[128];
                System.Text.Encoding.ASCII.GetBytes("TAG" + title.PadRight(30, '\0') + artist).CopyTo(tag, 0);
                file.Write(tag, 0, tag.Length);
            }
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString());
        }

        public void Exit()
        {
            Do(() => Program.ticon.ContextMenu.MenuItems[3].PerformClick());
            Assert.True(thread.Join(10000), "the program does not exit");
        }

        public void Dispose()
        {
            if (thread.IsAlive) Exit();
        }
    }
}
