/*
 * Hosts a WCF named-pipe service that lets other processes drive the running client. WCF creates
 * one XPhoneApiImpl per session and captures that session's duplex callback channel; a static list
 * of sessions lets Stop and configuration-change notifications reach every connected caller. Start
 * must run first to supply the model accessor and open the host. Every request then goes through
 * GetModel, which throws until a client exists and rebinds the static configuration observer
 * whenever the client's Key changes. Searches run as one-off high-priority searches, while contact
 * observers keep a per-session contact set and push field changes to the caller; UI requests are
 * posted to the WPF dispatcher or sent as controller and messenger messages.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Internal;
using CALBEREL.Atlas.VDir.Contacts.UserService;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.Commander
{
    /// <summary>
    /// XPhone API implementation.
    /// </summary>
    ///
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.PerSession, UseSynchronizationContext = false)]
    public class XPhoneApiImpl : ICommanderApi, IDisposable
    {
        #region Definitions

        /// <summary>
        /// Per-session contact set backed by the base contact set of its own XPContactSearch.
        /// Contacts enter through AddContact; InitContact then registers this object as a monitor
        /// and forwards the contact's field changes to the session callback under Id. IsAlive is
        /// always true and SmartDispose does nothing, so its lifetime ends only through Clear and
        /// ReleaseContactObserver. Lookups are scoped either by Adapters or by Category;
        /// SearchForContactObserverAsync uses Category whenever it is set.
        /// </summary>
        private class ContactObserver : IVDCContactMonitorSwitch, IATSmartDisposable
        {
            /// <summary>
            /// Built anew for each observer; it is the key in m_contactObservers and the identifier
            /// sent with ContactsChanged.
            /// </summary>
            public readonly CommanderContactObserverId Id = new CommanderContactObserverId();

            public ContactObserver(XPContactSearch a_search, List<ATGuid> a_adapters, VDCCategory? a_category, ICommanderApiCallback a_callback)
            {
                Search = a_search;
                Adapters = a_adapters;
                Category = a_category;

                m_callback = a_callback;
            }

            public XPContactSearch Search { get; private set; }

            public List<ATGuid> Adapters { get; private set; }

            public VDCCategory? Category { get; private set; }

            /// <summary>
            /// Deduplicates by distinguished name, ignoring case, through FindContact. When a
            /// matching contact is already held, that instance is returned and the argument is not
            /// added. SearchForContactObserverAsync compares references on the result to decide
            /// whether to set ExistsInObserver.
            /// </summary>
            public VDCContact AddContact(VDCContact a_contact)
            {
                var tmpOurContact = FindContact(a_contact.DistinguishedName.GetValueOrDefault(""));
                if (tmpOurContact != null)
                    return tmpOurContact;

                Search.BaseContactSet.AddContact(a_contact);
                return a_contact;
            }

            /// <summary>
            /// Searches the XPContact wrappers in Search.Contacts rather than the base set. Mailto
            /// and tel URIs match through UriEquals, and vdir URIs match their value against the
            /// wrapped contact's distinguished name, ignoring case. Invalid or empty URIs and all
            /// other kinds give null.
            /// </summary>
            public XPContact FindXPContact(ATUri a_uri)
            {
                if (!ATUri.IsUriValidAndNotEmpty(a_uri))
                    return null;

                switch (a_uri.Kind)
                {
                    case ATUri.UriKind.Mailto:
                    case ATUri.UriKind.Tel:
                        return Search.Contacts.FirstOrDefault(c => c.UriEquals(a_uri));
                    case ATUri.UriKind.VDir:
                        return Search.Contacts.FirstOrDefault(c => string.Equals(a_uri.Value, c.BaseContact.DistinguishedName.GetValueOrDefault(""), StringComparison.InvariantCultureIgnoreCase));
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Linear scan of the base set that returns the first case-insensitive match on
            /// distinguished name, or null.
            /// </summary>
            public VDCContact FindContact(string a_distinguishedName)
            {
                return Search.BaseContactSet.Contacts.FirstOrDefault(c => string.Equals(a_distinguishedName, c.DistinguishedName.GetValueOrDefault(""), StringComparison.InvariantCultureIgnoreCase));
            }

            /// <summary>
            /// Returns the first hit over the observers in enumeration order, or null when the URI
            /// is invalid, the sequence is null or nothing matches. SearchContacts uses it as the
            /// fallback after a directory search finds nothing.
            /// </summary>
            public static XPContact FindXPContact(ATUri a_uri, IEnumerable<ContactObserver> a_observers)
            {
                if (!ATUri.IsUriValidAndNotEmpty(a_uri))
                    return null;

                if (a_observers == null)
                    return null;

                foreach (var tmpCO in a_observers)
                {
                    var tmpContact = tmpCO.FindXPContact(a_uri);
                    if (tmpContact != null)
                        return tmpContact;
                }

                return null;
            }

            /// <summary>
            /// Only works on a contact already added via SearchForContactObserverAsync and returns
            /// false otherwise. It attaches the change handler and registers this observer on the
            /// contact's monitor switch; RemoveContact and Clear undo both steps.
            /// </summary>
            public bool InitContact(string a_distinguishedName)
            {
                var tmpContact = FindContact(a_distinguishedName);
                if (tmpContact == null)
                    return false;

                tmpContact.FieldsChanged += contact_FieldsChanged;

                VDCContactMonitorSwitchExtension.GetOrAdd(tmpContact).AddMonitor(this);

                return true;
            }

            /// <summary>
            /// Builds a new VDCContact that holds only the changed fields from e.Data, with the
            /// sender's adapter, so the caller receives a delta rather than the full contact. Every
            /// exception, including a failing callback channel, is caught here and never reaches
            /// the code raising FieldsChanged.
            /// </summary>
            private void contact_FieldsChanged(object sender, ATEventArg<IReadOnlyDictionary<string, VDCField>> e)
            {
                try
                {
                    var tmpContactCopy = sender as VDCContact;
                    var tmpContact = new VDCContact(tmpContactCopy.AdapterRef, e.Data.Values);
                    // Copies the distinguished name onto the delta so the receiver can match it to
                    // the contact it already holds.
                    tmpContact.AssignData(tmpContactCopy.DistinguishedName, false);

                    m_callback.ContactsChanged(Id, new List<VDCContact> { tmpContact });
                }
                catch
                {
                }
            }

            /// <summary>
            /// Reverses InitContact, unregistering the monitor and detaching the handler, then
            /// removes the contact from the base set. It returns false when no contact has that
            /// name, otherwise the result of the removal.
            /// </summary>
            public bool RemoveContact(string a_distinguishedName)
            {
                var tmpContact = FindContact(a_distinguishedName);
                if (tmpContact == null)
                    return false;

                VDCContactMonitorSwitchExtension.GetOrAdd(tmpContact).RemoveMonitor(this);

                tmpContact.FieldsChanged -= contact_FieldsChanged;

                return Search.BaseContactSet.RemoveContact(tmpContact);
            }

            /// <summary>
            /// Unregisters the monitor and detaches the handler for every held contact, then
            /// empties the set. ReleaseContactObserver calls it before disposing the search.
            /// </summary>
            public void Clear()
            {
                foreach (var tmpContact in Search.BaseContactSet.Contacts.ToList())
                {
                    VDCContactMonitorSwitchExtension.GetOrAdd(tmpContact).RemoveMonitor(this);
                    tmpContact.FieldsChanged -= contact_FieldsChanged;
                }

                Search.BaseContactSet.Clear();
            }

            public bool IsAlive => true;
            public void SmartDispose() { }

            private readonly ICommanderApiCallback m_callback;
        }

        #endregion

        #region Implementation

        #region Public members

        /// <summary>
        /// Initializes a new instance of the <see cref="XPhoneApiImpl" /> class.
        /// </summary>
        public XPhoneApiImpl()
        {
            // With PerSession instancing WCF constructs this object inside the first call of a
            // session, so OperationContext.Current is set and the duplex callback is captured once
            // for the whole session.
            OperationContext tmpCBContext = OperationContext.Current;
            m_callback = tmpCBContext.GetCallbackChannel<ICommanderApiCallback>();

            // Registration lets Stop and RaisePropertiesChanged reach this session; Dispose
            // removes it again.
            m_clients.Add(this);
        }


        /// <summary>
        /// Starts the named pipe listener for API calls and immediately returns.
        /// </summary>
        public static void Start(Func<XPhoneClient> a_model)
        {
            if (a_model == null)
                throw new ArgumentNullException(nameof(a_model));

            // Stored rather than evaluated, because GetModel calls it on every request and so
            // picks up a client that is created or replaced later.
            m_model = a_model;

            m_host = new ServiceHost(typeof(XPhoneApiImpl));
            // If a metadata behavior is present, for example from configuration, HTTP metadata
            // publishing is switched off; without one nothing changes.
            var tmpMetadataBehavior = (ServiceMetadataBehavior)m_host.Description.Behaviors.FirstOrDefault(x => x is ServiceMetadataBehavior);
            if (tmpMetadataBehavior != null)
                tmpMetadataBehavior.HttpGetEnabled = false;

            var tmpBinding = new System.ServiceModel.NetNamedPipeBinding();
            // The message size limit and all reader quotas are raised to Int32.MaxValue, so large
            // search responses and contact lists are not rejected by the binding's default limits.
            tmpBinding.MaxReceivedMessageSize = 2147483647;
            tmpBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            tmpBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            tmpBinding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            tmpBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            // Exposes ICommanderApi as the only endpoint, at the address constant defined next to
            // the contract.
            m_host.AddServiceEndpoint(typeof(ICommanderApi), tmpBinding, CALBEREL.XPhone.Commander.Api.CommanderApiChannel.WCFNamedPipeAddress);

            // Open returns once the listener runs. Because UseSynchronizationContext is false,
            // calls arrive on WCF threads, which is why UI work below goes through
            // Application.Current.Dispatcher.
            m_host.Open();
        }


        /// <summary>
        /// Notifies all connected clients about the shutdown and stops the listener for API calls.
        /// </summary>
        public static void Stop()
        {
            // Iterates the sessions returned by Swap and asks each one to shut down. A failing
            // callback is ignored so the remaining sessions are still notified.
            foreach (var tmpSA in m_clients.Swap(null))
            {
                try
                {
                    if (tmpSA.m_callback != null)
                        tmpSA.m_callback.Shutdown();
                }
                catch { }
            }

            // The host is closed only after the callbacks were sent; calling Stop without Start
            // skips this block.
            if (m_host != null)
            {
                m_host.Close();
                m_host = null;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// A null list means no adapter restriction and is passed on as null. Otherwise the ids are
        /// mapped in the given order to the adapters known to the contacts component, and unknown
        /// ids are dropped, so an all-unknown list yields an empty list, not null.
        /// </summary>
        private List<IVDCAdapter> FindAdapters(List<ATGuid> a_adapters)
        {
            if (a_adapters == null)
                return null;

            var tmpAdapters = GetModel().GetComponentThrow<XPComponentContacts>().Adapters;
            return a_adapters.Select(g => tmpAdapters.FirstOrDefault(a => a.Id == g)).Where(a => a != null).ToList();
        }

        private List<IVDCAdapter> FindAdapters(VDCCategory a_category)
        {
            // Unknown, or a category containing every category bit, means no adapter restriction
            // (null). Otherwise an adapter qualifies if it shares any bit with the category.
            if ((a_category == VDCCategory.Unknown) || ((a_category & (VDCCategory.Private | VDCCategory.Public | VDCCategory.Common)) == (VDCCategory.Private | VDCCategory.Public | VDCCategory.Common)))
                return null;

            // For example, Private selects adapters whose Category has the Private bit, and
            // Private|Public selects adapters with either bit set.
            return GetModel().GetComponentThrow<XPComponentContacts>().Adapters.Where(a => (a.Category & a_category) > 0).ToList();
        }

        /// <summary>
        /// Waits at most 20 seconds for ActiveDeviceOnline, taking whichever finishes first of the
        /// property awaiter and the delay, then checks the flag again because the timeout path
        /// completes without the device coming online. XPException and ATException are rethrown as
        /// ApplicationException carrying only the message; other exceptions propagate unchanged.
        /// </summary>
        public async Task MakeCallAsync(string a_number)
        {
            try
            {
                var tmpTel = GetModel().GetComponentThrow<XPComponentTelephony>();

                //Wait for device to become online
                var tmpTaskSource = ATPropertyAwaiter<XPComponentTelephony>.Create(t => t.ActiveDeviceOnline, XPComponentTelephony.ActiveDeviceOnlineProperty);
                tmpTaskSource.AddSource(tmpTel);
                await Task.WhenAny(tmpTaskSource.Task, Task.Delay(TimeSpan.FromSeconds(20)));

                if (tmpTel.ActiveDeviceOnline)
                {
                    // The call object returned here is passed with the bring-to-front message so
                    // the controller can show the new call.
                    var tmpCall = await tmpTel.MakeCallAsync(a_number).ContinueWithThreadPool(false);

                    //Send command to activate the main window
                    MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.BringIntoFront, tmpCall);
                }
                else
                    throw new ApplicationException("Telephony offline");
            }
            catch (XPException ex)
            {
                throw new ApplicationException(ex.Message);
            }
            catch (ATException ex2)
            {
                throw new ApplicationException(ex2.Message);
            }
        }


        /// <summary>
        /// All six search overloads share one shape. The request is converted to a SearchRequest,
        /// or a default one is used when Convert yields null, and its priority is forced to High. A
        /// one-off search is created with extensions disabled and sorting off, then run scoped by
        /// adapter ids (null means all adapters). The result is converted with ToWellKnown.
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchAsync(a_searchValue, FindAdapters(a_adapters), a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }

        /// <summary>
        /// Same as the single-URI overload, but the search runs over several URIs.
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchAsync(a_searchValue, FindAdapters(a_adapters), a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }

        /// <summary>
        /// Free-text variant; it passes empty search flags.
        /// </summary>
        public async Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchFulltextAsync(a_text, FindAdapters(a_adapters), XPContactSearch.SearchFlags.Empty, a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }



        /// <summary>
        /// Category-scoped variant. Unknown, or a category that has all three bits set, removes the
        /// adapter restriction through FindAdapters(VDCCategory).
        /// </summary>
        public async Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchAsync(a_searchValue, FindAdapters(a_category), a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }

        public async Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchAsync(a_searchValue, FindAdapters(a_category), a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }

        public async Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.High; //Commander API

            var tmpList = await GetModel().GetComponentThrow<XPComponentContacts>()
                           .CreateSearch(tmpRequest, XPContactExtensions.Disabled, ContactSortMode.Off /* the caller sorts */, "XPhoneApi")
                           .SearchFulltextAsync(a_text, FindAdapters(a_category), XPContactSearch.SearchFlags.Empty, a_cancellationToken);

            return VDCSearchResponse.ToWellKnown(tmpList);
        }




        /// <summary>
        /// Dispatches on the UI element. UI work is posted with InvokeAsync and not awaited, so the
        /// returned task completes before the window is actually activated. Only the dialing paths
        /// return MakeCallAsync's task, so only they report telephony errors to the caller. Any
        /// element not handled here throws ArgumentOutOfRangeException.
        /// </summary>
        public Task UIAutomationAsync(CommanderUIElements a_element, object a_input)
        {
            switch (a_element)
            {
                case CommanderUIElements.ShutdownServer:

                    //Logout after 0.5 sec. delay.
                    Task.Delay(500).ContinueWith(t => MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.Exit));
                    break;

                case CommanderUIElements.ActivateMainWindow:

                    // Order of the checks matters. A string that passes IsValidPhoneNumber is
                    // dialed before the general string case is reached, so a valid number dials
                    // and a name such as "Smith" falls through to the contact search. A tel URI
                    // dials its Value, and any other URI searches by its Uri. Input of any other
                    // type does nothing.
                    if (a_input == null)
                    {
                        //Activate main window and switch to contacts view
                        Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                        Messenger.Default.Send((string)null, MessengerToken.CommandLineSearchRequest);

                    }
                    else if (a_input is string tmpText && tmpText.IsValidPhoneNumber())
                    {
                        //Make call
                        return MakeCallAsync((string)a_input);
                    }
                    else if (a_input is ATUri tmpUri)
                    {
                        if (tmpUri.SchemeKind == ATUri.UriKind.Tel)
                        {
                            //Make call
                            return MakeCallAsync(tmpUri.Value);
                        }
                        else
                        {
                            //Activate main window and switch to contacts view
                            Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                            Messenger.Default.Send(tmpUri.Uri, MessengerToken.CommandLineSearchRequest);
                        }
                    }
                    else if (a_input is string tmpSearchValue)
                    {
                        //Activate main window and switch to contacts view
                        Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                        Messenger.Default.Send(tmpSearchValue, MessengerToken.CommandLineSearchRequest);
                    }
                    break;

                case CommanderUIElements.ActivateConfiguration:

                    // Null opens the configuration without an option. An Int32, or a string that
                    // parses as one, is narrowed to Int16 and cast to ConfigurationOption; for
                    // example "3" opens option 3. Other input skips the open message, but the main
                    // window below is activated in every case.
                    if (a_input == null)
                    {
                        MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenConfiguration);
                    }
                    else if (a_input is Int32)
                    {
                        MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenConfiguration, (ConfigurationOption)(Int16)(Int32)a_input);
                    }
                    else if( a_input is string tmpOption && Int32.TryParse(tmpOption, out Int32 a_value))
                    {
                        MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.OpenConfiguration, (ConfigurationOption)(Int16)a_value);
                    }

                    Application.Current.Dispatcher.InvokeAsync(ActivateMainWindow);
                    break;

                case CommanderUIElements.SearchContact:

                    // A (label, URIs) tuple is forwarded as is, and a bare URI array is wrapped
                    // with the label "External Search". Other input neither activates the window
                    // nor sends a search.
                    if (a_input == null)
                    {
                        Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                        Messenger.Default.Send((string)null, MessengerToken.CommandLineSearchRequest);
                    }
                    else if (a_input is Tuple<string, ATUri[]>)
                    {
                        Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                        Messenger.Default.Send((Tuple<string, ATUri[]>)a_input, MessengerToken.CommandLineSearchRequest);
                    }
                    else if (a_input is ATUri[])
                    {
                        Application.Current.Dispatcher.InvokeAsync(ActivateMainWindowAndSwitchToContacts);
                        Messenger.Default.Send(new Tuple<string, ATUri[]>("External Search", (ATUri[])a_input), MessengerToken.CommandLineSearchRequest);
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(a_element));
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs synchronously on the calling WCF thread and returns an already completed task, so
        /// the caller receives no result from the helper.
        /// </summary>
        public Task SendEmailAsync(CommanderEMailData a_sendEmailData)
        {
            var tmpForwardFaxViaEmailHelper = new ForwardFaxViaEmailHelper();
            tmpForwardFaxViaEmailHelper.ForwardFaxViaEmailOutlook(a_sendEmailData);

            return Task.FromResult(true);
        }

        /// <summary>
        /// The dialog is shown on the dispatcher thread as WPF requires. Awaiting the dispatcher
        /// operation ensures tmpResult has been assigned by the lambda before it is returned.
        /// </summary>
        public async Task<Tuple<VDCContact, string>> ShowActionDlgAsync(string a_displayText, CommanderActionDialogMode a_enMode, IntPtr a_hWndParent)
        {
            var tmpActionDlgHelper = new ActionDlgHelper();
            Tuple<VDCContact, string> tmpResult = null;

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                tmpResult = tmpActionDlgHelper.ShowActionDlg(a_displayText, a_enMode, a_hWndParent);
            });

            return tmpResult;
        }

        /// <summary>
        /// Unlike one-off searches, observers use Low priority and XPContactExtensions.Data. The
        /// observer keeps the adapter ids (null means all adapters) and no category, and it is
        /// registered only in this session's dictionary, so ids from another session are unknown
        /// here.
        /// </summary>
        public Task<CommanderContactObserverId> CreateContactObserverAsync(VDCRequest a_request = null, List<ATGuid> a_adapters = null)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.Low; //Commander API

            var tmpObserver = new ContactObserver(
                        GetModel().GetComponentThrow<XPComponentContacts>()
                        .CreateSearch(tmpRequest, XPContactExtensions.Data, ContactSortMode.Off, "XPhoneApi.CreateContactObserver"),
                        a_adapters,
                        null,
                        m_callback);

            m_contactObservers.TryAdd(tmpObserver.Id, tmpObserver);

            return Task.FromResult(tmpObserver.Id);
        }

        /// <summary>
        /// Keeps the category instead of adapter ids; the matching adapters are worked out on each
        /// SearchForContactObserverAsync call.
        /// </summary>
        public Task<CommanderContactObserverId> CreateContactObserverAsync(VDCRequest a_request, VDCCategory a_category)
        {
            var tmpRequest = SearchRequest.Convert<SearchRequest>(a_request);
            tmpRequest ??= new SearchRequest();
            tmpRequest.SchedulerPrio = SearchSchedulerPrio.Low; //Commander API

            var tmpObserver = new ContactObserver(
                        GetModel().GetComponentThrow<XPComponentContacts>()
                        .CreateSearch(tmpRequest, XPContactExtensions.Data, ContactSortMode.Off, "XPhoneApi.CreateContactObserver"),
                        null,
                        a_category,
                        m_callback);

            m_contactObservers.TryAdd(tmpObserver.Id, tmpObserver);

            return Task.FromResult(tmpObserver.Id);
        }

        /// <summary>
        /// Removes the observer first, then unregisters its contacts and disposes its search.
        /// Unknown ids and any exception are ignored, so releasing twice does nothing the second
        /// time.
        /// </summary>
        public void ReleaseContactObserver(CommanderContactObserverId a_id)
        {
            try
            {
                if (m_contactObservers.TryRemove(a_id, out var tmpObserver))
                {
                    tmpObserver.Clear();
                    tmpObserver.Search.SafeDispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up the first directory hit within the observer's scope at High priority, takes a
        /// well-known copy with the user-service fields, and adds it to the observer. When the
        /// observer already held a contact with that distinguished name, the held instance is
        /// returned and ExistsInObserver is set. No hit gives (null, None). The contact is not
        /// monitored until InitContactObserver is called.
        /// </summary>
        public async Task<Tuple<VDCContact, CommanderContactObserverFlags>> SearchForContactObserverAsync(CommanderContactObserverId a_id, ATUri a_searchValue, CancellationToken? a_cancellationToken = null)
        {
            //Search contact in ContactObserver scope
            if (!m_contactObservers.TryGetValue(a_id, out var tmpObserver))
                throw new ApplicationException("Unknown observer");

            // Adapters are resolved on every call, so adapters added to or removed from the model
            // since the observer was created are taken into account.
            var tmpAdapters = tmpObserver.Category == null ? FindAdapters(tmpObserver.Adapters) : FindAdapters(tmpObserver.Category.Value);
            var tmpResult = await GetModel().GetComponentThrow<XPComponentContacts>()
                    .SearchFirstAsync(a_searchValue, 
                                      tmpAdapters, 
                                      XPContactExtensions.Disabled, 
                                      SearchSchedulerPrio.High, 
                                      null, 
                                      true, 
                                      "XPhoneApi.SearchForContactObserver", 
                                      nameof(SearchForContactObserverAsync));

            if (tmpResult == null)
                return Tuple.Create<VDCContact, CommanderContactObserverFlags>(null, CommanderContactObserverFlags.None);

            var tmpCopy = VDCContact.ToWellKnown(tmpResult.BaseContact, true, UserServiceFields.Fields);
            var tmpObserverCopy = tmpObserver.AddContact(tmpCopy);

            var tmpFlags = CommanderContactObserverFlags.None;
            if (!ReferenceEquals(tmpObserverCopy, tmpCopy))
                tmpFlags |= CommanderContactObserverFlags.ExistsInObserver;

            return Tuple.Create(tmpObserverCopy, tmpFlags);
        }

        /// <summary>
        /// Does nothing when the id or name is unknown, and swallows exceptions, so the caller
        /// receives no failure.
        /// </summary>
        public void InitContactObserver(CommanderContactObserverId a_id, string a_distinguishedName)
        {
            try
            {
                if (m_contactObservers.TryGetValue(a_id, out var tmpObserver))
                    tmpObserver.InitContact(a_distinguishedName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same silent behavior as InitContactObserver; the removed contact stops sending change
        /// notifications.
        /// </summary>
        public void RemoveFromContactObserver(CommanderContactObserverId a_id, string a_distinguishedName)
        {
            try
            {
                if (m_contactObservers.TryGetValue(a_id, out var tmpObserver))
                    tmpObserver.RemoveContact(a_distinguishedName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns false for null or empty input, or when no URI resolves to a contact; temporary
        /// contacts are allowed here. One contact starts a chat, and several start a conference
        /// marked as a user request. The method returns true even when no command is created or no
        /// conversation starts; only the single-contact case logs a warning.
        /// </summary>
        public async Task<bool> StartIMSessionAsync(IEnumerable<ATUri> a_members)
        {
            if (a_members?.Any() != true)
                return false;

            var tmpModel = GetModel();
            var tmpContacts = await SearchContacts(a_members, true);

            if (tmpContacts.Count == 0)
                return false;

            var tmpCM = tmpModel.Main.CommandManager;
            XPCommand tmpCmd;
            if (tmpContacts.Count == 1)
            {
                tmpCmd = tmpCM.CreateCommand(ATCommandId.ConversationStartChat, tmpContacts[0]);
                if (tmpCmd != null)
                {
                    var tmpConversation = await tmpCmd.ExecuteAsync<XPConversation>();
                    if (tmpConversation == null)
                        App.Logger.WARNING("XPhoneAPI: Could not start IM Session: " + a_members.First());

                    tmpCmd.SafeDispose();
                }
            }
            else
            {
                tmpCmd = tmpCM.CreateCommand(ATCommandId.ConversationStartConference, tmpContacts);
                if (tmpCmd != null)
                {
                    tmpCmd.SetCommandData<XPCReason>("ConversationReason", XPCReason.UserRequest);
                    await tmpCmd.ExecuteAsync<XPConversation>();
                    tmpCmd.SafeDispose();
                }
            }

            // Invoke blocks until the main window has been brought to the top on the UI thread.
            Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.BringToTop());
            return true;
        }

        /// <summary>
        /// OnlyKnownMembers turns off temporary contacts, so unresolved URIs are dropped. Both
        /// branches run the conference command. There is no early return, so empty input reaches
        /// the multi-contact branch with an empty list, and the method always returns true.
        /// </summary>
        public async Task<bool> NewConversationAsync(IEnumerable<ATUri> a_members, CommanderApiConversationFlags a_flags = CommanderApiConversationFlags.None)
        {
            var tmpModel = GetModel();
            var tmpContacts = await SearchContacts(a_members, !a_flags.HasFlag(CommanderApiConversationFlags.OnlyKnownMembers));

            var tmpCM = tmpModel.Main.CommandManager;
            XPCommand tmpCmd;
            if (tmpContacts.Count == 1)
            {
                tmpCmd = tmpCM.CreateCommand(ATCommandId.ConversationStartConference, tmpContacts[0]);
                if (tmpCmd != null)
                {
                    await tmpCmd.ExecuteAsync<XPConversation>();
                    tmpCmd.SafeDispose();
                }
            }
            else
            {
                tmpCmd = tmpCM.CreateCommand(ATCommandId.ConversationStartConference, tmpContacts);
                if (tmpCmd != null)
                {
                    await tmpCmd.ExecuteAsync<XPConversation>();
                    tmpCmd.SafeDispose();
                }
            }

            Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.BringToTop());
            return true;
        }

        /// <summary>
        /// Only OfficePresenceIntegration can be reported. A missing configuration component or
        /// client template yields None.
        /// </summary>
        public Task<CommanderFeatureFlags> GetFeatureFlagsAsync()
        {
            var tmpFeatures = CommanderFeatureFlags.None;

            var tmpConfig = GetModel().GetComponent<XPComponentConfiguration>();
            if (tmpConfig != null)
            {
                var tmpCfg = tmpConfig.ClientTemplate;
                if (tmpCfg != null)
                {
                    if (tmpCfg.MiscOfficePresenceIntegrationActive)
                        tmpFeatures |= CommanderFeatureFlags.OfficePresenceIntegration;
                }
            }

            return Task.FromResult(tmpFeatures);
        }

        /// <summary>
        /// Combines the flags independently. For example, with the server connected, the process in
        /// Running_DisableBackgroundTasks, and telephony online but its device offline, the result
        /// is Connected|ProcessRunning|TelOnline.
        /// </summary>
        public Task<CommanderApiClientStateFlags> GetClientStateAsync()
        {
            var tmpState = CommanderApiClientStateFlags.None;

            var tmpModel = GetModel();

            var tmpServer = tmpModel.GetComponent<XPComponentServer>();
            if (tmpServer != null)
            {
                if (tmpServer.ConnectionState == ATConnectionState.Connected)
                    tmpState |= CommanderApiClientStateFlags.Connected;
            }

            var tmpCPS = tmpModel.ClientProcessState;
            if ((tmpCPS == XPClientProcessState.Running_EnableBackgroundTasks) || (tmpCPS == XPClientProcessState.Running_DisableBackgroundTasks))
                tmpState |= CommanderApiClientStateFlags.ProcessRunning;

            var tmpTel = tmpModel.GetComponent<XPComponentTelephony>();
            if (tmpTel != null)
            {
                if (tmpTel.IsOnline)
                    tmpState |= CommanderApiClientStateFlags.TelOnline;

                if (tmpTel.ActiveDeviceOnline)
                    tmpState |= CommanderApiClientStateFlags.TelDeviceOnline;
            }

            return Task.FromResult(tmpState);
        }

        public Task<ATConnectionState> GetServerConnectionStateAsync()
        {
            // NotConnected is reported when the server component is missing.
            var tmpServer = GetModel().GetComponent<XPComponentServer>();
            if (tmpServer != null)
                return Task.FromResult(tmpServer.ConnectionState);

            return Task.FromResult(ATConnectionState.NotConnected);
        }

        #endregion

        #region Private

        /// <summary>
        /// Resolves URIs one after another, in input order. Each URI is tried first as a directory
        /// search over all adapters, then in this session's observers, and finally as a temporary
        /// contact when allowed. Unresolved URIs are skipped, so the list can be shorter than the
        /// input. Null or empty input returns the shared empty list.
        /// </summary>
        private async Task<IReadOnlyList<XPContact>> SearchContacts(IEnumerable<ATUri> a_uris, bool a_tryCreateTemporaryContacts = true)
        {
            if (a_uris?.Any() != true)
                return m_emptySearch;

            var tmpClient = GetModel();
            var tmpSearch = tmpClient.GetComponentThrow<XPComponentContacts>();
            var tmpContacts = new List<XPContact>();
            foreach (var tmpUri in a_uris)
            {
                var tmpContact = await tmpSearch.SearchFirstAsync(tmpUri, null, XPContactExtensions.Disabled, default(SearchSchedulerPrio), null, true, "XPhoneApi.SearchContacts", nameof(SearchContacts));
                if (tmpContact == null)
                    tmpContact = ContactObserver.FindXPContact(tmpUri, m_contactObservers.Values);
                if (tmpContact == null && a_tryCreateTemporaryContacts)
                    tmpContact = tmpSearch.CreateContactFromUri(tmpUri);

                if (tmpContact != null)
                    tmpContacts.Add(tmpContact);
            }

            return tmpContacts;
        }

        /// <summary>
        /// Activates the main window and switchs to contact view.
        /// </summary>
        private void ActivateMainWindowAndSwitchToContacts()
        {
            MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.BringIntoFront, "MainWindowWithContacts");
        }

        /// <summary>
        /// Activates the main window.
        /// </summary>
        private void ActivateMainWindow()
        {
            MasterViewModel.Instance.ApplicationController.Send(this, ApplicationControllerState.BringIntoFront, Application.Current.MainWindow);
        }


        /// <summary>
        /// Returns the current model and updates event handling if required.
        /// </summary>
        private XPhoneClient GetModel()
        {
            //Get current model
            var tmpModel = m_model();
            // m_model returns null until Start has replaced it, so every API call fails here
            // before initialization.
            if (tmpModel == null)
                throw new InvalidOperationException("Commander not initialized");

            // Double-checked on the model's Key: the cheap check avoids the lock, and the check
            // inside the lock ensures only one thread rebinds. On a new Key the static observer
            // switches to the new configuration component, so ClientTemplate changes keep
            // notifying all sessions.
            if (tmpModel.Key != m_observerInstance)
            {
                lock (m_observer)
                {
                    if (tmpModel.Key != m_observerInstance)
                    {
                        m_observerInstance = tmpModel.Key;
                        m_observer.AddOrReplaceSource(tmpModel.GetComponent<XPComponentConfiguration>());
                    }
                }
            }

            return tmpModel;
        }

        /// <summary>
        /// Static, so one configuration change reaches every session; a failing callback is ignored
        /// and the rest are still notified.
        /// </summary>
        private static void RaisePropertiesChanged(CommanderApiProperties a_properties)
        {
            foreach (var tmpSA in m_clients.Values)
            {
                try
                {
                    if (tmpSA.m_callback != null)
                        tmpSA.m_callback.PropertiesChanged(a_properties);
                }
                catch { }
            }
        }
        
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected virtual void Dispose(bool a_disposing)
        {
            // m_disposed makes repeated calls harmless. The session leaves the client list on both
            // paths, including finalization, but observers are released only on an explicit
            // Dispose.
            if (!m_disposed)
            {
                m_disposed = true;
                m_clients.Remove(this);

                if (a_disposing)
                    m_contactObservers.Keys.ForEach(id => ReleaseContactObserver(id));
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="XPhoneApiImpl"/> class.
        /// </summary>
        ~XPhoneApiImpl()
        {
            Dispose(false);
        }
        #endregion
        #region Members

        /// <summary>
        /// Default accessor returning null; GetModel treats that as not initialized.
        /// </summary>
        private static Func<XPhoneClient> m_model = () => null;

        private static ServiceHost m_host;

        /// <summary>
        /// Per-session observers keyed by their Id; SearchContacts also falls back on them.
        /// </summary>
        private readonly ConcurrentDictionary<CommanderContactObserverId, ContactObserver> m_contactObservers = new ConcurrentDictionary<CommanderContactObserverId, ContactObserver>();

        /// <summary>
        /// Shared by all sessions; filled by constructors and emptied by Dispose and Stop.
        /// </summary>
        private static readonly ATThreadSafeList<XPhoneApiImpl> m_clients = new ATThreadSafeList<XPhoneApiImpl>();

        /// <summary>
        /// Monitors the client configuration for changes.
        /// </summary>
        private static readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak();
        /// <summary>
        /// Key of the model whose configuration m_observer currently watches; it is compared and
        /// updated under the lock in GetModel.
        /// </summary>
        private static Guid m_observerInstance = Guid.Empty;

        private readonly ICommanderApiCallback m_callback;

        /// <summary>
        /// Shared read-only result for empty input, so no new list is allocated.
        /// </summary>
        private static readonly IReadOnlyList<XPContact> m_emptySearch = new List<XPContact>().AsReadOnly();

        private bool m_disposed;

        #endregion

        #endregion

        /// <summary>
        /// Runs once before the type is first used. It initializes the user-service fields used by
        /// SearchForContactObserverAsync and registers the ClientTemplate handler. The handler
        /// fires only after GetModel has added a configuration source to m_observer.
        /// </summary>
        static XPhoneApiImpl()
        {
            UserServiceFields.Init();

            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (s, c) =>
            {
                RaisePropertiesChanged(CommanderApiProperties.ClientConfigIntegration);
            });
        }
    }
}
