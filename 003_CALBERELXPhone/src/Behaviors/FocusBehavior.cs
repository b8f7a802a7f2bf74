#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Microsoft.Xaml.Behaviors;

using CALBEREL.XPhone.Extensions;

#endregion

namespace CALBEREL.XPhone.Behaviors
{
  #region FocusBehavior

  /// <summary>
  /// Provides the functionality of the focus behavior.
  /// </summary>
  public sealed class FocusBehavior : Behavior<FrameworkElement>
  {
    private Window m_parentWindow;
    private Control m_hitTestTarget;

    #region AttachedProperties and Events

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      // Unlike the other behaviors, there is no null check here; AssociatedObject is expected to
      // be set at attach time.
      AssociatedObject.IsVisibleChanged += this.AssociatedObject_IsVisibleChanged;
      AssociatedObject.Loaded += this.AssociatedObject_Loaded;
      AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnDetaching()
    {
      if (AssociatedObject != null)
      {
        AssociatedObject.IsVisibleChanged -= this.AssociatedObject_IsVisibleChanged;
        AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
        AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;
      }
      base.OnDetaching();
    }

    #endregion

    #region Events handling

    #region AssociatedObject_IsVisibleChanged

    /// <summary>
    /// Handles the IsVisibleChanged-event fired with the AssociatedObject of the behavior.
    /// </summary>
    private void AssociatedObject_IsVisibleChanged(object a_sender,
      DependencyPropertyChangedEventArgs a_e)
    {
      if ((bool)a_e.NewValue)
      {
        // Focus is set only when the element becomes visible; hiding it changes nothing.
        this.SetFocusAsync();
      }
    }

    #endregion

    #region AssociatedObject_Loaded

    /// <summary>
    /// Handles the Loaded-event fired with the AssociatedObject of the behavior.
    /// </summary>
    private void AssociatedObject_Loaded(object a_sender, RoutedEventArgs a_e)
    {
      // The parent window is looked up on Loaded because the visual tree is not connected before
      // that.
      this.RegisterParentWindowEvents();
      this.SetFocusAsync();
    }

    #endregion

    #region AssociatedObject_Unloaded

    /// <summary>
    /// Handles the Unloaded-event fired with the AssociatedObject of the behavior.
    /// </summary>
    private void AssociatedObject_Unloaded(object a_sender, RoutedEventArgs a_e)
    {
      this.UnregisterParentWindowEvents();
    }

    #region RegisterParentWindowEvents

    /// <summary>
    /// Registers for the events of the parent window.
    /// </summary>
    private void RegisterParentWindowEvents()
    {
      try
      {
        m_parentWindow = AssociatedObject.FindVisualAncestor<Window>();
        if (m_parentWindow != null)
        {
          m_parentWindow.Activated += this.ParentWindow_Activated;
          // Parent window visibility shares the same handler, so showing the window also
          // refocuses.
          m_parentWindow.IsVisibleChanged += this.AssociatedObject_IsVisibleChanged;
        }
      }
      catch (Exception) { }
    }

    #endregion

    #region UnregisterParentWindowEvents

    /// <summary>
    /// UnRegisters the events of the parent window.
    /// </summary>
    private void UnregisterParentWindowEvents()
    {
      try
      {
        if (m_parentWindow != null)
        {
          m_parentWindow.Activated -= this.ParentWindow_Activated;
          m_parentWindow.IsVisibleChanged -= this.AssociatedObject_IsVisibleChanged;

          m_parentWindow = null;
        }
      }
      catch (Exception) { }
    }

    #endregion

    #endregion

    #region ParentWindow_Activated

    /// <summary>
    /// Handles the Activated-event fired with the parent window.
    /// </summary>
    private void ParentWindow_Activated(object a_sender, EventArgs a_e)
    {
      var window = a_sender as Window;
      if (window == null)
      {
        return;
      }
      // Hit-tests at the mouse position, so an activating click on a button or text box keeps its
      // own focus.
      var hitTestParameters = new PointHitTestParameters(Mouse.GetPosition(window));
      VisualTreeHelper.HitTest(window, null, this.MyHitTestResult, hitTestParameters);

      // Reset after each use so the next activation is judged only by its own hit test.
      if (m_hitTestTarget == null)
      {
        this.SetFocusAsync();
      }
      else
      {
        m_hitTestTarget = null;
      }
    }

