/*
 * Checks the playlist and Mp3 through a running program. The tests cover a folder scan with a
 * subfolder, playing on from track to track, a stale player.cfg, timing, pause and seek, and
 * failures with no handlers attached. Each test builds its own MP3 files in a new temporary
 * folder, and every call into the program goes through App.Do on the program's thread.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Player.Tests
{
    public class PlayListTests : IDisposable
    {
        private App app = new App();

        public void Dispose()
        {
            app.Dispose();
        }

        [Fact]
        public void AddedFolderIsListedAndPlaysOnToTheEnd()
        {
            string folder = App.NewFolder();
            // 40 frames come to about 1.04 s, shown as 0:01.
            App.WriteMp3(Path.Combine(folder, "a.mp3"), 40, "Title A", "Artist A");
            App.WriteMp3(Path.Combine(folder, "b.mp3"), 40, "Title B", "Artist B");
            // The untagged file in the subfolder is expected third in the list, shown by its file
            // name.
            App.WriteMp3(Path.Combine(folder, "sub", "c.mp3"), 40);
            ListBox list = App.Find<ListBox>(Program.fpl, "list");
            Label info = App.Find<Label>(Program.fm, "info");
            app.Do(() => PlayList.AddFolder(folder));
            Assert.Equal(3, app.Do(() => list.Items.Count));
            Assert.StartsWith("c.mp3 ", app.Do(() => (string)list.Items[2]));
            app.Do(() =>
            {
                list.SelectedIndex = 1;
                // OnDoubleClick raises DoubleClick, which plays the selected row, index 1.
                App.Mouse(list, "OnDoubleClick", 5);
            });
            Assert.Equal("2. Artist B - Title B * (0:01)", app.Do(() => info.Text));
            // At the end of a track the next one plays; an untagged one shows the placeholders.
            Assert.True(App.WaitFor(() => PlayList.PlayedItemIndex == 2));
            Assert.Equal("3. Unknown artist - Unknown title * (0:01)", app.Do(() => info.Text));
            Assert.Equal(2, app.Do(() => list.SelectedIndex));
            // After the last track nothing further plays: the file goes Ready and the index stays
            // at 2.
            Assert.True(App.WaitFor(() => Mp3.Status == Mp3Status.Ready));
            Assert.Equal(2, PlayList.PlayedItemIndex);
        }

        [Fact]
        public void StaleConfigIndexSelectsNothing()
        {
            // The program exits first, so the config written below is the one it reads at its next
            // start. App(true) keeps that config.
            app.Exit();
            using (BinaryWriter cfg = new BinaryWriter(File.Create(App.Cfg)))
            {
                // Eight ints and then a byte, in BinaryWriter's little-endian order, the way
                // Stream2 reads them back.
                foreach (int value in new int[] { 0, 0, 0, 40, 380, 260, 9, 0 }) cfg.Write(value);
                cfg.Write((byte)1);
            }
            using (App again = new App(true))
            {
                Assert.Equal(-1, again.Do(() => App.Find<ListBox>(Program.fpl, "list").SelectedIndex));
            }
        }

        [Fact]
        public void Mp3TimesPausesAndSeeksThroughTheStandIn()
        {
            string folder = App.NewFolder();
            App.WriteMp3(Path.Combine(folder, "a.mp3"), 80, "Title A", "Artist A");
            app.Do(() => PlayList.AddFolder(folder));
            // However often a file is opened, a tick of the timer raises one position change at most.
            System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)typeof(Mp3)
                .GetField("timer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            int ticks = 0, changes = 0;
            EventHandler tick = (s, e) => ticks++;
            EventHandler change = (s, e) => { changes++; Thread.Sleep(2); };
            app.Do(() =>
            {
                PlayList.Play(0);
                PlayList.Play(0);
                timer.Tick += tick;
                Mp3.PositionChange += change;
            });
            // 80 frames of 1152 samples at 44.1 kHz.
            Assert.InRange((double)Mp3.Time, 2090 - 27, 2090 + 27);
            Assert.True(App.WaitFor(() => Mp3.Position >= 500));
            app.Do(() =>
            {
                timer.Tick -= tick;
                Mp3.PositionChange -= change;
            });
            // There may be fewer changes than ticks, but never more.
            Assert.InRange(changes, 1, ticks);
            app.Do(() => Mp3.Pause());
            // The position read right after Pause must hold while the test sleeps 500 ms. After
            // Play it may move on by less than 300 ms, so paused time is not counted.
            ulong held = Mp3.Position;
            Thread.Sleep(500);
            app.Do(() => Mp3.Play());
            Assert.True(App.WaitFor(() => Mp3.Position != held));
            Assert.InRange(Mp3.Position, held, held + 300);
            // A seek while playing is expected to land between 1500 and 1800 ms.
            app.Do(() => Mp3.Position = 1500);
            Assert.True(App.WaitFor(() => Mp3.Position >= 1500));
            Assert.True(Mp3.Position < 1800);
            app.Do(() => Mp3.Stop());
            // Stop rewinds to 0.
            Assert.Equal(0ul, Mp3.Position);
        }

        [Fact]
        public void Mp3FailsOnAMissingFileAndPlaysWithoutHandlers()
        {
            string folder = App.NewFolder();
            App.WriteMp3(Path.Combine(folder, "a.mp3"), 20);
            App.WriteMp3(Path.Combine(folder, "b.mp3"), 20);
            Exception thrown = null;
            // ThreadException collects any exception raised on the program's thread, so one from
            // an event with no handlers or from a failed open fails the test at the end.
            ThreadExceptionEventHandler report = (s, e) => thrown = e.Exception;
            app.Do(() =>
            {
                Application.ThreadException += report;
                PlayList.AddFolder(folder);
            });
            // The second file is deleted after it has been listed.
            File.Delete(PlayList.items[1].path);
            // With nothing open the seek fails and nothing plays; a file that is gone fails to open.
            app.Do(() => Mp3.Position = 100);
            Assert.Equal(Mp3Status.Closed, Mp3.Status);
            Assert.False(app.Do(() => PlayList.Play(1)));
            Assert.Equal(Mp3Status.Closed, Mp3.Status);
            // With no handlers, a file still opens, plays, stops and plays to its end.
            app.Do(() => App.Unhook(typeof(Mp3)));
            Assert.True(app.Do(() => Mp3.Play(PlayList.items[0].path)));
            Assert.True(app.Do(() => Mp3.Stop()));
            Assert.True(app.Do(() => Mp3.Play()));
            // Playing to the end still reaches Ready when no PlayingDone handler is attached.
            Assert.True(App.WaitFor(() => Mp3.Status == Mp3Status.Ready));
            app.Do(() => Application.ThreadException -= report);
            Assert.Null(thrown);
        }
    }
}
