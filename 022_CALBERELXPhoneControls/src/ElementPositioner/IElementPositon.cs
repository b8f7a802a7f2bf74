/*
 * Lets ElementPositioner read and set an item container's ElementPosition.
 */
using CALBEREL.XPhone.Controls.Enum;

namespace CALBEREL.XPhone.Controls.ElementPositioner;

public interface IElementPositon
{
    ElementPosition ElementPosition { get; }
    void _SetElementPosition(ElementPosition position);
}