    /// <summary>
    /// This is is the user defined callback method promised to the Hit
    /// Testing APIs that is called when the hittest result has been generated.
    /// </summary>
    private HitTestResultBehavior MyHitTestResult(HitTestResult a_result)
    {
      if (a_result?.VisualHit == null)
      {
        return HitTestResultBehavior.Stop;
      }
      // The first visible button or text box under the pointer wins; other hits continue the
      // search.
      if (a_result.VisualHit.FindVisualAncestor<ButtonBase>() is ButtonBase buttonBase
        && buttonBase.IsVisible)
      {
        m_hitTestTarget = buttonBase;
        return HitTestResultBehavior.Stop;
      }
      var textBox = a_result.VisualHit.FindVisualAncestor<TextBox>();
      if (textBox != null && textBox.IsVisible)
      {
        m_hitTestTarget = textBox;
        return HitTestResultBehavior.Stop;
      }
      return HitTestResultBehavior.Continue;
    }

    #endregion

    #endregion

    #region SetFocus

    /// <summary>
    /// Sets the focus to the associated control.
    /// </summary>
    private async void SetFocusAsync()
    {
      // Queued on the dispatcher so focus is set after the pending layout and loading work.
      await Dispatcher.BeginInvoke(new Action(() =>
      {
        this.FindFocusControlAndSetFocus();
      }));
    }

    /// <summary>
    /// Focus some control.
    /// </summary>
    private void FindFocusControlAndSetFocus()
    {
      if (AssociatedObject == null)
      {
        return;
      }
      // Focus is taken only in an active window with a visible element; otherwise only inside a
      // popup host.
      if (m_parentWindow != null
        && m_parentWindow.IsActive
        && AssociatedObject.IsVisible)
      {
        SetFocus(AssociatedObject);
      }
      else
      {
        var userControl = AssociatedObject.Parent.FindVisualAncestor<UserControl>();
        var grid = userControl?.FindVisualAncestor<Grid>();
        var parent = grid?.Parent;
        if (parent is Popup)
        {
          SetFocus(AssociatedObject);
        }
      }
    }

    /// <summary>
    /// Sets the focus to the associated target.
    /// </summary>
    private static void SetFocus(FrameworkElement a_target)
    {
      try
      {
        // intelligentsense combobox closed when calling setfocus
        if (a_target is ComboBox combo && combo.IsDropDownOpen)
        {
          return;
        }
        // do not switch between focus targets
        if (Keyboard.FocusedElement is DependencyObject sourceObject
          && sourceObject != a_target
          && !IsDescendant(sourceObject, a_target))
        {
          return;
        }
        // A TextBox inside the target gets focus first, so composite inputs receive typing
        // directly.
        if (a_target.FindVisualChild<TextBox>() is TextBox innerTextBox)
        {
          innerTextBox.Focus();
        }
        else
        {
          a_target.Focus();
        }
      }
      catch (NullReferenceException) { } // Gets Sometimes thrown, cant figure out where the Error comes from
    }

    /// <summary>
    /// Gets the parent for the given element.
    /// </summary>
    private static DependencyObject GetParent(DependencyObject element)
    {
      // Visual parents are used where they exist; other elements such as content elements fall
      // back to the logical tree.
      if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
      {
        return VisualTreeHelper.GetParent(element);
      }
      return LogicalTreeHelper.GetParent(element);
    }

    /// <summary>
    /// Determines whether the given child is a descendant of the given parent.
    /// </summary>
    private static bool IsDescendant(DependencyObject child, DependencyObject parent)
    {
      if (child == null || parent == null)
      {
        return false;
      }

      // Starts at the parent, so an element is not a descendant of itself.
      for (var descendant = GetParent(child); descendant != null; descendant = GetParent(descendant))
      {
        if (descendant == parent)
        {
          return true;
        }
      }
      return false;
    }

    #endregion
  }

  #endregion
}
