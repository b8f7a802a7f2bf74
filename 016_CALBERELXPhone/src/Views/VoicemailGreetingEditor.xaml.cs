using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Views
{
    using Model;


    /// <summary>
    /// Interaction logic for VoicemailGreetingEditor.xaml.
    /// </summary>
    /// 
    internal partial class VoicemailGreetingEditor : XWindow
    {
        private const string PropertyCategory = "CALBEREL Additional";

        private TextBox _comboBoxTextBox;

        /// <summary>
        /// Stays false until the first render, so text and selection changes raised while the
        /// window fills its fields do not mark the greeting as unsaved.
        /// </summary>
        private bool m_contentRendered;

        #region [public] *** [ ctor ] ***

        public VoicemailGreetingEditor()
        {
            this.InitializeComponent();

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            this.ContentRendered += OnContentRendered;

            // Closing is only hooked up if the view model is already the DataContext when the
            // constructor runs. A view model assigned later is not subscribed here.
            if (this.DataContext is VoicemailGreetingEditorViewModel vm) this.Closing += vm.OnWindowClosing;
        }
      
        private void OnContentRendered(object sender, EventArgs e)
        {
            m_contentRendered = true;
            // The flag only has to be set once, so the handler detaches itself after the first
            // render.
            ContentRendered -= OnContentRendered;
        }

        #endregion

        #region [private] {event handler}

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
            if (this.IsEnhancedAccessibility)
            {
                AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Unloaded" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // This undoes the subscription made in ComboBox_OnLoaded and drops the reference, so
            // the template's text box no longer points back at this window.
            if (this._comboBoxTextBox != null)
            {
                this._comboBoxTextBox.ContextMenuOpening -= this.TxtboxOnContextMenuOpening;
                this._comboBoxTextBox = null;
            }
            
            // Once both are detached, a window that is loaded again does not rerun the
            // accessibility setup in OnLoaded.
            this.Loaded -= OnLoaded;
            this.Unloaded -= OnUnloaded;
        }

        private void ComboBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            ComboBox x = sender as ComboBox;
            if (x != null && x.IsEditable)
            {
                // ApplyTemplate makes sure the template parts exist before FindName looks them up.
                // Without it, the lookup can return null on the first load.
                x.ApplyTemplate();
                TextBox tb = (TextBox)x.Template.FindName("PART_EditableTextBox", x);
                if (tb != null)
                {
                    tb.ContextMenu = new CommandsContextMenu();
                    // Removing the handler before adding it keeps exactly one subscription when
                    // Loaded fires more than once for the same combo box.
                    tb.ContextMenuOpening -= TxtboxOnContextMenuOpening;
                    tb.ContextMenuOpening += TxtboxOnContextMenuOpening;
                    // Only the last editable combo box text box is remembered, and only that one
                    // is detached in OnUnloaded.
                    _comboBoxTextBox = tb;
                }
            }
        }

        private void TxtboxOnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // A new menu is built on every opening, so its entries come from the command
                // manager's state at that moment.
                tb.ContextMenu = new CommandsContextMenu();
                ControlHelper.CreateCommandsContextMenu(tb, XPConfigModel.Instance.Main.CommandManager);
            }
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
           this.ContentChanged();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           this.ContentChanged();
        }

        #endregion

        private void ContentChanged()
        {
            // Changes before the first render come from the initial fill, not from the user.
            if (!m_contentRendered) return;

            try
            {
                // Marking as dirty also waits until the view model reports that the announcement
                // values are loaded.
                if (this.DataContext is VoicemailGreetingEditorViewModel vmvge && vmvge.AnnouncementValuesLoaded) vmvge.IsDirty = true;
            }
            catch (Exception ex)
            {
                // A failure is reported on the messenger's error channel instead of escaping from
                // the text or selection event.
                Messenger.Default.Send(
                    new Exception(ex.GetDetailedMessage()) { Source = MessengerToken.Configuration.ToString() },
                    MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the Button control from the Help.
        /// This event handler is neccessary because after opening the button a help window is opend, 
        /// if the help window is closed the VoicemailGreetingEditor window hides the popup, 
        /// see http://blogs.msdn.com/b/llobo/archive/2006/09/12/752639.aspx.
        /// So when the help buttons visibility is set to visible a CommandManager.InvalidateRequerySuggested forces the wpf command manager to 
        /// recheck whether the command that the button is bound to can execute before popping up the button. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool, so this is true only when the element turns visible. The
            // requery makes bound commands evaluate CanExecute again.
            if (e.NewValue.Equals(true))
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: with Top 600, new height 400 and work area bottom 900, the bottom edge
            // would be at 1000. Top becomes 500, so the window ends at 900.
            if (this.Top + e.NewSize.Height > SystemParameters.WorkArea.Bottom)
            {
                this.Top = SystemParameters.WorkArea.Bottom - e.NewSize.Height;
            }
        }

        /// <summary>
        /// Handles the IsEnabledChanged event of the AnnouncementComboBox control.
        /// put the focus on the combo box
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AnnouncementComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This event fires on both enable and disable. Focus only moves when the box becomes
            // enabled.
            if(AnnouncementComboBox.IsEnabled)
                AnnouncementComboBox.Focus();
        }

        #region context menu events

        /// <summary>
        /// Handles the ContextMenuOpening event of the text box controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ContextMenuEventArgs"/> instance containing the event data.</param>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            VoicemailGreetingEditorViewModel viewmodel = this.DataContext as VoicemailGreetingEditorViewModel;

            if (viewmodel != null)
            { 
                XTextBox senderTextBox = sender as XTextBox;

                // Disabled text boxes get no command menu.
                if(senderTextBox != null && senderTextBox.IsEnabled)
                { 
                    ControlHelper.CreateCommandsContextMenu(senderTextBox, viewmodel.XPhoneCommandManager);
                    // The handler removes itself when the menu hides, so each opening adds one
                    // subscription that is later taken off again.
                    senderTextBox.ContextMenu.IsVisibleChanged += this.CommandsMenuOnIsVisibleChanged;
                }
            }
        }

        private void CommandsMenuOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            bool isShown = (bool)args.NewValue;
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                Popup popup = contextMenu.Parent as Popup;
                if (popup != null)
                {
                    // The popup animation is switched off on every visibility change of the menu,
                    // shown or hidden.
                    popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
                }
            }

            if (!isShown)
            {
                if (contextMenu != null)
                    contextMenu.IsVisibleChanged -= this.CommandsMenuOnIsVisibleChanged;
            }
        }

      /// <summary>
      /// when the user opens a contextmenu in a combo box add the commandmenu to the context menu
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
        private void OnComboBoxContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {          
                VoicemailGreetingEditorViewModel viewmodel = this.DataContext as VoicemailGreetingEditorViewModel;

                if (viewmodel != null)
                {
                    XComboBox senderXComboBox = sender as XComboBox;
                    if (senderXComboBox != null && senderXComboBox.IsEnabled)
                    {
                        ControlHelper.CreateCommandsContextMenu(senderXComboBox, viewmodel.XPhoneCommandManager);
                        senderXComboBox.ContextMenu.IsVisibleChanged += this.CommandsMenuOnIsVisibleChanged;
                    }
                    XComboBox senderXComboBox2 = sender as XComboBox; 
                    // The name must match the x:Name given in the XAML.
                    if (senderXComboBox2 != null && senderXComboBox2.IsEnabled && senderXComboBox2.Name.Equals("LastVoicemailCalledComboBox"))
                    {
                        DependencyObject child = VisualTreeHelper.GetChild(LastVoicemailCalledComboBox, 0);
                        // Child index 2 of the template root is taken to be the editable text box.
                        // If the template is built differently, the catch below swallows the
                        // error.
                        XTextBox textBox = VisualTreeHelper.GetChild(child, 2) as XTextBox;
                        if (textBox != null)
                        {
                            ControlHelper.CreateCommandsContextMenu(textBox, viewmodel.XPhoneCommandManager);
                            senderXComboBox.ContextMenu.IsVisibleChanged += this.CommandsMenuOnIsVisibleChanged;
                        }
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        private void combobox_Loaded(object sender, RoutedEventArgs e)
        {
            XComboBox senderLastVoicemailCalledComboBox = LastVoicemailCalledComboBox;
            try
            {
                DependencyObject child = VisualTreeHelper.GetChild(senderLastVoicemailCalledComboBox, 0);
                TextBox textBox = VisualTreeHelper.GetChild(child, 2) as TextBox;
                if (textBox != null)
                {
                    // The text box shares the combo box's context menu instead of getting its own.
                    textBox.ContextMenu = senderLastVoicemailCalledComboBox.ContextMenu;
                }
            }
            catch(Exception)
            {
            }
        }

        #endregion
    }
}
