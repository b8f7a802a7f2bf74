/*
 * Builds and opens a command context menu for a control or an image. Each public extension method
 * uses the target's ContextMenu only if it is a CommandsContextMenu and hands it to
 * CreateContextMenu with a toolbar id and the empty context. CreateContextMenu asks the command
 * manager for a command toolbar, stores the target in the toolbar data, fills the commands, and
 * when there is at least one, binds them to the menu and opens it at the mouse pointer.
 */
using CALBEREL.XPhone.Model;
using System.Windows;
using System.Windows.Controls;
using System.Threading;


namespace CALBEREL.XPhone.Controls
{
    public static class ControlHelper
    {
        public static void CreateCommandsContextMenu(this Control a_target, XPCommandManager a_commandManager)
        {
            // Attach context menu to control.
            CommandsContextMenu menu = a_target.ContextMenu as CommandsContextMenu;
            // When the existing ContextMenu is not a CommandsContextMenu, menu is null and nothing
            // is shown.
            CreateContextMenu<XPEmptyContext>(a_target, menu, a_commandManager, XPCommandToolbarId.CommonTextBoxOperations, XPEmptyContext.Instance);
        }

        public static void CreateImageCommandsContextMenu(this Image a_target, XPCommandManager a_commandManager)
        {
            // Attach context menu to control.
            CommandsContextMenu menu = a_target.ContextMenu as CommandsContextMenu;
            CreateContextMenu<XPEmptyContext>(a_target, menu, a_commandManager, XPCommandToolbarId.CommonImageOperations, XPEmptyContext.Instance);
        }

        static private void CreateContextMenu<T>(UIElement a_target, CommandsContextMenu a_contextMenu, XPCommandManager a_commandManager, XPCommandToolbarId a_toolBarId, T a_context, string menukey = "ContextMenuTarget") where T : class
        {
            if (a_contextMenu == null)
            {
                return;
            }
            if (a_commandManager == null)
            {
                return;
            }

            var commandToolbar = a_commandManager.CreateCommandToolbar<T>(
                            a_toolBarId,
                            null,
                            null,
                            null,
                            null,
                            SynchronizationContext.Current);
            // Places the target element in the toolbar data under menukey, "ContextMenuTarget"
            // unless another key is passed.
            commandToolbar.ToolbarData.SetValue(menukey, a_target);

            // Collection is read only after this call; a null or empty collection leaves the menu
            // unchanged and closed.
            commandToolbar.GetCommands(a_context, false);
            var menuItems = commandToolbar.Collection;
            if (menuItems != null && menuItems.Count > 0)
            {
                a_contextMenu.Initialize();
                a_contextMenu.ItemsSource = menuItems;
                a_contextMenu.IsOpen = true;
                a_contextMenu.PlacementTarget = a_target;
                a_contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            }
        }
    }
}
