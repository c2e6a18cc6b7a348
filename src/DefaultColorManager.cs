using System.Collections.Generic;
using System.Drawing;

namespace torneTec.Visualization.Instruments
{
    // Hands out default LED colours so that the states of one instrument get distinct colours.
    // Every colour a Led holds is counted (AddColor/ReleaseColor); GetDefaultColor picks the
    // least used palette colour and leaves the counting to the Led that takes it.
    internal class DefaultColorManager
    {
        private static readonly Color[] s_Palette =
        {
            Color.FromArgb(255, 0, 0), Color.FromArgb(0, 192, 0), Color.FromArgb(0, 0, 255),
            Color.FromArgb(255, 255, 0), Color.FromArgb(0, 255, 255), Color.FromArgb(255, 0, 255),
            Color.FromArgb(255, 128, 0), Color.FromArgb(128, 0, 255), Color.FromArgb(128, 255, 0),
            Color.FromArgb(0, 128, 255), Color.FromArgb(255, 0, 128), Color.FromArgb(128, 128, 128)
        };

        private readonly Dictionary<int, int> m_UseCount = new Dictionary<int, int>();

        public Color GetDefaultColor()
        {
            Color best = s_Palette[0];
            int bestCount = int.MaxValue;
            foreach (Color color in s_Palette)
            {
                int count;
                m_UseCount.TryGetValue(color.ToArgb(), out count);
                if (count < bestCount)
                {
                    best = color;
                    bestCount = count;
                }
            }
            return best;
        }

        public void AddColor(Color color)
        {
            int count;
            m_UseCount.TryGetValue(color.ToArgb(), out count);
            m_UseCount[color.ToArgb()] = count + 1;
        }

        public void ReleaseColor(Color color)
        {
            int count;
            if (m_UseCount.TryGetValue(color.ToArgb(), out count))
            {
                if (count > 1)
                    m_UseCount[color.ToArgb()] = count - 1;
                else
                    m_UseCount.Remove(color.ToArgb());
            }
        }
    }
}
