/*
 * Backs a dialog where the user reorders contact groups or team groups and toggles their
 * visibility. SetCommand first fixes IsTeam and Title from the command's "is_team_context" flag,
 * then assigns Command, whose setter calls GetGroups. That order matters because GetGroups reads
 * IsTeam to choose which configuration to load. GetGroups builds the item collection and hands
 * that same collection back through the command's data. MoveUp and MoveDown change its order in
 * place, an observer notices IsVisible changes, and both set a dirty flag that enables the Save
 * command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed class GroupsManagerViewModel : ViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The observer holds its sources strongly and takes the SynchronizationContext current at
        /// construction. The Groups setter fills it with the items that are being displayed.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, System.Threading.SynchronizationContext.Current);
        #region fields

        private XPCommand m_command;

        private bool m_isTeam;

        private XPContactGroupManagementItem m_group;

        private string m_errorMessage;

        private ATObservableCollection<XPContactGroupManagementItem> m_groups;

        private ICommand m_moveUpCommand;

        private ICommand m_moveDownCommand;

        private ICommand m_saveCommand;

        private bool m_isDirty;

        private string m_title;
        #endregion fields

        /// <summary>
        /// initializes a new instance. 
        /// </summary>
        public GroupsManagerViewModel()
        {
            // Toggling IsVisible on any observed item marks the dialog dirty, which enables Save.
            m_observer.RegisterHandler<XPContactGroupManagementItem>(XPContactGroupManagementItem.IsVisibleProperty, (a_item, a_args) =>
            {
                m_isDirty = true;
            });
            Logger.TRACE("GroupsManagerViewModel constructed");
        }

        /// <summary>
        /// Gets or sets the command parameters
        /// </summary>
        public XPCommand Command
        {
            get { return m_command; }
            set
            {
                if (m_command == value) return;
                m_command = value;
                RaisePropertyChanged(() => Command);

                // A null command only clears the property; nothing is loaded.
                if (m_command != null)
                {
                    try
                    {
                        GetGroups(m_command);
                    }
                    catch (System.Exception e)
                    {
                        ErrorMessage = e.GetDetailedMessage(Logger);
                    }
                }
            }
        }

        /// <summary>
        /// gets a flag to indicate if we are in team context
        /// </summary>
        public bool IsTeam
        {
            get { return m_isTeam; }
            private set
            {
                if (m_isTeam == value) return;
                m_isTeam = value;
                RaisePropertyChanged(() => IsTeam);
            }
        }

        /// <summary>
        /// gets the title of the dialog window
        /// </summary>
        public string Title
        {
            get { return m_title; }
            private set
            {
                if (m_title == value) return;
                m_title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Gets or sets the selected group
        /// </summary>
        public XPContactGroupManagementItem Group
        {
            get { return m_group; }
            set
            {
                if (m_group == value) return;
                m_group = value;
                RaisePropertyChanged(() => Group);
            }
        }

        /// <summary>
        /// gets the list of groups
        /// </summary>
        public ATObservableCollection<XPContactGroupManagementItem> Groups
        {
            get { return m_groups; }
            private set
            {
                if (m_groups == value) return;
                m_groups = value;
                RaisePropertyChanged(() => Groups);

                // The observed sources are replaced so they match the new collection. MoveUp and
                // MoveDown remove and reinsert the same objects, so the observed set stays correct
                // during reordering.
                m_observer.ClearSource();
                foreach (var item in m_groups)
                {
                    m_observer.AddSource(item);
                }
            }
        }

        /// <summary>
        /// gets the current error message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            private set
            {
                if (m_errorMessage == value) return;
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// MoveUp group command
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                if (m_moveUpCommand == null)
                {
                    m_moveUpCommand = new RelayCommand(MoveUp, CanMoveUp);
                }
                return m_moveUpCommand;
            }
        }

        /// <summary>
        /// MoveDown group command
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                if (m_moveDownCommand == null)
                {
                    m_moveDownCommand = new RelayCommand(MoveDown, CanMoveDown);
                }
                return m_moveDownCommand;
            }
        }

        /// <summary>
        /// Save command
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (m_saveCommand == null)
                {
                    m_saveCommand = new RelayCommand<Window>(a_w =>
                    {
                        if (a_w == null) return;

                        a_w.DialogResult = true;
                        a_w.Close();
                    }, a_w => m_isDirty);
                }
                return m_saveCommand;
            }
        }

        private void GetGroups(XPCommand a_command)
        {
            try
            {
                List<Guid> groupGuids;
                Dictionary<Guid, bool> visibleState;
                //get group data for current context
                if (IsTeam)
                {
                    // groupGuids gives the stored order, and visibleState maps each guid to its
                    // visibility flag.
                    MasterViewModel.Instance.Contacts.ContactList.GetTeamGroupConfiguration(out groupGuids, out visibleState);
                }
                else
                {
                    MasterViewModel.Instance.Contacts.ContactList.GetGroupConfiguration(out groupGuids, out visibleState);
                }

                //build list of group management items
                var list = groupGuids.Where(a_groupGuid => MasterViewModel.Instance.Contacts.ContactList.GetGroupFromCache(a_groupGuid) != null)
                    .Select(a_groupGuid => new XPContactGroupManagementItem(MasterViewModel.Instance.Contacts.ContactList.GetGroupFromCache(a_groupGuid), visibleState[a_groupGuid])).ToList();

                //build a collection of those group ids that are currently referenced by smartgroup view cgroups
                var clientGroupsWithViewReference = new HashSet<Guid>(list.Where(a_item => a_item.Group.ViewReference != Guid.Empty).Select(a_item => a_item.Group.ViewReference));

                //filter out server groups that are referenced by a smartgroup view,
                //so smartgroup views are shown, but not the referenced groups
                var groupCollection = new ATObservableCollection<XPContactGroupManagementItem>(list.Where(a_item => !a_item.IsServerGroup || (a_item.Group.ViewReference != Guid.Empty || !clientGroupsWithViewReference.Contains(a_item.Group.Id))));

                CLSGroup selectedGroup = null;
                a_command.GetCommandData("group", out selectedGroup);

                Groups = groupCollection;
                // The selection is found by Equals against the group passed in the command. If
                // nothing matches, Group becomes null and no row is selected.
                Group = Groups.FirstOrDefault(a_g => a_g.Group.Equals(selectedGroup));

                ////save command parameters
                a_command.SetCommandData("is_team_context", IsTeam);
                // The collection written back is the very instance shown in the dialog, so whoever
                // reads the command afterwards sees the final order and visibility.
                a_command.SetCommandData("group_managementList", groupCollection);
                a_command.SetCommandData("group", selectedGroup);
            }
            catch (System.Exception e)
            {
                XPLog.Contacts.WARNING(e);
            }
        }

        private void MoveUp()
        {
            try
            {
                //save reference to selected item 
                var current = Group;

                // Items are compared by reference against the current selection.
                for (var i = 0; i < Groups.Count; i++)
                {
                    var currentsearch = Groups[i];

                    //search element in list and move it up one position
                    if (currentsearch == Group)
                    {
                        Groups.RemoveAt(i);
                        // Example: with [A,B,C] and B selected (i=1), RemoveAt gives [A,C] and
                        // Insert(0) gives [B,A,C]. The code depends on CanMoveUp to keep i above
                        // 0; at i=0, Insert(-1) would throw, and that exception becomes
                        // ErrorMessage.
                        Groups.Insert(i - 1, current);
                        // The selection is set again from the saved reference because removing the
                        // selected item from a bound collection can clear it.
                        Group = current;
                        m_isDirty = true;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorMessage = e.GetDetailedMessage(Logger);
            }
        }

        private bool CanMoveUp()
        {
            // This returns false only when the selected item is at index 0. With no selection, or
            // an empty list, it returns true, and MoveUp then finds no match and does nothing.
            return Groups != null && !Groups.Where((a_t, a_i) => a_t == Group && a_i == 0).Any();
        }

        private void MoveDown()
        {
            try
            {
                //save reference to selected item 
                var current = Group;

                for (var i = 0; i < Groups.Count; i++)
                {
                    var currentsearch = Groups[i];

                    //search element in list and move it one position down
                    if (currentsearch == Group)
                    {
                        Groups.RemoveAt(i);
                        // Example: with [A,B,C] and B selected (i=1), RemoveAt gives [A,C] and
                        // Insert(2) gives [A,C,B]. For the last item, Insert would get an index
                        // past the end, which CanMoveDown is meant to prevent.
                        Groups.Insert(i + 1, current);
                        Group = current;
                        m_isDirty = true;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorMessage = e.GetDetailedMessage(Logger);
            }
        }

        private bool CanMoveDown()
        {
            // This returns false only when the selected item is the last one. Count - 1 is
            // computed again for each element.
            return Groups != null && !Groups.Where((a_t, a_i) => a_t == Group && a_i == Groups.Count - 1).Any();
        }

        public void SetCommand(object a_tag)
        {
            var command = a_tag as XPCommand;
            if (command != null)
            {
                // Reads the flag, falling back to false when the command does not carry it.
                if (command.GetCommandData("is_team_context", false))
                {
                    IsTeam = true;
                    Title = Resource.GroupsManager_TitleTeamPanel;
                }
                else
                {
                    IsTeam = false;
                    Title = Resource.GroupsManager_TitleContacts;
                }
            }
            // IsTeam and Title are already set at this point, because the Command setter loads the
            // groups right away. A non-null tag that is not an XPCommand makes this cast throw.
            Command = (XPCommand)a_tag;
        }

        #region IDataError

        public string Error
        {
            get { return null; }
        }

        public string this[string a_columnName]
        {
            get
            {
                switch (a_columnName)
                {
                    case "ErrorMessage":
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }
        #endregion

        public override void Cleanup()
        {
            // Disposing the observer stops the IsVisible handler before the base class cleans up.
            m_observer.SmartDispose();
            base.Cleanup();
            Logger.TRACE("GroupsManagerViewModel cleaned up");
        }
        public override string ToString()
        {
            // Gives a short description for logs, tolerating a null Command.
            return $"GroupsManagerViewModel: IsTeam={IsTeam}, Command {Command?.CommandText}";
        }
    }
}
