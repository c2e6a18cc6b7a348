// Stand-in of the host framework: the framework's enumerations used by the instruments.
namespace torneTec.Common.Automation.Enums
{
    public enum AlignmentConstants
    {
        vicLeftTop = 0,
        vicLeftMiddle = 1,
        vicLeftBottom = 2,
        vicMiddleTop = 3,
        vicMiddleMiddle = 4,
        vicMiddleBottom = 5,
        vicRightTop = 6,
        vicRightMiddle = 7,
        vicRightBottom = 8
    }

    public enum AlignmentHorizontalConstants
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public enum AlignmentVerticalConstants
    {
        Top = 0,
        Middle = 1,
        Bottom = 2
    }

    public enum LedStyleConstants
    {
        F3DStyle = 0,
        Plain = 1,
        Rect = 2
    }

    public enum PictureStyleConstants
    {
        vicStylePopUp = 0,
        vicStyleStretch = 1,
        vicStyleTile = 2,
        vicStyleCenter = 3
    }

    public enum FrameStyleConstants
    {
        Flat = 0
    }

    public enum DSTEnumSupportedDataType
    {
        DSTEnumSupportedDataTypeRaw = 0,
        DSTEnumSupportedDataTypeConverted = 1
    }
}
