/*
 * Edge names Left, Top, Right, Bottom and None, valued 0 to 4.
 */
namespace CALBEREL.XPhone.Enums;

public enum ABEdge
{
    Left,
    Top,
    Right,
    Bottom,
    None
}
