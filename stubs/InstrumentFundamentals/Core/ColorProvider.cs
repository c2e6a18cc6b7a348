// Stand-in of the host framework: colours for read-only and disabled drawing.
using System.Drawing;

namespace torneTec.Visualization
{
    public class ColorProvider
    {
        public Color ForegroundReadonly
        {
            get { return SystemColors.GrayText; }
        }

        public Color ForegroundDisabledLeftUpUnSelected
        {
            get { return SystemColors.ControlLightLight; }
        }

        public Color ForegroundDisabledRightDown
        {
            get { return SystemColors.ControlDark; }
        }
    }
}
