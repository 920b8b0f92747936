/*
 * Entry point that wires the player together. It computes a two-digit version number, hooks the
 * exit handler and the playlist's length handler, and creates both forms and a tray icon with four
 * menu entries. Then it reloads the auto-saved playlist and a binary config, and runs the main
 * form. The config holds window bounds, the selected item, the last offered update and a first-run
 * flag. On exit the playlist and the same config values are written back in the same order. When
 * the main form is shown, a first run requests a web page, and on Saturdays a list of versions is
 * fetched and compared.
 */
using System;
using System.Windows.Forms;

namespace Player
{
    static class Program
    {
        public static formPL fpl; 
        public static formMain fm;
        public static NotifyIcon ticon = new NotifyIcon();
        public static int update_version_checked = 0;
        public static int ver = 0;
        public static byte first_run = 0;
        
        /// <summary>
        /// Punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Version version = new Version(Application.ProductVersion);
            // For example, version 1.5 gives 1*10+5 = 15. The update check compares the first two
            // characters of each line of the versions list against this number.
            ver = version.Major * 10 + version.Minor;

            // Registered before Run, so closing through any path saves the playlist and config.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Attached before any file is opened, so every opened file's length is stored on its
            // item.
            Mp3.FileOpened += new EventHandler(PlayList.Mp3_FileOpened);
            ticon.Icon = Properties.Resources.player;
            fpl = new formPL();
            fm = new formMain();
            // Set before the menu is built so that Lang.Menu supplies the four captions.
            Lang.Name = LangName.English;
            fm.Shown += new EventHandler(fm_Shown);

            // The order matters because Program_Click switches on MenuItem.Index: 0 update page, 1
            // contact page, 2 donate page, 3 exit.
            MenuItem[] mi = new MenuItem[4];
            mi[0] = new MenuItem(Lang.Menu[0]);
            mi[0].Click += new EventHandler(Program_Click);
            mi[1] = new MenuItem(Lang.Menu[1]);
            mi[1].Click += new EventHandler(Program_Click);
            mi[2] = new MenuItem(Lang.Menu[2]);
            mi[2].Click += new EventHandler(Program_Click);
            mi[3] = new MenuItem(Lang.Menu[3]);
            mi[3].Click += new EventHandler(Program_Click);
            ContextMenu cm = new ContextMenu(mi);
            ticon.ContextMenu = cm;
            ticon.Visible = true;
            // Returns false when the file is missing, so the first start begins with an empty
            // list.
            PlayList.Open(Application.StartupPath + @"\auto.playlistv1-0");
            if (System.IO.File.Exists(Application.StartupPath + @"\player.cfg"))
            {
                // The read order must match the write order in Application_ApplicationExit: six
                // form bounds, the selected index, update_version_checked, then the first_run
                // byte.
                Stream2 ms2 = new Stream2(new System.IO.StreamReader(Application.StartupPath + @"\player.cfg").BaseStream);
                fm.Left = ms2.R32();
                fm.Top = ms2.R32();
                fpl.Left = ms2.R32();
                fpl.Top = ms2.R32();
                fpl.Width = ms2.R32();
                fpl.Height = ms2.R32();
                fpl.SelectItem(ms2.R32());
                update_version_checked = ms2.R32();
                first_run = (byte)ms2.RByte();
                ms2.Close();
            }
            Application.Run(fm);
        }

        static void fm_Shown(object sender, EventArgs e)
        {
            // first_run is 0 on the first start or whenever no config exists. Setting it to 1 gets
            // it saved at exit, so the request is made only once.
            if (first_run == 0)
            {
                WebBrowser wbr = new WebBrowser();
                wbr.Navigate("http://www.player.example/player/data/firstrun.php?ver=" + ver);
                first_run = 1;
            }
            // The update check runs on every start that falls on a Saturday.
            if (DateTime.Today.DayOfWeek==DayOfWeek.Saturday)
            {
                WebBrowser wbu = new WebBrowser();
                wbu.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wbu_DocumentCompleted);
                wbu.Navigate("http://www.player.example/player/data/versions.txt");
                wbu.Refresh();
            }
        }

        static void wbu_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            int newer = 0;
            // Lines shorter than two characters are skipped. A line whose first two characters are
            // not a number throws, and the empty catch swallows it.
            string[] nvers = ((WebBrowser)sender).Document.Body.OuterText.Split('\n');
            foreach (string nver in nvers)
            {
                if (nver.Length >= 2)
                {
                    try
                    {
                        newer = Convert.ToInt32(nver.Substring(0, 2));
                        if (newer > ver)
                        {
                            if (update_version_checked < newer)
                            {
                                // Insert(1,".") turns 21 back into "2.1" for display.
                                switch (MessageBox.Show("Newest version (" + newer.ToString().Insert(1,".") + ") of Player is available.\nDo you want open update site?\nClick Cancel to remind you later.", "Update Player", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                                {
                                    case DialogResult.Cancel:
                                        break;
                                    case DialogResult.Yes:
                                        System.Diagnostics.Process pup = new System.Diagnostics.Process();
                                        pup.StartInfo.FileName = "http://www.player.example/player?p=update&ver=" + ver;
                                        pup.StartInfo.CreateNoWindow = false;
                                        pup.Start();
                                        update_version_checked = newer;
                                        break;
                                    case DialogResult.No:
                                        update_version_checked = newer;
                                        break;
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Hiding and disposing the tray icon removes it from the notification area at exit.
        /// Mp3.Close releases the MCI device before the config is written.
        /// </summary>
        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            PlayList.Save(Application.StartupPath + @"\auto.playlistv1-0");
            ticon.Visible = false;
            ticon.Dispose();
            Mp3.Close();
            // StreamWriter creates or truncates the file, so the values below replace the old
            // config completely.
            Stream2  ms2 = new Stream2(new System.IO.StreamWriter(Application.StartupPath + @"\player.cfg").BaseStream);
            ms2.W32(fm.Left);
            ms2.W32(fm.Top);
            ms2.W32(fpl.Left);
            ms2.W32(fpl.Top);
            ms2.W32(fpl.Width);
            ms2.W32(fpl.Height);
            ms2.W32(PlayList.PlayedItemIndex);
            ms2.W32(update_version_checked);
            ms2.WByte(first_run);
            ms2.Close();
        }
        static void Program_Click(object sender, EventArgs e)
        {
            // Process.Start with a web address opens it in the system's default handler. Case 3
            // calls Application.Exit, which raises ApplicationExit and so saves the state.
            switch (((MenuItem)sender).Index)
            {
                case 0:
                    System.Diagnostics.Process pup = new System.Diagnostics.Process();
                    pup.StartInfo.FileName = "http://www.player.example/player?p=update&ver=" + ver;
                    pup.StartInfo.CreateNoWindow = false;
                    pup.Start();
                    break;
                case 1:
                    System.Diagnostics.Process pcon = new System.Diagnostics.Process();
                    pcon.StartInfo.FileName = "http://www.player.example/player?p=contact&ver=" + ver;
                    pcon.StartInfo.CreateNoWindow = false;
                    pcon.Start();
                    break;
                case 2:
                    System.Diagnostics.Process pdon = new System.Diagnostics.Process();
                    pdon.StartInfo.FileName = "http://www.player.example/player?p=donate&ver=" + ver;
                    pdon.StartInfo.CreateNoWindow = false;
                    pdon.Start();
                    break;
                case 3:
                    Application.Exit();
                    break;
            }
        }
    }
}
