/*
 * Single member ResetMinHeight, taking no arguments and returning nothing.
 */
namespace CALBEREL.XPhone.Interfaces;

public interface IPopOutConversation
{
    void ResetMinHeight();
}
