/*
 * Drives the main bar of a running program. Each test starts a fresh App, writes two tagged
 * 80-frame MP3s into a new folder and adds that folder. It then clicks buttons, the slider and the
 * left image on the program's thread and checks Mp3, PlayList, the windows and the labels. Key and
 * mouse-move messages are fed straight to Hook.filter rather than through the system.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Player.Tests
{
    public class BarTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the program is already running when
        /// the files are written.
        /// </summary>
        private App app = new App();
        private string folder = App.NewFolder();

        public BarTests()
        {
            // 80 frames of 26.12 ms come to about 2.09 s, shown as 0:02.
            App.WriteMp3(Path.Combine(folder, "a.mp3"), 80, "Title A", "Artist A");
            App.WriteMp3(Path.Combine(folder, "b.mp3"), 80, "Title B", "Artist B");
            app.Do(() => PlayList.AddFolder(folder));
        }

        public void Dispose()
        {
            app.Dispose();
        }

        private void Click(string button)
        {
            app.Do(() => App.Click(App.Find<Button>(Program.fm, button)));
        }

        private string Text(string label)
        {
            return app.Do(() => App.Find<Label>(Program.fm, label).Text);
        }

        [Fact]
        public void ButtonsPlayPauseStopAndStepThroughTheList()
        {
            Click("PlayPause");
            Assert.Equal(Mp3Status.Playing, Mp3.Status);
            Assert.Equal("1. Artist A - Title A * (0:02)", Text("info"));
            Click("PlayPause");
            Assert.Equal(Mp3Status.Paused, Mp3.Status);
            Click("PlayPause");
            Assert.Equal(Mp3Status.Playing, Mp3.Status);
            Click("Next");
            Assert.Equal("2. Artist B - Title B * (0:02)", Text("info"));
            // Next past the last item and Prev before the first both leave the played index where
            // it is.
            Click("Next");
            Assert.Equal(1, PlayList.PlayedItemIndex);
            Click("Prev");
            Click("Prev");
            Assert.Equal(0, PlayList.PlayedItemIndex);
            // Waiting for 0:01 shows that the time label updates during playback before Stop
            // resets it.
            Assert.True(App.WaitFor(() => Text("time") == "0:01"));
            Click("Stop");
            // Stop leaves the file open, so the status is Ready, not Closed.
            Assert.Equal(Mp3Status.Ready, Mp3.Status);
            Assert.Equal("0:00", Text("time"));
        }

        [Fact]
        public void PlaylistButtonTogglesTheWindow()
        {
            Button pl = App.Find<Button>(Program.fm, "PL");
            Click("PL");
            Assert.True(app.Do(() => Program.fpl.Visible));
            // A release outside the button is no click.
            app.Do(() => App.Mouse(pl, "OnMouseDown", 5));
            // -5 lies left of the client rectangle, so the release only resets the state.
            app.Do(() => App.Mouse(pl, "OnMouseUp", -5));
            Assert.True(app.Do(() => Program.fpl.Visible));
            Click("PL");
            Assert.False(app.Do(() => Program.fpl.Visible));
        }

        [Fact]
        public void SliderSeeksOnAClickButNotOnTicks()
        {
            Slider slider = App.Find<Slider>(Program.fm, "slider1");
            int changes = 0;
            app.Do(() => slider.SliderChanged += delegate { changes++; });
            app.Do(() => PlayList.Play(0));
            Assert.True(App.WaitFor(() => Mp3.Position > 0));
            // Position updates set Value from code, which raises no SliderChanged.
            Assert.Equal(0, changes);
            // A press at half the width sets Value to Max/2. Playback is expected to jump to half
            // of Time and keep playing.
            app.Do(() => App.Mouse(slider, "OnMouseDown", slider.Width / 2));
            Assert.Equal(1, changes);
            Assert.Equal(Mp3Status.Playing, Mp3.Status);
            Assert.True(App.WaitFor(() => Mp3.Position >= Mp3.Time / 2));
            Assert.True(Mp3.Position < Mp3.Time / 2 + 500);
        }

        [Fact]
        public void DragOnTheLeftImageMovesTheBarAndThePlaylist()
        {
            Control limg = App.Find<Control>(Program.fm, "limg");
            app.Do(() =>
            {
                Program.fm.Location = new Point(100, 100);
                Program.fpl.Location = new Point(100, 140);
                // The cursor moves by (200, 100) between press and release. Both windows are
                // expected to shift by that amount, which keeps the playlist 40 px under the bar.
                Cursor.Position = new Point(110, 105);
                App.Mouse(limg, "OnMouseDown", 10);
                Cursor.Position = new Point(310, 205);
                // 0x200 is WM_MOUSEMOVE. Passing it to the filter raises Hook.Mouse with the
                // cursor position set above.
                Message move = Message.Create(limg.Handle, 0x200, IntPtr.Zero, IntPtr.Zero);
                Hook.filter.PreFilterMessage(ref move);
                App.Mouse(limg, "OnMouseUp", 10);
            });
            Assert.Equal(new Point(300, 200), app.Do(() => Program.fm.Location));
            Assert.Equal(new Point(300, 240), app.Do(() => Program.fpl.Location));
        }

        [Fact]
        public void MediaKeyPressesThenClicksNext()
        {
            app.Do(() => PlayList.Play(0));
            Button next = App.Find<Button>(Program.fm, "Next");
            Message down = Message.Create(Program.fm.Handle, 0x100, (IntPtr)Keys.MediaNextTrack, IntPtr.Zero);
            Message up = Message.Create(Program.fm.Handle, 0x101, (IntPtr)Keys.MediaNextTrack, IntPtr.Zero);
            app.Do(() => Hook.filter.PreFilterMessage(ref down));
            // Key down only shows Next as pressed; the track changes on key up.
            Assert.Equal(ButtonState.MouseDown, next.State);
            Assert.Equal(0, PlayList.PlayedItemIndex);
            app.Do(() => Hook.filter.PreFilterMessage(ref up));
            Assert.Equal(ButtonState.Normal, next.State);
            Assert.Equal(1, PlayList.PlayedItemIndex);
            Assert.Equal(Mp3Status.Playing, Mp3.Status);
        }
    }
}
