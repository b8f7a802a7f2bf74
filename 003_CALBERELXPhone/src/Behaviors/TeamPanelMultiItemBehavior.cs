/*
 * Lets the user drag one or more selected tiles of a ListBox across a Canvas named "ContactsGrid"
 * and stores the dropped positions per group in an XML file. Mouse-down on an item container
 * records the pressed item and press point. Mouse-move collects the start positions of all
 * selected items once per press, then moves them with render transforms after the pointer has
 * travelled 5 units. Each candidate position is checked for negative coordinates and overlap with
 * other tiles. Mouse-up snaps each item to a grid derived from its own size, updates the matching
 * entry in the persisted list, rewrites the file and refreshes the ListBox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using System.Windows.Media;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.GUI.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using GalaSoft.MvvmLight.Messaging;
using System.Xml.Serialization;
using System.Xml;

namespace CALBEREL.XPhone.Behaviors
{
    /// <summary>
    /// Behavior attached to an element inside a ListBox item template; the handlers it hooks share
    /// the drag state held in the fields below, so only one drag is tracked at a time.
    /// </summary>
    public sealed class TeamPanelMultiItemBehavior : Behavior<FrameworkElement>
    {
        #region Private Fields

        /// <summary>
        /// Folder under the roaming application data directory; ReadPersistedItemPositionCollection
        /// and SaveItemPositionCollectionToFile build the file name from it and the group Guid.
        /// </summary>
        private readonly string m_teamPanelItemPositionToFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\TeamPanel");
        /// <summary>
        /// Divisor of an item's ActualWidth that gives the horizontal snap step on drop, e.g. a 160
        /// wide tile snaps in steps of 20.
        /// </summary>
        private readonly int m_withraster = 8;
        /// <summary>
        /// Divisor of an item's ActualHeight that gives the vertical snap step, e.g. an 80 high
        /// tile snaps in steps of 20.
        /// </summary>
        private readonly int m_heightraster = 4;
        /// <summary>
        /// Set by CheckMovingItemIntersectingWithOtherItem and only cleared at the start of each
        /// mouse-move check, so the mouse-up handler sees the result of the last move.
        /// </summary>
        private bool m_intersectWithOtherTile;
        private bool m_isMoving;
        /// <summary>
        /// Set when any moved item would get an X or Y below zero; cleared together with
        /// m_intersectWithOtherTile.
        /// </summary>
        private bool m_isNegativeLocation;
        /// <summary>
        /// Distance in device-independent units that the pointer must travel on either axis before
        /// a press turns into a drag.
        /// </summary>
        private readonly int m_movingTolerance = 5;
        private bool m_mouseClickedForMove;
        private bool m_isShiftPressed;
        /// <summary>
        /// Keeps OnAttached from hooking ItemContainerGenerator.StatusChanged a second time when
        /// the behavior is attached again.
        /// </summary>
        private bool m_attached;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Hooks the list box handlers only when the "ContactsGrid" canvas is found, because every
        /// position calculation is made relative to it.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // Cursor that mouse-move and mouse-up restore after a drag has shown the "No" cursor.
            m_defaultCursor = Mouse.OverrideCursor;
            var parent = AssociatedObject;
            AssociatedObject.Unloaded += AssociatedObjectOnUnloaded;
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            m_contactsGrid = (Canvas)AssociatedObject.FindName("ContactsGrid");
            if (m_contactsGrid == null)
            {
                return;
            }

            // The ListBox is looked up as a visual ancestor, so it is only found if the element is
            // already in the visual tree at attach time; AssociatedObjectOnLoaded repeats the
            // hookup later.
            m_contactsListBox = parent?.FindVisualAncestor<ListBox>();
            if (m_contactsListBox != null)
            {
                m_contactsListBox.PreviewMouseMove += ContactsOnPreviewMouseMove;
                m_contactsListBox.PreviewMouseLeftButtonUp += ContactsOnPreviewMouseLeftButtonUp;
                m_contactsListBox.KeyDown += ContactsGridOnKeyDown;
                m_contactsListBox.SelectionChanged += ContactsListBoxOnSelectionChanged;
                m_contactsListBox.KeyUp += ContactsListBoxOnKeyUp;

                if (!m_attached)
                {
                    // Per-item mouse-down handlers can only go on containers once they exist, so
                    // they are attached from the generator's status change rather than here.
                    m_contactsListBox.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorOnStatusChanged;
                    m_attached = true;
                }  
            }
        }

        /// <summary>
        /// Removes each handler before adding it again; removing a handler that is not subscribed
        /// does nothing, so the list box ends up with exactly one subscription however often Loaded
        /// fires.
        /// </summary>
        private void AssociatedObjectOnLoaded(object a_sender, RoutedEventArgs a_e)
        {
            if (m_contactsListBox != null)
            {
                m_contactsListBox.PreviewMouseMove -= ContactsOnPreviewMouseMove;
                m_contactsListBox.PreviewMouseLeftButtonUp -= ContactsOnPreviewMouseLeftButtonUp;
                m_contactsListBox.KeyDown -= ContactsGridOnKeyDown;
                m_contactsListBox.SelectionChanged -= ContactsListBoxOnSelectionChanged;
                m_contactsListBox.KeyUp -= ContactsListBoxOnKeyUp;
                m_contactsListBox.PreviewMouseMove += ContactsOnPreviewMouseMove;
                m_contactsListBox.PreviewMouseLeftButtonUp += ContactsOnPreviewMouseLeftButtonUp;
                m_contactsListBox.KeyDown += ContactsGridOnKeyDown;
                m_contactsListBox.SelectionChanged += ContactsListBoxOnSelectionChanged;
                m_contactsListBox.KeyUp += ContactsListBoxOnKeyUp;
            }
        }

        /// <summary>
        /// Removes every list box handler, including the generator hook and the mouse-down handler
        /// on each realized container, so an unloaded template leaves no handlers behind.
        /// </summary>
        private void AssociatedObjectOnUnloaded(object a_sender, RoutedEventArgs a_e)
        {
            if (m_contactsListBox != null)
            {
                m_contactsListBox.ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorOnStatusChanged;
                m_contactsListBox.PreviewMouseMove -= ContactsOnPreviewMouseMove;
                m_contactsListBox.PreviewMouseLeftButtonUp -= ContactsOnPreviewMouseLeftButtonUp;
                m_contactsListBox.KeyDown -= ContactsGridOnKeyDown;
                m_contactsListBox.SelectionChanged -= ContactsListBoxOnSelectionChanged;
                m_contactsListBox.KeyUp -= ContactsListBoxOnKeyUp;


                foreach (var item in m_contactsListBox.Items)
                {
                    var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (target != null)
                    {
                        target.PreviewMouseLeftButtonDown -= ContactsPreviewOnMouseLeftButtonDown;
                    }
                }
            }
        }

        /// <summary>
        /// Defers the work to ContextIdle priority so that it runs after the generator has finished
        /// and layout has settled, when ContainerFromItem returns the new containers.
        /// </summary>
        private void ItemContainerGeneratorOnStatusChanged(object a_sender, EventArgs a_e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                               new Action(() => ItemContainerGenerator_StatusChanged(a_sender, a_e)));
        }

        /// <summary>
        /// Runs on every ContainersGenerated status, which also follows the Items.Refresh at the
        /// end of a drop, so each newly generated container receives the mouse-down handler.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object a_sender, EventArgs a_e)
        {
            if (!(a_sender is ItemContainerGenerator generator))
            {
                return;
            }

            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // sonst hängen die events doppelt dran
                foreach (var item in m_contactsListBox.Items)
                {
                    var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (target != null)
                    {
                        // Items not realized yet return null from ContainerFromItem and are
                        // skipped in both passes.
                        target.PreviewMouseLeftButtonDown -= ContactsPreviewOnMouseLeftButtonDown;
                    }
                }
                foreach (var item in m_contactsListBox.Items)
                {
                    var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (target != null)
                    {
                        target.PreviewMouseLeftButtonDown += ContactsPreviewOnMouseLeftButtonDown;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the ListBox up again instead of trusting m_contactsListBox, then removes the same
        /// handlers that OnAttached added.
        /// </summary>
        protected override void OnDetaching()
        {
            var parent = AssociatedObject;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            m_contactsListBox = parent?.FindVisualAncestor<ListBox>();
            if (m_contactsListBox != null)
            {
                m_contactsListBox.PreviewMouseMove -= ContactsOnPreviewMouseMove;
                m_contactsListBox.PreviewMouseLeftButtonUp -= ContactsOnPreviewMouseLeftButtonUp;
                m_contactsListBox.KeyDown -= ContactsGridOnKeyDown;
                m_contactsListBox.SelectionChanged -= ContactsListBoxOnSelectionChanged;
                m_contactsListBox.KeyUp -= ContactsListBoxOnKeyUp;

                if (m_attached)
                {
                    m_contactsListBox.ItemContainerGenerator.StatusChanged -= ItemContainerGeneratorOnStatusChanged;
                }
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Any key release clears the Shift flag, not only a Shift release.
        /// </summary>
        private void ContactsListBoxOnKeyUp(object a_sender, KeyEventArgs a_e)
        {
            m_isShiftPressed = false;
        }

        /// <summary>
        /// While the Shift flag is set, undoes every selection change: newly added items are
        /// deselected and removed items are selected again.
        /// </summary>
        private void ContactsListBoxOnSelectionChanged(object a_sender, SelectionChangedEventArgs a_e)
        {
            if (m_isShiftPressed)
            {
                // Unsubscribes during the revert because setting IsSelected raises
                // SelectionChanged again, which would otherwise re-enter this handler for each
                // item.
                m_contactsListBox.SelectionChanged -= ContactsListBoxOnSelectionChanged;
                foreach (var item in a_e.AddedItems)
                {
                    try
                    {
                        var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        if (target == null)
                        {
                            continue;
                        }

                        target.IsSelected = false;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }

                foreach (var item in a_e.RemovedItems)
                {
                    try
                    {
                        var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        if (target == null)
                        {
                            continue;
                        }

                        target.IsSelected = true;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
                // Resubscribes after both loops; an exception from a single item is written to the
                // console and does not stop the loop or skip this line.
                m_contactsListBox.SelectionChanged += ContactsListBoxOnSelectionChanged;
            }
        }

        /// <summary>
        /// Sets the flag that ContactsListBoxOnSelectionChanged checks; it stays set until the next
        /// KeyUp.
        /// </summary>
        private void ContactsGridOnKeyDown(object a_sender, KeyEventArgs a_e)
        {
            if (a_e.IsDown && a_e.Key == Key.LeftShift || a_e.Key == Key.RightShift)
            {
                m_isShiftPressed = true;
            }
        }

        /// <summary>
        /// Builds a fresh list of start positions for the selected items that have a realized
        /// container; items without a container are not moved.
        /// </summary>
        private void CollectSelectedItemsInitialPositions()
        {
            try
            {                
                m_selectedItemsInitialPositions = new List<Tuple<ListBoxItem, Point, Point>>();
                foreach (var selectedItem in m_contactsListBox.SelectedItems)
                {
                    var target = m_contactsListBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;

                    if (target != null)
                    {
                        UIElement itemContainer = VisualTreeHelper.GetParent(target) as UIElement;
                        // The position is taken relative to the container's visual parent, the
                        // same reference used for the overlap test and for the snap on mouse-up.
                        Point currentPoint = target.TranslatePoint(new Point(0, 0), itemContainer);

                        // Item1: Selektierte Item / Item2: InitialPosition / Item3: FakePositions
                        m_selectedItemsInitialPositions.Add(Tuple.Create(target, currentPoint, currentPoint));
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported through the messenger's error token instead of being thrown
                // into the input event.
                Messenger.Default.Send(e.Message, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Returns true once the pointer is outside the tolerance box around the press point,
        /// meaning a drag should start. Example: press at (100,100), pointer at (104,103) gives
        /// false; at (105,100) deltaX is 5 and the result is true.
        /// </summary>
        private bool IsWithinMovingTolerance(Point currentReferencePosition)
        {
            double deltaX = currentReferencePosition.X - m_initialMousePositionOnContactsGrid.X;
            double deltaY = currentReferencePosition.Y - m_initialMousePositionOnContactsGrid.Y;

            if (deltaX >= m_movingTolerance || deltaX <= -m_movingTolerance ||
                deltaY >= m_movingTolerance || deltaY <= -m_movingTolerance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes each item's candidate position as its start position plus the pointer offset
        /// since the press. Example: start (40,20), press (100,100), pointer (80,90) gives (20,10);
        /// pointer (50,90) gives X -10 and sets m_isNegativeLocation.
        /// </summary>
        private void ItemsPositionsValidyCheck(Point currentMousePosition, UIElement itemContainer)
        {
            foreach (var item in m_selectedItemsInitialPositions)
            {
                Point point = item.Item2;
                double deltaX = m_initialMousePositionOnContactsGrid.X - currentMousePosition.X;
                double deltaY = m_initialMousePositionOnContactsGrid.Y - currentMousePosition.Y;

                double tempX = point.X - deltaX;
                double tempY = point.Y - deltaY;

                if (tempX < 0 || tempY < 0)
                {
                    m_isNegativeLocation = true;
                }

                CheckMovingItemIntersectingWithOtherItem(item.Item1, new Point(tempX, tempY), itemContainer);

                // Stops at the first item that is invalid and shows the "No" cursor; flags only
                // ever become true here, so the caller must clear them before each call.
                if (m_intersectWithOtherTile || m_isNegativeLocation)
                {
                    Mouse.OverrideCursor = Cursors.No;
                    return;
                }
            }
        }

        /// <summary>
        /// Compares the candidate rectangle against every ListBoxItem on the canvas; a hit sets
        /// m_intersectWithOtherTile but never clears it.
        /// </summary>
        private void CheckMovingItemIntersectingWithOtherItem(ListBoxItem a_itemToMove, Point a_itemToMovePositionToCheck, UIElement a_itemContainer)
        {
            // Width and height are reduced by 2, and System.Drawing.Rectangle.IntersectsWith does
            // not count shared edges as an overlap, so tiles may touch or overlap slightly without
            // being rejected.
            System.Drawing.Rectangle rectMovingItem = new System.Drawing.Rectangle(Convert.ToInt32(a_itemToMovePositionToCheck.X),
                                                                Convert.ToInt32(a_itemToMovePositionToCheck.Y),
                                                                Convert.ToInt32(a_itemToMove.ActualWidth - 2),
                                                                Convert.ToInt32(a_itemToMove.ActualHeight - 2));

            foreach (var visual in m_contactsGrid.Children)
            {
                if (visual is ListBoxItem listboxItemFromCollection)
                {
                    // Gleiche Items überspringen
                    if (listboxItemFromCollection.Content is XPTeamItem teamItem &&
                        a_itemToMove.Content is XPTeamItem movingItem)
                    {
                        // An item holding the same contact as the moving item is treated as the
                        // moving item itself and is not compared.
                        if (teamItem.Contact.Equals(movingItem.Contact, false))
                        {
                            continue;
                        }
                    }
                    if (listboxItemFromCollection.Content is Label labelItem &&
                        a_itemToMove.Content is Label a_labelItem)
                    {
                        if (labelItem.Equals(a_labelItem))
                        {
                            continue;
                        }
                    }

                    // Items die gerade verschoben werden überspringen
                    if (m_selectedItemsInitialPositions.Any(a_x => a_x.Item1 == listboxItemFromCollection))
                    {
                        continue;
                    }

                    // The other tile's position is taken relative to the same container as the
                    // candidate point, so both rectangles share one coordinate space.
                    var p = listboxItemFromCollection.TranslatePoint(new Point(0, 0), a_itemContainer);

                    System.Drawing.Rectangle rectAlreadyExistingItem = new System.Drawing.Rectangle(Convert.ToInt32(p.X),
                                                                                    Convert.ToInt32(p.Y),
                                                                                    Convert.ToInt32(listboxItemFromCollection.ActualWidth - 2),
                                                                                    Convert.ToInt32(listboxItemFromCollection.ActualHeight - 2));
                    if (rectMovingItem.IntersectsWith(rectAlreadyExistingItem))
                    {
                        m_intersectWithOtherTile = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves every selected item to its start position plus the pointer offset and records this
        /// pointer position as the last valid one used by mouse-up.
        /// </summary>
        private void SetNewItemPositions(Point currentMousePosition)
        {
            foreach (var item in m_selectedItemsInitialPositions)
            {
                Point point = item.Item2;

                double deltaX = m_initialMousePositionOnContactsGrid.X - currentMousePosition.X;
                double deltaY = m_initialMousePositionOnContactsGrid.Y - currentMousePosition.Y;

                double X = point.X - deltaX;
                double Y = point.Y - deltaY;

                // Only this method updates m_lastValidMousePositionWhileMoving, so the recorded
                // point is always one where no item overlapped or went negative.
                m_lastValidMousePositionWhileMoving = new Point(currentMousePosition.X, currentMousePosition.Y);

                item.Item1.RenderTransform = new TranslateTransform(X, Y);
            }
        }

        /// <summary>
        /// Same offset as SetNewItemPositions so the tiles keep following the pointer while
        /// invalid, but the last valid pointer position is left unchanged for mouse-up to fall back
        /// to.
        /// </summary>
        private void SetNewItemFakePositions(Point currentMousePosition)
        {
            foreach (var item in m_selectedItemsInitialPositions)
            {
                Point point = item.Item2;

                double deltaX = m_initialMousePositionOnContactsGrid.X - currentMousePosition.X;
                double deltaY = m_initialMousePositionOnContactsGrid.Y - currentMousePosition.Y;

                double X = point.X - deltaX;
                double Y = point.Y - deltaY;

                item.Item1.RenderTransform = new TranslateTransform(X, Y);
            }
        }

        /// <summary>
        /// Drives the drag: it acts only while the left button is held after a mouse-down on an
        /// item container.
        /// </summary>
        private void ContactsOnPreviewMouseMove(object a_sender, MouseEventArgs a_e)
        {
            if (a_e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (!m_mouseClickedForMove)
            {
                return;
            }

            if (m_referenceItem == null)
            {
                return;
            }

            // Start positions are collected on the first move after each press, not at mouse-down,
            // so selection changes made by that click are included; mouse-up clears the flag
            // again.
            if (m_initialPositionsCollected == false)
            {
                CollectSelectedItemsInitialPositions();
          
                // With nothing selected and realized there is nothing to move, and collection is
                // retried on the next move.
                if (m_selectedItemsInitialPositions == null || m_selectedItemsInitialPositions.Count == 0)
                {
                    return;
                }
                m_initialPositionsCollected = true;
            }

            if (IsWithinMovingTolerance(a_e.GetPosition(m_contactsGrid)))
            {
                m_isMoving = true;
                // Capturing the mouse keeps move and up events coming while the pointer leaves the
                // pressed tile or the list box.
                m_referenceItem.CaptureMouse();
            }
            else
            {
                return;
            }

            UIElement itemContainer = VisualTreeHelper.GetParent(m_referenceItem) as UIElement;

            Point referenceItemCurrentPosition = a_e.GetPosition(m_contactsGrid);

            // Both flags are cleared before the check because the check and the overlap test only
            // ever set them.
            m_intersectWithOtherTile = false;
            m_isNegativeLocation = false;

            ItemsPositionsValidyCheck(referenceItemCurrentPosition, itemContainer);

            if (!m_intersectWithOtherTile && !m_isNegativeLocation)
            {
                Mouse.OverrideCursor = m_defaultCursor;                
                SetNewItemPositions(referenceItemCurrentPosition);
            }
            else
            {         
                SetNewItemFakePositions(referenceItemCurrentPosition);
            }

            // Marked handled so the ListBox does not treat the drag as a selection gesture.
            a_e.Handled = true;
        }

        /// <summary>
        /// Ends a press: restores the cursor, fixes the selection for plain clicks, and for a
        /// completed drag snaps, saves and refreshes the moved items.
        /// </summary>
        private void ContactsOnPreviewMouseLeftButtonUp(object a_sender, MouseButtonEventArgs a_e)
        {
            Mouse.OverrideCursor = m_defaultCursor;

            m_mouseClickedForMove = false;
            m_initialPositionsCollected = false;

            // Multi-select stays on only when exactly Ctrl or exactly Shift is held at release.
            if(Keyboard.Modifiers != ModifierKeys.Control &&
                Keyboard.Modifiers != ModifierKeys.Shift)
            {
                m_isMultiSelect = false;
            }

            if (!m_isMoving && !m_isMultiSelect)
            {
                // A plain click without dragging on a tile that is already part of a multiple
                // selection was left unhandled by mouse-down; here the selection collapses to that
                // tile alone.
                if (m_contactsListBox is ListBox listBox && listBox.SelectedItems.Count > 1 &&
                    a_e.OriginalSource is FrameworkElement itemFrameworkElement &&
                    itemFrameworkElement.FindVisualAncestor<ListBoxItem>() is ListBoxItem listBoxItem &&
                    listBoxItem.IsSelected)
                {
                    listBox.SelectedIndex = -1;
                    listBoxItem.IsSelected = true;
                }
            }

            if (m_referenceItem == null)
            {
                return;
            }
            // A press without a drag that never captured the mouse ends here, leaving positions
            // and the file untouched.
            if (!m_isMoving && !m_referenceItem.IsMouseCaptured)
            {
                return;
            }

            m_isMoving = false;
            m_referenceItem.ReleaseMouseCapture();

            UIElement itemContainer = VisualTreeHelper.GetParent(m_referenceItem) as UIElement;

            if (itemContainer == null)
            {
                return;
            }

            // The ListBox Tag carries the group and its members; the group Id selects the position
            // file. If the Tag holds another type, the list loaded by the previous drop is used.
            if (m_contactsListBox.Tag is Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> clsGroupAndMembers)
            {
                m_clsGroupGuid = clsGroupAndMembers.Item1.Id;

                m_teamItemPositions = ReadPersistedItemPositionCollection(Guid.Empty, m_clsGroupGuid);

                // A missing file gives null and the drop is not saved; the tiles keep their
                // current render transforms until the next refresh.
                if (m_teamItemPositions == null)
                {
                    return;
                }
            }

            try
            {
                foreach (var item in m_selectedItemsInitialPositions)
                {
                    TeamPanelItemPositionData savedItem = null;

                    // Lowers each moved item's z-index by 1000, matching the raise given to the
                    // pressed item on mouse-down.
                    int currentGroup = Panel.GetZIndex(item.Item1);
                    Panel.SetZIndex(item.Item1, currentGroup - 1000);

                    switch (item.Item1.Content)
                    {
                        case XPTeamItem teamItem:
                            // Team tiles are matched to saved entries by the contact's entry id,
                            // labels by the string in their Tag tuple; items without a saved entry
                            // are skipped.
                            savedItem = m_teamItemPositions.FirstOrDefault(a_x => a_x.ContactId == teamItem.Contact.BaseContact.EntryId.Value);
                            break;
                        case Label label:
                            string id = (label.Tag as Tuple<System.Windows.Point, string, System.Guid, bool>)?.Item2;
                            savedItem = m_teamItemPositions.FirstOrDefault(a_x => a_x.ContactId == id);
                            break;
                    }

                    if (savedItem == null)
                    {
                        continue;
                    }

                    //Raster beachten
                    double heightForRaster = item.Item1.ActualHeight / m_heightraster;
                    // Example: a 160 by 80 tile at (47,31) gives steps of 20 and 20, so X rounds
                    // from 2.35 to 2 and becomes 40, Y from 1.55 to 2 and becomes 40. Math.Round
                    // rounds halves to even, so 2.5 becomes 2.
                    double widthForRaster = item.Item1.ActualWidth / m_withraster;

                    // TransformToAncestor includes the render transform set during the drag, so
                    // this is the tile's displayed position.
                    Point currentPoint = item.Item1.TransformToAncestor(itemContainer).Transform(new Point(0, 0));
                    double newX = Math.Round((currentPoint.X / widthForRaster)) * widthForRaster;
                    double newY = Math.Round((currentPoint.Y / heightForRaster)) * heightForRaster;

                    double tempX = 0;
                    double tempY = 0;

                    // Falls das Item zurückgesetzt wird weil Negativ oder Intersect muss der Raster darauf angepasst werden
                    if (m_intersectWithOtherTile || m_isNegativeLocation)
                    {
                        Point currentMousePosition = a_e.GetPosition(m_contactsGrid);

                        double deltaX = currentMousePosition.X - m_lastValidMousePositionWhileMoving.X;
                        double deltaY = currentMousePosition.Y - m_lastValidMousePositionWhileMoving.Y;

                        double X = currentPoint.X - deltaX;
                        double Y = currentPoint.Y - deltaY;

                        tempX = Math.Round((X / widthForRaster)) * widthForRaster;
                        tempY = Math.Round((Y / heightForRaster)) * heightForRaster;

                        newX = tempX;
                        newY = tempY;

                        // The transform is set to the negative snapped position before the refresh
                        // regenerates the containers.
                        item.Item1.RenderTransform = new TranslateTransform(-tempX, -tempY);
                    }
                    else
                    {
                        //markierte Kachel muss auch an den Raster angepasst werden
                        tempX = Math.Round(currentPoint.X / widthForRaster) * widthForRaster;
                        tempY = Math.Round(currentPoint.Y / heightForRaster) * heightForRaster;

                        item.Item1.RenderTransform = new TranslateTransform(-tempX, -tempY);
                    }

                    // Removing and re-adding the entry moves it to the end of the list; the whole
                    // list is written after each item, so the file always holds every update so
                    // far.
                    m_teamItemPositions.Remove(savedItem);
                    savedItem.ItemPosition = new Point(newX, newY);
                    savedItem.Animate = false;
                    m_teamItemPositions.Add(savedItem);

                    SaveItemPositionCollectionToFile(m_teamItemPositions, Guid.Empty, m_clsGroupGuid);
                }

                // Refreshing regenerates the containers so they pick up the saved positions; the
                // generator status change then re-attaches the mouse-down handlers.
                m_contactsListBox.Items.Refresh();
                a_e.Handled = true;
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.Message, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Registered on each item container; a double-click returns early and does not start a
        /// move.
        /// </summary>
        private void ContactsPreviewOnMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
        {
            if (a_e.ClickCount == 2)
            {
                return;
            }
            // The press flag is set before the null guards, so mouse-move still checks
            // m_referenceItem before acting on it.
            m_mouseClickedForMove = true;
            m_referenceItem = a_sender as ListBoxItem;

            if (m_contactsGrid == null || m_contactsListBox == null || m_referenceItem == null)
            {
                return;
            }

            m_initialMousePositionOnContactsGrid = a_e.GetPosition(m_contactsGrid);
            // Starting the last valid position at the press point means an invalid first move
            // snaps back relative to where the drag began.
            m_lastValidMousePositionWhileMoving = m_initialMousePositionOnContactsGrid;

            if (a_sender is ListBoxItem target)
            {
                var currentZIndex = Panel.GetZIndex(target);
                // Raises the pressed tile by 1000 so it draws above the others while dragged;
                // mouse-up subtracts the same amount.
                Panel.SetZIndex(target, currentZIndex + 1000);
            }

            if (Keyboard.Modifiers == ModifierKeys.Control ||
                Keyboard.Modifiers == ModifierKeys.Shift)
            {
                m_isMultiSelect = true;
            }
            else
            {
                m_isMultiSelect = false;
            }

            // Handling a plain click on an already selected tile keeps the ListBox from collapsing
            // a multiple selection, so the whole group can be dragged; mouse-up collapses it if no
            // drag happened.
            if (m_contactsListBox.SelectedItems.Count > 1 && !m_isMultiSelect && a_sender is ListBoxItem && m_referenceItem.IsSelected)
            {
                a_e.Handled = true;
            }
        }

        /// <summary>
        /// Returns null when no file exists for the group or reading fails; the error is reported
        /// through the messenger and not thrown. The file name is the group Guid with ".xml" in the
        /// TeamPanel folder.
        /// </summary>
        private List<TeamPanelItemPositionData> ReadPersistedItemPositionCollection(Guid a_userGuid, Guid a_clsGroup)
        {
            List<TeamPanelItemPositionData> returnvalue = null;

            try
            {
                var fileName = string.Format(@"{0}\{1}{2}", m_teamPanelItemPositionToFilePath, a_clsGroup, ".xml");

                if (File.Exists(fileName))
                {
                    var xmlSerialize = new XmlSerializer(typeof(List<TeamPanelItemPositionData>));

                    using (var readStream = new FileStream(fileName, FileMode.Open))
                    {
                        returnvalue = (List<TeamPanelItemPositionData>)xmlSerialize.Deserialize(readStream);
                    }
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerToken.ErrorMessage);
            }

            return returnvalue;
        }

        /// <summary>
        /// Creates the TeamPanel folder when needed and replaces the group's file with the
        /// serialized list, written as ISO-8859-1 with CRLF line breaks and indentation.
        /// </summary>
        private void SaveItemPositionCollectionToFile(List<TeamPanelItemPositionData> a_itemPositionCollection, Guid userGuid, Guid a_clsGroup)
        {
            try
            {
                var fileName = string.Format(@"{0}\{1}{2}", m_teamPanelItemPositionToFilePath, a_clsGroup, ".xml");

                if (!Directory.Exists(m_teamPanelItemPositionToFilePath))
                {
                    Directory.CreateDirectory(m_teamPanelItemPositionToFilePath);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(List<TeamPanelItemPositionData>));

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.GetEncoding("iso-8859-1");
                settings.CloseOutput = true;
                settings.NewLineChars = "\r\n";
                settings.Indent = true;

                // FileMode.Create truncates an existing file, so the file holds only the list
                // passed in.
                using (Stream docStream = File.Open(fileName, FileMode.Create))
                {
                    XmlWriter documentWriter = XmlWriter.Create(docStream, settings);
                    serializer.Serialize(documentWriter, a_itemPositionCollection);
                }
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerToken.ErrorMessage);
            }
        }

        #endregion Private Methods

        #region Private Properties



        /// <summary>
        /// Cursor captured in OnAttached and restored on mouse-up and on valid moves.
        /// </summary>
        private Cursor m_defaultCursor;
        private Guid m_clsGroupGuid;
        private List<TeamPanelItemPositionData> m_teamItemPositions;

        private Canvas m_contactsGrid;
        private ListBox m_contactsListBox;
        /// <summary>
        /// The container pressed last; it receives mouse capture and its parent is the reference
        /// for the overlap test and the snap.
        /// </summary>
        private ListBoxItem m_referenceItem;
        /// <summary>
        /// Pointer position on the canvas at mouse-down; every drag offset is measured from it.
        /// </summary>
        private Point m_initialMousePositionOnContactsGrid;
        /// <summary>
        /// One entry per dragged item: the container, its start position, and the same start
        /// position again.
        /// </summary>
        private List<Tuple<ListBoxItem, Point, Point>> m_selectedItemsInitialPositions;
        private Boolean m_initialPositionsCollected = false;
        /// <summary>
        /// Pointer position at the last move where every item was placed validly; mouse-up uses it
        /// to undo invalid travel.
        /// </summary>
        private Point m_lastValidMousePositionWhileMoving;

        /// <summary>
        /// True when the press was made with exactly Ctrl or exactly Shift held; it suppresses the
        /// selection collapse on mouse-up.
        /// </summary>
        private Boolean m_isMultiSelect;
        #endregion Private Properties
    }
}
