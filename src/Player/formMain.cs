/*
 * Borderless, always-on-top control strip for an MP3 player, with red pixels made transparent.
 * Image buttons forward clicks to Mp3 or Program.fpl, and media keys reported by Hook drive the
 * same buttons. Mp3 events push position and track text into the time label, info label and
 * slider, and moving the slider seeks back through Mp3.Position. Dragging limg, rimg, time or the
 * form background moves this form and fpl together: MouseDown records offsets, Hook_Mouse
 * repositions both windows while mouse_down is set, and MouseUp ends the drag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Player
{
    public class formMain : Form
    {
        private System.Windows.Forms.PictureBox limg;
        private System.Windows.Forms.PictureBox rimg;
        private Button PlayPause;
        private Button Stop;
        private Button Prev;
        private Button Next;
        private Button PL;
        private Slider slider1;
        private System.Windows.Forms.Panel panel1;
        private Label time;
        private Label info;

        // Не удалять!
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by formMain_MouseDown and cleared by formMain_MouseUp; Hook_Mouse moves the windows
        /// only while it is true.
        /// </summary>
        bool mouse_down = false;
        /// <summary>
        /// Grab point in this form's client coordinates, subtracted from the pointer position so
        /// the form does not jump under the cursor.
        /// </summary>
        Point mouse_down_point = new Point(0, 0);
        /// <summary>
        /// Offset of fpl from this form at drag start, re-added in Hook_Mouse so fpl keeps its
        /// placement relative to this form.
        /// </summary>
        Point PL_position = new Point(0, 0);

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formMain));
            this.limg = new System.Windows.Forms.PictureBox();
            this.rimg = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.info = new Label();
            this.time = new Label();
            this.slider1 = new Slider();
            this.PL = new Button();
            this.Next = new Button();
            this.Prev = new Button();
            this.Stop = new Button();
            this.PlayPause = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.limg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rimg)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // limg
            // 
            this.limg.Dock = System.Windows.Forms.DockStyle.Left;
            this.limg.Image = ((System.Drawing.Image)(resources.GetObject("limg.Image")));
            this.limg.Location = new System.Drawing.Point(0, 0);
            this.limg.Name = "limg";
            this.limg.Size = new System.Drawing.Size(25, 36);
            this.limg.TabIndex = 0;
            this.limg.TabStop = false;
            this.limg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseDown);
            this.limg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseUp);
            // 
            // rimg
            // 
            this.rimg.Dock = System.Windows.Forms.DockStyle.Right;
            this.rimg.Image = ((System.Drawing.Image)(resources.GetObject("rimg.Image")));
            this.rimg.Location = new System.Drawing.Point(355, 0);
            this.rimg.Name = "rimg";
            this.rimg.Size = new System.Drawing.Size(25, 36);
            this.rimg.TabIndex = 1;
            this.rimg.TabStop = false;
            this.rimg.MouseDown += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseDown);
            this.rimg.MouseUp += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseUp);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.info);
            this.panel1.Controls.Add(this.time);
            this.panel1.Controls.Add(this.slider1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(137, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(190, 36);
            this.panel1.TabIndex = 7;
            // 
            // info
            // 
            this.info.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("info.BackgroundImage")));
            this.info.Dock = System.Windows.Forms.DockStyle.Fill;
            this.info.ImageLeft = ((System.Drawing.Image)(resources.GetObject("info.ImageLeft")));
            this.info.ImageRight = ((System.Drawing.Image)(resources.GetObject("info.ImageRight")));
            this.info.LabelFont = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold);
            this.info.LabelPadding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.info.LabelTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.info.Location = new System.Drawing.Point(56, 0);
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(134, 25);
            this.info.TabIndex = 10;
            // 
            // time
            // 
            this.time.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("time.BackgroundImage")));
            this.time.Dock = System.Windows.Forms.DockStyle.Left;
            this.time.ImageLeft = ((System.Drawing.Image)(resources.GetObject("time.ImageLeft")));
            this.time.ImageRight = ((System.Drawing.Image)(resources.GetObject("time.ImageRight")));
            this.time.LabelFont = new System.Drawing.Font("Verdana", 7.75F, System.Drawing.FontStyle.Bold);
            this.time.LabelPadding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.time.LabelTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.time.Location = new System.Drawing.Point(0, 0);
            this.time.Name = "time";
            this.time.Size = new System.Drawing.Size(56, 25);
            this.time.TabIndex = 9;
            this.time.MouseDown += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseDown);
            this.time.MouseUp += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseUp);
            // 
            // slider1
            // 
            this.slider1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("slider1.BackgroundImage")));
            this.slider1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.slider1.ImageLeft = ((System.Drawing.Image)(resources.GetObject("slider1.ImageLeft")));
            this.slider1.ImageRight = ((System.Drawing.Image)(resources.GetObject("slider1.ImageRight")));
            this.slider1.ImageSliderCenter = ((System.Drawing.Image)(resources.GetObject("slider1.ImageSliderCenter")));
            this.slider1.ImageSliderEnd = ((System.Drawing.Image)(resources.GetObject("slider1.ImageSliderEnd")));
            this.slider1.ImageSliderLeft = ((System.Drawing.Image)(resources.GetObject("slider1.ImageSliderLeft")));
            this.slider1.Location = new System.Drawing.Point(0, 25);
            this.slider1.Max = ((ulong)(1000000ul));
            this.slider1.Name = "slider1";
            this.slider1.Size = new System.Drawing.Size(190, 11);
            this.slider1.TabIndex = 8;
            this.slider1.Value = ((ulong)(0ul));
            this.slider1.SliderChanged += new System.EventHandler(this.slider1_SliderChanged);
            // 
            // PL
            // 
            this.PL.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PL.BackgroundImage")));
            this.PL.Checked = false;
            this.PL.Dock = System.Windows.Forms.DockStyle.Right;
            this.PL.ImageMouseDown = ((System.Drawing.Image)(resources.GetObject("PL.ImageMouseDown")));
            this.PL.ImageMouseOn = ((System.Drawing.Image)(resources.GetObject("PL.ImageMouseOn")));
            this.PL.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PL.ImageNormal")));
            this.PL.IsChecked = true;
            this.PL.Location = new System.Drawing.Point(327, 0);
            this.PL.Name = "PL";
            this.PL.Size = new System.Drawing.Size(28, 36);
            this.PL.State = ButtonState.Normal;
            this.PL.TabIndex = 6;
            this.PL.ClickButton += new System.EventHandler(this.PL_ClickButton);
            // 
            // Next
            // 
            this.Next.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Next.BackgroundImage")));
            this.Next.Checked = false;
            this.Next.Dock = System.Windows.Forms.DockStyle.Left;
            this.Next.ImageMouseDown = ((System.Drawing.Image)(resources.GetObject("Next.ImageMouseDown")));
            this.Next.ImageMouseOn = ((System.Drawing.Image)(resources.GetObject("Next.ImageMouseOn")));
            this.Next.ImageNormal = ((System.Drawing.Image)(resources.GetObject("Next.ImageNormal")));
            this.Next.IsChecked = false;
            this.Next.Location = new System.Drawing.Point(109, 0);
            this.Next.Name = "Next";
            this.Next.Size = new System.Drawing.Size(28, 36);
            this.Next.State = ButtonState.Normal;
            this.Next.TabIndex = 5;
            this.Next.ClickButton += new System.EventHandler(this.Next_ClickButton);
            // 
            // Prev
            // 
            this.Prev.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Prev.BackgroundImage")));
            this.Prev.Checked = false;
            this.Prev.Dock = System.Windows.Forms.DockStyle.Left;
            this.Prev.ImageMouseDown = ((System.Drawing.Image)(resources.GetObject("Prev.ImageMouseDown")));
            this.Prev.ImageMouseOn = ((System.Drawing.Image)(resources.GetObject("Prev.ImageMouseOn")));
            this.Prev.ImageNormal = ((System.Drawing.Image)(resources.GetObject("Prev.ImageNormal")));
            this.Prev.IsChecked = false;
            this.Prev.Location = new System.Drawing.Point(81, 0);
            this.Prev.Name = "Prev";
            this.Prev.Size = new System.Drawing.Size(28, 36);
            this.Prev.State = ButtonState.Normal;
            this.Prev.TabIndex = 4;
            this.Prev.ClickButton += new System.EventHandler(this.Prev_ClickButton);
            // 
            // Stop
            // 
            this.Stop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Stop.BackgroundImage")));
            this.Stop.Checked = false;
            this.Stop.Dock = System.Windows.Forms.DockStyle.Left;
            this.Stop.ImageMouseDown = ((System.Drawing.Image)(resources.GetObject("Stop.ImageMouseDown")));
            this.Stop.ImageMouseOn = ((System.Drawing.Image)(resources.GetObject("Stop.ImageMouseOn")));
            this.Stop.ImageNormal = ((System.Drawing.Image)(resources.GetObject("Stop.ImageNormal")));
            this.Stop.IsChecked = false;
            this.Stop.Location = new System.Drawing.Point(53, 0);
            this.Stop.Name = "Stop";
            this.Stop.Size = new System.Drawing.Size(28, 36);
            this.Stop.State = ButtonState.Normal;
            this.Stop.TabIndex = 3;
            this.Stop.ClickButton += new System.EventHandler(this.Stop_ClickButton);
            // 
            // PlayPause
            // 
            this.PlayPause.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PlayPause.BackgroundImage")));
            this.PlayPause.Checked = false;
            this.PlayPause.Dock = System.Windows.Forms.DockStyle.Left;
            this.PlayPause.ImageMouseDown = ((System.Drawing.Image)(resources.GetObject("PlayPause.ImageMouseDown")));
            this.PlayPause.ImageMouseOn = ((System.Drawing.Image)(resources.GetObject("PlayPause.ImageMouseOn")));
            this.PlayPause.ImageNormal = ((System.Drawing.Image)(resources.GetObject("PlayPause.ImageNormal")));
            this.PlayPause.IsChecked = false;
            this.PlayPause.Location = new System.Drawing.Point(25, 0);
            this.PlayPause.Name = "PlayPause";
            this.PlayPause.Size = new System.Drawing.Size(28, 36);
            this.PlayPause.State = ButtonState.Normal;
            this.PlayPause.TabIndex = 2;
            this.PlayPause.ClickButton += new System.EventHandler(this.PlayPause_ClickButton);
            // 
            // formMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 36);
            this.ControlBox = false;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.PL);
            this.Controls.Add(this.Next);
            this.Controls.Add(this.Prev);
            this.Controls.Add(this.Stop);
            this.Controls.Add(this.PlayPause);
            this.Controls.Add(this.rimg);
            this.Controls.Add(this.limg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "formMain";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Red;
            this.SizeChanged += new System.EventHandler(this.formMain_SizeChanged);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.formMain_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.limg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rimg)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public formMain()
        {
            // Controls must exist before the Hook and Mp3 subscriptions below, because those
            // handlers write to them.
            InitializeComponent();

            // --------
            // Подключаем свой обработчик ввода с клавиатуры и мыши.
            Hook.Install(true, true);
            Hook.Mouse += new MouseEventHandler(Hook_Mouse);
            Hook.KeyDown += new HookKeyEventHandler(Hook_KeyDown);
            Hook.KeyUp += new HookKeyEventHandler(Hook_KeyUp);

            // --------
            // События плеера
            Mp3.Playing += new EventHandler(Mp3_Playing);
            Mp3.PositionChange += new EventHandler(Mp3_PositionChange);
        }

        //
        // События плеера
        //
        private void Mp3_PositionChange(object sender, EventArgs e) {
            // The label and the slider both take Mp3.Position, so they stay in step with each
            // other.
            this.time.Text = Mp3.Position_string;
            this.slider1.Value = Mp3.Position;
        }

        private void Mp3_Playing(object sender, EventArgs e) {
            string artist = PlayList.PlayedItem.artist;
            string title  = PlayList.PlayedItem.title;

            if (String.IsNullOrEmpty(artist)) artist = Lang.Other[1];
            if (String.IsNullOrEmpty(title))  title  = Lang.Other[0];

            // The index is shown 1-based. For example, index 0 with an empty artist gives "1. " +
            // Lang.Other[1] + " - " + title + " * (" + time_string + ")".
            this.info.Text = ((PlayList.PlayedItemIndex + 1).ToString() + ". " + artist + " - " + title + " * ("
                                + PlayList.PlayedItem.time_string + ")");
            
            this.time.Text = Mp3.Position_string;
            // Sets the slider range to the track length, so slider values share the unit of
            // Mp3.Position and Mp3.Time.
            this.slider1.Max = Mp3.Time ;
        }

        //
        // Кнопки на клавиатуре
        //
        bool Hook_KeyUp(object sender, KeyEventArgs e) {
            // On key release, restores the button's normal image and raises its click, so a media
            // key acts like a full mouse click.
            switch (e.KeyCode) {
                case Keys.MediaPlayPause:
                    PlayPause.State = ButtonState.Normal;
                    PlayPause.ClickButtonEvent();
                    break;
                case Keys.MediaStop:
                    Stop.State = ButtonState.Normal;
                    Stop.ClickButtonEvent();
                    break;
                case Keys.MediaPreviousTrack:
                    Prev.State = ButtonState.Normal;
                    Prev.ClickButtonEvent();
                    break;
                case Keys.MediaNextTrack:
                    Next.State = ButtonState.Normal;
                    Next.ClickButtonEvent();
                    break;
            }

            return false;
        }

        /// <summary>
        /// On key press, shows only the pressed image; the action waits until Hook_KeyUp.
        /// </summary>
        bool Hook_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                case Keys.MediaPlayPause:
                    PlayPause.State = ButtonState.MouseDown;
                    break;
                case Keys.MediaStop:
                    Stop.State = ButtonState.MouseDown;
                    break;
                case Keys.MediaPreviousTrack:
                    Prev.State = ButtonState.MouseDown;
                    break;
                case Keys.MediaNextTrack:
                    Next.State = ButtonState.MouseDown;
                    break;
            }
            
            return false;
        }

        // 
        // Hook_Mouse
        //
        void Hook_Mouse(object sender, MouseEventArgs e) {
            // Treats the hook coordinates as screen positions. For example, with a grab point of
            // (147, 10) and the pointer at (500, 300), the form moves to Left 353, Top 290.
            if (mouse_down) {
                this.Left = e.X - mouse_down_point.X;
                this.Top  = e.Y - mouse_down_point.Y;
                
                Program.fpl.Left = e.X - mouse_down_point.X + PL_position.X;
                Program.fpl.Top  = e.Y - mouse_down_point.Y + PL_position.Y;
            }
        }

        //
        // MouseDown
        //
        private void formMain_MouseDown(object sender, MouseEventArgs e) {
            Point p = new Point(0, 0);
            // Controls inside panel1 report Location relative to panel1, so the panel's position
            // is added to convert the grab point to form coordinates.
            if (((Control)sender).Parent != this)
                p = ((Control)sender).Parent.Location;

            this.Cursor = Cursors.SizeAll;
            mouse_down = true;
            mouse_down_point = new Point(((Control)sender).Location.X + e.X + p.X, ((Control)sender).Location.Y + e.Y + p.Y);
            // Taken while both windows are still in place, before any move.
            PL_position = new Point(Program.fpl.Left - this.Left, Program.fpl.Top - this.Top);
        }

        //
        // MouseUp
        //
        private void formMain_MouseUp(object sender, MouseEventArgs e) {
            this.Cursor = Cursors.Default;
            mouse_down = false;
        }

        //
        // FormSize
        //
        private void formMain_SizeChanged(object sender, EventArgs e) {
            // Keeps the right cap flush with the right edge after a resize.
            this.rimg.Left = this.Width - rimg.Width;
        }

        //
        // Кнопка Playlist
        //
        private void PL_ClickButton(object sender, EventArgs e) {
            // Shows or hides the playlist form to match PL.Checked.
            if (this.PL.Checked) {
                Program.fpl.Show();
            } else {
                Program.fpl.Hide();
            }
        }

        //
        // Кнопка Play/Pause
        //
        private void PlayPause_ClickButton(object sender, EventArgs e) {
            Program.fpl.Play();
        }

        //
        // Кнопка Stop
        //
        private void Stop_ClickButton(object sender, EventArgs e) {
            Mp3.Stop();
        }

        //
        // Кнопка Prev
        //
        private void Prev_ClickButton(object sender, EventArgs e) {
            Program.fpl.Prev();
        }

        //
        // Кнопка Next
        //
        private void Next_ClickButton(object sender, EventArgs e) {
            Program.fpl.Next();
        }

        //
        // Слайдер позиции
        //
        private void slider1_SliderChanged(object sender, EventArgs e) {
            // Seeks only while a track is open; with Mp3Status.Closed, moving the slider has no
            // effect.
            if (Mp3.Status != Mp3Status.Closed) 
                Mp3.Position = slider1.Value;
        }

    }
}
