/*
 * Builds the Outlook "dial" ribbon menus for the Explorer and Inspector windows and handles their
 * clicks. When a dial menu opens, the selected item's address entries or contact are fetched, the
 * current user and duplicates are removed, and the rest become CTI contacts. The menu then gets a
 * search button, a separator and up to 20 name submenus, with the sender pulled to the top.
 * Opening a name submenu fills it with phone number buttons from the contact data recorded during
 * the build, and clicking one dials or searches the number, or shows contacts. m_phoneNumbers and
 * m_adxPhoneNrBtnId2Nr link the build steps to the click handlers; the constructor wires all
 * handlers and DisposeCtiModule removes them again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using AddinExpress.MSO;
using AddinOutlookApp.CTI.Extensions;
using CALBEREL.AddIn.Common;
using CALBEREL.Component.contracts.ControlCTI;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Action = System.Action;
using _MailItem = Microsoft.Office.Interop.Outlook._MailItem;
using _MeetingItem = Microsoft.Office.Interop.Outlook._MeetingItem;

namespace AddinOutlookApp.CTI
{
    /// <summary>
    /// Every instance attaches its own OnCreate handler to the dial menus, so two live instances
    /// would each rebuild the same menu on opening.
    /// </summary>
    [SuppressMessage("ReSharper", "ConvertToPrimaryConstructor"), SuppressMessage("ReSharper", "ClassWithVirtualMembersNeverInherited.Global")]
    internal class CTIModule
    {
        public const string LogPrefix = "AddinOutlookApp.CTI";

        /// <summary>
        /// Not readonly because DisposeCtiModule sets these three to null after unsubscribing from
        /// their log events.
        /// </summary>
        private ProcessSearchBtn m_processSearchBtn;
        private GetAddressEntriesOrOLContactItem m_getAddressEntriesOrOlContactItem;
        private CreateContacts.CreateContacts m_createContacts;
        /// <summary>
        /// Readonly and never nulled; it has no log events wired, unlike the other helpers.
        /// </summary>
        private readonly RemoveCurrentUserAndDuplicateAdrEntries m_removeCurrentUserAndDuplicateAdrEntries;
        /// <summary>
        /// The forwarding delegates are kept in fields so DisposeCtiModule can remove the very same
        /// instances; a new lambda passed to -= would match nothing and leave the subscription in
        /// place.
        /// </summary>
        private readonly Action<string> m_forwardLogDebug;
        private readonly Action<string> m_forwardLogError;
        /// <summary>
        /// Stored for the same reason: the constructor subscribes it to Out_ShowActionDlg and
        /// dispose unsubscribes it.
        /// </summary>
        private readonly Action<string, ToSearch4, IntPtr> m_showActionDlgHandler;

        /// <summary>
        /// Contact data per name submenu. It is filled while the dial menu is built and read later
        /// by Id: by menu Id when a name submenu opens, and by button Id when a phone book button
        /// is clicked. Each dial menu build clears it.
        /// </summary>
        private readonly List<MenueItemBuilder.ContactDataItems> m_phoneNumbers;
        /// <summary>
        /// Maps phone number button Id to its number. It is cleared whenever any name submenu
        /// opens, so only buttons of the most recently opened submenu resolve to a number.
        /// </summary>
        private readonly Dictionary<string, string> m_adxPhoneNrBtnId2Nr;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        /// <summary>
        /// Raised with true as the last step of a successful DisposeCtiModule.
        /// </summary>
        public event Action<bool> OutModuleDisposed;
        /// <summary>
        /// The constructor subscribes its own handler, so raising this reaches the CTI control plus
        /// any outside subscribers.
        /// </summary>
        public event Action<string, ToSearch4, IntPtr> Out_ShowActionDlg;


        internal CTIModule()
        {
            #region attach CTI-Ribbon handler

            // Menus must exist before attaching, because the attach step looks them up under
            // "id_menue_dial". Out_Log_Error has no subscribers yet at this point, so a failure
            // while attaching goes unlogged.
            AddinModule.CurrentInstance.BuildCtiMenues();
            Attach_CTI_Controls_2_EventHandler();

            #endregion

            m_phoneNumbers = [];
            m_adxPhoneNrBtnId2Nr = [];

            #region init

            // The forwarders read the events when they are called, so subscribers added after
            // construction still get the helpers' log messages.
            m_forwardLogDebug = a_x => { Out_Log_Debug?.Invoke(a_x); };
            m_forwardLogError = a_x => { Out_Log_Error?.Invoke(a_x); };

            m_processSearchBtn = new ProcessSearchBtn();
            m_processSearchBtn.Out_Log_Debug += m_forwardLogDebug;
            m_processSearchBtn.Out_Log_Error += m_forwardLogError;

            m_getAddressEntriesOrOlContactItem = new GetAddressEntriesOrOLContactItem();
            m_getAddressEntriesOrOlContactItem.Out_Log_Debug += m_forwardLogDebug;
            m_getAddressEntriesOrOlContactItem.Out_Log_Error += m_forwardLogError;

            m_createContacts = new CreateContacts.CreateContacts();
            m_createContacts.Out_Log_Debug += m_forwardLogDebug;
            m_createContacts.Out_Log_Error += m_forwardLogError;

            m_removeCurrentUserAndDuplicateAdrEntries = new RemoveCurrentUserAndDuplicateAdrEntries();

            // The CTI control is resolved through DI on every call, not captured once.
            m_showActionDlgHandler = (a_actionDlgTitle, a_search4, a_wHnd) =>
                                     {
                                         AddinModule.CurrentInstance.DI.GetControlCTI().In_ActionDlg(a_actionDlgTitle, a_search4, a_wHnd);
                                     };
            Out_ShowActionDlg += m_showActionDlgHandler;

            #endregion
        }


        internal void DisposeCtiModule()
        {
            // Detaching first stops new menu builds from reaching the helpers that are nulled
            // below.
            Detach_CTI_Controls_2_EventHandler();

            try
            {
                m_processSearchBtn.Out_Log_Debug -= m_forwardLogDebug;
                m_processSearchBtn.Out_Log_Error -= m_forwardLogError;
                m_processSearchBtn = null;
                m_getAddressEntriesOrOlContactItem.Out_Log_Debug -= m_forwardLogDebug;
                m_getAddressEntriesOrOlContactItem.Out_Log_Error -= m_forwardLogError;
                m_getAddressEntriesOrOlContactItem = null;
                m_createContacts.Out_Log_Debug -= m_forwardLogDebug;
                m_createContacts.Out_Log_Error -= m_forwardLogError;
                m_createContacts = null;
                Out_ShowActionDlg -= m_showActionDlgHandler;

                // Only reached if every unsubscription succeeded; otherwise the exception is
                // logged and this event is not raised.
                OutModuleDisposed?.Invoke(true);
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.DisposeCtiModule() {ex}");
            }
        }


        /// <summary>
        /// Removes adxRbnMenue_dial_OnCreate from every dial menu in both contexts. If the Explorer
        /// lookup throws, for example on a missing key, the Inspector menus are not processed and
        /// the error is only logged.
        /// </summary>
        private void Detach_CTI_Controls_2_EventHandler()
        {
            try
            {
                Action<ControlOlContext> attachEventHandler =
                    a_olContext =>
                    {
                        AddinModule.CurrentInstance._controlIDs_2_ctrls["id_menue_dial"][a_olContext].ForEach
                        (a_ctrl =>
                         {
                             a_ctrl.AsRibbonMenu.OnCreate -= adxRbnMenue_dial_OnCreate;
                         });
                    };
                attachEventHandler(ControlOlContext.Explorer);
                attachEventHandler(ControlOlContext.Inspector);
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.Detach_CTI_Controls_2_EventHandler() {ex}");
            }
        }

        /// <summary>
        /// Adds adxRbnMenue_dial_OnCreate to every dial menu in the Explorer and Inspector
        /// contexts. Each call adds the handler again, so a second call without a detach makes it
        /// run twice per opening.
        /// </summary>
        internal void Attach_CTI_Controls_2_EventHandler()
        {
            try
            {
                Action<ControlOlContext> attachEventHandler =
                    a_olContext =>
                    {
                        AddinModule.CurrentInstance._controlIDs_2_ctrls["id_menue_dial"][a_olContext].ForEach
                        (a_ctrl =>
                         {
                             a_ctrl.AsRibbonMenu.OnCreate += adxRbnMenue_dial_OnCreate;
                         });
                    };
                attachEventHandler(ControlOlContext.Explorer);
                attachEventHandler(ControlOlContext.Inspector);
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.ols_2_EventHandler() {ex}");
            }
        }


        ///<summary> Executed on OutlookRibbon Open </summary>
        internal void adxRbnMenue_dial_OnCreate(object a_sender, ADXRibbonCreateMenuEventArgs a_e)
        {
            // Runs before the try so the menu starts empty even when a later step fails; without
            // it, controls from earlier openings would pile up.
            a_e.Clear();

            try
            {
                // The source identifies which window the menu belongs to. It is passed down every
                // step so later sender lookups read the same item.
                GetAddressEntriesRequestSource rbnMenuSource = AddinModule.CurrentInstance.Get_Rbn_Menue_Source(a_sender);

                // Controls are added only inside the innermost callback, so the menu stays empty
                // unless the whole chain reaches it.
                m_getAddressEntriesOrOlContactItem.Execute
                    (rbnMenuSource,
                     (a_olEntries, a_olContact, a_mailItemsEntryId) =>
                     {
                         // Base on filtered [olEntries, olContact] Create Menue[With_DisplayName_Of_PhoneNr_Button] vor each Contact
                         m_removeCurrentUserAndDuplicateAdrEntries
                         .Execute(a_olEntries,
                                  a_olContact,
                                  (a_cleanOlEntries, a_cleanOlContact) =>
                                  {
                                      List<ContactCTI> contactsCTI = m_createContacts.Execute(rbnMenuSource, a_cleanOlEntries, a_cleanOlContact, a_mailItemsEntryId);
                                      // Controls reach the ribbon only through a_e.AddControl,
                                      // which is passed in as the add procedure.
                                      Create_Menue_With_Names(contactsCTI, rbnMenuSource, a_nameMenu => a_e.AddControl(a_nameMenu));
                                      // Both the raw and the filtered COM objects are released
                                      // once the menu no longer needs them.
                                      a_olEntries.ReleaseComObject();
                                      a_olContact.ReleaseComObject();
                                      a_cleanOlEntries.ReleaseComObject();
                                      a_cleanOlContact.ReleaseComObject();
                                  });
                     });
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.adxRbnMenue_dial_OnCreate() {ex}");
            }
        }


        /// <summary> Create Menue With Names </summary>
        /// <param name="a_contacts"> CTI-Requested-Contacts </param>
        /// <param name="a_source"> Shows where the request came from so that we can find out the SenderName </param>
        /// <param name="a_outAddMenueItem"> Procedure to add a custom control to OnCreate </param>
        internal void Create_Menue_With_Names(IEnumerable<ContactCTI> a_contacts, GetAddressEntriesRequestSource a_source, Action<ADXRibbonCustomControl> a_outAddMenueItem)
        {
            // Clears the previous build's contact data, so name submenus from an earlier opening
            // no longer find their phone numbers.
            m_phoneNumbers.Clear();

            // Null contacts are dropped. The full list is kept so the sender can be pulled in from
            // beyond the first 20; for example, with 35 contacts and the sender at position 30,
            // the menu shows 21 names.
            List<ContactCTI> allFoundContacts = [.. a_contacts.Where(a_cnt => a_cnt != null)];
            List<ContactCTI> first20Contacts  = [.. allFoundContacts.Take(20)];

            Ensure_That_Sender_Is_Contained(a_source, first20Contacts, allFoundContacts);

            // The search button and a separator come first in every build, before any contact
            // check.
            AddinModule.CurrentInstance
                       ._build_MenueItem_With_SearchBtn
                       .In_Execute(a_adxBtn => 
                                   {
                                       a_adxBtn.OnClick += search_Btn_OnClick;
                                       a_outAddMenueItem(a_adxBtn);
                                   });

            AddinModule.CurrentInstance._build_Menue_Seperator.In_Execute(a_outAddMenueItem);

            // Add 'no-contacts-found'
            if (first20Contacts.Count == 0)
            {
                // Ensure_That_Sender_Is_Contained only inserts from the non-null contacts, so an
                // empty list here means no contacts at all.
                AddinModule.CurrentInstance._build_MenueItem_NoData.In_Execute(a_outAddMenueItem);
                return;
            }

            // Add 'contact-entries'
            if (first20Contacts.Count > 1)
            {
                // Both sender lookups run once, before the loop. Each one re-reads and releases
                // the selected item.
                bool   hasSenderName = Try_Get_SenderName(a_source, out string senderName);
                bool   hasSenderEmail = Try_Get_SenderEmailAddress(a_source, out string senderEmailAddress);
                first20Contacts.ForEach
                (a_cnt =>
                 {
                     AddinModule.CurrentInstance
                                ._build_MenueItem_With_Name
                                .In_Execute(a_cnt,
                                            a_items => m_phoneNumbers.Add(a_items),
                                            a_adxMenue =>
                                            {
                                                a_adxMenue.OnCreate += menuItemWithName_OnCreate;
                                                a_outAddMenueItem(a_adxMenue);
                                                // After INSERT -> check if Sender =?= contact ==> Seperator
                                                if (hasSenderName && ((a_cnt.FIRSTNAME + " " + a_cnt.NAME) == senderName))
                                                {
                                                    AddinModule.CurrentInstance._build_Menue_Seperator.In_Execute(a_outAddMenueItem);
                                                    // Ends only this contact's callback, which skips the
                                                    // email check so a contact matching by name does not
                                                    // get a second separator.
                                                    return;
                                                }

                                                // For appointments, Try_Get_SenderEmailAddress
                                                // yields the organizer text, so here EMAIL1 is
                                                // compared with that text.
                                                if (hasSenderEmail)
                                                {
                                                    // after cti-daemon fix: a_cnt.EMAIL1 can be null, because of that we need to add ?? ""
                                                    if ((a_cnt.EMAIL1 ?? "") == senderEmailAddress)
                                                    {
                                                        AddinModule.CurrentInstance._build_Menue_Seperator.In_Execute(a_outAddMenueItem);
                                                    }
                                                }
                                            },
                                            a_x => Out_Log_Debug?.Invoke(a_x));
             });
                // Skips the plain loop below, which handles exactly one contact.
                return;
            }

            // With a single contact there is no sender check and no separator after it.
            first20Contacts.ForEach
            (a_cnt => AddinModule.CurrentInstance._build_MenueItem_With_Name.In_Execute(a_cnt,
                                                                                        a_items => m_phoneNumbers.Add(a_items),
                                                                                        a_adxMenue =>
                                                                                        {
                                                                                            a_adxMenue.OnCreate += menuItemWithName_OnCreate;
                                                                                            a_outAddMenueItem(a_adxMenue);
                                                                                        },
                                                                                        a_x => Out_Log_Debug?.Invoke(a_x)));
        }


        /// <summary>
        /// There are cases where you will not find SenderName in AddressEntries
        /// e.g. [sent.items; normal]  phone.nrs are on ADDRESSENTRY as [public; private; others...] 
        /// This confuse user, because user expects, that he see SenderName in Menue, so that he can call him
        /// That's why we modify First20Contacts to 
        ///    [sender] int /top [first-20]
        /// SenderName is added, only if not exists 
        /// </summary>
        /// <param name="a_source"> Shows where the request came from so that we can find out the SenderName </param>
        /// <param name="a_first20Contacts">Will be sorted so that Sender is the first entry of the list </param>
        /// <param name="a_allFoundContacts">Contains all found Contacts</param>
        internal void Ensure_That_Sender_Is_Contained(GetAddressEntriesRequestSource a_source, List<ContactCTI> a_first20Contacts, List<ContactCTI> a_allFoundContacts)
        {
            // Without a sender name, both lists stay in the order they were received.
            bool hasSenderName = Try_Get_SenderName(a_source, out string senderName);
            if (!hasSenderName) return;

            // A null FIRSTNAME or NAME concatenates as empty: a null first name with NAME "Berg"
            // yields " Berg", which matches only that exact sender text.
            bool hasContact = a_first20Contacts.Any(a_cti => (a_cti.FIRSTNAME + " " + a_cti.NAME) == senderName);

            // sort by first name if sender is not contained
            //	or
            // remove found-senderName so that we can add senderName as first entry
            if (!hasContact)
            {
                // The sort is ordinal, so uppercase first names come before lowercase ones. When
                // the sender is present, the remaining order is left unchanged.
                a_first20Contacts.Sort((a_x, a_y) => string.Compare(a_x.FIRSTNAME, a_y.FIRSTNAME, StringComparison.Ordinal));
            }
            else
            {
                // Removes every name match, so the insert below does not duplicate them. The
                // insert then puts all matches from the full list at the top; a match at index 5
                // plus another at index 25 of the full list yields two entries at the top and 21
                // in total.
                a_first20Contacts.RemoveAll(a_cti => (a_cti.FIRSTNAME + " " + a_cti.NAME) == senderName);
            }

            // insert sender
            a_first20Contacts.InsertRange(0, a_allFoundContacts.Where(a_cnt => (a_cnt.FIRSTNAME + " " + a_cnt.NAME) == senderName));
        }


        /// <summary>
        /// Reads the sender from the selected item, checking in order: a mail item's SenderName, an
        /// appointment's Organizer, then a meeting item's SenderName. Any other item type, a blank
        /// value or an exception returns false, with the out value left as an empty string.
        /// </summary>
        internal bool Try_Get_SenderName(GetAddressEntriesRequestSource a_source, out string a_sender)
        {
            a_sender = string.Empty;

            object olItem = null;
            MailItem olMailItem = null;
            MeetingItem olMeetingItem = null;
            AppointmentItem olAppointmentItem = null;

            try
            {
                if (!AddinModule.CurrentInstance.OutlookApp.Try_Get_Selected_Item(a_source, out olItem))
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderName FAILED Try_Get_Selected_Item returned false");
                    return false;
                }

                // The as-casts yield null for non-matching types, so only the branch for the
                // item's actual type runs.
                olMailItem = olItem as MailItem;
                olMeetingItem = olItem as MeetingItem;
                olAppointmentItem = olItem as AppointmentItem;

                if (olMailItem is not null)
                {
                    string olSenderName = ((_MailItem)olMailItem).SenderName;
                    if (string.IsNullOrEmpty(olSenderName?.Trim()))
                    {
                        Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderName FAILED olMailItem.SenderName is null or empty");
                        return false;
                    }

                    // Whitespace-only values are rejected, but an accepted value is returned
                    // untrimmed.
                    a_sender = olSenderName;
                    return true;
                }

                if (olAppointmentItem is not null)
                {
                    string olOrganizer = ((_AppointmentItem)olAppointmentItem).Organizer;
                    if (string.IsNullOrEmpty(olOrganizer?.Trim()))
                    {
                        Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderName FAILED olAppointmentItem.Organizer is null or empty");
                        return false;
                    }

                    a_sender = olOrganizer;
                    return true;
                }

                if (olMeetingItem is null)
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderName FAILED olMeetingItem = null");
                    return false;
                }

                string olMeetingItemSenderName = ((_MeetingItem)olMeetingItem).SenderName;
                if (string.IsNullOrEmpty(olMeetingItemSenderName?.Trim()))
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderName FAILED olMeetingItem.SenderName is null or empty");
                    return false;
                }
                a_sender = olMeetingItemSenderName;
                return true;
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.Try_Get_SenderName() {ex}");
                return false;
            }
            finally
            {
                // Runs on every return path, releasing the item and each typed reference to it.
                ReleaseComObjectSafe.Execute(olItem, olMailItem, olMeetingItem, olAppointmentItem);
            }
        }


        /// <summary>
        /// Same item resolution as Try_Get_SenderName. For a mail item, a non-blank SenderName is
        /// the gate and SenderEmailAddress is returned unchecked, so a null or empty address still
        /// returns true. An appointment returns its Organizer, and a meeting item requires a
        /// non-blank SenderEmailAddress.
        /// </summary>
        internal bool Try_Get_SenderEmailAddress(GetAddressEntriesRequestSource a_source, out string a_sender)
        {
            a_sender = string.Empty;

            object olItem = null;
            MailItem olMailItem = null;
            MeetingItem olMeetingItem = null;
            AppointmentItem olAppointmentItem = null;

            try
            {
                // Unlike Try_Get_SenderName, this failure is not logged.
                if (!AddinModule.CurrentInstance.OutlookApp.Try_Get_Selected_Item(a_source, out olItem)) {return false;}

                olMailItem = olItem as MailItem;
                olMeetingItem = olItem as MeetingItem;
                olAppointmentItem = olItem as AppointmentItem;

                if (olMailItem is not null)
                {
                    if (string.IsNullOrEmpty(((_MailItem)olMailItem).SenderName?.Trim()))
                    {
                        Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderEmailAddress FAILED: olMailItem SenderName is null or empty");
                        return false;
                    }

                    a_sender = ((_MailItem)olMailItem).SenderEmailAddress;
                    return true;
                }

                if (olAppointmentItem is not null)
                {
                    string olOrganizer = ((_AppointmentItem)olAppointmentItem).Organizer;
                    if (string.IsNullOrEmpty(olOrganizer?.Trim()))
                    {
                        Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderEmailAddress FAILED: olAppointmentItem.Organizer is null or empty");
                        return false;
                    }

                    a_sender = olOrganizer;
                    return true;
                }

                if (olMeetingItem is null)
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderEmailAddress FAILED: olMeetingItem = null");
                    return false;
                }

                string olMeetingSenderEmailAddress = ((_MeetingItem)olMeetingItem).SenderEmailAddress;
                if (string.IsNullOrEmpty(olMeetingSenderEmailAddress?.Trim()))
                {
                    Out_Log_Debug?.Invoke("AddinOutlookApp.CTI Try_Get_SenderEmailAddress FAILED: olMeetingItem.SenderEmailAddress is null or empty");
                    return false;
                }
                a_sender = olMeetingSenderEmailAddress;
                return true;
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.Try_Get_SenderEmailAddress() {ex}");
                return false;
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olItem, olMailItem, olMeetingItem, olAppointmentItem);
            }
        }


        internal void menuItemWithName_OnCreate(object a_sender, ADXRibbonCreateMenuEventArgs a_e)
        {
            try
            {
                // Senders that are not ribbon menus are ignored. The submenu is refilled on every
                // opening.
                if (a_sender is not ADXRibbonMenu adxRbnMenu) return;
                Create_PhoneNumber_Buttons(adxRbnMenu, a_adxRbnBtnPhoneNr => a_e.AddControl(a_adxRbnBtnPhoneNr));
            }
            catch (Exception ex)
            {
                Out_Log_Error?.Invoke($"{LogPrefix}.menuItemWithName_OnCreate() {ex}");
            }
        }

        /// <summary>
        /// Fills a name submenu with phone number buttons. Its contact data is found by matching
        /// the menu Id against m_phoneNumbers, and the first match wins; without a match the
        /// submenu stays empty. A duplicate button Id makes Dictionary.Add throw, which the calling
        /// OnCreate handler logs.
        /// </summary>
        private void Create_PhoneNumber_Buttons(ADXRibbonMenu a_nameMenu, Action<ADXRibbonButton> a_outPhoneNrBtn)
        {
            a_nameMenu.Controls.Clear();
            m_adxPhoneNrBtnId2Nr.Clear();
            MenueItemBuilder.ContactDataItems contactData = m_phoneNumbers.FirstOrDefault(x => x.ID == a_nameMenu.Id);
            if (contactData is null) { return; }

            AddinModule.CurrentInstance
                       ._build_MenueItems_With_PhoneNumbers
                       .In_Execute(contactData,
                               (a_btnId, a_number) =>
                               {
                                   m_adxPhoneNrBtnId2Nr.Add(a_btnId, a_number);
                               },
                               (a_adxBtn, a_handling) =>
                               {
                                   // Phone book entries open the contact view; every other
                                   // handling dials or searches the number.
                                   if (a_handling == ContactCTIHandling.PhoneBook) { a_adxBtn.OnClick += phoneNr_Btn_ShowContacts_OnClick; }
                                   else { a_adxBtn.OnClick += phoneNr_Btn_DialOrSearch_OnClick; }
                               },
                               a_outPhoneNrBtn);
        }


        private void phoneNr_Btn_DialOrSearch_OnClick(
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            object a_sender, 
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            IRibbonControl a_control, 
            bool a_pressed)
        {
            // The button Id is the lookup key. An Id missing from the map, such as a button from a
            // submenu opened earlier, does nothing.
            string nr = ((ADXRibbonButton)a_sender).Id;
            if (m_adxPhoneNrBtnId2Nr.TryGetValue(nr, out string nrValue)) { AddinModule.CurrentInstance.DI.GetControlCTI().In_DialOrSearch(nrValue, true); }
        }

        private void phoneNr_Btn_ShowContacts_OnClick(
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            object a_sender, 
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            IRibbonControl a_control, 
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            bool a_pressed)
        {
            string btnId = ((ADXRibbonButton)a_sender).Id;
            // Collects every contact owning a button with this Id, so more than one contact can be
            // shown. No match does nothing.
            List<ContactCTI> ctis = m_phoneNumbers.Where(a_cntItems => a_cntItems.Items.Any(a_item => a_item.AdxRbnBtnId == btnId)).Select(a_cntItems => a_cntItems.ContactCti).ToList();
            if (ctis.Count > 0)
            {
                AddinModule.CurrentInstance.DI.GetControlCTI().In_ShowContacts(ctis);
            }
        }


        internal void search_Btn_OnClick(
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            object a_sender, 
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            IRibbonControl a_control, 
            [SuppressMessage("ReSharper", "UnusedParameter.Local")] 
            bool a_pressed)
        {
            // The whole search is delegated to ProcessSearchBtn.
            m_processSearchBtn.In_Execute();
        }


        /// <summary>
        /// Goes through the event, so the constructor's handler opens the CTI action dialog with
        /// the contact search title and type for the given window handle.
        /// </summary>
        internal void ShowActionDlg(IntPtr a_wHnd) { Out_ShowActionDlg?.Invoke(ResX.ActionDlgTitleContactSearch, ToSearch4.Contact, a_wHnd); }
    }
}
