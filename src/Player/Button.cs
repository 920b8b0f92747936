/*
 * A skinned Control that paints one of three images for its mouse state and raises ClickButton
 * when a press is released inside it. The mouse overrides move State through Normal, MouseOn and
 * MouseDown, and the State setter invalidates so that OnPaint draws the matching image.
 * ClickButtonEvent is public, so code can click the button without the mouse. In toggle mode it
 * flips Checked before it raises the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Player
{
    public enum ButtonState
    {
        Normal,
        MouseOn,
        MouseDown
    }

    /// <summary>
    /// A skinned button that paints the image of its State. With IsChecked it is a toggle, and
    /// Checked flips before ClickButton is raised.
    /// </summary>
    public class Button : Control
    {
        private ButtonState state = ButtonState.Normal;
        public Image ImageNormal { get; set; }
        public Image ImageMouseOn { get; set; }
        public Image ImageMouseDown { get; set; }
        public bool IsChecked { get; set; }
        public bool Checked { get; set; }
        public event EventHandler ClickButton;

        public ButtonState State
        {
            get { return state; }
            set
            {
                state = value;
                // Repaints on every set, even when the state has not changed.
                Invalidate();
            }
        }

        public void ClickButtonEvent()
        {
            // Flipping first lets ClickButton handlers read the new Checked value.
            if (IsChecked) Checked = !Checked;
            if (ClickButton != null) ClickButton(this, EventArgs.Empty);
        }

        //
        // Paint
        //
        protected override void OnPaint(PaintEventArgs e)
        {
            Image image = ImageNormal;
            if (state == ButtonState.MouseOn) image = ImageMouseOn;
            if (state == ButtonState.MouseDown) image = ImageMouseDown;
            e.Graphics.DrawImage(image, ClientRectangle);
        }

        //
        // MouseEnter
        //
        protected override void OnMouseEnter(EventArgs e)
        {
            State = ButtonState.MouseOn;
            base.OnMouseEnter(e);
        }

        //
        // MouseLeave
        //
        protected override void OnMouseLeave(EventArgs e)
        {
            State = ButtonState.Normal;
            base.OnMouseLeave(e);
        }

        //
        // MouseDown
        //
        protected override void OnMouseDown(MouseEventArgs e)
        {
            State = ButtonState.MouseDown;
            base.OnMouseDown(e);
        }

        //
        // MouseUp
        //
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // MouseUp handlers run before any click is raised.
            base.OnMouseUp(e);
            // A release outside the button takes the press back.
            if (ClientRectangle.Contains(e.Location))
            {
                // The pointer is still over the button, so it goes back to the hover image rather
                // than to Normal.
                State = ButtonState.MouseOn;
                ClickButtonEvent();
            }
            else State = ButtonState.Normal;
        }
    }
}
