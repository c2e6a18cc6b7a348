// Stand-in of the host framework: text layout and disabled-text drawing helpers.
using System.Drawing;
using torneTec.Common.Automation.Enums;

namespace torneTec.Visualization.Renderer
{
    public static class StringFormatHelper
    {
        public static StringFormat CreateStringFormat(bool wordWrap, bool lineLimit, AlignmentConstants alignment)
        {
            StringFormat format = new StringFormat();
            int index = (int)alignment;
            if (index < 0 || index > 8)
            {
                index = (int)AlignmentConstants.vicMiddleMiddle;
            }
            // The nine values run left/middle/right (outer) by top/middle/bottom (inner).
            format.Alignment = (StringAlignment)(index / 3);
            format.LineAlignment = (StringAlignment)(index % 3);
            if (!wordWrap)
            {
                format.FormatFlags |= StringFormatFlags.NoWrap;
            }
            if (lineLimit)
            {
                format.FormatFlags |= StringFormatFlags.LineLimit;
            }
            return format;
        }
    }

    public static class DisabledRenderer
    {
        // Embossed text: the lower-right colour offset by one pixel, the upper-left colour on top.
        public static void DrawDisabledText(Graphics g, string text, Font font, Color leftUp, Color rightDown, Rectangle bounds, StringFormat format)
        {
            Rectangle shifted = bounds;
            shifted.Offset(1, 1);
            using (SolidBrush brush = new SolidBrush(rightDown))
            {
                g.DrawString(text, font, brush, shifted, format);
            }
            using (SolidBrush brush = new SolidBrush(leftUp))
            {
                g.DrawString(text, font, brush, bounds, format);
            }
        }
    }
}
