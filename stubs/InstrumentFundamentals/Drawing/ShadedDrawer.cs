// Stand-in of the host framework: draws a part of an instrument with a transparency.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace torneTec.Visualization.Layouter
{
    public static class ShadedDrawer
    {
        // Lets draw paint into an off-screen bitmap covering bounds, then blends it onto e.Graphics with alpha.
        public static void DrawTransparent(PaintEventArgs e, Action<PaintEventArgs> draw, Rectangle bounds, byte alpha)
        {
            if (alpha == 255)
            {
                draw(e);
                return;
            }
            if (alpha == 0 || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.TranslateTransform(-bounds.X, -bounds.Y);
                    draw(new PaintEventArgs(g, bounds));
                }
                ColorMatrix matrix = new ColorMatrix();
                matrix.Matrix33 = alpha / 255f;
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(matrix);
                    e.Graphics.DrawImage(bitmap, bounds, 0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
                }
            }
        }
    }
}
