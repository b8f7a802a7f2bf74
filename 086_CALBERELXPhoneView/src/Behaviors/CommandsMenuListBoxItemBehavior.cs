/*
 * Collapses the ListBoxItem that hosts a CommandsMenu whenever none of the menu's commands is
 * visible, and shows it again once any command is. On Loaded, visibility is computed once and
 * every command in ItemsSource is registered with a weak property observer. The handler set up in
 * the constructor then recomputes visibility each time a command's IsVisible changes. Detaching
 * unhooks Loaded and clears and disposes the observer.
 */
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
  public sealed class CommandsMenuListBoxItemBehavior : Behavior<CommandsMenu>
  {
    /// <summary>
    /// The observer is created with the SynchronizationContext that is current when the behavior is
    /// constructed and passes that context on for IsVisible notifications.
    /// </summary>
    private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Default, SynchronizationContext.Current, true, true);

    public CommandsMenuListBoxItemBehavior()
    {
      // Recomputes from the whole ItemsSource rather than from a_command alone. For example, one
      // command becoming hidden while another stays visible leaves the item visible.
      m_observer.RegisterHandler<XPCommand>(XPCommand.IsVisibleProperty, (a_command, a_args) =>
                                                                         {
                                                                           ListBoxItem itemHost = AssociatedObject?.FindVisualAncestor<ListBoxItem>();
                                                                           if(itemHost != null)
                                                                           {
                                                                             itemHost.Visibility = AssociatedObject.ItemsSource.Any(a_c => a_c.IsVisible) ? Visibility.Visible : Visibility.Collapsed;
                                                                           }
                                                                         });
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Loaded += OnAssociatedObjectLoaded;
    }

    protected override void OnDetaching()
    {
      if (AssociatedObject != null)
      {
        AssociatedObject.Loaded -= OnAssociatedObjectLoaded;

        if (m_observer != null)
        {
          try
          {
            // Failures while tearing down the observer are swallowed, so detaching always reaches
            // base.OnDetaching.
            m_observer.ClearSource();
            m_observer.SmartDispose();
          }
          catch { /* ignore exceptions */ }
        }
      }
      base.OnDetaching();
    }

    private void OnAssociatedObjectLoaded(object a_sender, RoutedEventArgs a_args)
    {
      if (AssociatedObject == null)
      {
        return;
      }

      ListBoxItem itemHost = AssociatedObject.FindVisualAncestor<ListBoxItem>();
      if(itemHost != null)
      {
        itemHost.Visibility = AssociatedObject.ItemsSource.Any(a_c => a_c.IsVisible) ? Visibility.Visible : Visibility.Collapsed;
      }

      // Drops earlier sources before re-adding them, so the observed set follows the current
      // ItemsSource whenever Loaded runs again.
      m_observer.ClearSource();
      foreach(XPCommand command in AssociatedObject.ItemsSource)
      {
        m_observer.AddSource(command, ATPropertyObserver.SourceReference.Weak);
      }
    }
  }
}
