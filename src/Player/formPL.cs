using System;
using System.IO;
using System.Windows.Forms;

namespace Player
{
    public class formPL : Form
    {
        private System.Windows.Forms.ListBox list;
        private System.Windows.Forms.Button add;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.list = new System.Windows.Forms.ListBox();
            this.add = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.list.IntegralHeight = false;
            this.list.Location = new System.Drawing.Point(0, 0);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(380, 241);
            this.list.TabIndex = 0;
            this.list.DoubleClick += new System.EventHandler(this.list_DoubleClick);
            // 
            // add
            // 
            this.add.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.add.Location = new System.Drawing.Point(0, 241);
            this.add.Name = "add";
            this.add.Size = new System.Drawing.Size(380, 23);
            this.add.TabIndex = 1;
            this.add.Text = "Add folder...";
            this.add.Click += new System.EventHandler(this.add_Click);
            // 
            // formPL
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 264);
            this.ControlBox = false;
            this.Controls.Add(this.list);
            this.Controls.Add(this.add);
            this.Location = new System.Drawing.Point(0, 36);
            this.Name = "formPL";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Playlist";
            this.ResumeLayout(false);
        }

        public formPL()
        {
            InitializeComponent();

            PlayList.ListChanged += new EventHandler(PlayList_ListChanged);
            Mp3.Playing += new EventHandler(Mp3_Playing);
            Mp3.PlayingDone += new EventHandler(Mp3_PlayingDone);
        }

        /// <summary>
        /// One row per item: artist and title, or the file name where the tag has none, then the
        /// time.
        /// </summary>
        private static string Row(PlayListItem item)
        {
            string name = String.IsNullOrEmpty(item.title) ? Path.GetFileName(item.path) : item.artist + " - " + item.title;
            return name + " (" + item.time_string + ")";
        }

        //
        // Playlist events
        //
        private void PlayList_ListChanged(object sender, EventArgs e)
        {
            list.Items.Clear();
            foreach (PlayListItem item in PlayList.items)
            {
                list.Items.Add(Row(item));
            }
        }

        //
        // Player events
        //
        private void Mp3_Playing(object sender, EventArgs e)
        {
            // The length is known once the file is open, so the played row is written anew.
            list.Items[PlayList.PlayedItemIndex] = Row(PlayList.PlayedItem);
            list.SelectedIndex = PlayList.PlayedItemIndex;
        }

        private void Mp3_PlayingDone(object sender, EventArgs e)
        {
            Next();
        }

        //
        // Add folder button
        //
        private void add_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                PlayList.AddFolder(dialog.SelectedPath);
            }
        }

        //
        // Double-click on a row
        //
        private void list_DoubleClick(object sender, EventArgs e)
        {
            if (list.SelectedIndex >= 0) PlayList.Play(list.SelectedIndex);
        }

        /// <summary>
        /// Play/Pause: pauses or resumes the open file, or else plays the selected row, the first
        /// when none is selected.
        /// </summary>
        public void Play()
        {
            if (Mp3.Status == Mp3Status.Playing) Mp3.Pause();
            else if (Mp3.Status == Mp3Status.Paused) Mp3.Play();
            else PlayList.Play(Math.Max(list.SelectedIndex, 0));
        }

        public void Prev()
        {
            // PlayList.Play takes no negative index, so the first item stays.
            if (PlayList.PlayedItemIndex > 0) PlayList.Play(PlayList.PlayedItemIndex - 1);
        }

        public void Next()
        {
            PlayList.Play(PlayList.PlayedItemIndex + 1);
        }

        /// <summary>
        /// Selects the row at index when the list has it; a stale player.cfg can name one past
        /// the end.
        /// </summary>
        public void SelectItem(int index)
        {
            if (index < list.Items.Count) list.SelectedIndex = index;
        }
    }
}
