/*
 * Conversation control contract exposing visibility, a read-only DataContext and DispatchDispose.
 */
using System.Windows.Forms.Design;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface ICtrlConversation
{
    bool IsVisible { get; }

    void DispatchDispose();

    object DataContext { get; }
}
