/*
 * Handles team panel commands and the team tab selection. Each dialog handler gets its window
 * through a view factory message, shows it modally, then writes the result into the command's data
 * or context and returns whether the command may go on. OnAfterExecute then sets
 * NotificationMessage from that data and clears IsInteractionInProgress for the commands that left
 * it set. The helpers below restore and remember the selected team tab, reset the contacts list,
 * pre-convert contact images in the background and map keys to characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Common;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Controls
{
  /// <summary>
  /// TeamPanel control represents an items control which displays XPhone Team contacts.
  /// </summary>
  public sealed partial class TeamPanel : Control
  {
    #region OnExecute public methods

    /// <summary>
    /// Handles only commands whose context type is AUPPeriod and returns false for all others. The
    /// dialog gets the panel's contact and an optional appointment pattern through its Tag. After
    /// OK, the dialog is expected to have replaced that Tag with its result.
    /// </summary>
    private Task<bool> AgentNotReady( XPCommand a_command )
    {
      if( a_command.ContextType != typeof( AUPPeriod ) ) return Task.FromResult( false );
      Window validationPerioddlg = null;
      // The factory hands the window back through this callback; if nothing assigns it, the method
      // returns false.
      Messenger.Default.Send( ViewFactoryCallbackMessage.CreateValidationPeriodDialog( a_wnd =>
      {
        validationPerioddlg = a_wnd;
      }, Application.Current.MainWindow ) );
      if( validationPerioddlg == null ) return Task.FromResult( false );

      var dataforNexContext = a_command.GetCommandData<IAUPAppointmentPattern>( "DataForNewContextOnExecute", (IAUPAppointmentPattern)null, false );
      validationPerioddlg.Tag = Tuple.Create( this.Tag as XPContact, dataforNexContext );
      validationPerioddlg.WindowStartupLocation = WindowStartupLocation.CenterOwner; //if the Start Position propoerty in XAML is not set

      // ShowDialog returns a nullable bool, so both cancel and null end in false.
      if( validationPerioddlg.ShowDialog() == true )
      {
        // A DateTime result becomes a period ending at that time, and an AUPStatusDurations result
        // becomes a period of that length. Any other Tag leaves the command context unchanged and
        // returns false.
        if( validationPerioddlg.Tag is DateTime endTime )
        {
          a_command.CommandContext = AUPPeriod.NewPeriod( endTime );
          return Task.FromResult( true );
        }
        else if( validationPerioddlg.Tag is AUPStatusDurations duration )
        {
          a_command.CommandContext = AUPPeriod.NewPeriod( duration );
          return Task.FromResult( true );
        }
      }
      return Task.FromResult( false );
    }

    private Task<bool> GroupLabelRename( XPCommand a_command )
    {
      Window renameDlg = null;
      Messenger.Default.Send( ViewFactoryCallbackMessage.CreateGroupRenamer( a_window =>
      {
        renameDlg = a_window;
      }, this.FindVisualAncestor<Window>(), ((Label)a_command.CommandContext).Content.ToString(), a_command.CommandText.ToString() ) );
      if( renameDlg == null ) return Task.FromResult( false );

      IsInteractionInProgress = true;
      renameDlg.ShowDialog();

      // "LabelName" is written even when the dialog was cancelled, in which case it holds null.
      a_command.SetCommandData( "LabelName", renameDlg.Tag as string );
      // A non-null Tag keeps IsInteractionInProgress set until OnAfterExecute for
      // TeamPanelLabelRename clears it.
      if( renameDlg.Tag == null )
        IsInteractionInProgress = false;
      // Only a name with visible characters lets the command go on, so "  " returns false.
      return Task.FromResult( !string.IsNullOrWhiteSpace( renameDlg.Tag as string ) );
    }
    private Task<bool> GroupLabelAdd( XPCommand a_command, CLSGroup a_group, Point a_mousePosition )
    {
      Window renameDlg = null;
      Messenger.Default.Send( ViewFactoryCallbackMessage.CreateLabelCreator( a_window =>
      {
        renameDlg = a_window;
      }, this.FindVisualAncestor<Window>(), "", a_command.CommandText.ToString() ) );
      if( renameDlg == null ) return Task.FromResult( false );

      IsInteractionInProgress = true;
      renameDlg.ShowDialog();

      // Stores the new name together with the target group and the mouse position under
      // "LabelAdd", so the executing command knows where the label belongs.
      a_command.SetCommandData( "LabelAdd", Tuple.Create( renameDlg.Tag as string, a_group, a_mousePosition ) );
      // On success the flag stays set until OnAfterExecute for TeamPanelLabelAdd clears it at
      // background priority.
      if( renameDlg.Tag == null )
        IsInteractionInProgress = false;
      return Task.FromResult( !string.IsNullOrWhiteSpace( renameDlg.Tag as string ) );
    }


    /// <summary>
    /// Favourites and the default group are refused before any dialog opens, each with a message
    /// naming the group.
    /// </summary>
    private Task<bool> ContactGroupRename( XPCommand a_command )
    {
      //Any of the well-known groups cannot be renamed except Contact folders.
      CLSGroup selectedGroup = (CLSGroup)a_command.CommandContext;
      // HasFlag matches a group carrying the favourites flag even when other flags are set too.
      if( selectedGroup.Features.HasFlag( CLSGroup.Feature.IsFavourites ) )
      {
        ShowMessageDialog( string.Format( Resource.Principal_CannotRenameWellKnownGroup, Resource.Principal_Favorites ), a_command.CommandText.ToString(), MessageBoxButton.OKCancel );
        return Task.FromResult( false );
      }
      if( selectedGroup.Features.HasFlag( CLSGroup.Feature.IsDefault ) )
      {
        ShowMessageDialog( string.Format( Resource.Principal_CannotRenameWellKnownGroup, Resource.Principal_OtherContacts ), a_command.CommandText.ToString(), MessageBoxButton.OKCancel );
        return Task.FromResult( false );
      }
      Window renameDlg = null;
      Messenger.Default.Send( ViewFactoryCallbackMessage.CreateGroupRenamer( a_window =>
      {
        renameDlg = a_window;
      }, this.FindVisualAncestor<Window>(), ((CLSGroup)a_command.CommandContext).Name, a_command.CommandText.ToString() ) );
      if( renameDlg == null ) return Task.FromResult( false );

      IsInteractionInProgress = true;
      renameDlg.ShowDialog();
      var groupName = renameDlg.Tag?.ToString().Trim();
      // "name" is stored before the collision check, so it is set even when the rename is then
      // refused.
      a_command.SetCommandData( "name", groupName );
      // Trim keeps surrounding spaces out of both the stored name and the well-known check, but
      // the emptiness check below reads the untrimmed Tag. When the new name collides, this
      // returns early after clearing IsInteractionInProgress.
      if( !string.IsNullOrWhiteSpace( renameDlg.Tag as string ) && this.ComponentContacts != null &&
          this.ComponentContacts.ContactList.WellKnownGroupNamesLower.Contains( groupName.ToLower() ) )
      {
        // error: cannot rename group to well-known group
        ShowMessageDialog( CALBEREL.XPhone.Properties.Resource.Principal_CannotRenameGroupToWellKnown, a_command.CommandText.ToString(), MessageBoxButton.OK );
        IsInteractionInProgress = false;
        return Task.FromResult( false );
      }
      // Unlike the label handlers, this handler always clears IsInteractionInProgress itself.
      IsInteractionInProgress = false;
      return Task.FromResult( !string.IsNullOrWhiteSpace( groupName ) );
    }

    /// <summary>
    /// Runs synchronously and returns true whenever the window was created, whatever the user did
    /// in it. The dialog reaches the command through its Tag and stays above other windows.
    /// </summary>
    private bool ContactGroupManagement( XPCommand a_command )
    {
      Window groupsManagerdlg = null;
      Messenger.Default.Send( ViewFactoryCallbackMessage.CreateGroupsManager( a_wnd =>
      {
        groupsManagerdlg = a_wnd;
      }, a_command ) );
      if( groupsManagerdlg == null ) return false;

      IsInteractionInProgress = true;
      groupsManagerdlg.Tag = a_command;
      groupsManagerdlg.Topmost = true;
      groupsManagerdlg.ShowDialog();
      IsInteractionInProgress = false;
      return true;
    }
    #endregion OnExecute public methods

    #region OnAfterExecute public methods

    /// <summary>
    /// Runs after a command has executed and turns its data into a NotificationMessage. For some
    /// commands it also clears IsInteractionInProgress or refreshes the view.
    /// </summary>
    private void OnAfterExecute( XPCommandToolbar a_commandToolbar, XPCommand a_command )
    {
      Tuple<CLSGroup, XPContact> contactGroupTuple = null;
      // If reading the tuple throws, the error is logged and the tuple stays null, so the
      // contact-based messages below are skipped.
      try
      {
        a_command.GetCommandData( "selected_contact_tuple", out contactGroupTuple );
      }
      catch( Exception exp )
      {
        Log.Team.WARNING( exp );
      }

      // Cleared first, so a command with no case below, or a case whose data is missing, leaves an
      // empty message.
      this.NotificationMessage = String.Empty;

      switch( a_command.CommandId )
      {
      // remove contact from group
      case ATCommandId.ContactRemoveFromGroup:
        if( contactGroupTuple?.Item1 != null && contactGroupTuple.Item2 != null )
        {
          // The switch compares the whole Features value. Only a group whose flags are exactly
          // IsFavourites or exactly IsDefault gets the localized name; any other combination shows
          // the group's own Name.
          var groupName = contactGroupTuple.Item1.Features switch {
              CLSGroup.Feature.IsFavourites => CALBEREL.XPhone.Properties.Resource.Principal_Favorites,
              CLSGroup.Feature.IsDefault => CALBEREL.XPhone.Properties.Resource.Principal_OtherContacts,
              _ => contactGroupTuple.Item1.Name
          };
          NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactsRemovedFromGroup2, contactGroupTuple.Item2.DisplayName, groupName );
        }
        IsInteractionInProgress = false;
        break;

      // add contact to group
      case ATCommandId.ContactAddExistingToGroup:
      case ATCommandId.ContactAddExistingToGroupFavourites:
      case ATCommandId.ContactAddExistingToGroupOther:
        // The message needs both the contact and the "group_name" data; without either, no
        // notification is shown.
        if( contactGroupTuple?.Item2 != null && a_command.GetCommandData( "group_name", out string addGroupName ) )
        {
          NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactsAddedToGroup, contactGroupTuple.Item2.DisplayName, addGroupName );
        }
        break;

      case ATCommandId.ContactMoveExistingToGroup:
      case ATCommandId.ContactMoveExistingToGroupFavourites:
      case ATCommandId.ContactMoveExistingToGroupOther:
        if( contactGroupTuple?.Item2 != null && a_command.GetCommandData( "group_name", out string groupNameMove ) )
        {
          NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactsMovedToGroup, contactGroupTuple.Item2.DisplayName, groupNameMove );
        }
        break;

      case ATCommandId.OKPersonDetail_MoveFavoriteToEnd:
      case ATCommandId.OKPersonDetail_MoveFavoriteToFront:
      case ATCommandId.ContactAddExistingToGroupMultiselect:
        IsInteractionInProgress = false;
        break;

      case ATCommandId.AddContactToGroup:
        IsInteractionInProgress = false;

        // Group data on the toolbar takes precedence over the command context. The break inside
        // this block leaves the outer switch, so the else branch is only reached when the toolbar
        // has no "group" value.
        if( a_commandToolbar.ToolbarData.GetValue( "group", out CLSGroup groupData ) )
        {
          switch( groupData.Features )
          {
            case CLSGroup.Feature.IsFavourites:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, CALBEREL.XPhone.Properties.Resource.Principal_Favorites );
              break;
            case CLSGroup.Feature.IsDefault:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, CALBEREL.XPhone.Properties.Resource.Principal_OtherContacts );
              break;
            default:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, groupData.Name );
              break;
          }
          break;
        }
        else if( a_command.CommandContext is CLSGroup contextGroupData )
        {
          switch( contextGroupData.Features )
          {
            case CLSGroup.Feature.IsFavourites:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, CALBEREL.XPhone.Properties.Resource.Principal_Favorites );
              break;
            case CLSGroup.Feature.IsDefault:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, CALBEREL.XPhone.Properties.Resource.Principal_OtherContacts );
              break;
            default:
              NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.Principal_ContactAddedToGroup, contextGroupData.Name );
              break;
          }
        }
        break;

      case ATCommandId.OSystemMenu_About:
        // Asks the user to start Notes when Notes is the default mail client and no process named
        // nlnotes is running. The name is compared in lower case, with and without ".exe".
        if( GetDefaultMailClient.Execute() == EnDefaultMailClient.Notes && !Process.GetProcesses().Any( a_process => a_process.ProcessName.ToLower().Equals( "nlnotes" ) || a_process.ProcessName.ToLower().Equals( "nlnotes.exe" ) ) )
        {
          Messenger.Default.Send( Resource.Msg_StartNotes, MessengerToken.NotificationMessage );
        }
        break;
      case ATCommandId.ODBase_Reload:
      case ATCommandId.ODBase_Reload_NotConnected:
        // After a reload, a left mouse down is raised on the selected team's container so that the
        // tab's own click handling runs again. The step is skipped when the "Teams" template part
        // or the container is not there.
        var tb = base.GetTemplateChild( "Teams" ) as ListBox;
        if( tb == null ) break;

        var ti = tb.ItemContainerGenerator.ContainerFromItem( SelectedTeamItem ) as ListBoxItem;
        if( ti == null ) break;
        ti.RaiseEvent( new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left ) { RoutedEvent = Mouse.MouseDownEvent } );
        break;
      case ATCommandId.TeamPanelLabelAdd:
        // Invoke queues the reset at Background priority and waits for it, so the flag is cleared
        // only after queued work of higher priority has run.
        Application.Current.Dispatcher.Invoke( () => IsInteractionInProgress = false, DispatcherPriority.Background );
        // Flipping the bool always changes its value, so each add, delete or rename reports a
        // change to whatever watches this property.
        CollectionViewSourceUpdateTrigger = !CollectionViewSourceUpdateTrigger;
        NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.TeamPanelLabelAdded );
        break;
      // Delete does not touch IsInteractionInProgress, since no handler here sets it for this
      // command.
      case ATCommandId.TeamPanelLabelDelete:
        CollectionViewSourceUpdateTrigger = !CollectionViewSourceUpdateTrigger;
        NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.TeamPanelLabelRemoved );
        break;
      case ATCommandId.TeamPanelLabelRename:
        // reset IsInteractionInProgress
        Application.Current.Dispatcher.Invoke( () => IsInteractionInProgress = false, DispatcherPriority.Background );
        CollectionViewSourceUpdateTrigger = !CollectionViewSourceUpdateTrigger;
        NotificationMessage = string.Format( CALBEREL.XPhone.Properties.Resource.TeamPanelLabelRenamed );
        break;
      case ATCommandId.ContactInfoWhenAvailable:
        this.SendInfoWhenAvailableFeedback( a_command, CALBEREL.XPhone.Properties.Resource.ContactInfoWhenAvailableActivated );
        break;
      case ATCommandId.ContactInfoWhenAvailableRemove:
        this.SendInfoWhenAvailableFeedback( a_command, CALBEREL.XPhone.Properties.Resource.ContactInfoWhenAvailableDeActivated );
        break;
      }
    }
    #endregion OnAfterExecute public methods

    #region private methods
    /// <summary>
    /// If the list box has lost its selection while teams still exist, the last remembered index is
    /// restored without changing it. In both cases the contact selection is cleared and the
    /// contacts scroll back to the top.
    /// </summary>
    private void TeamSelectionChanged( object a_selectedItem )
    {
      if( m_teamsListBox == null ) return;

      if( m_teamsListBox.SelectedItem != null )
      {
        this.CreateAdditionalTabCommandsToolbar();
      }
      else if( Teams != null )
      {
        // May trigger a re-run of this method (good case!!)
        m_teamsListBox.SelectedIndex = GetLastSelectedIndex( false );
      }
      m_contactsListBox.SelectedIndex = -1;
      ScrollContactsToTop();
    }

    /// <summary>
    /// The argument must be a boxed int. A negative index picks the last tab, so with 5 teams, -1
    /// selects index 4.
    /// </summary>
    private void TeamSelectionChanged2( object a_selectedItem )
    {
      if( m_teamsListBox == null ) return;
      var index = (int)a_selectedItem;
      m_teamsListBox.SelectedIndex = index < 0 ? m_teamsListBox.Items.Count - 1 : index;
      // Deferred through the dispatcher so the new selection and its container exist before
      // BringIntoView runs and the selection changed message is sent.
      this.Dispatcher.BeginInvoke( DispatcherPriority.Normal, (Action)( () =>
      {
        if( m_teamsListBox.Items.Count > 0 )
        {
          if( m_teamsListBox.SelectedItem == null )
          {
            m_teamsListBox.SelectedItem = Teams[m_teamsListBox.SelectedIndex];
          }
          (m_teamsListBox.ItemContainerGenerator.ContainerFromIndex( m_teamsListBox.SelectedIndex ) as FrameworkElement)?.BringIntoView();
          Messenger.Default.Send( TeamPanelMessage.TeamPanelOnTeamSelectionChangedEvent() );
        }
      } ) );
      m_contactsListBox.SelectedIndex = -1;

      // OneColumnWidth gives the width limit. When the panel is narrower than that, each tab gets
      // the fixed one-column width; otherwise NaN restores automatic width. Only containers that
      // have already been generated are resized, because OfType drops the nulls.
      var itemCount = this.OneColumnWidth();
      foreach( var item in m_teamsListBox.Items.Cast<object>().Select( item => m_teamsListBox.ItemContainerGenerator.ContainerFromItem( item ) ).OfType<ListBoxItem>() )
      {
        item.Width = this.ActualWidth < itemCount ? OneColumnTeamPanelItemWidth : Double.NaN;
      }
      ScrollContactsToTop();
    }

    private void ScrollContactsToTop()
    {
      try
      {
        // Sets the wrap panel's vertical offset to 0. When there is no list box or no panel yet,
        // the null checks turn this into a no-op.
        m_contactsListBox?.FindVisualChild<VirtualizingWrapPanel>()?.SetVerticalOffset( 0 );
      }
      catch( Exception )
      {
        //ignore exception -> some WPF internal special case
      }
    }

    private void ContactsUpdateLayout()
    {
      try
      {
        var wrapPanel = m_contactsListBox?.FindVisualChild<VirtualizingWrapPanel>();
        if( wrapPanel == null ) return;
        // UpdateTarget reads the ChildSize binding's source again and pushes the value into the
        // panel, so item sizes follow the current setting.
        wrapPanel.GetBindingExpression( VirtualizingWrapPanel.ChildSizeProperty )?.UpdateTarget();
      }
      catch( Exception )
      {
        //ignore exception -> some WPF internal special case
      }
    }

    /// <summary>
    /// Starts at most one background pass per panel instance. The flag is only set once there are
    /// contacts, so an empty team list lets a later call try again.
    /// </summary>
    private void PreConvertImages( ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> a_teams )
    {
      try
      {
        if( m_preConvertImagesStarted || a_teams == null || a_teams.Count == 0 ) return;

        // A contact that belongs to several teams is collected only once.
        HashSet<XPContact> contactSet = new HashSet<XPContact>();
        a_teams.SelectMany( a_t => a_t.Item2 ).ForEach( a_c => contactSet.Add( a_c.Contact ) );
        var contactList = contactSet.ToList();
        if( contactList.Count > 0 )
        {
          // Fire and forget: the task is not awaited here, and its errors are handled inside
          // PreConvertImagesAsync.
          Task.Run( () => PreConvertImagesAsync( contactList ) );
          m_preConvertImagesStarted = true;
        }
      }
      catch( Exception exp )
      {
        Log.Team.WARNING( exp );
      }
    }

    private static async Task PreConvertImagesAsync( List<XPContact> a_contactsList )
    {
      try
      {
        var localList = a_contactsList.ToList(); //create copy of list to avoid problems with concurrent Access
        try
        {
          XPContactToImageConverter converter = new XPContactToImageConverter();
          // Converts one contact at a time with a 50 ms pause between them, so 200 contacts take
          // at least 10 seconds. This keeps the load spread out rather than converting in one
          // burst.
          foreach( var contact in localList )
          {
            converter.Convert( contact );
            await Task.Delay( 50 ).ContinueWithThreadPool();
          }
        }
        catch( Exception exp )
        {
          Log.Team.WARNING( exp );
        }
      }
      catch( Exception exp )
      {
        XPLog.ContactList.TRACE( exp );
      }
    }

    /// <summary>
    /// Escape and Return are refused before any lookup. A key that yields no character comes back
    /// from GetCharacterFromKey as the default space, so it counts as not typable too.
    /// </summary>
    private static bool IsTypableKey(Key a_key)
    {
      switch (a_key)
      {
        // Protect against receiving Escape and Enter.
        case Key.Escape:
        case Key.Return:
          return false;
      }

      char c = GetCharacterFromKey(a_key);

      // Whitespace doesn't count.
      switch (c)
            {
                case ' ':
                case '\t':
                case '\r':
                    return false;
            }

            // Everything else does.
            return true;
    }

    /// <summary>
    /// Translates the key through the current keyboard state and layout with ToUnicode into a
    /// buffer of capacity 2.
    /// </summary>
    private static char GetCharacterFromKey(Key a_key)
    {
      int virtualKey = KeyInterop.VirtualKeyFromKey( a_key );
      uint scanCode = NativeMethods.MapVirtualKey( ( uint )virtualKey, 0 );
      StringBuilder buffer = new StringBuilder( 2 );
      byte[] keyboardState = new byte[256];
      char result = ' ';
      NativeMethods.GetKeyboardState( keyboardState );
      int characters = NativeMethods.ToUnicode( ( uint )virtualKey, scanCode, keyboardState, buffer, buffer.Capacity, 0 );
      // With one or more characters the first one is used. A result of 0 (no character) or -1
      // (dead key) keeps the space default.
      switch( characters )
      {
          case 1:
              result = buffer[0];
              break;
          case -1:
              break;
          case 0:
              break;
          default:
              result = buffer[0];
              break;
      }
      return result;
    }

    /// <summary>
    /// Remembers the selected team by its group Id; with no selection, the previous value is kept.
    /// </summary>
    private void SaveLastSelectedTab()
    {
      var selectedTeamItem = SelectedTeamItem;
      if( selectedTeamItem != null ) LastSelectedTab = selectedTeamItem.Item1.Id;
    }

    /// <summary>
    /// By default each call steps the index down by one but never below 0: 3 becomes 2, and 0 stays
    /// 0. TeamSelectionChanged passes false to read the index without moving it.
    /// </summary>
    private int GetLastSelectedIndex( bool a_decreaseIndex = true )
    {
      if( m_lastSelectedIndex > 0 && a_decreaseIndex ) m_lastSelectedIndex--;
      Log.Team.TRACE( "GetLastSelectedIndex: {0}", new object[] { m_lastSelectedIndex } );
      return m_lastSelectedIndex;
    }
    /// <summary>
    /// Negative input is clamped, so -1 is stored as 0.
    /// </summary>
    private void SetLastSelectedIndex( int a_val )
    {
      // Preset, if there are no tabs
      m_lastSelectedIndex = a_val >= 0 ? a_val : 0;
      Log.Team.TRACE( "SetLastSelectedIndex: {0}", new object[] { m_lastSelectedIndex } );
    }
    #endregion private methods



  }// TeamPanel
}// CALBEREL.XPhone.Controls
