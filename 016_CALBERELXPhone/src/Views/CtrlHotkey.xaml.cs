using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Messenger = GalaSoft.MvvmLight.Messaging.Messenger;

namespace CALBEREL.XPhone.Views
{
  /// <summary>
  /// Interaction logic for CtrlHotkey.xaml
  /// </summary>
  public partial class CtrlHotkey : UserControl
  {
    private AutomationPeer m_announcerPeer;
    private bool m_viewModelCleanedUp;

    #region Constructor

    public CtrlHotkey()
    {
      InitializeComponent();
      InitializeViewModel();

      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    #endregion

    #region ViewModel

    private void InitializeViewModel()
    {
      // Nothing is initialised in the designer.
      if (ViewModelBase.IsInDesignModeStatic) return;

      // Ignore bindings if hotkey is not active
      ConfigurationOption l_val;
      // A Tag without the Hotkey flag stops initialisation; a missing or non-option Tag lets it
      // continue.
      if (Tag is ConfigurationOption configVal)
      {
        l_val = configVal;
        if (!l_val.HasFlag(ConfigurationOption.Hotkey)) return;
      }

      // Without a CtrlHotkeyViewModel as DataContext at construction time, Initialize is never
      // called.
      if (DataContext is not CtrlHotkeyViewModel l_viewModel) return;

      try
      {
        l_viewModel.Initialize();
      }
      catch (Exception l_ex)
      {
        // An initialisation failure is logged and forwarded for display instead of breaking
        // construction of the control.
        XPConfigLog.Main.ERROR(l_ex);
        Messenger.Default.Send(
          new Exception(l_ex.GetDetailedMessage(XPConfigLog.Main))
          {
            Source = MessengerToken.Configuration.ToString()
          },
          MessengerToken.ErrorMessage);
      }
    }

    #endregion

    #region Events

    private void OnLoaded(object a_sender, RoutedEventArgs a_e)
    {
      // The view model was cleaned up on the previous unload, so a new one is initialized.
      if (m_viewModelCleanedUp)
      {
        m_viewModelCleanedUp = false;
        DataContext = new CtrlHotkeyViewModel();
        InitializeViewModel();
      }

      ApplyAccessibilitySettings();

      SubscribeModifierCheckBoxEvents();

      // Barrierefreiheit: Announcer-Peer vorab erstellen, damit später nur noch RaiseAutomationEvent aufgerufen wird
      EnsureAnnouncerPeer();

      // Barrierefreiheit: PreviewKeyDown nur einmal registrieren
      HotkeyGrid.PreviewKeyDown -= HotkeyGrid_PreviewKeyDown;
      HotkeyGrid.PreviewKeyDown += HotkeyGrid_PreviewKeyDown;
    }

    private void OnUnloaded(object a_sender, RoutedEventArgs a_e)
    {
      // Barrierefreiheit: Event-Handler abmelden, um Memory Leaks zu verhindern
      UnsubscribeModifierCheckBoxEvents();
      // Loaded and Unloaded stay attached, so a control loaded again later gets its
      // accessibility setup and key handling back.
      HotkeyGrid.PreviewKeyDown -= HotkeyGrid_PreviewKeyDown;

      // Barrierefreiheit: AutomationPeer-Referenz freigeben
      m_announcerPeer = null;

      if (DataContext is CtrlHotkeyViewModel l_viewModel)
      {
        // Cleanup runs on every unload of this control.
        l_viewModel.Cleanup();
        m_viewModelCleanedUp = true;
      }
    }
    #endregion

    #region Accessibility Helper

    /// <summary>
    /// Liest den aktuellen Text einer CheckBox.
    /// Bei TextBlock-Content wird der .Text Property zurückgegeben.
    /// </summary>
    private static string GetCheckBoxContentText(CheckBox a_checkBox)
    {
      if (a_checkBox.Content is TextBlock l_tb)
        return l_tb.Text;

      return a_checkBox.Content?.ToString();
    }

    /// <summary>
    /// Barrierefreiheit: Setzt HelpText für Enable-CheckBoxen und AccessibleName für alle Eingabefelder.
    /// Wird bei jedem Laden aufgerufen.
    /// </summary>
    private void SetModifierAndKeyAccessibleNames()
    {
      // Step 1: Enable-CheckBox-Content lesen und HelpText setzen
      var l_rowEnableContent = new System.Collections.Generic.Dictionary<int, string>();
      // Rows 0 and 1 are headers; only column-0 check boxes from row 2 down supply the row label
      // used in the names below.
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        int l_row = Grid.GetRow(l_child);
        int l_col = Grid.GetColumn(l_child);
        if (l_row < 2 || l_col != 0) continue;

        if (l_child is CheckBox l_cb)
        {
          // CheckBox-Content kann TextBlock oder String sein
          string l_txt = GetCheckBoxContentText(l_cb);
          if (!string.IsNullOrEmpty(l_txt))
          {
            l_rowEnableContent[l_row] = l_txt;
            AutomationProperties.SetHelpText(l_cb, Resource.ScreenReader_HotkeyEnableHelpText);
          }
        }
      }

      // Step 2: Modifier-/Key-Felder mit vollständigem Namen inkl. Zeilenkontext versehen
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        int l_row = Grid.GetRow(l_child);
        int l_col = Grid.GetColumn(l_child);

        // Zeilen ohne Enable-CheckBox (z.B. Überschriften) überspringen
        if (!l_rowEnableContent.TryGetValue(l_row, out string l_rowLabel)) continue;

        if (l_child is CheckBox l_modChk)
        {
          switch (l_col)
          {
            case 1:
              AutomationProperties.SetName(l_modChk,
                string.Format(Resource.ScreenReader_HotkeyCtrlModifierFormat, l_rowLabel));
              break;
            case 2:
              AutomationProperties.SetName(l_modChk,
                string.Format(Resource.ScreenReader_HotkeyAltModifierFormat, l_rowLabel));
              break;
            case 3:
              AutomationProperties.SetName(l_modChk,
                string.Format(Resource.ScreenReader_HotkeyShiftModifierFormat, l_rowLabel));
              break;
          }
        }
        else if (l_col == 4 && l_child is TextBox l_keyTb)
        {
          AutomationProperties.SetName(l_keyTb,
            string.Format(Resource.ScreenReader_HotkeyKeyInputFormat, l_rowLabel));
          AutomationProperties.SetHelpText(l_keyTb,
            Resource.ScreenReader_HotkeyKeyInputHelpText);
        }
      }
    }

