/*
 * Immutable holder of a message, the link text and the ICommand bound to the link, all set in the
 * constructor.
 */
using System.Windows.Input;

namespace CALBEREL.XPhone.Classes
{
	public class MessageWithHyperLink
	{
		public string Message { get; }

		public string HyperLinkText { get; }

		public ICommand HyperLinkCommand { get; }

		public MessageWithHyperLink(string message, string hyperLinkText, ICommand command)
		{
			Message = message;
			HyperLinkText = hyperLinkText;
			HyperLinkCommand = command;
		}
	}
}
