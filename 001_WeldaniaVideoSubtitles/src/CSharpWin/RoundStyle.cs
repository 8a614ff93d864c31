/*
 * Declares eight options for which corners of a shape are rounded.
 */
namespace CSharpWin
{
    public enum RoundStyle
    {
        None,
        All,
        Left,
        Right,
        Top,
        Bottom,
        BottomLeft,
        BottomRight,
    }
}
