/*
 * Disposal extensions for commands: the list overload calls SmartDispose on every non-null
 * command, and the toolbar overload clears the toolbar and then SmartDisposes it. Both return at
 * once on null.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class ToolbarHelper
    {
        public static void Dispose(this IReadOnlyList<XPCommand> a_commands)
        {
            if (a_commands == null)
                return;

            // Null entries are skipped.
            foreach (var xpContactCommand in a_commands.Where(a_command => a_command != null))
                xpContactCommand.SmartDispose();
        }

        public static void Dispose<T>(this XPCommandToolbar<T> a_toolbar) where T : class
        {
            if (a_toolbar == null)
                return;

            a_toolbar.Clear(); // dispose commands from list!
            a_toolbar.SmartDispose();
        }
    }
}
