/*
 * Backs a contact search control: text in Filter starts a debounced full-text search over the
 * adapter group in SelectedAdapter, and a blank filter cancels it and reloads the roster. Results
 * flow from an XPContactSearch into Contacts, wrapped in a collection view that can hide
 * call-center queues. When calls are allowed, a filter that parses as a phone number becomes an
 * ad-hoc selected contact. Adapter lists follow the shared contacts component through a property
 * observer, and SetContact sends the chosen contact and number over the messenger. Errors go out
 * with the ShowError token; an empty string clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public class CtrlContactFinderViewModel : ViewModel
    {
        #region fields
        
        /// <summary>
        /// Captures the constructing thread's synchronization context, so adapter-change handlers
        /// run there; disposed in Cleanup.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current);
        
        private ATReadOnlyObservableCollectionVM<XPContact> m_contacts;
        private string m_filter;
        private ICommand m_clearFilterCommand;
        private ICommand m_setContactCommand;
        private XPContact m_selectedContact;
        private XPCallNumber m_selectedNumber;
        /// <summary>
        /// Created once in the constructor; Contacts wraps its result list, so the search is only
        /// cancelled and rerun, never replaced.
        /// </summary>
        private readonly XPContactSearch m_search;

        /// <summary>
        /// Each entry pairs a group's leading adapter with the adapters searched when that group is
        /// selected; Item2 goes to SearchFulltextAsync.
        /// </summary>
        private IReadOnlyList<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> m_adapters;
        private Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>> m_selectedAdapter;
        /// <summary>
        /// Text of the latest search request; StartSearchAsync uses it to drop duplicate and
        /// superseded requests.
        /// </summary>
        private string m_activeSearchString;
        private bool m_allowCalls;
        private bool m_hideCallNumbers;
        private bool m_isSearchInProgress;
        private bool m_hideHotlines;
        private bool m_hideEmptyEmailAddresses;
        private bool m_isPhoneNumberValid;
        private PhoneNumberType m_phoneNumberType;
        private ICollectionView m_contactsView;


        #endregion

        #region ctor

        /// <summary>
        /// Only Fax changes behavior here: SetContact then defaults to the fax number instead of
        /// the CTI number.
        /// </summary>
        public enum PhoneNumberType
        {
            /// <summary>
            /// Fax, Voicemail and Callable people
            /// </summary>
            All,
            /// <summary>
            /// Only people who can be called
            /// </summary>
            Callable,
            Fax,
            Voicemail
        }

        public CtrlContactFinderViewModel()
        {
            if (IsInDesignMode) { return; }
            try
            {
                PhoneNumberTypeFilter = PhoneNumberType.Callable;

                var componentContacts = MasterViewModel.Instance.Contacts;

                // The search is created before the adapters are set, because selecting an adapter
                // schedules StopSearch and StartSearchAsync, which use it.
                m_search = componentContacts.CreateSearch(
                    new SearchRequest
                    {
                        RequestMode = VDCRequestMode.Optimized
                    }
                    , CALBEREL.XPhone.Model.XPContactExtensions.ContactFields
                    , ContactSortMode.Auto
                    , "View.ContactFinderViewModel");

                m_search.AutoAdapterMode = XPContactSearch.AdapterMode.RosterFastAndDelayedNamesearch;

                UpdateAdapters(MasterViewModel.Instance.Contacts);
                // Whenever the component's adapter list changes, the groups are rebuilt and the
                // first one selected again.
                m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.AdaptersProperty, (a_s, a_c) => UpdateAdapters(a_s));
                m_observer.AddSource(MasterViewModel.Instance.Contacts, ATPropertyObserver.SourceReference.Weak);

                // Built last, after the search exists, because it wraps the search's contact list.
                UpdateContactsCollection();
            }
            catch(Exception a_ex)
            {
                // A failure leaves the view model partly set up; the error is shown instead of
                // thrown.
                Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }

            Logger.TRACE(nameof(CtrlContactFinderViewModel) + " constructed");
        }
        #endregion

        #region properties

        public string Filter
        {
            get => m_filter;
            set
            {
                if (Equals(m_filter, value) || m_filter == null && string.IsNullOrEmpty(value)) //The second part to prevent a bug, where a call of ClearFilterCommand with a string.Empty raises the event for property change, although it was already string.Empty
                {
                    return;
                }

                m_filter = value;
                RaisePropertyChanged(() => Filter);

                // Computed before CreateDummyContact, which reads it; the setter refuses true
                // while AllowCalls is false.
                IsPhoneNumberValid = m_filter.IsValidPhoneNumber();

                try
                {
                    // The search is queued on the dispatcher and not awaited, so
                    // CreateDummyContact runs at once, before any results arrive.
                    DispatcherHelper.RunAsync(async () => await StartSearchAsync());
                    CreateDummyContact();
                }
                catch (Exception a_ex)
                {
                    Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
                }
            }
        }

        public bool AllowCalls
        {
            get => m_allowCalls;
            set
            {
                if (m_allowCalls == value)
                {
                    return;
                }

                m_allowCalls = value;
                RaisePropertyChanged(() => AllowCalls);
            }
        }

        public bool HideCallNumbers
        {
            get => m_hideCallNumbers;
            set
            {
                if (m_hideCallNumbers == value)
                {
                    return;
                }

                m_hideCallNumbers = value;
                RaisePropertyChanged(() => HideCallNumbers);
            }
        }

        public bool HideHotlines
        {
            get => m_hideHotlines;
            set
            {
                if (m_hideHotlines == value)
                {
                    return;
                }

                m_hideHotlines = value;
                // The view is rebuilt before the notification, so listeners see the updated
                // filter.
                UpdateContactsView();
                RaisePropertyChanged(() => HideHotlines);
            }
        }

        public bool HideEmptyEmailAddresses
        {
            get => m_hideEmptyEmailAddresses;
            set
            {
                if (m_hideEmptyEmailAddresses == value)
                {
                    return;
                }

                m_hideEmptyEmailAddresses = value;
                // The view filter reads only HideHotlines; the email rule is applied per contact
                // by IsContactSelectable.
                UpdateContactsView();
                RaisePropertyChanged(() => HideEmptyEmailAddresses);
            }
        }

        public bool IsPhoneNumberValid
        {
            get => m_isPhoneNumberValid;
            set
            {
                // Stays false while calls are disallowed, which makes CreateDummyContact return
                // early; false is always accepted.
                if (m_isPhoneNumberValid == value || !AllowCalls && value)
                {
                    return;
                }

                m_isPhoneNumberValid = value;
                RaisePropertyChanged(() => IsPhoneNumberValid);
            }
        }

        public ATReadOnlyObservableCollectionVM<XPContact> Contacts
        {
            get => m_contacts;
            private set
            {
                if (ReferenceEquals(m_contacts, value))
                {
                    return;
                }

                m_contacts = value;
                RaisePropertyChanged(() => Contacts);
                // Every new collection gets its default view; null clears ContactsView.
                UpdateContactsView();
            }
        }

        public ICollectionView ContactsView
        {
            get => m_contactsView;
            private set
            {
                if (ReferenceEquals(m_contactsView, value))
                {
                    return;
                }

                m_contactsView = value;
                RaisePropertyChanged(() => ContactsView);
            }
        }

        public XPContact SelectedContact
        {
            get => m_selectedContact;
            set
            {
                if (Equals(m_selectedContact, value))
                {
                    return;
                }

                m_selectedContact = value;
                RaisePropertyChanged(() => SelectedContact);
            }
        }

        public XPCallNumber SelectedNumber
        {
            get => m_selectedNumber;
            set
            {
                if (Equals(m_selectedNumber, value))
                {
                    return;
                }

                m_selectedNumber = value;
                RaisePropertyChanged(() => SelectedNumber);
            }
        }

        public IReadOnlyList<Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>> Adapters
        {
            get => m_adapters;
            private set
            {
                if (Equals(m_adapters, value))
                {
                    return;
                }

                m_adapters = value;
                RaisePropertyChanged(() => Adapters);
            }
        }

        public Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>> SelectedAdapter
        {
            get => m_selectedAdapter;
            set
            {
                if (Equals(m_selectedAdapter, value))
                {
                    return;
                }

                m_selectedAdapter = value;
                RaisePropertyChanged(() => SelectedAdapter);

                // Cancels the running search but keeps the filter, then reruns it; since
                // StopSearch resets the active string, a filter such as "smith" is searched again
                // against the new group instead of being skipped as a duplicate.
                DispatcherHelper.RunAsync(
                    async () =>
                    {
                        try
                        {
                            await StopSearch(a_newAdapterSearch: true);
                            await StartSearchAsync();
                        }
                        catch (Exception a_ex)
                        {
                            Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
                        }
                    }
                );
            }
        }

        public bool IsSearchInProgress
        {
            get => m_isSearchInProgress;
            internal set
            {
                if (m_isSearchInProgress == value)
                {
                    return;
                }

                m_isSearchInProgress = value;
                RaisePropertyChanged(() => IsSearchInProgress);
            }
        }

        public PhoneNumberType PhoneNumberTypeFilter
        {
            get => m_phoneNumberType;
            set
            {
                if (m_phoneNumberType == value)
                {
                    return;
                }

                m_phoneNumberType = value;
                RaisePropertyChanged(() => PhoneNumberTypeFilter);
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Enabled only for a non-blank Filter; runs StopSearch without awaiting, which clears the
        /// filter and reloads the roster.
        /// </summary>
        public ICommand ClearFilterCommand => m_clearFilterCommand ?? (m_clearFilterCommand = new RelayCommand(() => ATCSServices.Forget(StopSearch()), () => !string.IsNullOrWhiteSpace(Filter)));

        public ICommand SetContactCommand => m_setContactCommand ?? (m_setContactCommand = new RelayCommand<Window>(SetContact));
        #endregion

        #region private methods
        private void UpdateAdapters(XPComponentContacts a_componentContacts)
        {
            if (a_componentContacts == null)
            {
                Adapters = null;
                SelectedAdapter = null;
                return;
            }

            Adapters = a_componentContacts.GroupAdapters(a_componentContacts.Adapters);
            // Takes the first group, or null if there is none; the SelectedAdapter setter then
            // restarts the search.
            SelectedAdapter = Adapters.FirstOrDefault();
        }

        private void UpdateContactsCollection()
        {
            if (m_search == null)
            {
                return;
            }

            // Wraps the search's live list with the current synchronization context; the Contacts
            // setter also rebuilds the view.
            Contacts = new ATReadOnlyObservableCollectionVM<XPContact>(m_search.Contacts, SynchronizationContext.Current);
        }

        private void UpdateContactsView()
        {
            if (m_contacts == null)
            {
                ContactsView = null;
                return;
            }

            var cv = CollectionViewSource.GetDefaultView(m_contacts);
            if (cv != null)
            {
                // DeferRefresh makes the view refresh once when the block ends instead of on each
                // change.
                using (cv.DeferRefresh())
                {
                    if (HideHotlines)
                    {
                        // Hides call-center queues; items that are not XPContact are hidden as
                        // well.
                        cv.Filter = x => x is XPContact xpContact && !xpContact.IsCallCenterQueue();
                    }
                    else
                    {
                        cv.Filter = null;
                    }
                }
            }

            ContactsView = cv;
        }
        
        /// <summary>
        /// A null contact is never selectable; with HideEmptyEmailAddresses set, a contact needs at
        /// least one non-blank address.
        /// </summary>
        public bool IsContactSelectable(XPContact contact)
        {
            if (contact == null)
            {
                return false;
            }

            if (HideEmptyEmailAddresses && !HasValidEmailAddress(contact))
            {
                return false;
            }

            return true; //Everything is alright, contact is selectable
        }

        public static bool HasValidEmailAddress(XPContact contact)
        {
            if (contact?.BaseContact == null)
            {
                return false;
            }

            // Checks the three address slots in order and stops at the first non-blank one;
            // missing or whitespace-only values count as empty.
            if (!string.IsNullOrWhiteSpace(contact.BaseContact.EMail1?.GetValueOrDefault().Value))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(contact.BaseContact.EMail2?.GetValueOrDefault().Value))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(contact.BaseContact.EMail3?.GetValueOrDefault().Value))
            {
                return true;
            }

            return false;
        }

        private void CreateDummyContact()
        {
            if (!AllowCalls || !IsPhoneNumberValid)
            {
                return;
            }

            // Example: a filter "123" is first tried as a Tel_Internal URI; only if that fails is
            // it tried as Tel, and if both fail the selection stays unchanged.
            var isPhoneNumberValid = true;

            var uri = new ATUri(Filter, ATUri.UriKind.Tel_Internal);
            if (!ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel_Internal))
            {
                isPhoneNumberValid = false;
            }

            if (!isPhoneNumberValid)
            {
                uri = new ATUri(Filter, ATUri.UriKind.Tel);
                if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel))
                {
                    isPhoneNumberValid = true;
                }
                else
                {
                    isPhoneNumberValid = false;
                }
            }

            if (!isPhoneNumberValid)
            {
                return;
            }

            // Built from whichever URI passed, with an unknown adapter; its default CTI number is
            // preselected.
            SelectedContact = MasterViewModel.Instance.Contacts.CreateContactFromUri(uri, null, VDCAdapter.Unknown);
            SelectedNumber = SelectedContact?.DefaultCTINumber;
        }

        private void SetContact(Window a_window)
        {
            try
            {
                // Fills in a number only when a contact is chosen, none was picked and numbers are
                // shown; Fax mode takes the fax number, every other mode the CTI number.
                if (m_selectedContact != null && SelectedNumber == null && !HideCallNumbers)
                {
                    SelectedNumber = PhoneNumberTypeFilter == PhoneNumberType.Fax
                        ? m_selectedContact.DefaultFaxNumber
                        : m_selectedContact.DefaultCTINumber;
                }

                // Sent even when SelectedContact is null; the window from the command parameter
                // travels with it.
                var msg = new ContactSelectedMessage(a_window, SelectedContact, SelectedNumber);
                Messenger.Default.Send(msg);
            }
            catch (Exception a_ex)
            {
                Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
        }

        private static void HandleSearchResponse(VDCSearchResponse a_response)
        {
            // On failure, all adapter and provider messages are joined one per line; nothing is
            // sent when there are none.
            if (a_response.State != VDCSearchState.Success)
            {
                var sb = new StringBuilder();
                if (a_response.AdapterMessages != null)
                {
                    foreach (var message in from a_messages in a_response.AdapterMessages.Values from message in a_messages select message)
                    {
                        sb.AppendLine(message);
                    }
                }

                if (a_response.ProviderMessages != null)
                {
                    foreach (var message in from a_messages in a_response.ProviderMessages.Values from message in a_messages select message)
                    {
                        sb.AppendLine(message);
                    }
                }

                if (sb.Length > 0)
                {
                    Messenger.Default.Send(sb.ToString(), MessengerToken.ShowError);
                }
            }
            else
            {
                // Success notifies listeners on the ContactFinder token with true.
                Messenger.Default.Send(true, MessengerToken.ContactFinder);
            }
        }
        #endregion

        #region private Methods
        
        private async Task StartSearchAsync()
        {
            // Clears any shown error before a new request.
            Messenger.Default.Send(string.Empty, MessengerToken.ShowError);

            var searchString = Filter;
            try
            {
                if (string.IsNullOrWhiteSpace(searchString))
                {
                    await StopSearch();
                    return;
                }

                // Skips a request identical to the one already active.
                if (string.Equals(m_activeSearchString, searchString))
                {
                    return;
                }

                m_activeSearchString = searchString;

                // Debounce: typing "ab" then "abc" within 400 ms makes the "ab" call wake to find
                // "abc" active and return, so only the last string is searched.
                await Task.Delay(TimeSpan.FromMilliseconds(400));

                if (!string.Equals(m_activeSearchString, searchString))
                {
                    return;
                }

                IsSearchInProgress = true;

                // Item2 of the selected group limits the adapters; null when no group is selected.
                var response = await m_search.SearchFulltextAsync(
                    searchString,
                    SelectedAdapter?.Item2
                );

                HandleSearchResponse(response);
            }
            catch (Exception a_ex)
            {
                Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
            finally
            {
                // Cleared on every exit path, including the early returns.
                IsSearchInProgress = false;
            }
        }

        private async Task StopSearch(bool a_newAdapterSearch = false)
        {
            Messenger.Default.Send(string.Empty, MessengerToken.ShowError);
            try
            {
                m_search.Cancel();
                // Resetting the active string lets the next StartSearchAsync rerun even an
                // unchanged filter.
                m_activeSearchString = null;

                // Notifies bindings on Contacts, whose instance stays the same.
                RaisePropertyChanged(() => Contacts);

                // An adapter change keeps the filter and skips the roster load, since
                // StartSearchAsync follows right after.
                if (!a_newAdapterSearch)
                {
                    // Goes through the Filter setter, so bindings see the cleared text.
                    Filter = string.Empty;

                    var response = await m_search.LoadRosterAsync();

                    HandleSearchResponse(response);
                }
            }
            catch (Exception a_ex)
            {
                Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
            finally
            {
                IsSearchInProgress = false;
            }
        }

        public override void Cleanup()
        {
            // Setting Contacts to null also clears ContactsView through UpdateContactsView.
            Contacts = null;
            Filter = null;
            SelectedContact = null;

            // The observer is disposed first, so no adapter change can restart the search after it
            // is disposed.
            m_observer.SafeDispose();
            m_search.SafeDispose();

            base.Cleanup();

            Logger.TRACE(nameof(CtrlContactFinderViewModel) + " cleaned up");
        }
        #endregion
    }
}
