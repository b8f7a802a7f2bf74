/*
 * Provides a menu command and a default command as ICommand values.
 */
using System.Windows.Input;

namespace CALBEREL.XPhone.Interfaces;

public interface IJournalCommandInfo
{
  ICommand GetShowMenuCommand();
  ICommand GetDefaultCommand();
}