    private void ApplyAccessibilitySettings()
    {
      SetModifierAndKeyAccessibleNames();

      // Optional – Enhanced Focus Visual für alle Unterelemente anwenden
      if (!AccessibilityHelper.IsEnhancedAccessibilityActivated())
        return;

      AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
    }

    /// <summary>
    /// Erstellt den AutomationPeer des Announcers vorab.
    /// </summary>
    private void EnsureAnnouncerPeer()
    {
      if (ScreenReaderAnnouncer == null) return;
      // Created ahead of time so an announcement only raises the event.
      m_announcerPeer = UIElementAutomationPeer.CreatePeerForElement(ScreenReaderAnnouncer);
    }

    /// <summary>
    /// Kündigt eine Nachricht per LiveRegionChanged an (Clear-then-Set + Delay für Sichtbarkeit).
    /// </summary>
    private async void AnnounceToScreenReader(string a_message)
    {
      if (string.IsNullOrWhiteSpace(a_message) || ScreenReaderAnnouncer == null) return;

      try
      {
        // Clear-then-Set, damit das LiveRegionChanged-Event
        // auch bei identischen Nachrichten hintereinander empfangen wird.
        ScreenReaderAnnouncer.Text = string.Empty;
        await Task.Delay(150);

        ScreenReaderAnnouncer.Text = a_message;
        // Relies on the peer created when loaded; if loading never ran, the text still changes but
        // no event is raised.
        m_announcerPeer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
      }
      catch
      {
        // AutomationPeer voraussichtlich nicht für dieses Element vorhanden → kein Fehlerabbruch
      }
    }

    #endregion

    #region Modifier CheckBox Events

