// Stand-in of the host framework: general automation interfaces of instruments and their parts.
using System.Drawing;
using System.Runtime.InteropServices;

namespace torneTec.Visualization.Automation
{
    [ComVisible(true)]
    public interface IViOpElt
    {
    }

    [ComVisible(true)]
    public interface IRectangle
    {
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
    }

    [ComVisible(true)]
    public interface IViMinMaxValue
    {
    }

    [ComVisible(true)]
    public interface IViBackgroundTransparent
    {
    }

    [ComVisible(true)]
    public interface IViBorder
    {
    }

    [ComVisible(true)]
    public interface IViCaptions
    {
    }

    [ComVisible(true)]
    public interface IViCustomValueConversion
    {
    }

    [ComVisible(true)]
    public interface IViDisplaySettings
    {
    }

    public enum SelectionBorderStyle
    {
        selectionBorderStyleNone,
        selectionBorderStyleDotted,
        selectionBorderStyleSolid
    }

    // OLE colours are 0x00BBGGRR.
    public static class ConversionHelper
    {
        public static int ConvertColorToOBGR(Color color)
        {
            return ColorTranslator.ToOle(Color.FromArgb(color.R, color.G, color.B));
        }

        public static Color ConvertOBGRToColor(int oleColor)
        {
            return Color.FromArgb(oleColor & 0xFF, (oleColor >> 8) & 0xFF, (oleColor >> 16) & 0xFF);
        }
    }
}
