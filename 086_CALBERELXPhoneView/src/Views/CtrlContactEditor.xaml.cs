/*
 * A contact-editing user control that adds keyboard shortcuts and rebuilds command context menus
 * on its text boxes. The constructor reads the accessibility flag, walks the content tree to give
 * each visible text box a command menu, and subscribes the key, load and unload handlers. Enter in
 * a single-line text box pushes the typed text to its binding and then runs the save button's
 * command. Escape closes an open birthday drop-down. Each menu's visibility handler turns off
 * popup animation and detaches itself once the menu hides, and OnTxtContextMenuOpening rebuilds
 * the menu and subscribes again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views {
public sealed partial class CtrlContactEditor : UserControl
{
    public CtrlContactEditor()
    {
        this.InitializeComponent();
        // Read once here. The property has no setter, so a later change to the model's flag does
        // not reach an already built editor.
        this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
        // The walk only descends into Panel children and ContentControl content. Text boxes under
        // any other kind of container are never reached by this step or by the matching cleanup.
        this.AddContextMenuToTextBox(this.Content as FrameworkElement);
        this.PreviewKeyDown += new KeyEventHandler(this.OnPreviewKeyDown);
        this.Loaded += new RoutedEventHandler(this.OnControlLoaded);
        this.Unloaded += new RoutedEventHandler(this.OnControlUnloaded);
    }

    public bool IsEnhancedAccessibility { get; }

    private void OnControlLoaded(object a_sender, RoutedEventArgs a_e)
    {
        // Removing before adding keeps exactly one subscription. The constructor already added
        // one, so without the removal the first load would make Enter save twice.
        this.PreviewKeyDown -= new KeyEventHandler(this.OnPreviewKeyDown);
        this.PreviewKeyDown += new KeyEventHandler(this.OnPreviewKeyDown);
        if (this.IsEnhancedAccessibility)
        {
            AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren((DependencyObject) this);
        }
    }

    private void OnControlUnloaded(object a_sender, RoutedEventArgs a_e)
    {
        // Unloaded detaches the key and menu handlers. A later load attaches the key handler
        // again.
        this.PreviewKeyDown -= new KeyEventHandler(this.OnPreviewKeyDown);
        this.CleanupContextMenuHandlers(this.Content as FrameworkElement);
    }

    private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
        switch (a_e.Key)
        {
            case Key.Return:
                TextBox focusedElement = Keyboard.FocusedElement as TextBox;
                // Text boxes that accept Return keep Enter for new lines. Text boxes inside a date
                // picker or combo box keep Enter for their own input.
                if (focusedElement != null && !focusedElement.AcceptsReturn && !CtrlContactEditor.IsInsideDatePickerOrComboBox((DependencyObject) focusedElement))
                {
                    // A TextBox Text binding normally updates its source on lost focus. Without
                    // this push, the save command would see the value from before the current
                    // edit.
                    BindingExpression bindingExpression = focusedElement.GetBindingExpression(TextBox.TextProperty);
                    if (bindingExpression != null)
                        bindingExpression.UpdateSource();
                    ICommand command = this.BtnSave.Command;
                    // If the command cannot run, Enter is left unhandled and reaches the focused
                    // text box as usual.
                    if (command != null && command.CanExecute(this.BtnSave.CommandParameter))
                    {
                        this.BtnSave.Command.Execute(this.BtnSave.CommandParameter);
                        a_e.Handled = true;
                        break;
                    }
                    break;
                }
                break;
            case Key.Escape:
                // Escape is consumed only to close an open calendar. Otherwise it passes on
                // unchanged.
                if (this.BirthdayDatePicker.IsDropDownOpen)
                {
                    this.BirthdayDatePicker.IsDropDownOpen = false;
                    a_e.Handled = true;
                    break;
                }
                break;
        }
    }

    private static bool IsInsideDatePickerOrComboBox(DependencyObject a_element)
    {
        // The search starts at the parent, so the element itself is not tested, and it follows
        // only the visual tree up to its root.
        for (DependencyObject parent = VisualTreeHelper.GetParent(a_element); parent != null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is DatePicker || parent is System.Windows.Controls.ComboBox)
                return true;
        }
        return false;
    }

    private void AddContextMenuToTextBox(FrameworkElement a_control)
    {
        try
        {
            if (a_control == null)
                return;
            if (a_control is TextBox)
            {
                TextBox textBox = a_control as TextBox;
                // A hidden text box gets no menu here. Its menu is left to be built when it opens.
                if (!textBox.IsVisible)
                    return;
                ControlHelper.CreateCommandsContextMenu((Control) textBox, MasterViewModel.Instance.Model.Main.CommandManager);
                if (textBox.ContextMenu != null)
                    textBox.ContextMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.CommandsMenuOnIsVisibleChanged);
            }
            else
            {
                if (a_control is Panel)
                {
                    // Children that are not FrameworkElements become null and end at the null
                    // check. Each recursive call has its own try, so a failure under one child is
                    // logged there and its siblings are still visited.
                    foreach (object child in (a_control as Panel).Children)
                        this.AddContextMenuToTextBox(child as FrameworkElement);
                    return;
                }
                if (!(a_control is ContentControl))
                    return;
                this.AddContextMenuToTextBox((a_control as ContentControl).Content as FrameworkElement);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so building the control never fails because of a menu.
            MasterViewModel.Instance.Logger.WARNING(ex, (IEnumerable<object>) null, ATLogLevel.Error, "AddContextMenuToTextBox", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Clients\\XPhoneCommander\\XPhoneView\\Views\\CtrlContactEditor.xaml.cs", 119);
        }
    }

    private void CleanupContextMenuHandlers(FrameworkElement a_control)
    {
        try
        {
            if (a_control == null)
                return;
            if (a_control is TextBox)
            {
                TextBox textBox = a_control as TextBox;
                if (textBox.ContextMenu == null)
                    return;
                // Only the handler on the current menu is removed. A menu replaced earlier keeps
                // whatever subscription it had.
                textBox.ContextMenu.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(this.CommandsMenuOnIsVisibleChanged);
            }
            else
            {
                if (a_control is Panel)
                {
                    foreach (object child in (a_control as Panel).Children)
                        this.CleanupContextMenuHandlers(child as FrameworkElement);
                    return;
                }
                if (!(a_control is ContentControl))
                    return;
                this.CleanupContextMenuHandlers((a_control as ContentControl).Content as FrameworkElement);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.WARNING(ex, (IEnumerable<object>) null, ATLogLevel.Error, "CleanupContextMenuHandlers", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Clients\\XPhoneCommander\\XPhoneView\\Views\\CtrlContactEditor.xaml.cs", 147);
        }
    }

    private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
    {
        bool newValue = (bool) a_args.NewValue;
        ContextMenu contextMenu = a_sender as ContextMenu;
        if (contextMenu != null)
        {
            // Animation is switched off on every show and every hide of the menu.
            if (contextMenu.Parent is Popup parent)
                parent.PopupAnimation = PopupAnimation.None;
        }
        // The handler stays attached while the menu is shown and removes itself when the menu
        // hides. Each subscription therefore lasts one show-hide cycle.
        if (newValue || contextMenu == null)
            return;
        contextMenu.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(this.CommandsMenuOnIsVisibleChanged);
    }

    private void OnTxtContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
    {
        TextBox textBox = a_sender as TextBox;
        if (textBox == null)
            return;
        // The menu is rebuilt on every opening.
        ControlHelper.CreateCommandsContextMenu((Control) textBox, MasterViewModel.Instance.Model.Main.CommandManager);
        if (textBox.ContextMenu == null)
            return;
        // The removal makes the next line give exactly one subscription, whether the previous one
        // was already dropped on hide or is still attached.
        textBox.ContextMenu.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(this.CommandsMenuOnIsVisibleChanged);
        textBox.ContextMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.CommandsMenuOnIsVisibleChanged);
    }
}
}
