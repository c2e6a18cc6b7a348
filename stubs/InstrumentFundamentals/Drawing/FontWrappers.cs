// Stand-in of the host framework: font wrappers handed out to automation and the property grid.
using System;
using System.Drawing;
using torneTec.Visualization.Automation.Internal;
using torneTec.Visualization.Instruments;

namespace torneTec.Visualization.Automation
{
    public interface IFontWrapper
    {
        Font Font { get; set; }
    }
}

namespace torneTec.Visualization.Layouter
{
    using torneTec.Visualization.Automation;

    public interface ICustomFontAccessOnlyForSerialization
    {
        Font Font { get; }
    }

    public class VisualizationFontWrapper : IFontWrapper, IDisposable
    {
        private Font m_Font;

        public VisualizationFontWrapper(Font font)
        {
            m_Font = font;
        }

        public virtual Font Font
        {
            get { return m_Font; }
            set
            {
                m_Font = value;
                OnFontChanged();
            }
        }

        public event EventHandler FontChanged;

        protected void OnFontChanged()
        {
            FontChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            FontChanged = null;
        }
    }

    // Follows the owner's global text font while the owner uses no custom fonts; setting a font
    // stores it as the custom font and switches the owner to custom fonts.
    public class TextFontWrapper : VisualizationFontWrapper, ICustomFontAccessOnlyForSerialization
    {
        private InstrumentRoot m_Owner;

        public TextFontWrapper(InstrumentRoot owner, Font font)
            : base(font ?? GlobalFontOf(owner) ?? SystemFonts.DefaultFont)
        {
            m_Owner = owner;
            if (m_Owner != null && m_Owner.GlobalProperties != null)
            {
                m_Owner.GlobalProperties.GlobalTextFontChanged += OnGlobalTextFontChanged;
            }
        }

        public override Font Font
        {
            get
            {
                return UsesCustomFont ? base.Font : (GlobalFontOf(m_Owner) ?? base.Font);
            }
            set
            {
                ISupportsCustomFontInternal custom = m_Owner as ISupportsCustomFontInternal;
                if (custom != null)
                {
                    custom.UseCustomFonts = true;
                }
                base.Font = value;
            }
        }

        Font ICustomFontAccessOnlyForSerialization.Font
        {
            get { return base.Font; }
        }

        private bool UsesCustomFont
        {
            get
            {
                ISupportsCustomFontInternal custom = m_Owner as ISupportsCustomFontInternal;
                return custom == null || custom.UseCustomFonts;
            }
        }

        private static Font GlobalFontOf(InstrumentRoot owner)
        {
            return owner != null && owner.GlobalProperties != null ? owner.GlobalProperties.TextFont : null;
        }

        private void OnGlobalTextFontChanged()
        {
            if (!UsesCustomFont)
            {
                OnFontChanged();
            }
        }

        public override void Dispose()
        {
            if (m_Owner != null && m_Owner.GlobalProperties != null)
            {
                m_Owner.GlobalProperties.GlobalTextFontChanged -= OnGlobalTextFontChanged;
            }
            base.Dispose();
        }
    }
}
