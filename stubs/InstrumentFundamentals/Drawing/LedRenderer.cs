// Stand-in of the host framework: draws an LED lamp.
using System.Drawing;
using System.Drawing.Drawing2D;
using torneTec.Common.Automation.Enums;

namespace torneTec.Common.Types.Renderer
{
    public static class LedRenderer
    {
        public static void Draw(Graphics g, Rectangle bounds, Color ledColor, LedStyleConstants style, Color frameColor, FrameStyleConstants frameStyle, bool reflectionVisible, bool noValue, bool disabled)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            if (noValue || disabled)
            {
                int grey = (int)(ledColor.R * 0.3 + ledColor.G * 0.59 + ledColor.B * 0.11);
                grey = (grey + 2 * 192) / 3;
                ledColor = Color.FromArgb(ledColor.A, grey, grey, grey);
                frameColor = Color.FromArgb(frameColor.A, 128, 128, 128);
            }
            SmoothingMode oldMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            bool rect = style == LedStyleConstants.Rect;
            using (GraphicsPath path = new GraphicsPath())
            {
                if (rect)
                {
                    path.AddRectangle(bounds);
                }
                else
                {
                    path.AddEllipse(bounds);
                }
                if (style == LedStyleConstants.F3DStyle)
                {
                    using (PathGradientBrush brush = new PathGradientBrush(path))
                    {
                        brush.CenterPoint = new PointF(bounds.X + bounds.Width * 0.4f, bounds.Y + bounds.Height * 0.4f);
                        brush.CenterColor = Blend(ledColor, Color.White, 0.5f);
                        brush.SurroundColors = new Color[] { Blend(ledColor, Color.Black, 0.45f) };
                        g.FillPath(brush, path);
                    }
                }
                else
                {
                    using (SolidBrush brush = new SolidBrush(ledColor))
                    {
                        g.FillPath(brush, path);
                    }
                }
                if (reflectionVisible)
                {
                    DrawReflection(g, bounds, rect);
                }
                using (Pen pen = new Pen(frameColor))
                {
                    g.DrawPath(pen, path);
                }
            }
            g.SmoothingMode = oldMode;
        }

        private static void DrawReflection(Graphics g, Rectangle bounds, bool rect)
        {
            Rectangle spot = rect
                ? new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height / 3)
                : new Rectangle(bounds.X + bounds.Width / 5, bounds.Y + bounds.Height / 10, bounds.Width * 3 / 5, bounds.Height * 2 / 5);
            if (spot.Width <= 0 || spot.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(spot.X, spot.Y - 1, spot.Width, spot.Height + 2), Color.FromArgb(170, Color.White), Color.FromArgb(0, Color.White), LinearGradientMode.Vertical))
            {
                if (rect)
                {
                    g.FillRectangle(brush, spot);
                }
                else
                {
                    g.FillEllipse(brush, spot);
                }
            }
        }

        private static Color Blend(Color color, Color with, float amount)
        {
            return Color.FromArgb(color.A,
                (int)(color.R + (with.R - color.R) * amount),
                (int)(color.G + (with.G - color.G) * amount),
                (int)(color.B + (with.B - color.B) * amount));
        }
    }
}
