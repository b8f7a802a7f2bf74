/*
 * Adds opt-in keyboard and right-click handling to a WPF ListBox so that a command context menu
 * can be opened for the selected entries. The Target attached property, set on the behavior
 * itself, is parsed into flags. OnAttached reads those flags to decide which preview events to
 * hook, and OnDetaching reads them to unhook. Both handlers lead into OpenContactContextMenu,
 * which picks one of three builders by the type of the list box's DataContext view model. Each
 * builder finds the selected entries and an item container, gets commands from the shared command
 * manager's toolbar factory, and opens the item's CommandsContextMenu; a visibility handler then
 * removes itself when that menu closes. Exceptions in the builders are sent through the default
 * Messenger as errors and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors {

    /// <summary>
    /// 	Provides attached preview events for a list box which are not available by default
    /// </summary>
    public sealed class ListBoxBehavior : Behavior<ListBox> {

	    #region Public attached dependency properties
	    /// <summary>
	    /// Holds event names separated by '+', '-', ',' or spaces, e.g.
	    /// "PreviewKeyUp,PreviewMouseRightButtonUp". Only a value set on a ListBoxBehavior instance
	    /// has an effect; see OnTargetChanged.
	    /// </summary>
	    public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached(
		    "Target",
		    typeof(string),
		    typeof(ListBoxBehavior),
		    new PropertyMetadata(OnTargetChanged));

	    #endregion

	    /// <summary>
	    /// Set to true by OnTargetChanged and never reset to false. OnAttached and OnDetaching both
	    /// read it, so the handler is added and removed in pairs.
	    /// </summary>
	    private bool m_isPreviewKeyUpAttached;
	    private bool m_isPreviewMouseRightButtonUpAttached;

        /// <summary>
        /// 	Called after the behavior is attached to an AssociatedObject
        /// </summary>
        protected override void OnAttached() {
            base.OnAttached();

            ListBox listBox = AssociatedObject;
		    if (listBox != null) {
			    // The flags are read only here, so Target must be applied before the behavior is
			    // attached. A value set afterwards hooks no handler until the next attach.
			    if (m_isPreviewKeyUpAttached) {
				    listBox.PreviewKeyUp += OnAssociatedObjectPreviewKeyUp;
			    }
			    if (m_isPreviewMouseRightButtonUpAttached) {
				    listBox.PreviewMouseRightButtonUp += OnAssociatedObjectPreviewMouseRightButtonUp;
                }
		    }
        }

        /// <summary>
        /// 	Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred
        /// </summary>
        protected override void OnDetaching() {
            // Uses the same flags as OnAttached. They can only change from false to true, and
            // removing a delegate that was never subscribed to an event does nothing.
            ListBox listBox = AssociatedObject;
		    if (listBox != null) {
			    if (m_isPreviewKeyUpAttached) {
				    listBox.PreviewKeyUp -= OnAssociatedObjectPreviewKeyUp;
			    }
                if (m_isPreviewMouseRightButtonUpAttached) {
                    listBox.PreviewMouseRightButtonUp -= OnAssociatedObjectPreviewMouseRightButtonUp;
                }
            }

            base.OnDetaching();
        }

	    /// <summary>
	    /// Static accessors for Target. The element passed must be a ListBoxBehavior for the value
	    /// to have an effect.
	    /// </summary>
	    public static void SetTarget(DependencyObject a_element, string a_value) {
		    a_element.SetValue(TargetProperty, a_value);
	    }

	    public static string GetTarget(DependencyObject a_element) {
		    return (string) a_element.GetValue(TargetProperty);
	    }

	    /// <summary>
	    /// 	Called when the "Target" dependency property is changed
	    /// </summary>
	    private static void OnTargetChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args) {
		    // Ignores other element types and null values. Tokens are matched exactly and
		    // case-sensitively; unknown names, and the empty tokens made by adjacent separators,
		    // fall through the switch. Example: "PreviewKeyUp + PreviewMouseRightButtonUp" splits
		    // into "PreviewKeyUp", "", "", "PreviewMouseRightButtonUp", which sets both flags.
		    if ((a_d is ListBoxBehavior behavior) && a_args.NewValue != null) {
			    var values = a_args.NewValue.ToString().Split('+', '-', ',', ' ');
			    foreach (var value in values) {
				    switch (value) {
					    case "PreviewKeyUp":
						    behavior.m_isPreviewKeyUpAttached = true;
						    break;
                        case "PreviewMouseRightButtonUp":
                            behavior.m_isPreviewMouseRightButtonUpAttached = true;
                            break;
                    }
			    }
		    }
	    }

	    /// <summary>
	    /// 	Handler for PreviewKeyUp event
	    /// </summary>
	    private void OnAssociatedObjectPreviewKeyUp(object a_sender, KeyEventArgs a_args) {
		    // When Alt is held or F10 is pressed, WPF reports Key.System and puts the real key in
		    // SystemKey. Shift+F10 arrives this way and is unwrapped here.
		    var key = a_args.Key == Key.System ? a_args.SystemKey : a_args.Key;

            // The Apps key or Shift+F10 opens the menu. Shift is tested with a mask, so extra
            // modifiers such as Ctrl+Shift+F10 still match.
            if (key == Key.Apps || (key == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)) {
                // On a group header the key stays unhandled and the event keeps routing. Otherwise
                // the menu is placed below the item, because a key press gives no mouse position
                // to use.
                if (IsFocusOnGroupHeader()) {
                    return;
                }
                OpenContactContextMenu(true);
                a_args.Handled = true;
            }
        }

        /// <summary>
        /// Walks up the visual tree from the keyboard focus. The first ListBoxItem met means the
        /// focus is on an entry (false); the first XExpander met means it is on a group header
        /// (true). No focus, or reaching the root, gives false. Order matters: an item nested
        /// inside an expander is reached before the expander.
        /// </summary>
        private bool IsFocusOnGroupHeader() {
            DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
            if (focusedElement == null) {
                return false;
            }

            for (DependencyObject obj = focusedElement; obj != null; obj = VisualTreeHelper.GetParent(obj)) {
                if (obj is ListBoxItem) {
                    return false;
                }

                if (obj is XExpander) {
                    return true;
                }
            }

            return false;
        }

	    /// <summary>
	    /// 	Handler for PreviewMouseRightButtonUp event
	    /// </summary>
	    private void OnAssociatedObjectPreviewMouseRightButtonUp(object a_sender, MouseButtonEventArgs a_args) {
		    // A right-click always opens the menu at the mouse position. The event is marked
		    // handled so later handlers on its route, including those of the paired bubbling
		    // MouseRightButtonUp, do not run unless they were registered for handled events.
		    OpenContactContextMenu(false);
            a_args.Handled = true;
	    }

        /// <summary>
        /// 	Creates a ContactCommandContextMenu for a ContactList Entry and hands it over to the according CtrlContactList
        /// </summary>
        private void OpenContactContextMenu(bool a_isBottomPlaced) {
	        // Chooses the builder by the DataContext type; any other data context opens nothing.
	        // Each builder catches its own exceptions, so this catch covers the type checks and
	        // the dispatch.
	        try {
                ListBox listBox = AssociatedObject;
                if (listBox?.DataContext is CtrlContactsViewModel) {
			        GetContactListToolbarCommands(listBox, a_isBottomPlaced);
                }
                else if (listBox?.DataContext is CallCenterQueueDetailsViewModel) {
                    GetCallCenterQueueToolbarCommands(listBox, a_isBottomPlaced);
                }
                else if (listBox?.DataContext is CtrlFederationContactRequestsViewModel) {
				    GetFederationContactRequestListToolbarCommands(listBox, a_isBottomPlaced);
                }
            }
	        catch (Exception ex) {
		        // Errors go to whoever is registered for the ShowError token and do not escape the
		        // input event handler.
		        Messenger.Default.Send(ex, MessengerToken.ShowError);
	        }
        }

        /// <summary>
        /// Serves call center queue lists whose items are agent or supervisor tuples. Needs both a
        /// contact and a call center user from the selected item. With several items selected it
        /// passes all recognized users together with the queue; otherwise it passes only the one
        /// user.
        /// </summary>
        private void GetCallCenterQueueToolbarCommands(ListBox a_listBox, bool a_isBottomPlaced) {
            try {
                CallCenterQueueDetailsViewModel viewModelCallCenter = a_listBox?.DataContext as CallCenterQueueDetailsViewModel;
                if (viewModelCallCenter == null) {
                    return;
                }

                // Is a CallCenter User selected
                var selectedUser = a_listBox.SelectedItem as Tuple<ATCallCenterAgent, XPContactListObserver>;
                // For a recognized item, exactly one of the two casts succeeds. An agent carries
                // its user in Item1.User, while a supervisor's Item1 is the user itself.
                var selectedSupervisor = a_listBox.SelectedItem as Tuple<ATCallCenterUser, XPContactListObserver>;
                XPContact callCenterUser = selectedUser?.Item2.Contact ?? selectedSupervisor?.Item2.Contact;
                ATCallCenterUser user = selectedSupervisor?.Item1 ?? selectedUser?.Item1.User;
                if (callCenterUser == null || user == null) {
                    return;
                }

                // More than one selected item counts as multi-select; zero or one is handled as a
                // single selection.
                bool isMultiSelect = !(a_listBox.SelectedItems.Count <= 1);
                ListBoxItem clickedListBoxItem =
                    a_listBox.ItemContainerGenerator.ContainerFromItem(a_listBox.SelectedItem) as ListBoxItem;
                // ContainerFromItem returns null when the selected item has no generated
                // container, e.g. when it is scrolled out of a virtualized list. With one
                // selection the menu is then skipped. With several, the first selected item whose
                // container exists and is visible is used; if none qualifies, the last lookup
                // result is kept.
                if (clickedListBoxItem == null) {
                    if (isMultiSelect) {
                        foreach (var listBoxSelectedItem in a_listBox.SelectedItems) {
                            clickedListBoxItem = a_listBox.ItemContainerGenerator.ContainerFromItem(listBoxSelectedItem) as ListBoxItem;
                            if (clickedListBoxItem != null && clickedListBoxItem.IsVisible) {
                                break;
                            }
                        }
                    }
                    else {
                        return;
                    }
                }

                ContactPresence presence = clickedListBoxItem.FindVisualChild<ContactPresence>();
                if (presence != null && presence.IsHovered) {
                    // Skip the handler of the button clicked event
                    return;
                }

                // The menu is not created here. It is the ContextMenu declared on the first Border
                // found in the item's visual tree, and it must be a CommandsContextMenu.
                var listBoxContactWrapper = clickedListBoxItem.FindVisualChild<Border>();
                CommandsContextMenu contextMenu = listBoxContactWrapper?.ContextMenu as CommandsContextMenu;
                if (contextMenu == null) {
                    return;
                }

                IReadOnlyList<XPCommand> commands;
                if (isMultiSelect) {
                    List<ATCallCenterUser> selectedUsers = new List<ATCallCenterUser>();
                    // Collects users from both tuple shapes and skips any other item without
                    // notice.
                    foreach (var selectedItem in a_listBox.SelectedItems) {
                        Tuple<ATCallCenterUser, XPContactListObserver> selected = selectedItem as Tuple<ATCallCenterUser, XPContactListObserver>;
                        if (selected != null) {
                            selectedUsers.Add(selected.Item1);
                        }
                        else {
                            Tuple<ATCallCenterAgent, XPContactListObserver> selectedAgent = selectedItem as Tuple<ATCallCenterAgent, XPContactListObserver>;
                            if (selectedAgent != null) {
                                selectedUsers.Add(selectedAgent.Item1.User);
                            }
                        }
                    }

                    // Multi-select needs at least two recognized users. For example, three
                    // selected items of which only one is an agent or supervisor tuple give no
                    // menu at all, not a single-user menu.
                    if (selectedUsers.Count <= 1) {
                        return;
                    }

                    // The queue comes from the view model through a null-conditional chain, so it
                    // is null if any link in the chain is missing.
                    var parameter = System.Tuple.Create<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>(selectedUsers.AsEnumerable(), viewModelCallCenter?.Queue?.CallCenterInfo?.Queue);
                    XPCommandToolbar<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>> commandToolbar;
                    // The exact, case-sensitive list box name picks the supervisor menu; any other
                    // list gets the agent menu. The single-selection branch below makes the same
                    // choice.
                    if (a_listBox.Name.Equals("SupervisorsListBox")) {
                        commandToolbar = MasterViewModel
                            .Instance
                            .Model
                            .Main
                            .CommandManager
                            .CreateCommandToolbar<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(XPCommandToolbarId.CallCenterSupervisorOnlyListMenu);
                    } else {
                        commandToolbar = MasterViewModel
                            .Instance
                            .Model
                            .Main
                            .CommandManager
                            .CreateCommandToolbar<Tuple<IEnumerable<ATCallCenterUser>, ATCallCenterQueue>>(XPCommandToolbarId.CallCenterAgentListMenu);
                    }

                    // GetCommands produces the commands for the given parameter, and Collection is
                    // read afterwards, so the call must come before the read.
                    commandToolbar.GetCommands(parameter);
                    commands = commandToolbar.Collection;
                }
                else {

                    XPCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>> commandToolbarSingle;
                    if (a_listBox.Name.Equals("SupervisorsListBox")) {
                        commandToolbarSingle = MasterViewModel
                            .Instance
                            .Model
                            .Main
                            .CommandManager
                            .CreateCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>>(XPCommandToolbarId
                                .CallCenterSupervisorOnlyListMenu);
                    }
                    else {
                        commandToolbarSingle = MasterViewModel
                            .Instance
                            .Model
                            .Main
                            .CommandManager
                            .CreateCommandToolbar<Tuple<ATCallCenterUser, ATCallCenterQueue>>(XPCommandToolbarId
                                .CallCenterAgentListMenu);
                    }

                    commandToolbarSingle.GetCommands(Tuple.Create<ATCallCenterUser, ATCallCenterQueue>(user, viewModelCallCenter?.Queue?.CallCenterInfo?.Queue));
                    commands = commandToolbarSingle.Collection;
                }

                // A null or empty command set leaves the menu closed. The visibility handler is
                // added before the menu opens so it sees the menu become visible and later hidden,
                // at which point it removes itself. Bottom placement serves keyboard opening and
                // Mouse placement serves right-click.
                if (commands != null && commands.Count > 0) {
                    contextMenu.IsVisibleChanged += ContactCommandsMenuOnIsVisibleChanged;
                    contextMenu.Initialize();
                    contextMenu.ItemsSource = commands;
                    contextMenu.IsOpen = true;
                    contextMenu.PlacementTarget = clickedListBoxItem;
                    contextMenu.Placement = a_isBottomPlaced ? PlacementMode.Bottom : PlacementMode.Mouse;
                }
            }
            catch (Exception ex) {
                Messenger.Default.Send(ex, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Serves the contact list, whose items are group/contact tuples. A single selection gives
        /// the item menu for the one contact. Several selections give a multi-select menu over all
        /// tuples, using the hotline variant when any selected contact is a call center queue.
        /// </summary>
        private void GetContactListToolbarCommands(ListBox a_listBox, bool a_isBottomPlaced) {
			try {
				CtrlContactsViewModel viewModelContactsList = a_listBox?.DataContext as CtrlContactsViewModel;
				if (viewModelContactsList == null) {
					return;
				}

				var selectedItem = a_listBox.SelectedItem as Tuple<CLSGroup, XPContact>;
                XPContact contact = selectedItem?.Item2;
                if (contact == null) {
					return;
				}

				bool isMultiSelect = !(a_listBox.SelectedItems.Count <= 1);
				ListBoxItem clickedListBoxItem = a_listBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
				if (clickedListBoxItem == null) {
					if (isMultiSelect) {
						foreach (var listBoxSelectedItem in a_listBox.SelectedItems) {
							clickedListBoxItem = a_listBox.ItemContainerGenerator.ContainerFromItem(listBoxSelectedItem) as ListBoxItem;
							if (clickedListBoxItem != null && clickedListBoxItem.IsVisible) {
								break;
							}
						}
					}
					else {
						return;
					}
				}

				ContactPresence presence = clickedListBoxItem.FindVisualChild<ContactPresence>();
				if (presence != null && presence.IsHovered) {
					// Skip the handler of the button clicked event
					return;
				}

				var listBoxContactWrapper = clickedListBoxItem.FindVisualChild<Border>();
				CommandsContextMenu contextMenu = listBoxContactWrapper?.ContextMenu as CommandsContextMenu;
				if (contextMenu == null) {
					return;
				}

				IReadOnlyList<XPCommand> commands;
				if (isMultiSelect) {
					List<Tuple<CLSGroup, XPContact>> selectedItems = new List<Tuple<CLSGroup, XPContact>>(a_listBox.SelectedItems.Count);
					// Cast throws if any selected item is not a group/contact tuple; the exception
					// reaches the catch below and is reported as an error.
					selectedItems.AddRange(a_listBox.SelectedItems.Cast<Tuple<CLSGroup, XPContact>>());
					XPCommandToolbar<List<Tuple<CLSGroup, XPContact>>> commandToolbar;
					// A single queue contact anywhere in the selection is enough to switch to the
					// hotline multi-select menu.
					if (selectedItems.Any(a_x => a_x.Item2.IsCallCenterQueue())) {
						commandToolbar = MasterViewModel
							.Instance
							.Model
							.Main
							.CommandManager
							.CreateCommandToolbar<List<Tuple<CLSGroup, XPContact>>>(XPCommandToolbarId.ContactListWithHotlineMultiselectMenu,
								viewModelContactsList.OnNewContext, viewModelContactsList.OnBeforeExecute, viewModelContactsList.OnAfterExecuteMulti);
					}
					else {
						commandToolbar = MasterViewModel
							.Instance
							.Model
							.Main
							.CommandManager
							.CreateCommandToolbar<List<Tuple<CLSGroup, XPContact>>>(XPCommandToolbarId.ContactListMultiselectMenu,
								viewModelContactsList.OnNewContext, viewModelContactsList.OnBeforeExecute, viewModelContactsList.OnAfterExecuteMulti);
                    }
                    // The toolbar data gets the list box's own SelectedItems collection, not the
                    // copied list. The single-selection case below uses the same key.
                    commandToolbar.ToolbarData.SetValue("selected_contact_tuple", a_listBox.SelectedItems);
					commandToolbar.GetCommands(selectedItems);
					commands = commandToolbar.Collection;
				}
				else {
                    // The single selection uses OnAfterExecute, while multi-select uses
                    // OnAfterExecuteMulti. Both also get the view model's OnNewContext and
                    // OnBeforeExecute callbacks.
                    XPCommandToolbar<XPContact> commandToolbarSingle =
						MasterViewModel
							.Instance
							.Model
							.Main
							.CommandManager
                            .CreateCommandToolbar<XPContact>(
								XPCommandToolbarId.ContactListItemMenu,
								viewModelContactsList.OnNewContext, viewModelContactsList.OnBeforeExecute,
								viewModelContactsList.OnAfterExecute);
                    // Here the key holds the one selected tuple, while GetCommands receives only
                    // its contact.
                    commandToolbarSingle.ToolbarData.SetValue("selected_contact_tuple", selectedItem);
					commandToolbarSingle.GetCommands(contact);
					commands = commandToolbarSingle.Collection;
				}

				if (commands != null && commands.Count > 0) {
					contextMenu.IsVisibleChanged += ContactCommandsMenuOnIsVisibleChanged;
					contextMenu.Initialize();
					contextMenu.ItemsSource = commands;
					contextMenu.IsOpen = true;
					contextMenu.PlacementTarget = clickedListBoxItem;
					contextMenu.Placement = a_isBottomPlaced ? PlacementMode.Bottom : PlacementMode.Mouse;
				}
			}
			catch (Exception ex) {
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
		}

		/// <summary>
		/// Serves federation contact request lists, whose items are group/request tuples. Commands
		/// are built from the requests alone, without the group, and no toolbar data is set.
		/// </summary>
		private void GetFederationContactRequestListToolbarCommands(ListBox a_listBox, bool a_isBottomPlaced) {
			try {
				CtrlFederationContactRequestsViewModel viewModelContactsList = a_listBox?.DataContext as CtrlFederationContactRequestsViewModel;
				if (viewModelContactsList == null) {
					return;
				}

				var selectedItem = a_listBox.SelectedItem as Tuple<XPFederationGroup, XPFederationContactRequest>;
				XPFederationContactRequest contactRequest = selectedItem?.Item2;
				if (contactRequest == null) {
					return;
				}

				bool isMultiSelect = !(a_listBox.SelectedItems.Count <= 1);
				ListBoxItem clickedListBoxItem = a_listBox.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
				if (clickedListBoxItem == null) {
					if (isMultiSelect) {
						foreach (var listBoxSelectedItem in a_listBox.SelectedItems) {
							clickedListBoxItem = a_listBox.ItemContainerGenerator.ContainerFromItem(listBoxSelectedItem) as ListBoxItem;
							if (clickedListBoxItem != null && clickedListBoxItem.IsVisible) {
								break;
							}
						}
					}
					else {
						return;
					}
				}

				ContactPresence presence = clickedListBoxItem.FindVisualChild<ContactPresence>();
				if (presence != null && presence.IsHovered) {
					// Skip the handler of the button clicked event
					return;
				}

				var listBoxContactWrapper = clickedListBoxItem.FindVisualChild<Border>();
				CommandsContextMenu contextMenu = listBoxContactWrapper?.ContextMenu as CommandsContextMenu;
				if (contextMenu == null) {
					return;
				}
                IReadOnlyList<XPCommand> commands;
				if (isMultiSelect) {
					var commandToolbar = MasterViewModel
							.Instance
							.Model
							.Main
							.CommandManager
							.CreateCommandToolbar<List<XPFederationContactRequest>>(XPCommandToolbarId.FederationContactRequestsMultiSelectToolbar,
								viewModelContactsList.OnNewContext, viewModelContactsList.OnBeforeExecute, viewModelContactsList.OnAfterExecute);
                    List<XPFederationContactRequest> selectedItems = new List<XPFederationContactRequest>(a_listBox.SelectedItems.Count);
                    // Maps every selected tuple to its request. Cast throws on a selected item of
                    // another type, and the catch below reports it.
                    selectedItems.AddRange(a_listBox.SelectedItems.Cast<Tuple<XPFederationGroup, XPFederationContactRequest>>()?.Select((a_x) => { return a_x.Item2; }));
                    commandToolbar.GetCommands(selectedItems);
                    commands = commandToolbar.Collection;
                }
                else {
					XPCommandToolbar<XPFederationContactRequest> commandToolbarSingle = MasterViewModel
						  .Instance
						  .Model
						  .Main
						  .CommandManager
						  .CreateCommandToolbar<XPFederationContactRequest>(XPCommandToolbarId.FederationContactRequestsToolbar,
							  viewModelContactsList.OnNewContext, viewModelContactsList.OnBeforeExecute, viewModelContactsList.OnAfterExecute);
					// selectedItem.Item2 is the same request that was already checked for null
					// above.
					commandToolbarSingle.GetCommands(selectedItem.Item2);
					commands = commandToolbarSingle.Collection;
				}

				if (commands != null && commands.Count > 0) {
					contextMenu.IsVisibleChanged += ContactCommandsMenuOnIsVisibleChanged;
					contextMenu.Initialize();
					contextMenu.ItemsSource = commands;
					contextMenu.IsOpen = true;
					contextMenu.PlacementTarget = clickedListBoxItem;
					contextMenu.Placement = a_isBottomPlaced ? PlacementMode.Bottom : PlacementMode.Mouse;
				}
			}
			catch (Exception ex) {
				Messenger.Default.Send(ex, MessengerToken.ShowError);
			}
		}

		/// <summary>
		/// 	Handler for the CommandContextMenu IsVisibleChanged event
		/// </summary>
		private void ContactCommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args) {
			// Runs on every visibility change, so the popup animation is reset both when the menu
			// shows and when it hides.
			bool isVisible = (bool)a_args.NewValue;
			ContextMenu contextMenu = a_sender as ContextMenu;
			if (contextMenu?.Parent is Popup popup) {
				popup.PopupAnimation = PopupAnimation.None;
			}

			// We want to set the popup to none to avoid the popup remembers its position when the context menu isn't shown and a new context menu 
			// will be shown in another control (e.g. the presence control)

			if (isVisible == false && contextMenu != null) {
				// Removing the handler on hide keeps one subscription per opening, because each
				// builder adds it again every time it opens the menu.
				contextMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
			}
		}
	}
}
