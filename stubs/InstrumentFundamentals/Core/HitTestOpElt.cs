// Stand-in of the host framework: base of an instrument's operating element, placed in thousandths of the instrument.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torneTec.Visualization.Automation;
using torneTec.Visualization.Instruments;
using torneTec.Visualization.Instruments.MFCDeserialization;

namespace torneTec.Visualization.Layouter
{
    public interface IOpEltCollection
    {
        void AddItem(HitTestOpElt opElt);
        void RemoveItem(HitTestOpElt opElt);
    }

    [Serializable]
    public abstract class HitTestOpElt : IViOpElt, ISerializable, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private InstrumentRoot m_Owner;
        private int m_X;
        private int m_Y;
        private int m_Width = 1000;
        private int m_Height = 1000;
        [NonSerialized]
        private Rectangle m_CalculatedBounds;

        protected HitTestOpElt(InstrumentRoot owner, IOpEltCollection owningCollection)
        {
            m_Owner = owner;
        }

        protected HitTestOpElt(SerializationInfo info, StreamingContext context)
        {
            m_Owner = (InstrumentRoot)info.GetValue("Owner", typeof(InstrumentRoot));
            m_X = info.GetInt32("X");
            m_Y = info.GetInt32("Y");
            m_Width = info.GetInt32("Width");
            m_Height = info.GetInt32("Height");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Owner", m_Owner, typeof(InstrumentRoot));
            info.AddValue("X", m_X);
            info.AddValue("Y", m_Y);
            info.AddValue("Width", m_Width);
            info.AddValue("Height", m_Height);
        }

        [Browsable(false)]
        public InstrumentRoot Owner
        {
            get { return m_Owner; }
        }

        [Browsable(false)]
        public int X
        {
            get { return m_X; }
            set { m_X = value; }
        }

        [Browsable(false)]
        public int Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }

        [Browsable(false)]
        public int Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        [Browsable(false)]
        public int Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        // X, Y, Width and Height are thousandths of the owner's pixel bounds.
        [Browsable(false)]
        public Rectangle Bounds
        {
            get
            {
                Rectangle owner = m_Owner.Bounds;
                return new Rectangle(owner.X + owner.Width * m_X / 1000, owner.Y + owner.Height * m_Y / 1000,
                    owner.Width * m_Width / 1000, owner.Height * m_Height / 1000);
            }
        }

        // The placement set by the element's constructor is kept; a legacy record adds nothing the base uses.
        public virtual void InitializeFromReader(OpEltReader reader)
        {
        }

        protected abstract void CalculateContent();

        protected abstract void DrawContent(PaintEventArgs e);

        public void Paint(PaintEventArgs e)
        {
            Rectangle bounds = Bounds;
            if (bounds != m_CalculatedBounds)
            {
                m_CalculatedBounds = bounds;
                CalculateContent();
            }
            DrawContent(e);
        }

        public virtual void Invalidate()
        {
            Invalidate(Bounds);
        }

        public void Invalidate(Rectangle rect)
        {
            m_Owner.Invalidate(rect);
        }

        public void SetModified()
        {
            m_Owner.SetModified();
        }

        protected void FirePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public virtual void Dispose()
        {
        }
    }
}
