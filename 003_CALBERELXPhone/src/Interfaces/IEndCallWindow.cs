/*
 * Single method TryCloseWindow, taking the XPConversation it concerns.
 */
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface IEndCallWindow
{
    void TryCloseWindow(XPConversation a_conversation);
}
