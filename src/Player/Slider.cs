using System;
using System.Drawing;
using System.Windows.Forms;

namespace Player
{
    /// <summary>
    /// A skinned position bar. The played part runs from the left edge to Value/Max of the width:
    /// ImageSliderLeft, then ImageSliderCenter stretched, then ImageSliderEnd as the thumb.
    /// </summary>
    public class Slider : Control
    {
        private ulong slider_value = 0;
        public Image ImageLeft { get; set; }
        public Image ImageRight { get; set; }
        public Image ImageSliderLeft { get; set; }
        public Image ImageSliderCenter { get; set; }
        public Image ImageSliderEnd { get; set; }
        public ulong Max { get; set; }
        /// <summary>
        /// Raised only when the user moves the slider, not when Value is set from code.
        /// </summary>
        public event EventHandler SliderChanged;

        public ulong Value
        {
            get { return slider_value; }
            set
            {
                slider_value = value;
                Invalidate();
            }
        }

        //
        // Paint
        //
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.DrawImage(ImageLeft, 0, 0, ImageLeft.Width, Height);
            g.DrawImage(ImageRight, Width - ImageRight.Width, 0, ImageRight.Width, Height);
            int played = Max == 0 ? 0 : (int)((ulong)Width * slider_value / Max);
            int end = Math.Max(played - ImageSliderEnd.Width, 0);
            g.DrawImage(ImageSliderLeft, 0, 0, ImageSliderLeft.Width, Height);
            if (end > ImageSliderLeft.Width)
                g.DrawImage(ImageSliderCenter, ImageSliderLeft.Width, 0, end - ImageSliderLeft.Width, Height);
            g.DrawImage(ImageSliderEnd, end, 0, ImageSliderEnd.Width, Height);
        }

        //
        // MouseDown
        //
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Slide(e);
        }

        //
        // MouseMove
        //
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Slide(e);
        }

        private void Slide(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            Value = Max * (ulong)Math.Max(0, Math.Min(e.X, Width)) / (ulong)Width;
            if (SliderChanged != null) SliderChanged(this, EventArgs.Empty);
        }
    }
}
