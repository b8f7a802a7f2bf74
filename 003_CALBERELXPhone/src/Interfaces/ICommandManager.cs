/*
 * Lets an implementer hold a settable XPCommandManager instance.
 */
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Interfaces;

public interface ICommandManager
{
  XPCommandManager CommandManager { get; set; }
}