    private void SubscribeModifierCheckBoxEvents()
    {
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        int l_col = Grid.GetColumn(l_child);
        // Subscribing removes the handlers first so repeated Loaded events never attach them
        // twice.
        if (Grid.GetRow(l_child) < 2 || l_col < 1 || l_col > 3) continue;

        if (l_child is not CheckBox l_cb) continue;

        l_cb.Checked -= ModifierCheckBox_Changed;
        l_cb.Unchecked -= ModifierCheckBox_Changed;
        l_cb.Checked += ModifierCheckBox_Changed;
        l_cb.Unchecked += ModifierCheckBox_Changed;
      }
    }

    private void UnsubscribeModifierCheckBoxEvents()
    {
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        int l_col = Grid.GetColumn(l_child);
        if (Grid.GetRow(l_child) < 2 || l_col < 1 || l_col > 3) continue;

        if (l_child is not CheckBox l_cb) continue;

        l_cb.Checked -= ModifierCheckBox_Changed;
        l_cb.Unchecked -= ModifierCheckBox_Changed;
      }
    }

    /// <summary>
    /// A modifier change re-checks the row only when its key box holds a recognisable key; an empty
    /// or unparsable box leaves any shown error as it is.
    /// </summary>
    private void ModifierCheckBox_Changed(object a_sender, RoutedEventArgs a_e)
    {
      if (a_sender is not CheckBox l_changedCheckBox) return;

      int l_row = Grid.GetRow(l_changedCheckBox);
      Key l_key = GetKeyForRow(l_row);
      if (l_key == Key.None)
      {
        return;
      }

      // Hole Modifier-Status
      GetModifierStateForRow(l_row, out bool l_isCtrl, out bool l_isAlt, out bool l_isShift);

      // Prüfe auf reservierte Kombination
      if (IsReservedCombination(l_key, l_isCtrl, l_isAlt, l_isShift))
      {
        string l_errorMsg = Resource.ScreenReader_HotkeyReservedShortcut;
        SetHotkeyError(l_row, l_errorMsg);
        AnnounceToScreenReader(l_errorMsg);
      }
      else
      {
        SetHotkeyError(l_row, null);
      }
    }

    private void SetHotkeyError(int a_row, string a_errorMessage)
    {
      if (DataContext is not CtrlHotkeyViewModel l_viewModel) return;

      // Finde TextBox in dieser Zeile
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        if (Grid.GetRow(l_child) == a_row &&
            Grid.GetColumn(l_child) == 4)
        {
          if (l_child is TextBox l_keyTextBox)
          {
            // Nutze Reflection, um Property in ViewModel zu setzen
            var l_bindingExpression = l_keyTextBox.GetBindingExpression(TagProperty);
            if (l_bindingExpression != null)
            {
              string l_propertyPath = l_bindingExpression.ParentBinding.Path.Path;

              // Setze ViewModel-Property via Reflection
              var l_propertyInfo = typeof(CtrlHotkeyViewModel).GetProperty(l_propertyPath);
              l_propertyInfo?.SetValue(l_viewModel, a_errorMessage);
            }
            break;
          }
        }
      }

      // Zuerst Fehleranzeige zurücksetzen, dann ggf. neuen Fehler senden.
      Messenger.Default.Send(string.Empty, MessengerToken.ErrorMessage);

      if (!string.IsNullOrEmpty(a_errorMessage))
      {
        Messenger.Default.Send(
          new Exception(a_errorMessage)
          {
            Source = MessengerToken.Configuration.ToString()
          },
          MessengerToken.ErrorMessage);
      }
    }

    /// <summary>
    /// Holt die Key-Taste aus der TextBox einer Zeile
    /// </summary>
    private Key GetKeyForRow(int a_row)
    {
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        if (Grid.GetRow(l_child) == a_row && Grid.GetColumn(l_child) == 4)
        {
          if (l_child is TextBox l_keyTextBox)
          {
            return ParseKeyFromText(l_keyTextBox.Text);
          }
        }
      }

      return Key.None;
    }

    /// <summary>
    /// Holt den Modifier-Status (Strg/Alt/Shift) aus den CheckBoxen einer Zeile
    /// </summary>
    private void GetModifierStateForRow(int a_row, out bool a_isCtrl, out bool a_isAlt, out bool a_isShift)
    {
      a_isCtrl = false;
      a_isAlt = false;
      a_isShift = false;

      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        if (Grid.GetRow(l_child) != a_row) continue;

        if (l_child is CheckBox l_modifierCheckBox)
        {
          int l_col = Grid.GetColumn(l_modifierCheckBox);
          switch (l_col)
          {
            case 1:
              a_isCtrl = l_modifierCheckBox.IsChecked == true;
              break;
            case 2:
              a_isAlt = l_modifierCheckBox.IsChecked == true;
              break;
            case 3:
              a_isShift = l_modifierCheckBox.IsChecked == true;
              break;
          }
        }
      }
    }

    /// <summary>
    /// Prüft, ob eine Tastenkombination für NICHT-XPhone-Hotkeys reserviert ist.
    /// </summary>
    internal static bool IsReservedCombination(Key a_key, bool a_isCtrl, bool a_isAlt, bool a_isShift)
    {
      bool l_isPlain = !a_isCtrl && !a_isAlt && !a_isShift;
      bool l_isCtrlOnly = a_isCtrl && !a_isAlt && !a_isShift;
      bool l_isShiftOnly = !a_isCtrl && !a_isAlt && a_isShift;
      bool l_isCtrlShift = a_isCtrl && a_isShift && !a_isAlt;

      // Ohne Modifizierer: besondere Tasten und F-Tasten
      if (l_isPlain)
      {
        switch (a_key)
        {
          case Key.Tab:    // Fokuswechsel
          case Key.Return: // Standard-Button auslösen
          case Key.Escape: // Standard-Button auslösen
          case Key.Space:  // Standard-Button / CheckBox auslösen
          case Key.Left:
          case Key.Up:
          case Key.Right:
          case Key.Down:
          case Key.F1:    // Hilfe
          case Key.F4:    // Fenster schließen mit Alt
          case Key.F6:    // Regionen in Fenstern weiterschalten
            return true;

          default:
            break;
        }
      }

      // Mit Strg
      if (l_isCtrlOnly)
      {
        switch (a_key)
        {
          case Key.O: // Öffnen
          case Key.R: // Erneut ausführen
          case Key.M: // Automatisierung
          case Key.D: // Adressbuch
          case Key.K: // Suche
            return true;

          default:
            break;
        }
      }

      // Mit Umschalt
      if (l_isShiftOnly)
      {
        if (a_key == Key.Tab || // Fokuswechsel
            a_key == Key.F10)   // Kontextmenü
          return true;
      }

      // Mit Strg + Umschalt
      if (l_isCtrlShift)
      {
        if (a_key == Key.A ||
            a_key == Key.E)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Konvertiert TextBox-Text zurück zu Key
    /// Sucht Key für Text wie "Key={F13}" oder "<Space>"
    /// </summary>
    private static Key ParseKeyFromText(string a_text)
    {
      if (string.IsNullOrEmpty(a_text))
        return Key.None;

      // Suche nach Key={...}
      int l_startIndex = a_text.IndexOf("={", StringComparison.Ordinal);
      // Requires at least one character before "={" (index greater than zero), so a text starting
      // with "={" is not read as the Key={...} form.
      if (l_startIndex > 0)
      {
        int l_keyStart = l_startIndex + 2;
        // The closing brace is searched from after the opening one; a missing brace leaves the
        // text to the later checks instead of throwing.
        int l_keyEnd = a_text.IndexOf("}", l_keyStart, StringComparison.Ordinal);
        if (l_keyEnd > 0)
        {
          string l_keyName = a_text.Substring(l_keyStart, l_keyEnd - l_keyStart);
          if (Enum.TryParse(l_keyName, out Key l_key))
            return l_key;
        }
      }

      // Prüfe auf <...> Format (Space)
      if (a_text.StartsWith("<") && a_text.EndsWith(">"))
      {
        return Key.Space;
      }

      // Versuche als reinen Key zu parsen
      if (Enum.TryParse(a_text, out Key l_plainKey) && (int)l_plainKey >= 90 && (int)l_plainKey <= 113)
      {
        return l_plainKey;
      }

      // Für Buchstaben und Zahlen
      if (a_text.Length == 1)
      {
        try
        {
          // Null-Check vor dem Cast
          var l_convertedObj = new KeyConverter().ConvertFromString(a_text.ToUpper());
          if (l_convertedObj != null)
            return (Key)l_convertedObj;
        }
        catch
        {
          // Ignoriere Konvertierungsfehler
        }
      }

      return Key.None;
    }
    #endregion

    #region Context Menu

    private void OnContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
    {
      if (a_sender is TextBox l_textBox && l_textBox.IsEnabled)
      {
        // Erstelle Commands-Kontextmenü
        ControlHelper.CreateCommandsContextMenu(l_textBox, XPConfigModel.Instance.Main.CommandManager);

        // A handler is added on every opening; it stays single only because the handler removes
        // itself when the menu hides.
        if (l_textBox.ContextMenu != null)
          l_textBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
      }
    }

    /// <summary>
    /// Diese Überschreibung dient dazu, das standardmäßige (Pop)UP-Verhalten der ContextMenuen für Commands (CommandsMenuOnIsVisibleChanged)
    /// für die XTextBox außer Kraft zu setzen. Bei Verwendung des Accessibility Tools (NVDA) wird sonst immer das übergeordnete
    /// Element (Fenster) vorgelesen anstatt das Kontextmenü.
    /// </summary>
    private static void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
    {
      // The popup animation is turned off each time visibility changes; the handler detaches
      // itself once the menu closes, so each opening attaches it afresh.
      bool l_visible = (bool)a_args.NewValue;

      if (a_sender is ContextMenu l_menu)
      {
        if (l_menu.Parent is Popup l_popup)
        {
          l_popup.PopupAnimation = PopupAnimation.None;
        }
      }

      if (!l_visible && a_sender is ContextMenu l_contextMenu)
        l_contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
    }

    #endregion

    #region Keyboard Navigation (dynamisch bei Wertespalten)

    /// <summary>
    /// Handhabt Pfeil-auf/ab global über die gesamte Hotkey-Tabelle.
    /// Navigiert direkt zur nächsten Auswahlzeile in derselben Spalte.
    /// Header-Labels (Zeile 0/1) und leere Zeilen werden übersprungen.
    /// </summary>
    private void HotkeyGrid_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      // Nur Pfeil-Aktionen
      if (a_e.Key != Key.Down && a_e.Key != Key.Up) return;

      if (Keyboard.FocusedElement is not DependencyObject l_focusedDo) return;

      // Ermittle Grid-Zeile und -Spalte des fokussierten Elements
      UIElement l_gridChild = FindGridChildFromDescendant(l_focusedDo);
      if (l_gridChild == null) return;

      int l_row = Grid.GetRow(l_gridChild);
      int l_col = Grid.GetColumn(l_gridChild);
      if (l_row < 2) return; // Header-Zeilen nicht fokussieren

      int l_dir = a_e.Key == Key.Down ? 1 : -1;
      int l_targetRow = l_row + l_dir;
      // Row 13 is the last data row; rows added below it are not reached by arrow navigation.
      const int l_maxDataRow = 13; // Letzte Datenzeile

      // Suche nächste fokussierbare Zeile in gleicher Spalte
      while (l_targetRow >= 2 && l_targetRow <= l_maxDataRow)
      {
        FrameworkElement l_cand = FindGridChild(l_targetRow, l_col);
        // Hidden rows and rows whose element refuses focus are skipped, so Down from row 5 with
        // row 6 hidden lands on row 7.
        if (l_cand != null && l_cand.Visibility == Visibility.Visible)
        {
          if (l_cand.Focus())
          {
            a_e.Handled = true;
            return;
          }
        }
        // Zeile ausgeblendet oder nicht fokussierbar – nächste Zeile in Richtung
        l_targetRow += l_dir;
      }

      // Kein Ziel gefunden → Ereignis nicht als handled markieren.
    }

    /// <summary>
    /// Leitet vom fokussierten DependencyObject (z.B. inneres TextBox) das übergeordnete
    /// Grid-Kind (UIElement) ab.
    /// </summary>
    private UIElement FindGridChildFromDescendant(DependencyObject a_descendant)
    {
      DependencyObject l_current = a_descendant;
      while (l_current != null)
      {
        DependencyObject l_parent = VisualTreeHelper.GetParent(l_current);
        // Climbs the visual tree until the direct child of the grid is found, since focus may sit
        // inside a template part of that child.
        if (l_parent == HotkeyGrid)
        {
          if (l_current is UIElement l_uie)
            return l_uie;
        }
        l_current = l_parent;
      }
      return null;
    }

    /// <summary>
    /// Sucht das fokussierbare Grid-Kind an der angegebenen Zeile und Spalte.
    /// </summary>
    private FrameworkElement FindGridChild(int a_row, int a_col)
    {
      foreach (UIElement l_child in HotkeyGrid.Children)
      {
        if (Grid.GetRow(l_child) == a_row && Grid.GetColumn(l_child) == a_col)
        {
          // Only focusable elements count, so labels sharing a cell are passed over.
          if (l_child is FrameworkElement l_fe && l_fe.Focusable)
            return l_fe;
        }
      }

      return null;
    }

    #endregion

    #region TextBox Events

    /// <summary>
    /// Unterdrückt Tastendrücke mit gedrückten Modifiern sowie Rechts/Ende/Bild-ab.
    /// Tab und Pfeil auf/ab werden für die Navigation durchgelassen.
    /// </summary>
    private void TextBoxPreviewKeyDown(object a_sender, KeyEventArgs a_args)
    {
      // Tab, Up and Down are let through here so grid navigation and focus change keep working
      // inside the key boxes.
      if (a_args.Key == Key.Tab || a_args.Key == Key.Up || a_args.Key == Key.Down) return;
      // Befinden sich weitere Modifier gedrückt, soll dies weiterhin unterbunden werden
      if (Keyboard.Modifiers != ModifierKeys.None ||
          a_args.Key == Key.Right || a_args.Key == Key.End || a_args.Key == Key.Next)
        a_args.Handled = true;
    }

    private void TextBoxPreviewKeyUp(object a_sender, KeyEventArgs a_args)
    {
      if (a_args.Key == Key.Tab || a_args.Key == Key.Up || a_args.Key == Key.Down) return;

      // Befinden sich weitere Modifier gedrückt, soll dies weiterhin unterbunden werden
      if (Keyboard.Modifiers != ModifierKeys.None)
      {
        a_args.Handled = true;
        return;
      }

      if (a_sender is not TextBox l_textBox) return;

      // Bei Systemtasten die eigentliche Taste verwenden
      Key l_key = a_args.Key == Key.System ? a_args.SystemKey : a_args.Key;

      int l_currentRow = Grid.GetRow(l_textBox);

      // A known extended key text wins; otherwise only system keys replace the text here, and
      // other keys leave the text unchanged.
      string l_extendedText = CtrlHotkeyViewModel.GetExtendedTextFromKey(a_args.Key);
      if (l_extendedText != null)
      {
        l_textBox.Text = l_extendedText;
      }
      else if (a_args.Key == Key.System)
      {
        l_textBox.Text = a_args.SystemKey.ToString();
        a_args.Handled = true;
      }

      // Checked again on each key release so a newly typed key is validated against the row's
      // current modifier boxes.
      GetModifierStateForRow(l_currentRow, out bool l_isCtrl, out bool l_isAlt, out bool l_isShift);

      if (IsReservedCombination(l_key, l_isCtrl, l_isAlt, l_isShift))
      {
        string l_errorMsg = Resource.ScreenReader_HotkeyReservedShortcut;
        SetHotkeyError(l_currentRow, l_errorMsg);
        AnnounceToScreenReader(l_errorMsg);
      }
      else
      {
        SetHotkeyError(l_currentRow, null);
      }
    }

    /// <summary>
    /// Direkte Texteingabe unterdrücken.
    /// </summary>
    private void TextBoxTextInput(object a_sender, TextCompositionEventArgs a_args)
    {
      // The box shows only what the key handlers write, so typed characters are discarded.
      a_args.Handled = true;
    }

    private void TextBoxSelectionChanged(object a_sender, RoutedEventArgs a_args)
    {
      // Keeps the start of the key text visible after any selection change.
      a_args.Handled = true;
      // Ansicht an den Textanfang scrollen
      (a_sender as TextBox)?.ScrollToHome();
    }
    #endregion
  }
}
