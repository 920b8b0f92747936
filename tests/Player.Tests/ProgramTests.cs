/*
 * Two xUnit tests start the player through the App helper and read its state from Program's static
 * fields fm, fpl and ticon and from PlayList. The second test saves state by exiting one App, then
 * checks that a new App(true) restores window placement, the two-track list and its selection.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Player.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void StartShowsTheBarWithTheTrayIcon()
        {
            using (App app = new App())
            {
                Assert.True(app.Do(() => Program.fm.Visible && !Program.fpl.Visible));
                Assert.NotNull(Program.ticon.Icon);
                // The tray menu must keep Exit at index 3.
                Assert.Equal("Exit", Program.ticon.ContextMenu.MenuItems[3].Text);
            }
        }

        [Fact]
        public void ExitSavesAndTheNextStartRestores()
        {
            string folder = App.NewFolder();
            App.WriteMp3(Path.Combine(folder, "a.mp3"), 40, "Title A", "Artist A");
            App.WriteMp3(Path.Combine(folder, "b.mp3"), 40, "Title B", "Artist B");
            using (App app = new App())
            {
                app.Do(() =>
                {
                    PlayList.AddFolder(folder);
                    // Index 1 holds b.mp3 if AddFolder keeps file order, which the later checks on
                    // selection 1 and "Title B" assume.
                    PlayList.Play(1);
                    Program.fm.Location = new Point(50, 60);
                    Program.fpl.Bounds = new Rectangle(70, 120, 300, 200);
                });
                app.Exit();
                // Exit must write both files before the second App starts.
                Assert.True(File.Exists(App.Cfg) && File.Exists(App.SavedList));
            }
            using (App app = new App(true))
            {
                ListBox list = App.Find<ListBox>(Program.fpl, "list");
                Assert.Equal(new Point(50, 60), app.Do(() => Program.fm.Location));
                Assert.Equal(new Rectangle(70, 120, 300, 200), app.Do(() => Program.fpl.Bounds));
                Assert.Equal(2, app.Do(() => list.Items.Count));
                Assert.Equal(1, app.Do(() => list.SelectedIndex));
                Assert.Equal("Title B", PlayList.items[1].title);
            }
        }
    }
}
