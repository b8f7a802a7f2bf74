/*
 * Runs an emoji picker whose tabs, groups and skin colors all come from the shared EmojiCache.
 * Typing in the search box restarts a 0.2-second DispatcherTimer, and only its tick passes the
 * text to the cache for filtering. F6 and Shift+F6 cycle through the tabs, and Enter or Space
 * activates the selected emoji or skin color. The mouse wheel steps through the tabs and the skin
 * colors. The chosen skin color is stored in EmojiCache, and UpdateSelectionState copies it into
 * each skin entry's IsSelected flag. Handlers are attached in the constructor, attached again on
 * Loaded and removed on Unloaded, when the timer is also torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.GUI.Windows.Extensions;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Emoji;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Command;

namespace CALBEREL.XPhone.View.Views
{
  /// <summary>
  /// Interaction logic for CtrlEmojiSelection.xaml
  /// </summary>
  public partial class CtrlEmojiSelection
  {
    /// <summary>
    /// Search debounce timer. StartEmojiSearch creates it on first use, and unload stops it and
    /// sets it back to null.
    /// </summary>
    private DispatcherTimer m_timer;
    private ICommand m_selectSkinColorCommand;
    private ICommand m_cancelSearchCommand;
    /// <summary>
    /// True only while the F6 handler is changing the tab. It keeps SelectionChanged from moving
    /// focus into the tab content, so focus stays on the tab header.
    /// </summary>
    private bool m_isF6Navigation;
    private const string SearchBoxName = "EmojiSearchTextBox";
    private const string EmojiListBoxName = "EmojiListBox";

    public List<EmojiGroup> EmojiGroups => EmojiCache.EmojiGroups;

    public EmojiCache EmojiCacheInstance => EmojiCache.Instance;

    public List<EmojiSelection> SkinColorEmojis => EmojiCache.SkinColorEmojis;

    public CtrlEmojiSelection()
    {
      InitializeComponent();
      IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
      UpdateSelectionState();
      EmojiTabs.SelectionChanged += EmojiTabs_SelectionChanged;
      PreviewKeyDown += OnPreviewKeyDown;
      Loaded += CtrlEmojiSelection_Loaded;
      Unloaded += CtrlEmojiSelection_Unloaded;
    }

    private void EmojiTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!m_isF6Navigation)
      {
        SetFocus();
      }
      
      if (IsEnhancedAccessibility)
      {
        // Queued at Loaded priority so the content of the newly selected tab exists before the
        // focus style is applied to it.
        Dispatcher?.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
        {
          AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
        }));
      }
    }

    private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      if (a_e.Key != Key.F6) return;
      
      var tabCount = EmojiTabs.Items.Count;
      if (tabCount == 0) return;

      m_isF6Navigation = true;

      if (Keyboard.Modifiers == ModifierKeys.Shift)
      {
        // Wraps in both directions. With 3 tabs, Shift+F6 on index 0 gives (0-1+3)%3 = 2, and F6
        // on index 2 gives (2+1)%3 = 0.
        EmojiTabs.SelectedIndex = (EmojiTabs.SelectedIndex - 1 + tabCount) % tabCount;
      }
      else
      {
        EmojiTabs.SelectedIndex = (EmojiTabs.SelectedIndex + 1) % tabCount;
      }

      (EmojiTabs.ItemContainerGenerator.ContainerFromIndex(EmojiTabs.SelectedIndex) as TabItem)?.Focus();
      
      // The flag only covers the SelectionChanged raised while SelectedIndex is set above.
      m_isF6Navigation = false;
      a_e.Handled = true;
    }

    private void CtrlEmojiSelection_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Removing before adding keeps exactly one subscription, because Unloaded removes these
      // handlers and the constructor already added them.
      this.PreviewKeyDown -= OnPreviewKeyDown;
      this.PreviewKeyDown += OnPreviewKeyDown;
      this.EmojiTabs.SelectionChanged -= EmojiTabs_SelectionChanged;
      this.EmojiTabs.SelectionChanged += EmojiTabs_SelectionChanged;
      if (IsEnhancedAccessibility)
      {
        AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
      }
    }

    private void CtrlEmojiSelection_Unloaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Detaches the key and tab handlers (Loaded attaches them again) and stops the timer, so a
      // pending search tick cannot fire after unload.
      this.PreviewKeyDown -= OnPreviewKeyDown;
      if (EmojiTabs != null)
      {
        this.EmojiTabs.SelectionChanged -= EmojiTabs_SelectionChanged;

      }
      if (m_timer != null)
      {
        this.m_timer.Stop();
        this.m_timer.Tick -= Timer_Elapsed;
        this.m_timer = null;
      }
    }
    
    public bool IsEnhancedAccessibility { get; }

    public ICommand SelectSkinColorCommand
      => m_selectSkinColorCommand ?? (m_selectSkinColorCommand = new RelayCommand<EmojiSelection>(SelectSkinColor));

    public ICommand CancelSearchCommand => m_cancelSearchCommand ?? (m_cancelSearchCommand = new RelayCommand(StopSearch));

    internal void SetFocus()
    {
      // The first tab holds the search box, so focus goes there; every other tab focuses its emoji
      // list. Both are found by name inside EmojiTabs.
      if (EmojiTabs.SelectedIndex == 0)
      {
        Keyboard.Focus(FindSearchBox());
      }
      else
      {
        Keyboard.Focus(FindEmojiListBox());
      }
    }

    private void StopSearch()
    {
      var searchBox = FindSearchBox();
      if (searchBox != null)
      {
        searchBox.Text = "";
      }
    }

    private void SelectSkinColor(EmojiSelection a_param)
    {
      // Stores the first skin color of the chosen emoji, or the default value when it has none,
      // then refreshes the IsSelected flags to match.
      EmojiCache.SelectedSkinColor = a_param.Emoji.SkinColors.FirstOrDefault();
  
      UpdateSelectionState();
    }

    private void SearchBox_OnTextChanged(object a_sender, TextChangedEventArgs a_e)
    {
      // Ignores TextChanged from any source other than the text box named EmojiSearchTextBox.
      if (!(a_e.Source is TextBox { Name: SearchBoxName })) return;
      StartEmojiSearch();
    }
    
    private void StartEmojiSearch()
    {
      // Acts as a debounce. Each change stops and restarts the 0.2-second interval, so three
      // keystrokes 0.1 seconds apart cause a single filter run 0.2 seconds after the last one.
      if (m_timer == null)
      {
        m_timer = new DispatcherTimer(DispatcherPriority.Background)
        {
          Interval = TimeSpan.FromSeconds(0.2)
        };

        m_timer.Tick += Timer_Elapsed;
      }

      m_timer.Stop();
      m_timer.Start();
    }

    private void Timer_Elapsed(object a_sender, EventArgs a_e)
    {
      // Stopping the timer makes each burst of typing trigger exactly one filter run.
      m_timer.Stop();
      FilterEmojis();
    }

    private void FilterEmojis()
    {
      var searchBox = FindSearchBox();
      if (searchBox == null) return;

      // The text is read now, and the filtering is posted to the dispatcher with that value.
      var input = searchBox.Text;

      this.Dispatcher?.InvokeAsync(() => EmojiCache.ShowFilteredEmojis(input));
    }
    
    private void OnEmojiSelected(object a_sender, EventArgs a_e)
    {
      StopSearch();
    }
    
    private void OnEmojiListBoxKeyDown(object a_sender, KeyEventArgs a_e)
    {
      if (a_e.Key != Key.Return && a_e.Key != Key.Space) return;
      if (a_sender is not ListBox { SelectedItem: not null } listBox) return;
      // A selected item whose container has not been generated returns null here, so the key press
      // is left unhandled.
      if (listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) is not ListBoxItem listBoxItem) return;

      // Runs the command of the emoji's button inside the item template, as a click would, then
      // clears the search.
      var button = listBoxItem.FindVisualChild<Button>();
      if (button?.Command?.CanExecute(button.CommandParameter) == true)
      {
        button.Command.Execute(button.CommandParameter);
        OnEmojiSelected(button, EventArgs.Empty);
        a_e.Handled = true;
      }
    }
    
    private void OnSkinColorListBoxKeyDown(object a_sender, KeyEventArgs a_e)
    {
      if (a_e.Key != Key.Return && a_e.Key != Key.Space) return;
      if ((a_sender as ListBox)?.SelectedItem is not EmojiSelection selection) return;
      
      SelectSkinColor(selection);
      a_e.Handled = true;
    }

    private void UpdateSelectionState()
    {
      // Each skin entry is marked selected when its emoji has the stored skin color; the other
      // entries are cleared.
      SkinColorEmojis.ForEach(a_color => a_color.IsSelected = a_color.Emoji.HasSkinColor(EmojiCache.SelectedSkinColor));
    }

    private TextBox FindSearchBox() => CALBEREL.GUI.Windows.Extensions.DependencyObjectExtensions.FindChild<TextBox>(EmojiTabs, SearchBoxName);
    
    private ListBox FindEmojiListBox() => CALBEREL.GUI.Windows.Extensions.DependencyObjectExtensions.FindChild<ListBox>(EmojiTabs, EmojiListBoxName);

    private void OnTabSelectionChanged(object a_sender, SelectionChangedEventArgs a_args)
    {
      if (a_sender is TabControl tabControl)
      {
        this.EmojiCacheInstance.SetSelectedGroupIndex(tabControl.SelectedIndex);
      }
    }

    private void SupressScrollFromTabItem(object a_sender, MouseWheelEventArgs a_e)
    {
        // Marks the wheel event handled so ordinary handlers further along its route do not see
        // it.
        a_e.Handled = true;
    }
    
    private void TabControl_OnMouseWheel(object a_sender, MouseWheelEventArgs a_e)
    {
      if (a_sender is not TabControl tabControl) return;
      
      // A negative delta (wheel down) moves to the next tab and a positive one to the previous
      // tab. Movement stops at either end: with 5 tabs, wheel down on index 4 does nothing.
      if (a_e.Delta < 0)
      {
        if (tabControl.SelectedIndex + 1 < tabControl.Items.Count)
        {
          tabControl.SelectedItem = tabControl.Items[tabControl.SelectedIndex + 1];
        }
      }
      else
      {
        if (tabControl.SelectedIndex - 1 > -1) 
        {
          tabControl.SelectedItem = tabControl.Items[tabControl.SelectedIndex - 1];
        }
      }
    }

    private void SkinColorList_OnMouseWheel(object a_sender, MouseWheelEventArgs a_e)
    {
      if (a_sender is not ListBox listBox) return;

      // Position of the first selected skin entry, or -1 when none is selected. From -1, wheel
      // down picks index 0 and wheel up does nothing.
      var currentIndex = GetIndex(SkinColorEmojis, a_skin => a_skin.IsSelected);
      
      if (a_e.Delta < 0)
      {
        if (currentIndex + 1 < listBox.Items.Count)
        {
          ClickSkinButton(listBox, currentIndex + 1);
        }
      }
      else
      {
        if (currentIndex - 1 > -1) 
        {
          ClickSkinButton(listBox, currentIndex - 1);
        }
      }
    }

    /// <summary>
    /// Linear scan that returns the index of the first element matching the condition, or -1 when
    /// none matches.
    /// </summary>
    private int GetIndex<T>(IList<T> a_list, Func<T, bool> a_condition)
    {
      for (int i = 0; i < a_list.Count; i++)
      {
        if (a_condition(a_list[i]))
        {
          return i;
        }
      }
      
      return -1;
    }

    /// <summary>
    /// Finds the button named SkinColorButton in the item's template and runs its command. It
    /// returns without action when the item's container or presenter is missing.
    /// </summary>
    private void ClickSkinButton(ListBox a_listBox, int a_index)
    {
      var item = a_listBox.Items[a_index];
      var container = a_listBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
      if (container == null) return;

      var presenter = container.FindVisualChild<ContentPresenter>();
      if (presenter == null) return;

      if (presenter.ContentTemplate.FindName("SkinColorButton", presenter) is not Button skinButton) return;

      skinButton.Command.Execute(skinButton.CommandParameter);
    }
  }
}
