/*
 * Lists four icon placements: Right, Left, Top and Bottom.
 */
namespace CALBEREL.XPhone.Controls.Enum;

public enum IconPosition
{
    Right,
    Left,
    Top,
    Bottom
}
