/*
 * Makes the contact-details list box usable by keyboard and screen reader. Handlers for the
 * control and DetailsListBox are attached in the constructor and again on every Loaded, which
 * first runs the unload handler so each handler ends up attached once. When item containers are
 * generated, each ListBoxItem becomes a tab stop and gets an automation name built by reflection
 * from its content. Home/End (preview) and Up/Down (KeyDown) move selection and focus. Enter/Space
 * runs a hyperlinked ButtonTextBox's command, and selection or activation changes raise UI
 * Automation notifications. ClearBinding removes bindings from the list and its ButtonTextBoxes.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Properties;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.XPhone.Controls;

namespace CALBEREL.XPhone.View.Views
{
    public partial class CtrlContactCardContactDetails : UserControl
    {
        /// <summary>
        /// Reentrancy guard, true only while SetInitialFocusIfNeeded runs. Calling Focus() there
        /// raises bubbling GotFocus events that would otherwise re-enter OnControlGotFocus.
        /// </summary>
        private bool _isFocusHandlingInProgress = false;

        public CtrlContactCardContactDetails()
        {
            InitializeComponent();

            // Keyboard-Event-Handler registrieren
            DetailsListBox.PreviewKeyDown += OnListBoxPreviewKeyDown;
            DetailsListBox.KeyDown += OnListBoxKeyDown;
            DetailsListBox.SelectionChanged += OnSelectionChanged;
            DetailsListBox.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

            // Controlweiter Tastaturfocus
            this.PreviewKeyDown += OnControlPreviewKeyDown;

            // Fokusmanagement verbessern
            this.GotFocus += OnControlGotFocus;

            // Bereinigungshandler für Unload
            this.Unloaded += OnControlUnloaded;
            // Loaded is never detached, so it can rewire the other handlers whenever the control
            // is loaded again after an unload.
            this.Loaded += OnControlLoaded;
        }

        /// <summary>
        /// Removing a delegate that is not attached does nothing. On the first load this reduces
        /// the constructor's subscriptions to one each, and after an unload it restores them.
        /// </summary>
        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Remove first so handlers are never attached twice
            OnControlUnloaded(sender, e);
            this.Unloaded += OnControlUnloaded;
            this.PreviewKeyDown += OnControlPreviewKeyDown;
            this.GotFocus += OnControlGotFocus;

            // Null check guards the named XAML element before any subscription is touched.
            if (DetailsListBox != null)
            {
                DetailsListBox.PreviewKeyDown += OnListBoxPreviewKeyDown;
                DetailsListBox.KeyDown += OnListBoxKeyDown;
                DetailsListBox.SelectionChanged += OnSelectionChanged;
                DetailsListBox.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
        }

        /// <summary>
        /// Also called from OnControlLoaded as the detach half of its detach-then-attach step.
        /// Loaded itself stays attached.
        /// </summary>
        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= OnControlUnloaded;
            this.PreviewKeyDown -= OnControlPreviewKeyDown;
            this.GotFocus -= OnControlGotFocus;

            if (DetailsListBox != null)
            {
                DetailsListBox.PreviewKeyDown -= OnListBoxPreviewKeyDown;
                DetailsListBox.KeyDown -= OnListBoxKeyDown;
                DetailsListBox.SelectionChanged -= OnSelectionChanged;
                DetailsListBox.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        private void OnControlGotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles up from child elements, so the OriginalSource check limits initial
            // focus handling to focus landing on the UserControl itself.
            if (_isFocusHandlingInProgress) return;

            // Nur wenn das Control selbst den Fokus erhält (nicht bereits im ListBox)
            if (e.OriginalSource == this && !DetailsListBox.IsKeyboardFocusWithin)
            {
                SetInitialFocusIfNeeded();
            }
        }

        private void OnControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        // Initialisiert Tastatur- und Screenreader-Zugänglichkeit für Listbox-Items
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // StatusChanged fires on several generator states. Containers can only be read once
            // the status is ContainersGenerated. ContainerFromIndex returns null for items without
            // a realized container, so the pattern match skips them.
            if (DetailsListBox.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < DetailsListBox.Items.Count; i++)
                {
                    if (DetailsListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem item)
                    {
                        // Focus-Einstellungen erzwingen
                        item.Focusable = true;
                        item.IsTabStop = true;
                        KeyboardNavigation.SetIsTabStop(item, true);
                        KeyboardNavigation.SetTabNavigation(item, KeyboardNavigationMode.Local);

                        // Screenreader-Unterstützung für jedes Item sicherstellen
                        var content = item.Content;
                        // A name that is already set, for example from XAML or an earlier pass, is
                        // kept. Only items with an empty name get a generated one.
                        if (content != null && string.IsNullOrEmpty(AutomationProperties.GetName(item)))
                        {
                            var announcement = FormatContactDetailForScreenReader(content);
                            if (!string.IsNullOrEmpty(announcement))
                            {
                                AutomationProperties.SetName(item, announcement);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads properties by name through reflection; in each fallback chain the first name the
        /// type has wins. Example: content with Label "Work" and Value "42" gives
        /// ScreenReader_ContactDetailFormat with "Work" and "42". Value alone gives "42". No value
        /// gives the generic text. GetProperty can throw AmbiguousMatchException; that, like any
        /// other exception, falls back to the generic text.
        /// </summary>
        private string FormatContactDetailForScreenReader(object content)
        {
            try
            {
                // Versuche, ContactDetailDesc-spezifische Eigenschaften zu extrahieren
                var contentType = content.GetType();

                // Typ prüfen, bevor auf spezifische Eigenschaften zugegriffen wird
                var typeProperty = contentType.GetProperty("Type") ?? contentType.GetProperty("DetailType") ?? contentType.GetProperty("ContactType");
                var valueProperty = contentType.GetProperty("Value") ?? contentType.GetProperty("DetailValue") ?? contentType.GetProperty("ContactValue");
                var labelProperty = contentType.GetProperty("Label") ?? contentType.GetProperty("Name");

                var type = typeProperty?.GetValue(content)?.ToString();
                var value = valueProperty?.GetValue(content)?.ToString();
                var label = labelProperty?.GetValue(content)?.ToString();

                // Screenreader-Ankündigungsformat: "Typ: Wert" oder "Label: Wert"
                if (!string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(value))
                {
                    return string.Format(Resource.ScreenReader_ContactDetailFormat, label, value);
                }
                else if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(value))
                {
                    return string.Format(Resource.ScreenReader_ContactDetailFormat, type, value);
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                else
                {
                    // Fallback: Einfache Ankündigung für unbekannte Inhalte
                    return Resource.ScreenReader_ContactDetailGeneric;
                }
            }
            catch (Exception)
            {
                // Sicherer Fallback: Einfache Ankündigung
                return Resource.ScreenReader_ContactDetailGeneric;
            }
        }

        /// <summary>
        /// Handles a move only when one is possible, and marks the event handled only then.
        /// Example: with 3 items and SelectedIndex 2, Down fails 2 &lt; 2 and the event continues
        /// unhandled. With no selection (-1), Down selects 0 and Up does nothing.
        /// </summary>
        private void OnListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (DetailsListBox.Items.Count == 0) return;

            switch (e.Key)
            {
                case Key.Up:
                    if (DetailsListBox.SelectedIndex > 0)
                    {
                        DetailsListBox.SelectedIndex--;
                        DetailsListBox.ScrollIntoView(DetailsListBox.SelectedItem);

                        // Fokus auf das aktuell ausgewählte Item setzen
                        if (DetailsListBox.ItemContainerGenerator.ContainerFromIndex(DetailsListBox.SelectedIndex) is ListBoxItem item)
                        {
                            item.Focus();
                        }

                        e.Handled = true;
                    }
                    break;

                case Key.Down:
                    if (DetailsListBox.SelectedIndex < DetailsListBox.Items.Count - 1)
                    {
                        DetailsListBox.SelectedIndex++;
                        DetailsListBox.ScrollIntoView(DetailsListBox.SelectedItem);

                        // Fokus auf das aktuell ausgewählte Item setzen
                        if (DetailsListBox.ItemContainerGenerator.ContainerFromIndex(DetailsListBox.SelectedIndex) is ListBoxItem item)
                        {
                            item.Focus();
                        }

                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// PreviewKeyDown tunnels before the ListBox's own key handling, so Home, End, Enter and
        /// Space are taken here and marked handled.
        /// </summary>
        private void OnListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DetailsListBox.Items.Count == 0) return;

            switch (e.Key)
            {
                case Key.Home:
                    DetailsListBox.SelectedIndex = 0;
                    DetailsListBox.ScrollIntoView(DetailsListBox.SelectedItem);
                    if (DetailsListBox.ItemContainerGenerator.ContainerFromIndex(0) is ListBoxItem firstItem)
                    {
                        firstItem.Focus();
                    }
                    AnnounceSelectionChange();
                    e.Handled = true;
                    break;

                case Key.End:
                    // Example: with 5 items, End selects index 4.
                    DetailsListBox.SelectedIndex = DetailsListBox.Items.Count - 1;
                    DetailsListBox.ScrollIntoView(DetailsListBox.SelectedItem);
                    if (DetailsListBox.ItemContainerGenerator.ContainerFromIndex(DetailsListBox.Items.Count - 1) is ListBoxItem lastItem)
                    {
                        lastItem.Focus();
                    }
                    AnnounceSelectionChange();
                    e.Handled = true;
                    break;

                case Key.Enter:
                case Key.Space:
                    // Veranlasse Aktivierung bei ausgewähltem Inhalt, falls anwendbar
                    if (DetailsListBox.SelectedItem != null)
                    {
                        var selectedItem = DetailsListBox.ItemContainerGenerator.ContainerFromItem(DetailsListBox.SelectedItem) as ListBoxItem;
                        var buttonTextBox = selectedItem?.FindVisualChild<ButtonTextBox>();

                        if (buttonTextBox?.IsHyperlinkEnabled == true && buttonTextBox.Command != null)
                        {
                            var commandParameter = buttonTextBox.CommandParameter;
                            if (buttonTextBox.Command.CanExecute(commandParameter))
                            {
                                buttonTextBox.Command.Execute(commandParameter);
                            }
                        }

                        // Screenreader ankündigen, dass das Item aktiviert wurde
                        AnnounceItemActivation();
                    }
                    e.Handled = true;
                    break;

                // These keys are left alone here and go on to OnListBoxKeyDown and the ListBox's
                // default handling.
                case Key.PageUp:
                case Key.PageDown:
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    // Standardverhalten bestehen lassen
                    break;
            }
        }

        /// <summary>
        /// When the selection is cleared, SelectedItem is null and nothing is announced.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Screenreader bei Auswahländerungen informieren
            if (DetailsListBox.SelectedItem != null)
            {
                AnnounceSelectionChange();
            }
        }

        /// <summary>
        /// Selects the first item only if nothing is selected, and gives focus to the ListBox
        /// itself rather than an item in both branches. The finally block resets the guard even if
        /// Focus throws.
        /// </summary>
        private void SetInitialFocusIfNeeded()
        {
            if (_isFocusHandlingInProgress) return;

            try
            {
                _isFocusHandlingInProgress = true;

                // Fokus auf die Listbox selbst setzen statt auf Items
                if (!DetailsListBox.IsKeyboardFocusWithin)
                {
                    if (DetailsListBox.Items.Count > 0)
                    {
                        // Erstes Item als ausgewählt markieren
                        if (DetailsListBox.SelectedItem == null)
                        {
                            DetailsListBox.SelectedIndex = 0;
                        }

                        // Fokus auf Listbox setzen (nicht auf Item)
                        DetailsListBox.Focus();
                    }
                    else
                    {
                        // Auch ohne Items die ListBox fokussieren
                        DetailsListBox.Focus();
                    }
                }
            }
            finally
            {
                _isFocusHandlingInProgress = false;
            }
        }

        /// <summary>
        /// Position is 1-based: SelectedIndex 0 of 4 items formats the announcement with 1 and 4.
        /// The selection event is raised on the list box's peer, while the text goes out through
        /// this control's peer in RaiseNotification.
        /// </summary>
        private void AnnounceSelectionChange()
        {
            if (DetailsListBox.SelectedItem != null)
            {
                var listBoxPeer = UIElementAutomationPeer.CreatePeerForElement(DetailsListBox);
                if (listBoxPeer != null)
                {
                    var announcement = string.Format(Resource.ScreenReader_ContactDetailSelectedAnnouncement,
                        DetailsListBox.SelectedIndex + 1, DetailsListBox.Items.Count);

                    // Standard UI Automation-Ereignis löst die native Screenreader-Integration aus
                    listBoxPeer.RaiseAutomationEvent(AutomationEvents.SelectionItemPatternOnElementSelected);

                    // Zusätzliche Live-Region-Benachrichtigung für explizite Ankündigungen
                    RaiseNotification(announcement);
                }
            }
        }

        private void AnnounceItemActivation()
        {
            var announcement = Resource.ScreenReader_ContactDetailActivatedAnnouncement;
            RaiseNotification(announcement);
        }

        /// <summary>
        /// Sets the live setting to Assertive on every call, then raises LiveRegionChanged and a
        /// help-text change from this control's peer. The help text is not restored afterwards and
        /// keeps the last message.
        /// </summary>
        private void RaiseNotification(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            var peer = UIElementAutomationPeer.CreatePeerForElement(this);
            // Without a peer there is no UI Automation element to raise events from.
            if (peer != null)
            {
                AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);

                peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);

                // Zusätzlich HelpText setzen, damit der Screenreader auf die Änderung reagieren kann
                var oldHelpText = AutomationProperties.GetHelpText(this);
                AutomationProperties.SetHelpText(this, message);
                peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty,
                    oldHelpText, message);
            }
        }

        /// <summary>
        /// Uses a plain FrameworkElementAutomationPeer, which both RaiseNotification and
        /// OnControlLoaded's keyboard paths rely on through CreatePeerForElement.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }

        /// <summary>
        /// Best-effort teardown. Each stage has its own empty catch, so a failure while clearing
        /// the ButtonTextBox bindings does not stop the list box's own bindings from being cleared
        /// afterwards.
        /// </summary>
        public void ClearBinding()
        {
            try
            {
                foreach (var mouseButtonTextBox in DetailsListBox.FindVisualChilds<ButtonTextBox>())
                {
                    System.Windows.Data.BindingOperations.ClearAllBindings(mouseButtonTextBox);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(DetailsListBox);
            }
            catch (Exception)
            {
            }
        }
    }
}
