// Stand-in of the host framework: settings shared by all instruments (global text font).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization
{
    public class GlobalProperties
    {
        public event Action GlobalTextFontChanged;

        private Font m_TextFont = Control.DefaultFont;

        public Font TextFont
        {
            get { return m_TextFont; }
            set
            {
                if (value != null && !value.Equals(m_TextFont))
                {
                    m_TextFont = value;
                    GlobalTextFontChanged?.Invoke();
                }
            }
        }
    }
}
