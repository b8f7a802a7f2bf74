/*
 * Shows a conversation's header, lets the user edit its subject, and supplies alternative contacts
 * for the conversation's primary member. Setting Conversation re-targets a property observer and
 * may switch on automatic contact search. The contact card model is built lazily from the primary
 * member and is handed this control's search method, which runs on a pool thread and gets its
 * answers through synchronous Messenger callbacks. After Loaded, the subject TextBox from the
 * content template is hooked so that Enter, Escape and focus loss write the subject back.
 * SmartDispose undoes these hooks, and a separate automation peer class builds the screen reader
 * name.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Telephony;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace CALBEREL.XPhone.Controls
{
    //==========================================================================

    /// <summary>
    /// XPhone conversation header control.
    /// </summary>
    [Description("XPhone conversation header control.")]
    [Category("CALBEREL Additional")]
    public sealed class ConversationHeader: Control, IATSmartDisposable
    {
        #region public --- Events

        /// <summary>
        /// Occurs when escape or enter key was pressed.
        /// </summary>
        public event EventHandler EscapeOrEnterPressed;

        #endregion
        #region public --- Dependency Properties

        /// <summary>
        /// Gets or sets the conversation.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Gets or sets the conversation.")]
        public XPConversation Conversation
        {
            get
            {
                // Reads the registered ConversationProperty. Changes made through this setter or
                // through a binding both reach OnPropertyChanged, which re-targets the observer.
                return (XPConversation)GetValue(ConversationProperty);
            }

            set
            {
                SetValue(ConversationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the XPCommandManager.
        /// </summary>
		[Category("CALBEREL Additional")]
        [Description("Gets or sets the XPCommandManager.")]
		public XPCommandManager CommandManager
		{
			get
			{
				return (XPCommandManager)GetValue(CommandManagerProperty);
			}
			
			set
			{
				SetValue(CommandManagerProperty, value);
			}
		}

        /// <summary>
        /// Plain bool dependency property registered without metadata, so it defaults to false.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("")]
        public Boolean IsClosed
        {
            get 
            {
                return (bool)GetValue(IsClosedProperty);
            }
            set
            {
                SetValue(IsClosedProperty, value);
            }
        }

        /// <summary>
        /// Separate from Conversation.CanSetSubject, which is the value SetSubject actually checks.
        /// This property defaults to false.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("")]
        public Boolean CanSetSubject
        {
            get
            {
                return (bool)GetValue(CanSetSubjectProperty);
            }
            set
            {
                SetValue(CanSetSubjectProperty, value);
            }
        }

        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("")]
        public Boolean IsCTIConference
        {
            get
            {
                return (bool)GetValue(IsCTIConferenceProperty);
            }
            set
            {
                SetValue(IsCTIConferenceProperty, value);
            }
        }

        #endregion --- Dependency Properties
        #region public --- Commands

        /// <summary>
        /// gets the clear note command
        /// </summary>
        public ICommand ClearNoteCommand
        {
            get
            {
                // Created once and cached. The parameter is the clicked element; its nearest
                // TextBox ancestor is emptied first, and the subject is cleared even when no
                // TextBox is found.
                return m_clearNoteCommand ?? (m_clearNoteCommand = new RelayCommand<FrameworkElement>((btn) =>
                {
                    var textBox = btn.FindVisualAncestor<TextBox>();
                    if (textBox != null)
                    {
                        textBox.Text = string.Empty;
                    }

                    // SetSubject ignores this when there is no conversation, when the conversation
                    // cannot take a subject, or when the subject is already empty.
                    SetSubject(string.Empty);
                }));
            }
        }

        #endregion --- Commands


        #region public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is ad hoc meeting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ad hoc meeting; otherwise, <c>false</c>.
        /// </value>
        public bool IsAdHocMeeting
        {
            get
            {
                // With no conversation, the null-conditional yields null, and comparing it with
                // true gives false instead of throwing.
                return Conversation?.Flags.HasFlag(XPCFlags.AdHocMeeting) == true;
            }
        }

        [Category("CALBEREL Additional")]
        [Description("")]
        public bool IsAlternativeContactSelectionAllowed
        {
            get
            {
                // Mirrors the contact card model's value. It is set when the model is first built
                // and again by the observer handler registered in the constructor.
                return (bool)GetValue(IsAlternativeContactSelectionAllowedProperty);
            }
            set
            {
                SetValue(IsAlternativeContactSelectionAllowedProperty, value);
            }
        }

        public ICommand LoadAlternativeContactsCommand
        {
            get
            {
                // Builds a new command wrapper on every read, bound to the synchronization context
                // of the reading thread. Reading it builds the contact card model if it does not
                // exist yet, which needs a Conversation.
                return new ATCommandVM(AlternativeContactsModel.LoadAlternativeContactsCommand, SynchronizationContext.Current);
            }
        }

        public ATReadOnlyObservableCollectionVM<XPContact> AlternativeContacts
        {
            get
            {
                // Unlike the command, this collection wrapper is cached, so bindings share one
                // instance until SmartDispose disposes it.
                return m_alternativeContacts ??
                    (m_alternativeContacts = new ATReadOnlyObservableCollectionVM<XPContact>(AlternativeContactsModel.AlternativeContacts, SynchronizationContext.Current));
            }
        }

        [Category("CALBEREL Additional")]
        [Description("")]
        public XPContact AlternativeContactsSelection
        {
            get
            {
                // Two-way link with the model. The observer writes the model's Contact here, and
                // OnPropertyChanged passes writes made here to SelectContact, but only once the
                // model exists.
                return (XPContact)GetValue(AlternativeContactsSelectionProperty);
            }
            set
            {
                SetValue(AlternativeContactsSelectionProperty, value);
            }
        }

        #endregion


        #region construction and destruction

        static ConversationHeader()
        {
            // Makes the control look up its default style by its own type, so the theme style must
            // supply the template that contains HeaderContentPresenter.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConversationHeader), new FrameworkPropertyMetadata(typeof(ConversationHeader)));
        }

        /// <summary>
        /// The field initializer runs before the constructor, so the observer captures the
        /// synchronization context of the thread that creates the control.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.CreateWeak(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current, true, true);

        /// <summary>
        /// Creates a new ConversationHeader.
        /// </summary>
        public ConversationHeader()
        {
            // The subject TextBox is looked up only after Loaded, because the control template and
            // its content template are realized by then.
            this.Loaded += ConversationHeader_Loaded;

            // When the contact card picks a contact, it is mirrored into
            // AlternativeContactsSelection, which in turn calls SelectContact on the model with
            // the same contact.
            m_observer.RegisterHandler<XPContactCard>(XPContactCard.ContactProperty, (a_contactcard, a_args) =>
            {
                AlternativeContactsSelection = a_contactcard.Contact;
            });

            // Auto search is retried when loading finishes or the media flags change, because
            // AutoStartSearchDatevContact returns early while the contact is loading or while
            // speech is absent.
            m_observer.RegisterHandler<XPContactCard>(XPContactCard.ContactIsLoadingProperty, (a_contactcard, a_args) =>
            {
                AutoStartSearchDatevContact();
            });

            m_observer.RegisterHandler<XPConversation>(XPConversation.MediaFlagsProperty, (a_conversation, a_args) =>
            {
                AutoStartSearchDatevContact();
            });

            m_observer.RegisterHandler<XPContactCard>(XPContactCard.IsAlternativeContactSelectionAllowedProperty, (a_contactcard, a_args) =>
            {
                IsAlternativeContactSelectionAllowed = a_contactcard.IsAlternativeContactSelectionAllowed;
            });

            // Picks up a conversation value that is already present at construction. Later values
            // arrive through OnPropertyChanged, which replaces the source.
            m_conversation = Conversation;
            if (m_conversation != null)
            {
                m_observer.AddSource(m_conversation, ATPropertyObserver.SourceReference.Weak);
            }
        }

        #endregion

        #region protected --- Methods

        /// <summary>
        /// Handle dependency property changes
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base is called first, so WPF's own change handling runs before the observer is
            // re-targeted.
            base.OnPropertyChanged(e);

            // Any exception is swallowed, so a failing model or observer does not escape from the
            // property change notification.
            try
            {
                // Skipped while the model has not been built, so a selection set before then is
                // not forwarded.
                if (e.Property == AlternativeContactsSelectionProperty && m_alternativeContactsModel != null)
                {
                    m_alternativeContactsModel.SelectContact(e.NewValue as XPContact);
                }

                if (e.Property == ConversationProperty)
                {
                    m_conversation = e.NewValue as XPConversation;
                    // Swaps the old conversation for the new one as an observer source, so the
                    // MediaFlags handler reacts only to the current conversation.
                    m_observer.AddOrReplaceSource(m_conversation, ATPropertyObserver.SourceReference.Weak);
                    AutoStartSearchDatevContact();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the contact card model on first read. It dereferences Conversation, so reading
        /// it with no conversation throws; the callers in this class read it inside try blocks.
        /// </summary>
        private XPContactCard AlternativeContactsModel
        {
            get
            {
                if (m_alternativeContactsModel == null)
                {
                    // The model receives the search method as its search function, so the model
                    // decides when SearchDatevContact runs.
                    m_alternativeContactsModel = Conversation.PrimaryMember.CreateContactCardModel(null, false, SearchDatevContact);
                    // Adding the model as a source is what lets the handlers for Contact,
                    // ContactIsLoading and IsAlternativeContactSelectionAllowed fire.
                    m_observer.AddSource(m_alternativeContactsModel, ATPropertyObserver.SourceReference.Weak);
                    // Sets the starting value here; the registered handler keeps it in step
                    // afterwards.
                    IsAlternativeContactSelectionAllowed = m_alternativeContactsModel.IsAlternativeContactSelectionAllowed;
                    m_alternativeContactsModel.LoadAndDisplayInitContactInBackground();
                }
                return m_alternativeContactsModel;
            }
        }

        /// <summary>
        /// Returns true when a Messenger recipient reports the primary member's call as coming from
        /// the external caller, or when simulation is on. a_call is set whenever a call with a Guid
        /// exists, even if the answer is false, and stays null otherwise.
        /// </summary>
        private bool IsCallInitiatedFromDatev(out XPCall a_call)
        {
            a_call = null;
            try
            {
                var call = m_conversation?.PrimaryMember?.FindMediaSource<XPCall>();
                // Without a Guid there is no key for the Messenger query, so the method returns
                // false and a_call stays null.
                if (call == null || call.Guid == null) 
                {
                    Log.Control.WARNING("call or call.guid is null = ");
                    return false;
                }

                a_call = call;
                bool isCallInitiatedFromDatev = false;
                // Messenger.Default.Send delivers to recipients synchronously, so the callback has
                // set the local before the next line runs. If no recipient is registered, the
                // local stays false.
                Messenger.Default.Send(BoolCallbackMessage.IsCallInitiatedFromDatev(call.Guid.Value.Guid, a_bool => isCallInitiatedFromDatev = a_bool));
                return isCallInitiatedFromDatev || m_datevSimulate;
            }
            catch (Exception ex)
            {
                Log.Control.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Switches on the model's automatic alternative contact search once: when the conversation
        /// has speech media, the flag is still off, and the contact has finished loading.
        /// </summary>
        private void AutoStartSearchDatevContact()
        {
            try
            {
                // GetValueOrDefault turns a missing conversation into no media flags, so the
                // speech test fails instead of throwing. Reading AlternativeContactsModel here may
                // build the model.
                if (((m_conversation?.MediaFlags).GetValueOrDefault() & XPCMediaFlags.Speech) != 0 &&
                    AlternativeContactsModel?.AutoSearchAlternativeContacts == false)
                {
                    if (AlternativeContactsModel?.ContactIsLoading == false)
                    {
                        // Because a_call is set whenever a call with a Guid is found, this
                        // condition holds for any such call, whatever the Messenger answers.
                        if (IsCallInitiatedFromDatev(out var call) || call != null)
                        {
                            AlternativeContactsModel.AutoSearchAlternativeContacts = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Simulate datev server in specific environment.
        /// </summary>
        private static readonly bool m_datevSimulate = false;

        /// <summary>
        /// Contact built from the first usable call data. It is cached for later searches and
        /// checked against the current call's number before it is reused.
        /// </summary>
        private VDCContact m_datevContact = null;

        /// <summary>
        /// Store empty result without memory allocation.
        /// </summary>
        private static readonly (VDCContact contact,int score)[] m_emptyDatevSearch = new (VDCContact, int)[0];

        /// <summary>
        /// Runs as a thread pool task. It waits, checks the call's origin, fetches the call data
        /// once to build a temporary contact, and returns that contact with score 0 only when its
        /// number matches the call. Every miss or exception returns the shared empty array.
        /// </summary>
        private Task<(VDCContact contact, int score)[]> SearchDatevContact((ATUri numbers, ATUri emAddresses) a_uri)
        {
            return Task.Run(() => 
            {
                try
                {
                    // Blocks the pool thread for 1200 ms before any query.
                    Thread.Sleep(1200);

                    // if the call was not initiated from datev, then stop
                    if (!IsCallInitiatedFromDatev(out var call)) 
                    {
                        return m_emptyDatevSearch;
                    }

                    // if datev contact not created yet - request the datev call data
                    if (m_datevContact == null) 
                    {
                        // Starts with five null strings. If no recipient answers, Item1 stays null
                        // and the empty-number branch below is taken.
                        var callData = ((string)null, (string)null, (string)null, (string)null, (string)null);
                        
                        Messenger.Default.Send(GetDatevCallDataCallbackMessage.GetDatevCallData(call.Guid.Value.Guid, a_res => callData = a_res));
                        
                        // An empty number means nothing is cached, so a later search asks for the
                        // call data again.
                        if (string.IsNullOrEmpty(callData.Item1)) 
                        {
                            if (!m_datevSimulate) 
                            {
                                return m_emptyDatevSearch;
                            }

                            Thread.Sleep(2000);
                            // Simulation only: after a further 2000 ms, the call's own display
                            // number is used, so the number check below matches.
                            callData = (call.GetDialedOrPartnerNumber(true).DisplayNumber, "DATEV Test", "1", "2", "3");
                        }

                        // Maps the five callback strings to directory attributes. Item4 is written
                        // both as dataSource and as custom3.
                        m_datevContact = new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object>
                        {
                            ["telephoneNumber"] = callData.Item1,
                            ["displayName"]     = callData.Item2,
                            ["dataSource"]      = callData.Item4,
                            ["custom1"]         = callData.Item3,
                            ["custom2"]         = callData.Item5,
                            ["custom3"]         = callData.Item4,
                        });
                    }

                    // A cached contact is rejected when its CnoCompany number differs from this
                    // call's dialed or partner number. For example, a contact built for one number
                    // yields an empty result for a call with another number.
                    if (m_datevContact.CnoCompany.GetCallNumber() != call.GetDialedOrPartnerNumber(true)) 
                    {
                        return m_emptyDatevSearch;
                    }

                    // A single hit with score 0.
                    return ((VDCContact contact, int score)[])new[] { (m_datevContact, 0) };
                }
                catch 
                {
                }

                return m_emptyDatevSearch;
            });
        }

        /// <summary>
        /// Deferred to ContextIdle priority so the templates are applied before the named parts are
        /// looked up. Loaded can fire more than once, and m_isLoaded keeps the handlers from being
        /// attached twice.
        /// </summary>
        private void ConversationHeader_Loaded(object a_sender, RoutedEventArgs a_args)
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    if (m_isLoaded) return;

                    if (GetTemplateChild("HeaderContentPresenter") is ContentPresenter presenter)
                    {
                        // With no content template, nothing is hooked and m_isLoaded stays false,
                        // so the next Loaded tries again.
                        if (presenter.ContentTemplate == null) return;

                        // TxtSubject is resolved in the content template's namescope relative to
                        // the presenter. A disabled box stays unhooked, and a later Loaded
                        // retries.
                        if (presenter.ContentTemplate.FindName("TxtSubject", presenter) is TextBox subject 
							&& subject.IsEnabled)
                        {
                            m_txtSubject = subject;
                            m_txtSubject.PreviewKeyDown += TxtSubject_TextBoxPreviewKeyDown;
                            m_txtSubject.LostKeyboardFocus += TxtSubject_TextBoxLostKeyboardFocus;
                            m_txtSubject.ContextMenuOpening += TxtSubject_TextBoxContextMenuOpening;

                            m_txtSubject.Focus();

                            m_isLoaded = true; 
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Control.WARNING(ex);
            }
        }

        private void TxtSubject_TextBoxPreviewKeyDown(object a_sender, KeyEventArgs a_args)
        {
            try
            {
                var txtBox = (TextBox)a_sender;

                // Only Enter and Escape are handled; other keys pass through untouched.
                switch (a_args.Key)
                {
                    case Key.Enter:
                        {
                            // The text is read before ClearFocus, because clearing focus raises
                            // LostKeyboardFocus, which also writes the subject. SetSubject skips
                            // the write when the text equals the current Subject.
                            var value = txtBox.Text;
                            Keyboard.ClearFocus();
                            SetSubject(value);
                            a_args.Handled = true;

                            EscapeOrEnterPressed?.Invoke(this, EventArgs.Empty);
                            break;
                        }
                    case Key.Escape:
                        {
                            // Restoring the conversation's subject first means the
                            // LostKeyboardFocus raised by ClearFocus writes back the unchanged
                            // value, which SetSubject skips, so Escape discards the edit.
                            txtBox.Text = Conversation.Subject;
                            Keyboard.ClearFocus();
                            a_args.Handled = true;

                            EscapeOrEnterPressed?.Invoke(this, EventArgs.Empty);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Log.Control.WARNING(ex);
            }
        }

        /// <summary>
        /// Commits whatever the box holds whenever focus leaves it, by any route.
        /// </summary>
        private void TxtSubject_TextBoxLostKeyboardFocus(object a_sender, KeyboardFocusChangedEventArgs a_args)
        {
            try
            {
                var value = (a_sender as TextBox)?.Text;
                if (value != null)
                {
                    SetSubject(value);
                }
            }
            catch (Exception ex)
            {
                Log.Control.WARNING(ex);
            }
        }

        private void TxtSubject_TextBoxContextMenuOpening(object a_sender, ContextMenuEventArgs a_args)
        {
            try
            {
                var txtBox = a_sender as TextBox;
                if (txtBox == null)
                {
                    return;
                }

                // The menu is rebuilt from CommandManager on every opening. If no ContextMenu
                // results, no handler is attached.
                ControlHelper.CreateCommandsContextMenu(txtBox, CommandManager);
                if (txtBox.ContextMenu != null)
                {
                    // A handler is attached on every opening, and the static handler removes
                    // itself when the menu hides, so handlers do not accumulate.
                    txtBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
                }
            }
            catch (Exception ex)
            {
                Log.Control.WARNING(ex);
            }
        }

        /// <summary>
        /// Popup animation is not working good, so disable it.
        /// </summary>
        private static void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            try
            {
                // NewValue is a bool because IsVisible is a bool property.
                var visible = (bool) a_args.NewValue;
                var menu = a_sender as ContextMenu;


                // The animation is turned off on the hosting Popup on each visibility change, both
                // show and hide.
                if (menu?.Parent is Popup parent)
                {
                    parent.PopupAnimation = PopupAnimation.None;
                }

                if (!visible && menu != null)
                {
                    menu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
                }
            }
            catch (Exception ex)
            {
                Log.Control.WARNING(ex);
            }
        }

        /// <summary>
        /// Writes only when a conversation exists, the conversation allows subject changes, and the
        /// text differs. For example, Subject "Plan" with text "Plan" leaves the conversation
        /// untouched.
        /// </summary>
        private void SetSubject(string a_subject)
        {
            if (Conversation != null && Conversation.CanSetSubject)
            {
                if (Conversation.Subject != a_subject)
                {
                    Conversation.SetSubject(a_subject);
                }
            }
        }

        /// <summary>
        /// Creates the automation peer of the control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ConversationHeaderAutomationPeer(this);
        }

        #endregion --- Methods

        #region public --- ATSmartDispose

        /// <summary>
        /// Releases all resources. 
        /// </summary>
        public void SmartDispose()
        {
            // Undoes event hooks first, then drops subscribers, disposes the model and its
            // collection wrapper, and stops the observer before clearing bindings.
            Loaded -= ConversationHeader_Loaded;

            if (m_txtSubject != null)
            {
                m_txtSubject.PreviewKeyDown -= TxtSubject_TextBoxPreviewKeyDown;
                m_txtSubject.LostKeyboardFocus -= TxtSubject_TextBoxLostKeyboardFocus;
                m_txtSubject.ContextMenuOpening -= TxtSubject_TextBoxContextMenuOpening;
                m_txtSubject = null;
            }

            EscapeOrEnterPressed = null;

            m_alternativeContactsModel?.Dispose();
            // The fields are nulled, so any later read of the lazy getters would build fresh
            // objects.
            m_alternativeContactsModel = null;

            m_alternativeContacts?.SmartDispose();
            m_alternativeContacts = null;

            m_observer.SmartDispose();
            m_conversation = null;

            this.ClearAllBindings();
        }

        #endregion

        #region private --- Fields

        /// <summary>
        /// Set once the subject box is hooked. Nothing resets it, including SmartDispose.
        /// </summary>
        private bool m_isLoaded;
        private ICommand m_clearNoteCommand;
        /// <summary>
        /// Built by AlternativeContactsModel. It is null before first access and after
        /// SmartDispose.
        /// </summary>
        private XPContactCard m_alternativeContactsModel;
        private ATReadOnlyObservableCollectionVM<XPContact> m_alternativeContacts;
        /// <summary>
        /// Kept so SmartDispose can detach the three handlers attached in the Loaded callback.
        /// </summary>
        private TextBox m_txtSubject;

        /// <summary>
        /// Conversation observed weakly by the header.
        /// </summary>
        private XPConversation m_conversation;

        #endregion

        #region Fields

		/// <summary>
		/// Registered without a change callback, so changes are seen only through the
		/// OnPropertyChanged override.
		/// </summary>
		public static readonly DependencyProperty ConversationProperty
			= DependencyProperty.Register("Conversation",
			typeof(XPConversation),
			typeof(ConversationHeader));
		
		/// <summary>
		/// Passed to ControlHelper whenever the subject box's context menu opens.
		/// </summary>
		public static readonly DependencyProperty CommandManagerProperty =
			DependencyProperty.Register("CommandManager",
			typeof(XPCommandManager), 
			typeof(ConversationHeader),
			new PropertyMetadata(null));

		public static readonly DependencyProperty IsClosedProperty
            = DependencyProperty.Register("IsClosed",
                typeof(bool),
                typeof(ConversationHeader));

		public static readonly DependencyProperty CanSetSubjectProperty
            = DependencyProperty.Register("CanSetSubject",
                typeof(bool),
                typeof(ConversationHeader));

		public static readonly DependencyProperty IsCTIConferenceProperty
            = DependencyProperty.Register("IsCTIConference",
                typeof(bool),
                typeof(ConversationHeader));

		public static readonly DependencyProperty IsAlternativeContactSelectionAllowedProperty =
            DependencyProperty.Register("IsAlternativeContactSelectionAllowed",
                typeof(bool),
                typeof(ConversationHeader));

        public static readonly DependencyProperty AlternativeContactsSelectionProperty =
            DependencyProperty.Register("AlternativeContactsSelection",
                typeof(XPContact),
                typeof(ConversationHeader));

        #endregion
    }

    //==========================================================================

    /// <summary>
    /// Represents the <see cref="ConversationHeader"/> control with its <see cref="AutomationPeer"/>.
    /// </summary>
    public class ConversationHeaderAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Coordinates an initialization.
        /// </summary>
        public ConversationHeaderAutomationPeer(ConversationHeader owner) : base(owner) { }

        /// <summary>
        /// Provides the class name.
        /// </summary>
        protected override string GetClassNameCore() => "ConversationHeader";

        /// <summary>
        /// Provides the name of the conversation header.
        /// </summary>
        protected override string GetNameCore()
        {
            // Joins parts with ", ": first the member description, then for a two-party
            // conversation the department of an internal contact or the company and city of an
            // external one. For a conference, it appends the localized theme label and the
            // subject. For example, description "Support", internal, department " Sales " gives
            // "Support, Sales".
            var name = new StringBuilder();
            var conversationHeader = Owner as ConversationHeader;

            // Without an owning header or a conversation, the base name is used.
            if (conversationHeader?.Conversation == null) {
                return base.GetNameCore();
            }

            // When the description is empty, the later parts still begin with ", ", so the name
            // starts with a separator.
            if (!string.IsNullOrEmpty(conversationHeader.Conversation.PrimaryMember?.Description?.ToString())) {
                name.Append(conversationHeader.Conversation.PrimaryMember.Description.ToString()); 
            }

            if (!conversationHeader.Conversation.IsConference) {

                var contact = conversationHeader.Conversation.PrimaryMember?.Contact;

                if (contact != null) {

                    if (conversationHeader.Conversation.PrimaryMember.IsInternal)
                    {
                        // Internal members contribute only the trimmed department, and only when
                        // it is not empty after trimming.
                        if (contact.BaseContact?.Department?.Value != null)
                        {
                            string department = contact.BaseContact.Department.Value.ToString().Trim();
                            if (!String.IsNullOrEmpty(department))
                            {
                                name.Append(", ").Append(department);
                            }
                        }
                    }

                    // External members contribute the company, then the city, each trimmed and
                    // skipped when empty. For example, company "C" and city "X" append ", C, X".
                    if (!conversationHeader.Conversation.PrimaryMember.IsInternal)
                    {
                        var company = contact.BaseContact?.Company?.Value?.ToString()?.Trim();
                        var city = contact.BaseContact?.City?.Value?.ToString()?.Trim();

                        if (!String.IsNullOrEmpty(company))
                        {
                            name.Append(", ").Append(company);
                        }

                        if (!String.IsNullOrEmpty(city))
                        {
                            name.Append(", ").Append(city);
                        }
                    }
                }
            }
            else if (!String.IsNullOrEmpty(conversationHeader.Conversation.Subject)) {

                // Used only for conferences that have a subject: appends the localized theme
                // label, a colon and the subject.
                name.Append(", ").Append(Resource.Principal_ConversationTheme)
                                 .Append(": ").Append(conversationHeader.Conversation.Subject);
            }

            // An empty result falls back to the base name.
            return name.Length > 0 ? name.ToString() : base.GetNameCore();
        }


        /// <summary>
        /// Gets help text for the System.Windows.Controls.Control that is associated with the System.Windows.Automation.Peers.AutomationPeer.
        /// </summary>
        protected override string GetHelpTextCore()
        {
            // A help text set on the element takes priority; the localized default is used only
            // when none is set.
            string helpText = base.GetHelpTextCore();
            if (string.IsNullOrEmpty(helpText)) {
				return Resource.ScreenReader_ConversationHeaderControlHelpText;
            }

            return helpText;
        }

        /// <summary>
        /// Provides the ControlType of the ConversationHeader.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Group;
    }
}
