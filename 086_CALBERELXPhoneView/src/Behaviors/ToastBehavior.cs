/*
 * Plays the configured notification sound once, when a toast window first loads, unless its
 * ConversationToasterViewModel marks the conversation as chat or CTI. A DataContext of any other
 * type still plays the sound. Errors are logged through the master view model's logger instead of
 * propagating.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
    /// <summary>
    /// Toast behavior
    /// </summary>
    /// <seealso cref="Microsoft.Xaml.Behaviors.Behavior{System.Windows.Window}" />
    public class ToastBehavior : Behavior<Window>
    {
        #region [Overrides]

        protected override void OnAttached( )
        {
            base.OnAttached( );

            AssociatedObject.Loaded += Toast_Loaded;
        }

        protected override void OnDetaching( )
        {
            if( AssociatedObject != null )
            {
                AssociatedObject.Loaded -= Toast_Loaded;
            }
            base.OnDetaching( );
        }

        #endregion [Overrides]

        #region [Private methods]

        private void Toast_Loaded( object a_sender, RoutedEventArgs a_e )
        {
            try
            {
                // Unsubscribing first means the sound plays at most once per window even if Loaded
                // fires again; the later removal in OnDetaching then has nothing left to remove.
                AssociatedObject.Loaded -= Toast_Loaded;

                //play sound, do not play on chat or cti
                bool playSound = true;

                if( AssociatedObject.DataContext is ConversationToasterViewModel vm )
                {
                    playSound = !vm.IsChat && !vm.IsCTI;
                }

                if( playSound )
                {
                    NotificationSoundPlayer.PlayNotificationSound( MasterViewModel.Instance.ClientConfiguration.NotificationSound );
                }
            }
            catch( Exception ex )
            {
                MasterViewModel.Instance.Logger.ERROR( ex );
            }
        }
        #endregion [Private methods]
    }
}
