// Stand-in of the host framework: a picture loaded from a file (or embedded) and drawn into an extent.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Common;
using torneTec.Common.Automation.Enums;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.MFCDeserialization;

namespace torneTec.Visualization
{
    [Serializable]
    public class Picture : IDisposable
    {
        [NonSerialized]
        private InstrumentRoot m_Owner;
        [NonSerialized]
        private Image m_Image;
        [NonSerialized]
        private bool m_ImageLoaded;
        private string m_PicturePath = "";
        private PictureStyleConstants m_Style = PictureStyleConstants.vicStyleStretch;
        private bool m_Visible;
        private bool m_Embedded;
        private byte[] m_EmbeddedData;
        private Rectangle m_Extent;
        [NonSerialized]
        private string m_FullPath;

        public InstrumentRoot Owner
        {
            set
            {
                m_Owner = value;
                if (!m_Embedded)
                {
                    ResetImage();
                }
            }
        }

        public string PicturePath
        {
            get { return m_PicturePath; }
            set
            {
                m_PicturePath = value ?? "";
                if (m_Embedded)
                {
                    m_EmbeddedData = ReadFile();
                }
                ResetImage();
            }
        }

        public PictureStyleConstants Style
        {
            get { return m_Style; }
            set { m_Style = value; }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }

        // While embedded the picture keeps the file's bytes, so it still draws after the file is gone.
        public bool Embedded
        {
            get { return m_Embedded; }
            set
            {
                if (value != m_Embedded)
                {
                    m_EmbeddedData = value ? ReadFile() : null;
                    m_Embedded = value;
                    ResetImage();
                }
            }
        }

        public Image Image
        {
            get
            {
                if (!m_ImageLoaded)
                {
                    m_ImageLoaded = true;
                    m_Image = CreateImage(m_Embedded ? m_EmbeddedData : ReadFile());
                }
                return m_Image;
            }
        }

        public void SetExtent(Rectangle extent)
        {
            m_Extent = extent;
        }

        public void Draw(PaintEventArgs e)
        {
            DrawImage(e.Graphics, null);
        }

        public void DrawGray(PaintEventArgs e)
        {
            ColorMatrix gray = new ColorMatrix(new float[][]
            {
                new float[] { 0.3f, 0.3f, 0.3f, 0, 0 },
                new float[] { 0.59f, 0.59f, 0.59f, 0, 0 },
                new float[] { 0.11f, 0.11f, 0.11f, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            });
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(gray);
                DrawImage(e.Graphics, attributes);
            }
        }

        // The path is saved relative to the owner's working root, if it lies under it.
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            m_FullPath = m_PicturePath;
            IEnvironmentInfo environment = m_Owner == null ? null : m_Owner.GetClientComponent<IEnvironmentInfo>();
            m_PicturePath = PathConversionHelper.GetPathForSaving(environment == null ? null : environment.WorkingRoot, m_PicturePath);
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            m_PicturePath = m_FullPath;
        }

        public void InitializeFromReader(PictureReader reader)
        {
            m_Style = reader.Style;
            PicturePath = reader.Path;
        }

        public void Dispose()
        {
            ResetImage();
        }

        // Stretch fills the extent, tile repeats the image from its top left, center centres the
        // image at its own size, pop-up puts it at its own size at the extent's top left; all clip to the extent.
        private void DrawImage(Graphics g, ImageAttributes attributes)
        {
            Image image = m_Visible ? Image : null;
            if (image == null || m_Extent.Width <= 0 || m_Extent.Height <= 0)
            {
                return;
            }
            Size size = image.Size;
            GraphicsState state = g.Save();
            g.SetClip(m_Extent, CombineMode.Intersect);
            switch (m_Style)
            {
                case PictureStyleConstants.vicStyleStretch:
                    DrawAt(g, image, m_Extent, attributes);
                    break;
                case PictureStyleConstants.vicStyleTile:
                    for (int y = m_Extent.Top; size.Height > 0 && y < m_Extent.Bottom; y += size.Height)
                    {
                        for (int x = m_Extent.Left; size.Width > 0 && x < m_Extent.Right; x += size.Width)
                        {
                            DrawAt(g, image, new Rectangle(new Point(x, y), size), attributes);
                        }
                    }
                    break;
                case PictureStyleConstants.vicStyleCenter:
                    DrawAt(g, image, new Rectangle(m_Extent.X + (m_Extent.Width - size.Width) / 2, m_Extent.Y + (m_Extent.Height - size.Height) / 2, size.Width, size.Height), attributes);
                    break;
                case PictureStyleConstants.vicStylePopUp:
                    DrawAt(g, image, new Rectangle(m_Extent.Location, size), attributes);
                    break;
            }
            g.Restore(state);
        }

        private static void DrawAt(Graphics g, Image image, Rectangle target, ImageAttributes attributes)
        {
            g.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }

        private void ResetImage()
        {
            if (m_Image != null)
            {
                m_Image.Dispose();
                m_Image = null;
            }
            m_ImageLoaded = false;
        }

        private byte[] ReadFile()
        {
            string path = ResolvePath();
            return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        // A relative path is taken relative to the owner's working root, if there is one.
        private string ResolvePath()
        {
            if (String.IsNullOrEmpty(m_PicturePath))
            {
                return null;
            }
            try
            {
                if (Path.IsPathRooted(m_PicturePath))
                {
                    return m_PicturePath;
                }
                IEnvironmentInfo environment = m_Owner == null ? null : m_Owner.GetClientComponent<IEnvironmentInfo>();
                string root = environment == null ? null : environment.WorkingRoot;
                return String.IsNullOrEmpty(root) ? Path.GetFullPath(m_PicturePath) : Path.Combine(root, m_PicturePath);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static Image CreateImage(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
