using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;


namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// This user control is displayed inside of a popup and provides additional
    /// information about a CC Queue.
    /// </summary>
    public sealed class CCQueueInfoContent : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set last in the constructor; visibility changes are ignored until this is true.
        /// </summary>
        private readonly bool m_initialized;
        private string      m_additionalCallCount;
        private ICommand    m_showQueueDetailsCommand;


        #region Events

        /// <summary>
        /// This event is raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Construction

        /// <summary>
        /// Static constructor.
        /// </summary>
        static CCQueueInfoContent()
        {
            // Makes the theme style keyed by this type apply, not the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CCQueueInfoContent), new FrameworkPropertyMetadata(typeof(CCQueueInfoContent)));
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public CCQueueInfoContent()
        {
            IsVisibleChanged += OnVisibleChanged;
            Unloaded += OnUnloaded;
            m_initialized = true;
        }
        #endregion


        #region ShowQueueDetailsCommand

        /// <summary>
        /// A command whose sole purpose is to
        /// show the queue details window.
        /// </summary>
        public ICommand ShowQueueDetailsCommand
        {
            get
            {
                // Created once on first access and reused; unloading clears it, so the next access
                // creates a new one.
                return m_showQueueDetailsCommand ?? (m_showQueueDetailsCommand = new RelayCommand(ShowQueueDetails));
            }
        }

        #endregion


        #region DependencyProperty - Placement

        /// <summary>
        /// Identifies the <see cref="Placement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(
            "Placement",
            typeof(PlacementMode),
            typeof(CCQueueInfoContent),
            new PropertyMetadata(PlacementMode.Top)
        );


        /// <summary>
        /// Gets/Sets the direction in which the popup is displayed.
        /// </summary>
        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        #endregion


        #region DependencyProperty - Contact

        /// <summary>
        /// Identifies the <see cref="Contact"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContactProperty = DependencyProperty.Register(
            "Contact",
            typeof(XPContact),
            typeof(CCQueueInfoContent)
        );


        /// <summary>
        /// Gets/sets the contact with the inspected call center info.
        /// </summary>
        public XPContact Contact
        {
            get { return (XPContact)GetValue(ContactProperty); }
            set { SetValue(ContactProperty, value); }
        }

        #endregion


        #region DependencyProperty - Group

        /// <summary>
        /// Identifies the <see cref="Group"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register(
            "Group",
            typeof(CLSGroup),
            typeof(CCQueueInfoContent)
        );


        /// <summary>
        /// Gets/sets the contact that represents the call center queue.
        /// </summary>
        public CLSGroup Group
        {
            get { return (CLSGroup)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        #endregion


        /// <summary>
        /// Occurs when the visibility of the control changes.
        /// </summary>
        /// <param name="a_sender">The object where the event handler is attached.</param>
        /// <param name="a_e">Event data.</param>
        private void OnVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            // WaitingCalls raises no change notice of its own. Raising it each time the control
            // becomes visible makes bindings re-read the queue, which also recomputes
            // AdditionalCallCount.
            if (m_initialized && IsVisible)
            {
                NotifyPropertyChanged("WaitingCalls");
            }
        }

        /// <summary>
        /// Occurs when the control is unloaded.
        /// </summary>
        /// <param name="a_sender">The object where the event handler is attached.</param>
        /// <param name="a_e">Event data.</param>
        private void OnUnloaded(object a_sender, RoutedEventArgs a_e)
        {
            // The visibility handler and the PropertyChanged subscribers stay, so a control that is
            // loaded again, e.g. in a popup opened again, refreshes its waiting calls when shown.
            m_showQueueDetailsCommand = null;
        }

        /// <summary>
        /// Notifies about a change of the property with given name.
        /// </summary>
        /// <param name="a_info">The property name.</param>
        private void NotifyPropertyChanged(string a_info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_info));
            }
        }


        /// <summary>
        /// Opens the call center queue details window.
        /// </summary>
        private void ShowQueueDetails()
        {
            // Group and Contact are handed to the details view together as one tuple.
            var result = new Tuple<CLSGroup, XPContact>(Group, Contact);
            Window window = null;
            // The factory sets window through the callback while Send runs. Show below relies on
            // that callback having run synchronously.
            Messenger.Default.Send(ViewFactoryCallbackMessage.CreateCallCenterQueueDetails(a_window => { window = a_window; }, Application.Current.MainWindow, result));
            window.Show();
        }


        #region WaitingCalls

        /// <summary>
        /// Gets the list of waiting calls which can be shown
        /// to the user.
        /// </summary>
        public IEnumerable<ATCallCenterCall> WaitingCalls
        {
            get
            {
                // Returns null when the contact, its call center info, the queue or its call list
                // is missing. AdditionalCallCount is then left as it was.
                if (Contact?.CallCenterInfo?.Queue?.Calls == null)
                {
                    return null;
                }
                // Calls are ordered by join time, oldest first.
                var list = new System.Collections.ObjectModel.ObservableCollection<ATCallCenterCall>(
                    Contact.CallCenterInfo.Queue.Calls.OrderBy(a_x => a_x.JoinedTime.ToLocalTime()));
                var count = list.Count;
                // Example: 5 waiting calls return the first three and set AdditionalCallCount to
                // "+ 2 Anrufe". Three or fewer set it to an empty string.
                if (count > 3)
                {
                    AdditionalCallCount = string.Format(string.Format("+ {0} Anrufe", count - 3));
                }
                else
                {
                    AdditionalCallCount = string.Empty;
                }
                return list.Take(3);
            }
        }
        #endregion


        #region AdditionalCallCount

        /// <summary>
        /// Gets/sets the additional call count value.
        /// </summary>
        public string AdditionalCallCount
        {
            get
            {
                return m_additionalCallCount;
            }
            set
            {
                // Only a repeated non-empty text is skipped. Setting null or empty always stores
                // the value and notifies again.
                if (!string.IsNullOrEmpty(m_additionalCallCount) &&
                    m_additionalCallCount == value)
                {
                    return;
                }
                m_additionalCallCount = value;
                NotifyPropertyChanged("AdditionalCallCount");
            }
        }
        #endregion
    }
}
