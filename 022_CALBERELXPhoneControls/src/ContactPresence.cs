/*
 * Shows a contact's picture and presence status, keeping a local PresenceStatus copy in step with
 * the bound XPContact through a property observer, and exposing the control to screen readers as
 * an invokable button. Setting Contact moves the observer from the old contact to the new one and
 * copies the current status on the UI thread. Later status changes arrive through the observer's
 * handler, are marshalled to the dispatcher, and produce a spoken announcement. Handlers attached
 * in the constructor are removed on the first Unloaded, which also clears bindings and disposes
 * the observer. The automation peer builds its name from the contact and maps Invoke to a
 * ButtonBase.Click routed event.
 */
namespace CALBEREL.XPhone.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    using GalaSoft.MvvmLight.Messaging;

    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.UserPresence;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Model;

    using CALBEREL.XPhone.Properties;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;



    /// <summary>
    /// Employee picture and presence status control.
    /// </summary>
    [Category("CALBEREL Additional")]
    [Description("Displays XPhone contact picture and user presence.")]
    public class ContactPresence
        : Control
    {
        /// <summary>
        /// The property of the contact who's picture and status will be displayed.
        /// </summary>
        public static readonly DependencyProperty ContactProperty =
            DependencyProperty.Register(
                "Contact",
                typeof(XPContact),
                typeof(ContactPresence),
                new PropertyMetadata(OnContactChanged));

        /// <summary>
        /// The property which shows unknown user picture instead of factory picture.
        /// </summary>
        public static readonly DependencyProperty ShowUnknownUserInsteadOfFactoryPictureProperty =
            DependencyProperty.Register(
                "ShowUnknownUserInsteadOfFactoryPicture",
                typeof(Boolean),
                typeof(ContactPresence));

        /// <summary>
        /// The property which forces a special picture to be shown.
        /// </summary>
        public static readonly DependencyProperty ForceToShowPictureOfProperty =
            DependencyProperty.Register(
                "ForceToShowPictureOf",
                typeof(String),
                typeof(ContactPresence),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// The property to which the contact's presence status is bound.
        /// </summary>
        public static readonly DependencyProperty PresenceStatusProperty =
            DependencyProperty.Register(
                "PresenceStatus",
                typeof(AUPAppointmentStatus),
                typeof(ContactPresence),
                new PropertyMetadata(null));

        /// <summary>
        /// The IsHovered property to which another control (ContactADBookView) thid can bind.
        /// </summary>
        public static readonly DependencyProperty IsHoveredProperty =
            DependencyProperty.Register(
                "IsHovered",
                typeof(Boolean),
                typeof(ContactPresence),
                new PropertyMetadata(false));

        /// <summary>
        /// A property to which another control (ContactADBookView) can bind.
        /// </summary>
        public static readonly DependencyProperty IsSignalingEnabledProperty =
            DependencyProperty.Register(
                "IsSignalingEnabled",
                typeof(Boolean),
                typeof(ContactPresence),
                new PropertyMetadata(true));

        /// <summary>
        /// Specifies whether to display group picture or not.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPictureProperty =
            DependencyProperty.Register(
                "ShowGroupPicture",
                typeof(Boolean),
                typeof(ContactPresence),
                new PropertyMetadata(false));

        /// <summary>
        /// Registration of border brush for contact presence.
        /// </summary>
        public static readonly DependencyProperty ContactPresenceBorderBrushProperty =
            DependencyProperty.Register(
                "ContactPresenceBorderBrush",
                typeof(SolidColorBrush),
                typeof(ContactPresence),
                new PropertyMetadata(null));

        /// <summary>
        /// Class constructor.
        /// </summary>
        static ContactPresence()
        {
            // Points the default style lookup at this type, so the template comes from the theme
            // resource keyed by ContactPresence rather than from Control's style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ContactPresence),
                new FrameworkPropertyMetadata(typeof(ContactPresence)));
        }

        /// <summary>
        /// Each instance gets its own observer, created with the SynchronizationContext current on
        /// the thread that constructs the control and with the Strong source reference mode.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(
           ATPropertyObserver.SourceReference.Strong,
           System.Threading.SynchronizationContext.Current,
           true,
           true);

        /// <summary>
        /// Instantiates a new ContactPresence control.
        /// </summary>
        public ContactPresence()
        {
            // register message to receive ADBook changes
            m_observer.RegisterHandler(
                XPContact.PresenceStatusProperty,
                new Action<XPContact, System.ComponentModel.PropertyChangedEventArgs>(OnPresenceStatusChanged));
                
            // Loaded sets the screen reader name and help text, KeyDown turns Enter and Space into
            // a left click release, and Unloaded tears everything down.
            this.Loaded += ContactPresence_Loaded;
            this.KeyDown += ContactPresence_KeyDown;
            this.Unloaded += ContactPresence_Unloaded;
        }

        /// <summary>
        /// Teardown runs once: the handlers removed here are not attached again, so if the same
        /// instance is loaded later it gets no Loaded, KeyDown or Unloaded handling, and its
        /// observer stays disposed.
        /// </summary>
        private void ContactPresence_Unloaded(object a_sender, RoutedEventArgs a_args)
        {
            this.Loaded -= ContactPresence_Loaded;
            this.KeyDown -= ContactPresence_KeyDown;
            this.Unloaded -= ContactPresence_Unloaded;
            // If the template contains an Image that FindVisualChild locates, that Image's
            // bindings are cleared as well.
            var image = this.FindVisualChild<Image>();
            if( image != null )
            {
                BindingOperations.ClearAllBindings(image);
            }
            // If Contact was bound, clearing the binding returns it to its default of null, which
            // runs OnContactChanged and removes the old contact from the observer before the
            // observer is disposed below.
            BindingOperations.ClearAllBindings(this);

            m_observer.SafeDispose();
        }

        /// <summary>
        /// Is called when the property is changed.
        /// </summary>
        /// <param name="a_dependencyObject">ContactPresence control.</param>
        /// <param name="a_args">DependencyPropety changed args.</param>
        private static void OnContactChanged(
            DependencyObject a_dependencyObject,
            DependencyPropertyChangedEventArgs a_args)
        {
            // The callback is shared by all instances; anything other than a ContactPresence is
            // ignored.
            var self = a_dependencyObject as ContactPresence;
            if (self == null)
            {
                return;
            }

            // NewValue may be null, and the direct cast accepts that.
            var newItem = (XPContact)a_args.NewValue;
            var oldItem = a_args.OldValue as XPContact;
            if (oldItem != null)
            {
                // The previous contact is dropped first, so its later status changes no longer
                // reach this control.
                self.m_observer.RemoveSource(oldItem);
            }
            
            // When Contact is cleared, PresenceStatus keeps its last value; nothing here resets
            // it.
            if (newItem == null)
            {
                return;
            }

            // copy current presence status
            if (self.Dispatcher.CheckAccess())
            {
                self.PresenceStatus = self.Contact.PresenceStatus;
            }
            else
            {
                // The queued lambda reads self.Contact when it runs, not newItem. If Contact
                // changes again before then, the newer contact's status is the one copied.
                self.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => { self.PresenceStatus = self.Contact.PresenceStatus; }));
            }

            // register message to receive ADBook changes
            self.m_observer.AddOrReplaceSource(
               self.Contact,
               ATPropertyObserver.SourceReference.Default);
        }

        /// <summary>
        /// Contact being displayed and being looked up for presence status.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Gets/Sets the target contact for whom the picture and presence status will be displayed.")]
        public XPContact Contact
        {
            get
            {
                return (XPContact)GetValue(ContactProperty);
            }

            set
            {
                SetValue(ContactProperty, value);
            }
        }

        /// <summary>
        /// Show unknown user picture instead of factory picture.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Show unknown user picture instead of factory picture.")]
        public Boolean ShowUnknownUserInsteadOfFactoryPicture
        {
            get
            {
                return (Boolean)GetValue(ShowUnknownUserInsteadOfFactoryPictureProperty);
            }
            set
            {
                SetValue(ShowUnknownUserInsteadOfFactoryPictureProperty, value);
            }
        }

        /// <summary>
        /// Force to show special picture. (e.g. "External")
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Force To Show special picture. (e.g. \"External\")")]
        public String ForceToShowPictureOf
        {
            get
            {
                return (String)GetValue(ForceToShowPictureOfProperty);
            }
            set
            {
                SetValue(ForceToShowPictureOfProperty, value);
            }
        }

        /// <summary>
        /// Presence status of the contact being displayed.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Gets/Sets the contact's presence status.")]
        public AUPAppointmentStatus PresenceStatus
        {
            get
            {
                return (AUPAppointmentStatus)GetValue(PresenceStatusProperty);
            }

            // Only the CLR setter is private. The property is registered as a normal dependency
            // property, so SetValue with PresenceStatusProperty can still write it.
            private set
            {
                SetValue(PresenceStatusProperty, value);
            }
        }

        /// <summary>
        /// Specifies whether the control was hovered.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Specifies whether the control was hovered.")]
        public Boolean IsHovered
        {
            get { return (Boolean)GetValue(IsHoveredProperty); }
            set { SetValue(IsHoveredProperty, value); }
        }

        /// <summary>
        /// Specifies whether telephony signaling is displayed by the control.
        /// </summary>
        [Category("CALBEREL Additional")]
        [Description("Specifies whether the telephony signaling is displayed by the control.")]
        public Boolean IsSignalingEnabled
        {
            get { return (Boolean)GetValue(IsSignalingEnabledProperty); }
            set { SetValue(IsSignalingEnabledProperty, value); }
        }

        /// <summary>
        /// Specifies whether the group picture will be displayed.
        /// </summary>
        public Boolean ShowGroupPicture
        {
            get { return (Boolean)GetValue(ShowGroupPictureProperty); }
            set { SetValue(ShowGroupPictureProperty, value); }
        }

        /// <summary>
        /// Brush for the presence border, with a default value of null.
        /// </summary>
        public SolidColorBrush ContactPresenceBorderBrush
        {
            get { return (SolidColorBrush)GetValue(ContactPresenceBorderBrushProperty); }
            set { SetValue(ContactPresenceBorderBrushProperty, value); }
        }

        /// <summary>
        /// Is called when the contact's presence status was changed.
        /// </summary>
        /// <param name="a_contact">Contact whose status was changed.</param>
        /// <param name="a_args">Specified changed property details.</param>
        private void OnPresenceStatusChanged(
            XPContact a_contact,
            System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            // The observer may call back on any thread. The old status is read before it is
            // overwritten so the announcement can compare the two values; for example, a change
            // from Available to Busy is announced, while a notification carrying the same status
            // object is not.
            if (this.Dispatcher.CheckAccess())
            {
                var oldStatus = this.PresenceStatus;
                this.PresenceStatus = a_contact.PresenceStatus;
                AnnouncePresenceChange(oldStatus, a_contact.PresenceStatus, a_contact.DisplayName);
            }
            else
            {
                // The queued path reads a_contact.PresenceStatus when it runs, so it applies and
                // announces the latest value, not the value at the time of the notification.
                this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() => 
                    { 
                        var oldStatus = this.PresenceStatus;
                        this.PresenceStatus = a_contact.PresenceStatus;
                        AnnouncePresenceChange(oldStatus, a_contact.PresenceStatus, a_contact.DisplayName);
                    }));
            }
        }

        /// <see cref="Control.OnPreviewMouseRightButtonUp">See base class.</see>
        protected override void OnPreviewMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs a_e)
        {
            // Marking the tunnelling event handled stops the bubbling MouseRightButtonUp from
            // reaching ordinary handlers on this element and its ancestors. The base
            // implementation is not called.
            a_e.Handled = true;
        }

        private void ContactPresence_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures, such as a missing resource or contact, are only written to debug
                // output, so loading always continues.
                UpdateAccessibilityProperties();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error loading ContactPresence: {ex}");
            }
        }

        private void ContactPresence_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Enter and Space raise a synthetic MouseLeftButtonUp with timestamp 0, so
                // keyboard users reach the same handlers as a left click release. Other keys stay
                // unhandled.
                if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Space)
                {
                    this.RaiseEvent(new System.Windows.Input.MouseButtonEventArgs(
                        System.Windows.Input.Mouse.PrimaryDevice,
                        0,
                        System.Windows.Input.MouseButton.Left)
                    {
                        RoutedEvent = UIElement.MouseLeftButtonUpEvent
                    });
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error handling KeyDown: {ex}");
            }
        }

        private void AnnouncePresenceChange(AUPAppointmentStatus oldStatus, AUPAppointmentStatus newStatus, string contactName)
        {
            try
            {
                // Nothing is announced when == reports the two statuses equal.
                if (oldStatus == newStatus) return;

                // With no name, the same resource text that also forms the middle of the message
                // is used as the name.
                string displayName = contactName ?? Resource.ScreenReader_ContactPresenceContactPresenceChanged1;
                // The announcement has the form "name, resource text, status ToString" joined by
                // single spaces.
                string currentAnnouncement = $"{displayName} {Resource.ScreenReader_ContactPresenceContactPresenceChanged1} {newStatus}";

                // The MenuOpened event carries the temporary Name to screen readers, and it is
                // raised only when some client listens for it.
                if (AutomationPeer.ListenerExists(AutomationEvents.MenuOpened))
                {
                    // Returns the element's existing peer, or one created through
                    // OnCreateAutomationPeer.
                    var element = UIElementAutomationPeer.CreatePeerForElement(this);

                    if (element != null)
                    {
                        // The Name is overwritten only for the duration of the announcement; the
                        // queued call below restores the usual name and help text.
                        AutomationProperties.SetName(this, currentAnnouncement);

                        element.RaiseAutomationEvent(AutomationEvents.MenuOpened);

                        // Background priority runs the restore after the pending event work at
                        // higher priorities has been processed.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            UpdateAccessibilityProperties();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error announcing presence change: {ex}");
            }
        }   

        private void UpdateAccessibilityProperties()
        {
            try
            {
                // With no Contact, both parts are null and the name becomes " - ". For a contact
                // with DisplayName D whose status prints as S, the name is "D - S".
                string displayName = Contact?.DisplayName;
                string presenceStatus = Contact?.PresenceStatus?.ToString();

                AutomationProperties.SetName(this, displayName + " - " + presenceStatus);
                // Placeholder {0} receives the display name and {1} the status; if the resource is
                // null, the help text is empty.
                AutomationProperties.SetHelpText(this, string.Format(Resource.ScreenReader_ContactPresenceUpdatedHelp1 ?? "", displayName, presenceStatus));

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"Error updating accessibility properties: {ex}");
            }
        }

        /// <summary>
        /// Replaces the default peer, so UI Automation sees a button that supports the Invoke
        /// pattern.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ContactPresenceAutomationPeer(this);
        }
    }

    /// <summary>
    /// UI Automation view of ContactPresence: a button-type element whose name, help text and item
    /// status are taken from the owner's Contact at the time of each query.
    /// </summary>
    public class ContactPresenceAutomationPeer : FrameworkElementAutomationPeer, System.Windows.Automation.Provider.IInvokeProvider
    {
        private readonly ContactPresence _owner;

        public ContactPresenceAutomationPeer(ContactPresence owner) : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Fixed class name, independent of any subclass.
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "ContactPresence";
        }

        protected override string GetNameCore()
        {
             string displayName = _owner.Contact?.DisplayName;
             // Uses the status's Name property, whereas UpdateAccessibilityProperties uses the
             // status's ToString, so the two texts can differ. With no contact or status, the
             // corresponding part is empty.
             string presenceStatus = _owner.Contact?.PresenceStatus?.Name?.ToString();

             return displayName + " - " + presenceStatus;
        }

        protected override string GetHelpTextCore()
        {
            var contact = _owner.Contact;
            string displayName = contact?.DisplayName;

            // Only the display name, as {0}, is passed to the format string; if the resource is
            // null, the help text is empty.
            return string.Format(Resource.ScreenReader_ContactPresenceHelp1 ?? "", displayName);

        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as Button, which matches the Invoke pattern exposed below.
            return System.Windows.Automation.Peers.AutomationControlType.Button;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returning this peer for Invoke is what lets automation clients call Invoke().
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Children are filtered by their bounding rectangle: zero-width or zero-height children,
        /// such as collapsed ones, are dropped. A null result from the base is passed through
        /// unchanged.
        /// </summary>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            var children = base.GetChildrenCore();

            if (children == null)
                return null;

            var visibleChildren = new System.Collections.Generic.List<AutomationPeer>();
            foreach (var child in children)
            {
                try
                {
                    var rect = child.GetBoundingRectangle();

                    if (rect.Width > 0 && rect.Height > 0)
                    {
                        visibleChildren.Add(child);
                    }
                }
                catch
                {
                    // A child whose rectangle cannot be obtained is kept rather than hidden.
                    visibleChildren.Add(child);
                }
            }
            return visibleChildren;
        }

        protected override string GetItemStatusCore()
        {
            // Falls back to the literal "Unknown" when there is no contact or status.
            return _owner.Contact?.PresenceStatus?.ToString() ?? "Unknown";
        }

        public void Invoke()
        {
            // Raises ButtonBase.ClickEvent on the control itself, so only Click handlers on this
            // element or its ancestors react. This differs from the keyboard path, which raises
            // MouseLeftButtonUp.
            _owner.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
        }
    }
}
