/*
 * Window that shows the end of a call. It builds an EndCallControlViewModel from the navigation
 * item and the conversation window, and disposes that view model when the window closes.
 * TryCloseWindow closes the window on its dispatcher thread only if the given conversation equals
 * the view model's conversation. Double-clicking the picture brings the conversation host window
 * to the front.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Markup;

namespace CALBEREL.XPhone.View.Views;

public partial class EndCallControl : XWindow, IEndCallWindow, IComponentConnector
{
	public EndCallControl(ConversationNavigationItem a_navigationItem, Window a_conversationWindow)
	{
		// The DataContext is set before InitializeComponent, so bindings created while the XAML
		// loads resolve against the view model at once.
		base.DataContext = new EndCallControlViewModel(a_navigationItem, a_conversationWindow);
		InitializeComponent();
	}

	private void EndCallControl_OnClosed(object a_sender, EventArgs a_e)
	{
		if (base.DataContext is EndCallControlViewModel endCallControlViewModel)
		{
			endCallControlViewModel.Dispose();
		}
	}

	/// <summary>
	/// Dispatcher.Invoke is synchronous, so callers on other threads wait until the comparison and
	/// Close have run on the window's thread. A null argument, or a view model with no
	/// conversation, means no action.
	/// </summary>
	public void TryCloseWindow(XPConversation a_conversation)
	{
		if (a_conversation == null)
		{
			return;
		}
		base.Dispatcher?.Invoke(delegate
		{
			if (base.DataContext is EndCallControlViewModel endCallControlViewModel && endCallControlViewModel.Conversation != null && a_conversation.Equals(endCallControlViewModel.Conversation))
			{
				Close();
			}
		});
	}

	private void Picture_OnMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
	{
		// Only a double click acts; single and triple clicks are ignored.
		if (a_e.ClickCount != 2)
		{
			return;
		}
		EndCallControlViewModel endCallControlViewModel = base.DataContext as EndCallControlViewModel;
		if (endCallControlViewModel != null)
		{
			endCallControlViewModel.ConversationHostWindow.BringToTopAndSetFocus(null);
		}
	}
}
