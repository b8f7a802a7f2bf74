/*
 * Drives a contact-finder popup that is closed once a call number is chosen. The chosen
 * XPCallNumber is stored in the window's Tag, so the code that opened the window can read it after
 * Close. The view model subscribes to the default Messenger for two things: contact-selected
 * messages, and a disposal message that carries a conversation. The owner must set ParentWindow,
 * and Conversation for disposal, before messages arrive. Cleanup removes both subscriptions and
 * clears these properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
	public sealed class ContactFinderPopupViewModel : ViewModel
	{
		#region ctor
		public ContactFinderPopupViewModel()
		{
			// In the designer, no Messenger subscriptions are made.
			if( IsInDesignModeStatic )
				return;

			Messenger.Default.Register<ContactSelectedMessage>( this, HandleMessages );
			// Every popup receives this disposal message, but only the one whose Conversation
			// matches closes its window and cleans up.
			Messenger.Default.Register<XPConversation>( this, MessengerToken.ContactFinderDisposer, a_conversation =>
			{
				try
				{
					if( Conversation == a_conversation && ParentWindow != null )
					{
						ParentWindow.Close();
						Cleanup();
					}
				}
				catch( Exception tempException )
				{
					// The failure is both shown to the user through the ShowError token and
					// logged.
					Messenger.Default.Send( tempException.GetDetailedMessage( Logger ), MessengerToken.ShowError );
					Logger.ERROR( tempException );
				}
			});

			Logger.TRACE( "ContactFinderViewModel constructed" );
		}
		#endregion

		#region private void HandleMessages
		private void HandleMessages( ViewControllerMessage a_args  )
		{
			try
			{
				if( a_args == null )
					throw new Exception( "Null MessengerViewControllerState argument on HandleMessages(...) call." );

				if( a_args.State == ViewControllerMessageState.ContactSelected )
				{
					if( a_args is ContactSelectedMessage tempReturnMessage )
					{
						// ParentWindow must be set here; a null ParentWindow throws, and the catch
						// below only logs it. Calls are blocked when the "Finder" control's view
						// model disallows calls, has no selected contact, or the number is not a
						// valid phone number. If any link in the lookup chain has an unexpected
						// type, these checks are skipped and the call proceeds.
						var tempThis = ParentWindow.DataContext as ContactFinderPopupViewModel;
						if( tempThis != null )
						{
							var tempControl = tempThis.ParentWindow?.FindName( "Finder" ) as Control;
							if( tempControl != null )
							{
								var tempViewModel = tempControl.DataContext as CtrlContactFinderViewModel;
								if( tempViewModel != null )
								{
									if(    !tempViewModel.AllowCalls
									    || tempViewModel.SelectedContact == null
									    || !tempReturnMessage.SelectedNumber.CallNumber.GetCallNumber().IsValidPhoneNumber() )
											return;
								}
							}
						}

						// The window closed is the one carried by the message, which need not be
						// ParentWindow.
						MakeCall( tempReturnMessage.Window, tempReturnMessage.SelectedNumber );
					}
				}
			}
			catch( Exception tempException )
			{
			    // Unlike the other handlers, this one only logs errors and does not show them.
			    Logger.ERROR( tempException );
			}
		}
		#endregion



		#region public RelayCommands

		#region public MakeCallCommand
		private ICommand m_makeCallCommand;
		/// <summary>
		/// CanExecute is true only when the tuple, its window and its number are all non-null.
		/// </summary>
		public  ICommand  MakeCallCommand => m_makeCallCommand ?? (m_makeCallCommand = new RelayCommand<Tuple<Window, XPCallNumber>>( MakeCall, a_t => a_t?.Item1 != null && a_t.Item2 != null ));
		#endregion

		#endregion

		

		#region public properties

		#region public Conversation
		public XPConversation Conversation { get; set; }
		#endregion

		#region public ParentWindow
		public Window         ParentWindow { get; set; }
		#endregion

		#endregion



		#region private MakeCall
		private static void MakeCall( Window a_window, XPCallNumber a_number )
		{
			try
			{
				if( a_window != null && a_number != null )
				{
					// Tag is set before Close so that the number is already available when the
					// window's closing code runs.
					a_window.Tag = a_number;
					a_window.Close();
				}
			}
			catch( Exception tempException )
			{
				Messenger.Default.Send( tempException.GetDetailedMessage( Logger ), MessengerToken.ShowError );
				Logger.ERROR( tempException );
			}
		}
		#endregion


		#region private MakeCall (RelayCommand)
		private static void MakeCall( Tuple<Window, XPCallNumber> a_tuple )
		{
			MakeCall( a_tuple.Item1, a_tuple.Item2 );
		}
		#endregion



		#region public cleanup (overridden)
		public override void Cleanup()
		{
			// Both handlers are unregistered first, so no message reaches this instance after
			// ParentWindow is cleared.
			Messenger.Default.Unregister<XPConversation>( this, MessengerToken.ContactFinderDisposer );
			Messenger.Default.Unregister<ContactSelectedMessage>( this, HandleMessages );
			Conversation = null;
			ParentWindow = null;
			base.Cleanup();

			Logger.TRACE( "ContactFinderViewModel cleaned up" );
		}
		#endregion
	}
}
