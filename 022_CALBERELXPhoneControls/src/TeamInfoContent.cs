/*
 * Shows a contact's team info inside a popup flyout and loads the contact's next appointment each
 * time the control is loaded. OnLoaded runs the request only when the control's direct parent is
 * an open Popup. OnLoaded and OnUnloaded share m_loadCts and m_isUnloaded, which together mark a
 * pending request as stale. OnUnloaded clears NextAppointment, so each load starts from null.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Controls
{
   [Category("CALBEREL Additional")]
   [Description("XPhone team info flyout content control.")]
   public sealed class TeamInfoContent : ContentControl
   {
      #region dependency properties

      /// <summary>
      /// Holds no data of its own; OnLoaded writes a fresh timestamp string into it on every load,
      /// so anything bound to it sees a new value.
      /// </summary>
      public static readonly DependencyProperty ForceUpdateTriggerProperty = DependencyProperty.Register("ForceUpdateTrigger", typeof(string), typeof(TeamInfoContent), new PropertyMetadata());
      [Category("CALBEREL Additional")]
      [Description("Gets/Sets ForceUpdateTrigger.")]
      public string ForceUpdateTrigger
      {
         get { return (string)GetValue(ForceUpdateTriggerProperty); }
         set { SetValue(ForceUpdateTriggerProperty, value); }
      }

      public static readonly DependencyProperty ContactProperty = DependencyProperty.Register("Contact", typeof(XPContact), typeof(TeamInfoContent), new PropertyMetadata(null));
      public XPContact Contact
      {
         get { return (XPContact)GetValue(ContactProperty); }
         set { SetValue(ContactProperty, value); }
      }

      public static readonly DependencyProperty NextAppointmentProperty = DependencyProperty.Register("NextAppointment", typeof(string), typeof(TeamInfoContent), new PropertyMetadata(null));
      public string NextAppointment
      {
         get { return (string)GetValue(NextAppointmentProperty); }
         set { SetValue(NextAppointmentProperty, value); }
      }

      public static readonly DependencyProperty SetContactPresenceCommandProperty = DependencyProperty.Register("SetContactPresenceCommand", typeof(ICommand), typeof(TeamInfoContent), new PropertyMetadata(null));
      public ICommand SetContactPresenceCommand
      {
         get { return (ICommand)GetValue(SetContactPresenceCommandProperty); }
         set { SetValue(SetContactPresenceCommandProperty, value); }
      }

      public static readonly DependencyProperty SetContactPresenceCommandParameterProperty = DependencyProperty.Register("SetContactPresenceCommandParameter", typeof(object), typeof(TeamInfoContent), new PropertyMetadata(null));
      public object SetContactPresenceCommandParameter
      {
         get { return GetValue(SetContactPresenceCommandParameterProperty); }
         set { SetValue(SetContactPresenceCommandParameterProperty, value); }
      }

      /// <summary>
      /// Defaults to PlacementMode.Top; this class only stores the value and never reads it.
      /// </summary>
      public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(TeamInfoContent), new PropertyMetadata(PlacementMode.Top));
      public PlacementMode Placement
      {
         get { return (PlacementMode)GetValue(PlacementProperty); }
         set { SetValue(PlacementProperty, value); }
      }

      #endregion

      /// <summary>
      /// A new source is created on every load and cancelled on unload. It is never passed to the
      /// appointment request; only its cancelled flag is checked after the await, so results from
      /// an earlier load are dropped.
      /// </summary>
      private CancellationTokenSource m_loadCts;
      /// <summary>
      /// Set by OnUnloaded and reset by OnLoaded; a pending continuation reads it after its await.
      /// </summary>
      private bool m_isUnloaded;

      static TeamInfoContent()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(TeamInfoContent), new FrameworkPropertyMetadata(typeof(TeamInfoContent)));
      }

      public TeamInfoContent()
      {
         Loaded += OnLoaded;
         Unloaded += OnUnloaded;
      }

      async void OnLoaded(object a_sender, RoutedEventArgs a_args)
      {
         // The handler is async void, so the catches below swallow every exception; a failed
         // request leaves NextAppointment as it was.
         try
         {
            m_isUnloaded = false;
            // Cancelling the previous source marks any request still pending from an earlier load
            // as stale before a new one begins.
            m_loadCts?.Cancel();
            m_loadCts?.Dispose();
            m_loadCts = new CancellationTokenSource();

            // The string uses one-second resolution, so two loads within the same second write an
            // equal value and raise no change.
            ForceUpdateTrigger = DateTime.Now.ToString();

            XPContact contact = Contact;
            if (contact != null)
            {
               // The request runs only when the control sits directly in a Popup that is open.
               // Hosted anywhere else, NextAppointment stays null after an unload.
               Popup popup = Parent as Popup;
               if (popup?.IsOpen == true)
               {
                  string result = await contact.TeamInfo.GetNextAppointmentAsync();
                  // The order of these checks matters. If an unload ran during the await,
                  // m_loadCts is null, and the m_isUnloaded test short-circuits before m_loadCts
                  // is dereferenced.
                  if (!m_isUnloaded && !m_loadCts.IsCancellationRequested)
                  {
                     NextAppointment = result;
                  }
               }
            }
         }
         catch (OperationCanceledException) { }
         catch (Exception) { }
      }

      void OnUnloaded(object sender, RoutedEventArgs e)
      {
         // The flag is set first so that a continuation still waiting in OnLoaded discards its
         // result.
         m_isUnloaded = true;

         if (m_loadCts != null)
         {
            m_loadCts.Cancel();
            m_loadCts.Dispose();
            m_loadCts = null;
         }

         // Clearing the value means a reopened flyout shows no old appointment until the new
         // request completes.
         NextAppointment = null;
      }
   }
}
