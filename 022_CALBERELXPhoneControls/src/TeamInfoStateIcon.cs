/*
 * Shows one icon for a contact's team short-info state and hides the control when the state has no
 * icon. A change of ShortInfoState and template application both route to SetIcon. SetIcon picks a
 * brush by key from a resource dictionary shared by all instances. For PickUpIsPossible it also
 * starts an opacity animation, which StopAnimation removes on the next state change or on unload.
 * ConsiderBusy decides whether Busy and Offline get an icon, and ConsiderCollapse decides between
 * Collapsed and Hidden.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Controls
{
   [Category("CALBEREL Additional")]
   [Description("XPhone team info short info state icon control.")]
   public sealed class TeamInfoStateIcon : IconPresenter
   {
      /// <summary>
      /// Loaded once per type and shared by every instance; SetIcon only reads brushes from it by
      /// key.
      /// </summary>
      private static readonly ResourceDictionary s_dictionary = Application.LoadComponent(new Uri("/CALBEREL.XPhone.Styling;component/VectorGraphics/VectorIcons.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;

      /// <summary>
      /// True only while the pickup opacity animation started by SetIcon is attached, so
      /// StopAnimation does nothing otherwise.
      /// </summary>
      private bool m_hasActiveAnimation;

      public static readonly DependencyProperty ShortInfoStateProperty = DependencyProperty.Register("ShortInfoState", typeof(XPContactTeamState), typeof(TeamInfoStateIcon), new PropertyMetadata(OnShortInfoStateIconChanged));
      [Category("CALBEREL Additional")]
      [Description("Gets/Sets the Team Info short info state.")]
      public XPContactTeamState ShortInfoState
      {
         get { return (XPContactTeamState)GetValue(ShortInfoStateProperty); }
         set { SetValue(ShortInfoStateProperty, value); }
      }

      /// <summary>
      /// Defaults to false, so Busy and Offline show no icon unless this is set.
      /// </summary>
      public static readonly DependencyProperty ConsiderBusyProperty = DependencyProperty.Register("ConsiderBusy", typeof(bool), typeof(TeamInfoStateIcon), new PropertyMetadata());
      [Category("CALBEREL Additional")]
      [Description("Specifies whether the busy states will be considered.")]
      public bool ConsiderBusy
      {
         get { return (bool)GetValue(ConsiderBusyProperty); }
         set { SetValue(ConsiderBusyProperty, value); }
      }

      /// <summary>
      /// Defaults to true. Collapsed gives up the icon's layout space, while Hidden (when false)
      /// keeps it, so neighbouring elements do not shift.
      /// </summary>
      public static readonly DependencyProperty ConsiderCollapseProperty = DependencyProperty.Register("ConsiderCollapse", typeof(bool), typeof(TeamInfoStateIcon), new PropertyMetadata(true));
      [Category("CALBEREL Additional")]
      [Description("Specifies whether control will be collapsed instead of hidden if no state will be displayed.")]
      public bool ConsiderCollapse
      {
         get { return (bool)GetValue(ConsiderCollapseProperty); }
         set { SetValue(ConsiderCollapseProperty, value); }
      }

      static TeamInfoStateIcon()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(TeamInfoStateIcon), new FrameworkPropertyMetadata(typeof(TeamInfoStateIcon)));
      }

      public TeamInfoStateIcon()
      {
         Unloaded += OnUnloaded;
      }

      void OnUnloaded(object sender, RoutedEventArgs e)
      {
         StopAnimation();
         // The handler detaches itself, so it runs at most once per instance.
         Unloaded -= OnUnloaded;
      }

      void StopAnimation()
      {
         if (m_hasActiveAnimation)
         {
            // Passing null removes the animation, so Opacity returns to its base value instead of
            // staying at the last animated value.
            BeginAnimation(OpacityProperty, null);
            m_hasActiveAnimation = false;
         }
      }

      /// <summary>
      /// The callback fires only when the effective value changes, so a control that keeps the
      /// default state relies on OnApplyTemplate to get its icon.
      /// </summary>
      static void OnShortInfoStateIconChanged(DependencyObject a_d, DependencyPropertyChangedEventArgs a_args)
      {
         TeamInfoStateIcon teamInfoStateIcon = a_d as TeamInfoStateIcon;
         if (teamInfoStateIcon != null)
         {
            teamInfoStateIcon.SetIcon((XPContactTeamState)a_args.NewValue);
         }
      }

      public override void OnApplyTemplate()
      {
         // Applies the current state once the template exists, covering a value that never raised
         // a change callback.
         SetIcon(ShortInfoState);
         base.OnApplyTemplate();
      }

      void SetIcon(XPContactTeamState a_state)
      {
         // Any running pickup animation is removed first, so switching from PickUpIsPossible to
         // another state does not leave the new icon fading.
         StopAnimation();

         switch (a_state)
         {
            // Both forward variants share the same transfer brush.
            case XPContactTeamState.Forward:
            case XPContactTeamState.ForwardFollowMe:
            {
               Icon = s_dictionary["TransferOnHoverDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.DoNotDisturb:
            {
               Icon = s_dictionary["StatusCallProtectionDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.ACDReady:
            {
               Icon = s_dictionary["TeamDeskACDStateReadyContactDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.ACDNotReady:
            {
               Icon = s_dictionary["TeamDeskACDStateSignedOffContactDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.ACDBusy:
            {
               Icon = s_dictionary["TeamDeskACDStateBusyContactDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.ACDWorkingAfterCall:
            {
               Icon = s_dictionary["TeamDeskACDStatePostprocessingContactDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;
               break;
            }
            case XPContactTeamState.PickUpIsPossible:
            {
               Icon = s_dictionary["AcceptForwardedCallGreenDrawingBrush"] as DrawingBrush;
               Visibility = Visibility.Visible;

               // Each one-second cycle starts at opacity 0.1 and eases up to 1 along the spline.
               // RepeatBehavior(3) runs three cycles, about three seconds in all.
               DoubleAnimationUsingKeyFrames offsetAnimation = new DoubleAnimationUsingKeyFrames
               {
                  RepeatBehavior = new RepeatBehavior(3),
                  Duration = new Duration(TimeSpan.FromSeconds(1))
               };
               offsetAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(0.1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))));
               offsetAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000)), new KeySpline(0.25, 0.5, 0.75, 1)));
               offsetAnimation.KeyFrames.Add(new LinearDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(2000))));
               offsetAnimation.TryFreeze();

               // With the default FillBehavior the final opacity of 1 is held after the last
               // cycle, until StopAnimation detaches the animation.
               BeginAnimation(OpacityProperty, offsetAnimation);

               m_hasActiveAnimation = true;

               break;
            }
            case XPContactTeamState.Busy:
            case XPContactTeamState.Offline:
            {
               // Busy and Offline use the busy brush only when ConsiderBusy is true; otherwise
               // they fall through to the same hiding as unknown states.
               if (ConsiderBusy)
               {
                  Icon = s_dictionary["StatusBusyDrawingBrush"] as DrawingBrush;
                  Visibility = Visibility.Visible;
                  break;
               }

               Icon = null;
               Visibility = ConsiderCollapse ? Visibility.Collapsed : Visibility.Hidden;
               break;
            }
            // Any other state, including the enum's default value, clears the icon and hides or
            // collapses the control.
            default:
            {
               Icon = null;
               Visibility = ConsiderCollapse ? Visibility.Collapsed : Visibility.Hidden;
               break;
            }
         }
      }
   }
}
