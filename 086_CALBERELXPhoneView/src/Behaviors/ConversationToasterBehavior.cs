/*
 * Manages the lifetime of a conversation toast window. The behavior watches the conversation
 * manager's toaster collection. Once the toaster shown by this window is no longer in it, a
 * four-second DispatcherTimer closes the window, unless the user is hovering the window, has focus
 * in its text box or has typed a message. Mouse enter and text-box focus stop the timer, and
 * leaving re-checks whether to restart it. Closing releases the timer, observer, dashboard, view
 * model and bindings and detaches the behavior, while a found dashboard grows the window upward by
 * the dashboard height.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using CALBEREL.Atlas.Model;
using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.View.Behaviors
{
    internal sealed class ConversationToasterBehavior : Behavior<ConversationToaster>
    {
        /// <summary>
        /// Created with the SynchronizationContext that is current when the behavior is
        /// constructed. It is disposed when the window closes or the timer fires.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        private ConversationToasterViewModel m_viewModel;
        private DispatcherTimer m_timer;
        /// <summary>
        /// True while the mouse is over the window or its text box has keyboard focus. While it is
        /// set, collection changes and timer ticks do not close the window.
        /// </summary>
        private bool m_isWindowHovered;

        #region Methods

        /// <exclude />
        protected override void OnAttached()
        {
            base.OnAttached();
            Log.Write.TRACE("ConversationToasterBehavior.OnAttached");

            // The handler is registered before the collection is added as a source, so item
            // changes in the collection reach OnToastersItemChanged.
            m_observer.RegisterHandler<ATReadOnlyObservableCollection<XPCToast>>(ATReadOnlyObservableCollection<XPCToast>.ItemProperty, OnToastersItemChanged);
            m_observer.AddSource(MasterViewModel.Instance.Model.Main.ConversationManager.Toasters, ATPropertyObserver.SourceReference.Default);

            AssociatedObject.Loaded += ConversationToast_Loaded;
            AssociatedObject.Closed += ConversationToast_Closed;
            AssociatedObject.MouseEnter += ConversationToast_MouseEnter;
            AssociatedObject.MouseLeave += ConversationToast_MouseLeave;

            AssociatedObject.SizeChanged += ConversationToast_SizeChanged;
        }

        protected override void OnDetaching()
        {
            Log.Write.TRACE("ConversationToasterBehavior.OnDetaching");

            var window = AssociatedObject;
            if (window != null)
            {
                window.Loaded -= ConversationToast_Loaded;
                window.Closed -= ConversationToast_Closed;
                window.MouseEnter -= ConversationToast_MouseEnter;
                window.MouseLeave -= ConversationToast_MouseLeave;
                AssociatedObject.SizeChanged -= ConversationToast_SizeChanged;
            }

            base.OnDetaching();
        }

        private void ConversationToast_Loaded(object a_sender, RoutedEventArgs a_args)
        {
            try
            {
                Log.Write.TRACE("ConversationToasterBehavior target loaded");

                var window = AssociatedObject;
                if (window == null)
                {
                    return;
                }

                // The view model is captured only here. Until the window loads, the collection and
                // mouse-leave paths return early because m_viewModel is null.
                m_viewModel = window.DataContext as ConversationToasterViewModel;

                // Set focus handlers
                var textBox = window.FindVisualChild<XTextBox>();
                if (textBox != null)
                {
                    textBox.GotKeyboardFocus += OnTextboxGotKeyboardFocus;
                    textBox.LostKeyboardFocus += OnTextboxLostKeyboardFocus;
                }

                // Stop smart resizing
                window.MinWidth = window.ActualWidth;
                window.MaxWidth = window.ActualWidth;

                AssociatedObject.Dashboard.Found += Dashboard_Found;
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void ConversationToast_Closed(object a_sender, EventArgs a_args)
        {
            try
            {
                Log.Write.TRACE("ConversationToasterBehavior target closed");

                StopTimer();
                m_observer.SmartDispose();

                var window = AssociatedObject;
                if (window == null)
                {
                    return;
                }

                var textBox = window.FindVisualChild<XTextBox>();
                if (textBox != null)
                {
                    textBox.GotKeyboardFocus -= OnTextboxGotKeyboardFocus;
                    textBox.LostKeyboardFocus -= OnTextboxLostKeyboardFocus;
                }

                AssociatedObject.Dashboard.Found -= Dashboard_Found;
                AssociatedObject.Dashboard.Dispose();

                // DataContext is cleared before the close command runs. The command receives the
                // window as its parameter, with Tag set to true first.
                window.DataContext = null;

                if (m_viewModel != null)
                {
                    if (m_viewModel.CloseToasterCommand != null && m_viewModel.CloseToasterCommand.CanExecute(window))
                    {
                        window.Tag = true;
                        m_viewModel.CloseToasterCommand.Execute(window);
                    }
                    m_viewModel.Cleanup();
                    m_viewModel = null;
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
            finally
            {
                // These steps run even if the cleanup above threw. Detach leads to OnDetaching,
                // which unhooks the window events.
                BindingOperations.ClearAllBindings(AssociatedObject);
                base.Detach();
            }
        }

        private void ConversationToast_MouseEnter(object a_sender, MouseEventArgs a_args)
        {
            m_isWindowHovered = true;
            StopTimer();

            // The toast is activated on hover only while the main window is minimized.
            var window = Application.Current.MainWindow;
            if (window != null && window.WindowState == WindowState.Minimized)
            {
                AssociatedObject?.Activate();
            }
        }

        private void ConversationToast_MouseLeave(object a_sender, MouseEventArgs a_args)
        {
            m_isWindowHovered = false;
            StartTimerIfToasterNotAvailable();
        }

        private void OnTextboxGotKeyboardFocus(object a_sender, KeyboardFocusChangedEventArgs a_args)
        {
            m_isWindowHovered = true;
            StopTimer();
        }

        private void OnTextboxLostKeyboardFocus(object a_sender, KeyboardFocusChangedEventArgs a_args)
        {
            m_isWindowHovered = false;
            StartTimerIfToasterNotAvailable();
        }

        private void OnToastersItemChanged(ATReadOnlyObservableCollection<XPCToast> a_toasters, PropertyChangedEventArgs a_args)
        {
            try
            {
                Log.Write.TRACE("ConversationToasterBehavior.OnToastersItemChanged");

                // While the window is hovered the check is deferred. Leaving the window or the
                // text box re-runs it through StartTimerIfToasterNotAvailable.
                if (a_toasters == null || m_isWindowHovered || m_viewModel == null)
                {
                    return;
                }

                // ToList takes a snapshot before the search. A toaster counts as present only if
                // == matches the view model's Toaster.
                var toastFound = a_toasters.ToList().FirstOrDefault(a_t => a_t == m_viewModel.Toaster);

                if (toastFound == null)
                {
                    StartTimer();
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void StartTimerIfToasterNotAvailable()
        {
            try
            {
                Log.Write.TRACE("ConversationToasterBehavior.StartTimerIfToasterNotAvailable");

                // A non-blank Message blocks auto-closing, even when the toaster is gone.
                if (m_viewModel == null || !string.IsNullOrWhiteSpace(m_viewModel.Message))
                {
                    return;
                }

                var toastFound = MasterViewModel.Instance.Model.Main.ConversationManager.Toasters.FirstOrDefault(a_t => a_t == m_viewModel.Toaster);
                if (toastFound == null)
                {
                    StartTimer();
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void OnTimerTick(object a_sender, EventArgs a_args)
        {
            // A tick while hovered returns without stopping the timer, so it fires again four
            // seconds later.
            if (m_isWindowHovered)
            {
                Log.Write.TRACE("Toast window was hovered => do nothing");
                return;
            }

            Log.Write.TRACE("ConversationToasterBehavior.OnTimerTick");
            try
            {
                // Closing raises Closed, which calls StopTimer again. That second call does
                // nothing because m_timer is already null.
                StopTimer();
                m_observer.SmartDispose();
                AssociatedObject?.Close();
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void StartTimer()
        {
            Log.Write.TRACE("ConversationToasterBehavior.StartTimer");

            // Stopping the old timer first makes repeated calls restart the four-second countdown
            // instead of running several timers at once.
            if (m_timer != null)
            {
                StopTimer();
            }

            m_timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(4)
            };
            m_timer.Tick += OnTimerTick;
            m_timer.Start();
        }

        private void StopTimer()
        {
            Log.Write.TRACE("ConversationToasterBehavior.StopTimer");

            if (m_timer == null)
            {
                return;
            }

            m_timer.Stop();
            // The tick handler is detached and the field cleared, so StartTimer always builds a
            // fresh timer.
            m_timer.Tick -= OnTimerTick;
            m_timer = null;
        }

        private void Dashboard_Found(object a_sender, FoundEventArgs a_e)
        {
            if (!m_viewModel.CanShowDashboard)
            {
                return;
            }

            var dashboardCtrl = AssociatedObject.Dashboard;
            var dpi = VisualTreeHelper.GetDpi(AssociatedObject);

            // The height is parsed from the first found contact's Height string. For example, with
            // DpiScaleY 1.5 and a height of 150, dpiHeight is 100 and Top moves up by 91. The
            // dashboard then gets a height of 150, and the window grows by 150.
            var height = double.Parse(a_e.Contacts[0].Height);

            dashboardCtrl.Visibility = Visibility.Visible;
            if (height > 0)
            {
                var dpiHeight = height / dpi.DpiScaleY;

                UpdateToasterPositionValues(AssociatedObject, dpiHeight);
                dashboardCtrl.Height = dpiHeight * dpi.DpiScaleY;

                AssociatedObject.Height += dpiHeight * dpi.DpiScaleY;
            }
            else
            {
                // When the height is not positive, 50 / 1.5 is about 33.3 at DpiScaleY 1.5, so Top
                // moves up by about 24.3. The dashboard's MinHeight becomes 50, and the window
                // height is left unchanged.
                var size = 50 / dpi.DpiScaleY;

                UpdateToasterPositionValues(AssociatedObject, size);
                dashboardCtrl.MinHeight = size * dpi.DpiScaleY;
            }

            Log.Write.TRACE("Dashboard retrieved height: {0}; dashboard final height: {1}", new object[] { height, dashboardCtrl.Height });
        }

        private void UpdateToasterPositionValues(Window a_toaster, double a_newHeight)
        {
            // Lowering Top by the new height minus 9 makes the window grow upward. For example, a
            // new height of 100 lowers Top by 91.
            a_toaster.Top -= a_newHeight - 9;
        }

        private void ConversationToast_SizeChanged(object a_sender, SizeChangedEventArgs a_e)
        {
            // Any size change, including the growth from Dashboard_Found, makes the views manager
            // recompute the toaster positions.
            MasterViewModel.Instance.ApplicationController.ConversationsViewManager.UpdateToasterPositionValues();
        }
        #endregion
    }
}
