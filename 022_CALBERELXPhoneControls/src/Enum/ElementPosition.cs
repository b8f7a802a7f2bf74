/*
 * Lists the positions that ElementPositioner assigns to item containers.
 */
namespace CALBEREL.XPhone.Controls.Enum;

public enum ElementPosition
{
    First,
    Middle,
    Last
}
