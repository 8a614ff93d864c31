/*
 * Declares four interaction states a control can be drawn in.
 */
namespace CSharpWin
{
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused,
    }
}
