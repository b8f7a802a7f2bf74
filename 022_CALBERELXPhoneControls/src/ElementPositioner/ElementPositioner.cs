/*
 * AdjustElementPositions reads an ItemsControl's item count and generated containers on the
 * dispatcher, then assigns FirstElement and LastElement. Their setters mark containers that
 * implement IElementPositon through _SetElementPosition, and CleanResources resets both to null.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Controls.ElementPositioner;

/// <summary>
/// Marks the first and last item containers of an ItemsControl. Each setter resets the previously
/// marked element to Middle before marking the new one, unless the Last setter's old element now
/// carries First, so at most one element carries First and one carries Last.
/// </summary>
public class ElementPositioner : DependencyObject
{
    private IElementPositon _firstElement;
    private IElementPositon _lastElement;

    public ElementPositioner()
    {
        _firstElement = null;
        _lastElement = null;
    }

    public IElementPositon FirstElement
    {
        get => _firstElement;
        set
        {
            if (_firstElement != null)
                _firstElement._SetElementPosition(Enum.ElementPosition.Middle);
            _firstElement = value;
            if (_firstElement != null)
                _firstElement._SetElementPosition(Enum.ElementPosition.First);
        }
    }

    public IElementPositon LastElement
    {
        get => _lastElement;
        set
        {
            // When the outgoing last element is also the current first element, it keeps First
            // instead of being reset to Middle.
            if (_lastElement != null && _lastElement != _firstElement)
                _lastElement._SetElementPosition(Enum.ElementPosition.Middle);
            _lastElement = value;
            if (_lastElement != null)
                _lastElement._SetElementPosition(Enum.ElementPosition.Last);
        }
    }

    public void AdjustElementPositions(ItemsControl itemsControl)
    {
        // Runs at Background priority, after pending layout work that generates containers. A
        // container that is still missing yields null, and the setters then skip marking it.
        System.Action action = delegate
        {
            switch (itemsControl.Items.Count)
            {
                case 0:
                    CleanResources();
                    break;
                // With one item, that container gets First only, and LastElement is cleared so no
                // element carries Last.
                case 1:
                    FirstElement = GetIElementPositionObject(itemsControl.ItemContainerGenerator.ContainerFromIndex(0));
                    LastElement = null;
                    break;
                default:
                    FirstElement = GetIElementPositionObject(itemsControl.ItemContainerGenerator.ContainerFromIndex(0));
                    LastElement = GetIElementPositionObject(itemsControl.ItemContainerGenerator.ContainerFromIndex(itemsControl.Items.Count - 1));
                    break;
            }
        };
        Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
    }

    public void CleanResources()
    {
        FirstElement = null;
        LastElement = null;
    }

    /// <summary>
    /// Returns null for a null container or one that does not implement IElementPositon.
    /// </summary>
    private static IElementPositon GetIElementPositionObject(DependencyObject objectItem)
    {
        if (objectItem is not IElementPositon)
            return null;
        return (IElementPositon)objectItem;
    }
}
