// Stand-in of the host framework: the state every instrument has on a panel (bounds, active, valid, lifecycle events).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Layouter
{
    public abstract class InstrumentCore
    {
        private bool m_IsActive = true;
        private bool m_IsValid = true;
        private Rectangle m_Bounds;

        public event EventHandler Created;

        public event EventHandler EndDeleting;

        // Raised by Invalidate; the host repaints the given area.
        public event InvalidateEventHandler Invalidated;

        [Browsable(false)]
        public bool IsActive
        {
            get { return m_IsActive; }
            protected set { m_IsActive = value; }
        }

        [Browsable(false)]
        public bool IsValid
        {
            get { return m_IsValid; }
            protected set { m_IsValid = value; }
        }

        // Pixel bounds on the panel.
        public Rectangle Bounds
        {
            get { return m_Bounds; }
            set
            {
                if (m_Bounds != value)
                {
                    Rectangle old = m_Bounds;
                    m_Bounds = value;
                    Invalidate(Rectangle.Union(old, value));
                }
            }
        }

        public void Invalidate()
        {
            Invalidate(m_Bounds);
        }

        public void Invalidate(Rectangle rect)
        {
            Invalidated?.Invoke(this, new InvalidateEventArgs(rect));
        }

        protected void RaiseCreated()
        {
            Created?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseEndDeleting()
        {
            EndDeleting?.Invoke(this, EventArgs.Empty);
        }
    }
}
