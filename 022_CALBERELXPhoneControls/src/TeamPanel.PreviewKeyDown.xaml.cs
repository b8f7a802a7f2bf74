/*
 * Routes keyboard input for the team panel before focused child controls receive it, moving focus
 * and opening or closing menus across the search box, contacts list, teams list, scroll button
 * popup and command menus. Each key is checked in one fixed sequence inside a single override. The
 * F6, Tab, Enter/Space and F4 steps skip the key once an earlier step has set Handled. Menu
 * opening is deferred through Dispatcher.BeginInvoke with bounded retries, because menu containers
 * and command collections may not exist yet when the key arrives. The contact context-menu path
 * stores its menu in m_contactCommandsMenu and resets m_isContactContextMenuOpen, which the
 * attached menu handlers then use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Xaml.Behaviors;
using SystemInformation = System.Windows.SystemParameters;
namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// TeamPanel control represents an items control which displays XPhone Team contacts.
	/// </summary>
	public sealed partial class TeamPanel : Control
	{
		/// <summary>
		/// Runs on the tunneling key-down event, so it sees keys before the focused descendant
		/// does; base.OnPreviewKeyDown is still called at the end on every path.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs a_args)
		{
			// While focus is inside the search box, only Down is acted on here; every other key
			// reaches the box unchanged.
			if (m_searchBox != null && m_searchBox.IsKeyboardFocusWithin)
			{
				if (a_args.Key == Key.Down)
				{
					ListBox listBox = ContactsListBox;
					if (listBox != null && listBox.HasItems)
					{
						// The first contact is selected before focusing so selection and focus
						// agree; if its container has not been generated or is hidden, only the
						// selection changes.
						listBox.SelectedIndex = 0;
						ListBoxItem item = listBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
						if (item != null && item.IsVisible)
						{
							item.Focus();
							AnnounceContactToScreenReader(listBox.SelectedItem);
						}
					}
				}
			}
			else if (m_searchBox != null && !(a_args.OriginalSource is TextBox) && IsTypableKey(a_args.Key) &&
				Keyboard.Modifiers == ModifierKeys.None && m_searchBox.IsVisible)
			{
				// Type-ahead: a printable key pressed with no modifiers outside any TextBox is
				// appended to the search string, and focus moves to the search box so later keys
				// go straight there; this key is not marked handled.
				m_searchBox.SearchString += GetCharacterFromKey(a_args.Key);
				var textBox = m_searchBox.FindVisualChild<TextBox>();
				if (textBox != null)
				{
					// The caret goes to the end so further typing appends after the text instead
					// of inserting at the start.
					textBox.CaretIndex = textBox.Text.Length;
				}
				m_searchBox.Focus();
			}

			// Escape first closes the scroll button popup and returns focus to the button that
			// opens it.
			if (a_args.Key == Key.Escape &&
						m_scrollButtonPopup != null &&
						m_scrollButtonPopup.IsOpen)
			{
						m_scrollButtonPopup.IsOpen = false;
						m_scrollButton?.Focus();
						a_args.Handled = true;
			}
			else if (a_args.Key == Key.Escape && m_teamsListBox != null)
			{
				// Otherwise Escape inside a commands menu walks up the visual tree from the
				// focused element, closing each open Popup and submenu found on the ancestor
				// chain.
				if (Keyboard.FocusedElement is DependencyObject focusedElement)
				{
					bool handled = false;
					if (focusedElement is CommandsMenu || focusedElement is MenuItem)
					{
						DependencyObject current = focusedElement;
						while (current != null)
						{
							if (current is Popup popup && popup.IsOpen)
							{
								popup.IsOpen = false;
								handled = true;
							}
							if (current is MenuItem menuItem && menuItem.IsSubmenuOpen)
							{
								menuItem.IsSubmenuOpen = false;
								handled = true;
							}
							current = VisualTreeHelper.GetParent(current);
						}
						// Top-level items of the owning CommandsMenu are siblings rather than
						// ancestors, so their open submenus and checked dropdown toggle buttons
						// are closed in a second pass.
						CommandsMenu commandsMenu = focusedElement as CommandsMenu ?? (focusedElement as FrameworkElement)?.FindVisualAncestor<CommandsMenu>();
						if (commandsMenu != null)
						{
							foreach (var item in commandsMenu.Items)
							{
								MenuItem menuItem = commandsMenu.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
								if (menuItem != null && menuItem.IsSubmenuOpen)
								{
									menuItem.IsSubmenuOpen = false;
									handled = true;
								}
								if (menuItem != null)
								{
									ToggleButton toggleButton = menuItem.FindVisualChild<ToggleButton>();
									if (toggleButton != null && toggleButton.IsChecked == true)
									{
										toggleButton.IsChecked = false;
										handled = true;
									}
								}
							}
						}
					}
					// Only when something was actually closed does focus return to the selected
					// team tab and the key get consumed; otherwise Escape continues normally.
					if (handled)
					{
						var selectedItem = m_teamsListBox.ItemContainerGenerator.ContainerFromItem(m_teamsListBox.SelectedItem) as ListBoxItem;
						selectedItem?.Focus();
						a_args.Handled = true;
					}
				}
			}
			if (a_args.Key == Key.F6 && !a_args.Handled)
			{
				a_args.Handled = HandleF6Navigation();
			}
			// Plain Tab out of the contacts list jumps to the selected team tab, or to the first
			// tab when SelectedIndex is -1.
			if (a_args.Key == Key.Tab && !a_args.Handled &&
				Keyboard.Modifiers == ModifierKeys.None &&
				ContactsListBox != null && ContactsListBox.IsKeyboardFocusWithin &&
				m_teamsListBox != null && m_teamsListBox.HasItems)
			{
				int selectedIdx = m_teamsListBox.SelectedIndex >= 0 ? m_teamsListBox.SelectedIndex : 0;
				var item = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(selectedIdx) as ListBoxItem;
				if (item != null)
				{
					item.Focus();
					a_args.Handled = true;
				}
			}
			// Shift+Tab from the scroll button lands on the same tab as the step above.
			if (a_args.Key == Key.Tab && !a_args.Handled &&
				(Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift &&
				m_scrollButton != null && m_scrollButton.IsKeyboardFocused &&
				m_teamsListBox != null && m_teamsListBox.HasItems)
			{
				int selectedIdx = m_teamsListBox.SelectedIndex >= 0 ? m_teamsListBox.SelectedIndex : 0;
				var item = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(selectedIdx) as ListBoxItem;
				if (item != null)
				{
					item.Focus();
					a_args.Handled = true;
				}
			}
			// Tab inside the teams list keeps normal navigation, but the selected index is saved
			// and restored at Input priority, so moving focus between tabs does not change the
			// selected team.
			if (a_args.Key == Key.Tab && !a_args.Handled &&
				m_teamsListBox != null && m_teamsListBox.IsKeyboardFocusWithin)
			{
				int savedIndex = m_teamsListBox.SelectedIndex;
				Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
				{
					if (m_teamsListBox.SelectedIndex != savedIndex)
					{
						m_teamsListBox.SelectedIndex = savedIndex;
					}
				}));
			}
			if ((a_args.Key == Key.Return || a_args.Key == Key.Space) && !a_args.Handled)
			{
				if (m_teamsListBox != null && m_teamsListBox.IsKeyboardFocusWithin)
				{
					DependencyObject focused = Keyboard.FocusedElement as DependencyObject;
					bool handled = false;
					if (focused != null)
					{
						// On the CommandsMenu itself: with a submenu already open, only the local
						// flag is set, which blocks the group-dropdown fallback while the key
						// still reaches the menu; otherwise the first item gets focus and its
						// toggle button is checked.
						if (focused is CommandsMenu commandsMenu)
						{
							bool hasOpenSubmenu = false;
							foreach (var item in commandsMenu.Items)
							{
								if (commandsMenu.ItemContainerGenerator.ContainerFromItem(item) is MenuItem menuItem && menuItem.IsSubmenuOpen)
								{
									hasOpenSubmenu = true;
									break;
								}
							}
							if (hasOpenSubmenu)
							{
								handled = true;
							}
							else if (commandsMenu.Items.Count > 0)
							{
								if (commandsMenu.ItemContainerGenerator.ContainerFromIndex(0) is MenuItem firstItem)
								{
									firstItem.Focus();
									var toggleButton = firstItem.FindVisualChild<ToggleButton>();
									if (toggleButton != null)
									{
										toggleButton.IsChecked = true;
									}
								}
								handled = true;
								a_args.Handled = true;
							}
						}
						if (!handled)
						{
							// Walks at most 50 ancestors; an open Popup on the way stops the walk
							// and leaves the key to that popup's content.
							DependencyObject current = focused;
							int depth = 0;
							while (current != null && depth < 50)
							{
								depth++;
								if (current is Popup popup && popup.IsOpen)
								{
									handled = true;
									break;
								}
								if (current is MenuItem menuItem)
								{
									bool isDropDown = (menuItem.DataContext as XPCommand)?.IsDropDown == true;
									if (menuItem.Role == MenuItemRole.SubmenuItem || menuItem.Role == MenuItemRole.SubmenuHeader ||
										menuItem.Role == MenuItemRole.TopLevelItem || menuItem.Role == MenuItemRole.TopLevelHeader)
									{
										handled = true;
										// A dropdown command with a closed submenu: its toolbar is
										// read through the "CommandToolbar" property by
										// reflection, and the command is executed with a null
										// argument when that toolbar has no commands yet.
										if (isDropDown && !menuItem.IsSubmenuOpen)
										{
											Action<int> waitAndOpenSubmenu = null;
											XPCommandToolbar toolbar = null;
											if (menuItem.DataContext is XPCommand xpCommand)
											{
												var propertyInfo = xpCommand.GetType().GetProperty("CommandToolbar");
												if (propertyInfo != null)
												{
													toolbar = propertyInfo.GetValue(xpCommand) as XPCommandToolbar;
													if (toolbar != null)
													{
														if (toolbar.Collection == null || toolbar.Collection.Count == 0)
														{
															xpCommand.Execute(null);
														}
													}
												}
											}
											var menuItemRef = menuItem;
											var toolbarRef = toolbar;
											var toggleBtn = menuItem.FindVisualChild<ToggleButton>();
											// Reschedules itself at Background priority while the
											// toolbar is missing or empty, up to retry 20, then
											// opens the dropdown. It keeps re-applying the open
											// state until retry 30, so a toolbar filled at retry 5
											// is opened on passes 5 through 30. Exceptions
											// reschedule only below retry 5.
											waitAndOpenSubmenu = (int retryCount) =>
											{
												try
												{
													if (toolbarRef == null || toolbarRef.Collection == null || toolbarRef.Collection.Count == 0)
													{
														if (retryCount < 20)
														{
															Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => waitAndOpenSubmenu(retryCount + 1)));
															return;
														}
													}
													if (toggleBtn != null)
													{
														toggleBtn.IsChecked = true;
													}
													else
													{
														menuItemRef.IsSubmenuOpen = true;
													}
													if (retryCount < 30)
													{
														Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => waitAndOpenSubmenu(retryCount + 1)));
													}
												}
												catch
												{
													if (retryCount < 5)
													{
														Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => waitAndOpenSubmenu(retryCount + 1)));
													}
												}
											};
											Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => waitAndOpenSubmenu(0)));
											a_args.Handled = true;
											break;
										}
										else if (!menuItem.HasItems || menuItem.IsSubmenuOpen)
										{
											break;
										}
										else
										{
											menuItem.IsSubmenuOpen = true;
											a_args.Handled = true;
											break;
										}
									}
								}
								current = VisualTreeHelper.GetParent(current);
							}
						}
					}
					// No menu claimed the key, so the team group dropdown is tried and its result
					// decides Handled.
					if (!handled)
					{
						a_args.Handled = OpenTeamGroupDropdownMenu();
					}
				}
				else if (m_scrollButton != null && m_scrollButton.IsKeyboardFocused)
				{
					// Enter or Space toggles the scroll button; a null IsChecked counts as false,
					// so it becomes true.
					m_scrollButton.IsChecked = !(m_scrollButton.IsChecked ?? false);
					a_args.Handled = true;
				}
			}
			// F4 toggles the scroll button the same way, or opens the focused tab's command menu
			// in the teams list.
			if (a_args.Key == Key.F4 && !a_args.Handled)
			{
				if (m_scrollButton != null && m_scrollButton.IsKeyboardFocused)
				{
					m_scrollButton.IsChecked = !(m_scrollButton.IsChecked ?? false);
					a_args.Handled = true;
				}
				else if (m_teamsListBox != null && m_teamsListBox.IsKeyboardFocusWithin)
				{
					DependencyObject focused = Keyboard.FocusedElement as DependencyObject;
					// With no tab selected, the tab containing the focused element is selected
					// first, so the menu built below belongs to that tab.
					if (m_teamsListBox.SelectedIndex < 0)
					{
						if ((focused as ListBoxItem ?? (focused as FrameworkElement)?.FindVisualAncestor<ListBoxItem>()) is ListBoxItem focusedItem)
						{
							int foundIndex = m_teamsListBox.ItemContainerGenerator.IndexFromContainer(focusedItem);
							if (foundIndex >= 0)
							{
								m_teamsListBox.SelectedIndex = foundIndex;
							}
						}
					}
					if (m_teamsListBox.SelectedIndex >= 0)
					{
						var selectedItem = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(m_teamsListBox.SelectedIndex) as ListBoxItem;
						if (selectedItem != null)
						{
							Action<int> tryFocusAndOpen = null;
							// The menu is looked up by the template part name "Menu", falling back
							// to the first CommandsMenu in the item's visual tree.
							var commandsMenu = selectedItem.Template?.FindName("Menu", selectedItem) as CommandsMenu
								?? selectedItem.FindVisualChild<CommandsMenu>();
							if (commandsMenu != null)
							{
								// Items are rebuilt from the group's tab context-menu toolbar each
								// time; with no commands, ItemsSource becomes null and the
								// deferred step below returns at once.
								var dataTuple = selectedItem.DataContext as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
								if (dataTuple != null)
								{
									var group = dataTuple.Item1;
									var commandToolbar = GetCommandToolbar(group, XPCommandToolbarId.TeamPanelTabContextMenu, "group", group);
									commandsMenu.Initialize();
									commandsMenu.ItemsSource = commandToolbar?.Collection != null && commandToolbar.Collection.Count > 0
										? new ObservableCollection<XPCommand>(commandToolbar.Collection)
										: null;
								}
								var dropDownPanel = selectedItem.Template?.FindName("DropDownMenuPanel", selectedItem) as StackPanel;
								if (dropDownPanel != null)
								{
									dropDownPanel.Visibility = Visibility.Visible;
								}
								commandsMenu.Focus();
								// After a layout pass, focuses the first menu item, retrying up to
								// 10 times at Background priority while the container is missing
								// or refuses focus. A dropdown first command is executed when its
								// toolbar is empty, with errors ignored, and then opened through
								// its toggle button or submenu.
								tryFocusAndOpen = (int retryCount) =>
								{
									try
									{
										commandsMenu.UpdateLayout();
										if (commandsMenu.Items.Count <= 0)
										{
											return;
										}
										var firstItem = commandsMenu.ItemContainerGenerator.ContainerFromIndex(0) as MenuItem;
										if (firstItem == null || !firstItem.Focus())
										{
											if (retryCount < 10)
											{
												Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => tryFocusAndOpen(retryCount + 1)));
											}
											return;
										}
										Keyboard.Focus(firstItem);
										if (firstItem.DataContext is XPCommand firstCommand)
										{
											if (firstCommand.IsDropDown || firstCommand.IsDropDownVisible)
											{
												var toolbar = firstCommand.GetDropDownToolbar();
												if (toolbar != null)
												{
													if (toolbar.Collection == null || toolbar.Collection.Count == 0)
													{
														try
														{
															firstCommand.Execute(null);
														}
														catch
														{
														}
													}
												}
												var toggleButton = firstItem.FindVisualChild<ToggleButton>();
												if (toggleButton != null)
												{
													toggleButton.IsChecked = true;
												}
												else if (firstItem.HasItems)
												{
													firstItem.IsSubmenuOpen = true;
												}
											}
										}
									}
									catch
									{
									}
								};
								Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => tryFocusAndOpen(0)));
								a_args.Handled = true;
							}
						}
					}
				}
			}
			// With Alt involved, WPF reports Key.System and puts the real key in SystemKey, so
			// both Apps and Shift+F10 are matched either way.
			Key realKey = (a_args.Key == Key.System) ? a_args.SystemKey : a_args.Key;
			if (realKey == Key.Apps ||
				(realKey == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
			{
				if (a_args.OriginalSource is FrameworkElement fe)
				{
					// Only acts when the key came from an item container belonging to the contacts
					// list.
					var container = fe as ListBoxItem ?? fe.FindVisualAncestor<ListBoxItem>();
					if (container != null && m_contactsListBox != null &&
						ItemsControl.ItemsControlFromItemContainer(container) == m_contactsListBox)
					{
						var selectedTeamItem = m_contactsListBox.SelectedItem as XPTeamItem;
						if (selectedTeamItem != null && selectedTeamItem.Contact != null)
						{
							// The menu used is the CommandsContextMenu attached to a Border inside
							// the item's template.
							var itemBorder = container.FindVisualChilds<Border>().FirstOrDefault(b => b.ContextMenu is CommandsContextMenu);

							if (itemBorder != null)
							{
								try
								{
									// A non-null SearchResults switches both toolbar ids below to
									// their search-result variants.
									bool isSearchResult = (this.SearchResults != null);

									CLSGroup selectedTeamGroup = null;
									var selectedTeamTuple = m_teamsListBox?.SelectedItem as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
									if (selectedTeamTuple != null)
									{
										selectedTeamGroup = selectedTeamTuple.Item1;
									}

									// Stored in the field so the menu handlers and the deferred
									// focus step below refer to the same menu.
									m_contactCommandsMenu = itemBorder.ContextMenu as CommandsContextMenu;
									m_isContactContextMenuOpen = false;

									if (m_contactCommandsMenu != null && selectedTeamGroup != null)
									{
										// Handlers are removed before any re-attach, so repeated
										// key presses on the same item never stack duplicate
										// subscriptions.
										m_contactCommandsMenu.IsVisibleChanged -= ContactCommandsMenuOnIsVisibleChanged;
										m_contactCommandsMenu.ContextMenuOpening -= ContactCommandsMenuOnContextMenuOpening;
										m_contactCommandsMenu.ContextMenuClosing -= ContactCommandsMenuOnContextMenuClosing;

										var contacts = m_contactsListBox.SelectedItems.Cast<object>().ToList();

										XPCommandToolbar commandToolbar = null;

										// One selected contact yields a single (group, contact)
										// tuple. Several, such as 3 selected, yield a list of 3
										// tuples, each paired with the selected team group.
										if (contacts.Count <= 1)
										{
											var tuple = new Tuple<CLSGroup, XPContact>(selectedTeamGroup, selectedTeamItem.Contact);
											commandToolbar = GetCommandToolbar(
												selectedTeamItem.Contact,
												isSearchResult ? XPCommandToolbarId.TeamPanelContactFromSearchResultContextMenu : XPCommandToolbarId.TeamPanelContactItemMenu,
												"selected_contact_tuple",
												tuple);
										}
										else
										{
											var contactTuples = new List<Tuple<CLSGroup, XPContact>>(contacts.Count);
											contactTuples.AddRange(contacts.Cast<XPTeamItem>()
												.Select(item => Tuple.Create(selectedTeamGroup, item.Contact)));
											var dataContext = new Tuple<CLSGroup, List<Tuple<CLSGroup, XPContact>>>(selectedTeamGroup, contactTuples);
											commandToolbar = GetCommandToolbar(
												contactTuples,
												isSearchResult ? XPCommandToolbarId.TeamPanelContactFromSearchResultMultiSelectContextMenu : XPCommandToolbarId.TeamPanelContactMultiSelectContextMenu,
												"selected_contact_tuple",
												dataContext);
										}

										// Handlers are attached and the menu opened only when the
										// toolbar has commands; otherwise the menu stays closed
										// with handlers detached.
										if (commandToolbar?.Collection != null && commandToolbar.Collection.Count > 0)
										{
											m_contactCommandsMenu.IsVisibleChanged += ContactCommandsMenuOnIsVisibleChanged;
											m_contactCommandsMenu.ContextMenuOpening += ContactCommandsMenuOnContextMenuOpening;
											m_contactCommandsMenu.ContextMenuClosing += ContactCommandsMenuOnContextMenuClosing;

											m_contactCommandsMenu.Initialize();
											m_contactCommandsMenu.ItemsSource = new ObservableCollection<XPCommand>(commandToolbar.Collection);
											// The menu is anchored below the item container rather
											// than at the mouse pointer.
											m_contactCommandsMenu.PlacementTarget = container;
											m_contactCommandsMenu.Placement = PlacementMode.Bottom;
											m_contactCommandsMenu.IsOpen = true;
											m_contactCommandsMenu.Visibility = Visibility.Visible;

											// After opening, focus moves to the first item at
											// Input priority, so keyboard users land inside the
											// menu.
											Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
											{
												try
												{
													if (m_contactCommandsMenu != null && m_contactCommandsMenu.IsOpen && m_contactCommandsMenu.HasItems)
													{
														m_contactCommandsMenu.UpdateLayout();
														var firstItem = m_contactCommandsMenu.ItemContainerGenerator.ContainerFromIndex(0) as MenuItem;
														if (firstItem != null)
														{
															firstItem.Focus();
															Keyboard.Focus(firstItem);
														}
													}
												}
												catch
												{
												}
											}));
										}
									}
								}
								catch (Exception ex)
								{
									// Failures while building or opening the menu are reported
									// through ErrorMessage instead of propagating out of the key
									// handler.
									ErrorMessage = ex.GetDetailedMessage(Log.Team, "OnPreviewKeyDown");
								}
							}

							// The key is consumed even when no menu opened. A one-shot handler
							// then marks the next ContextMenuOpening on the contacts list as
							// handled and removes itself.
							a_args.Handled = true;
							ContextMenuEventHandler suppressHandler = null;
							suppressHandler = (s, cmArgs) =>
							{
								cmArgs.Handled = true;
								m_contactsListBox.ContextMenuOpening -= suppressHandler;
							};
							m_contactsListBox.ContextMenuOpening += suppressHandler;
						}
					}
				}
			}
			// Called on every path, including when Handled is already true.
			base.OnPreviewKeyDown(a_args);
		}
	}
}
