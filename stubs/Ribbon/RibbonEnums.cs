// Stands in for the enums of the outside Ribbon control; only the members the forms name.
// The numbers are those the designers cast: (RibbonOrbStyle)2, (RibbonElementSizeMode)3.
namespace System.Windows.Forms
{
    public enum RibbonWindowMode
    {
        InsideWindow
    }

    public enum RibbonOrbStyle
    {
        Office_2013 = 2,
        Office_2010_Extended
    }

    public enum RibbonTheme
    {
        Black,
        Green
    }

    public enum RibbonArrowDirection
    {
        Left
    }

    public enum RibbonButtonStyle
    {
        Normal,
        DropDown
    }

    public enum RibbonElementSizeMode
    {
        Large,
        Medium = 3
    }
}
