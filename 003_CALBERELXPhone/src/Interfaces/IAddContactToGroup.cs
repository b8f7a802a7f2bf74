/*
 * Exposes a settable XPContact together with a Close method.
 */
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface IAddContactToGroup
{
    XPContact Contact { get; set; }

    void Close();
}
