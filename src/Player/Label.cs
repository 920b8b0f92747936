using System;
using System.Drawing;
using System.Windows.Forms;

namespace Player
{
    /// <summary>
    /// A skinned label: BackgroundImage across, ImageLeft and ImageRight at its ends, and Text in
    /// LabelFont, placed by LabelTextAlign inside LabelPadding.
    /// </summary>
    public class Label : Control
    {
        public Image ImageLeft { get; set; }
        public Image ImageRight { get; set; }
        public Font LabelFont { get; set; }
        public Padding LabelPadding { get; set; }
        public ContentAlignment LabelTextAlign { get; set; }

        //
        // TextChanged
        //
        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        //
        // Paint
        //
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(ImageLeft, 0, 0, ImageLeft.Width, Height);
            e.Graphics.DrawImage(ImageRight, Width - ImageRight.Width, 0, ImageRight.Width, Height);
            // ContentAlignment holds one bit a place: the left, centre and right columns are
            // 0x111, 0x222 and 0x444, the top, middle and bottom rows 0x007, 0x070 and 0x700.
            int align = (int)LabelTextAlign;
            using (StringFormat format = new StringFormat(StringFormatFlags.LineLimit))
            using (Brush brush = new SolidBrush(ForeColor))
            {
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.Alignment = (align & 0x111) != 0 ? StringAlignment.Near : (align & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
                format.LineAlignment = align < 0x10 ? StringAlignment.Near : align < 0x100 ? StringAlignment.Center : StringAlignment.Far;
                Rectangle area = new Rectangle(LabelPadding.Left, LabelPadding.Top, Width - LabelPadding.Horizontal, Height - LabelPadding.Vertical);
                e.Graphics.DrawString(Text, LabelFont, brush, area, format);
            }
        }
    }
}
