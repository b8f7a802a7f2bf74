/*
 * Asks the handler to show a message dialog and report the user's choice as a MessageBoxResult
 * through the callback. The five constructors build on one another, each adding parameters to the
 * previous one: text and caption, then buttons, then owner, then a hyperlink, then custom button
 * texts. Any value a constructor does not take keeps its default.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class MessageDialogMessage : MessengerViewControllerCallbackArgs<MessageBoxResult>
    {
        public string Message { get; }

        public string Caption { get; }

        /// <summary>
        /// With the text-and-caption-only constructor this stays at its default,
        /// MessageBoxButton.OK, because that member has the value 0.
        /// </summary>
        public MessageBoxButton Button { get; }

        /// <summary>
        /// Null unless the eight-argument constructor is used, and the same holds for
        /// SecondButtonText.
        /// </summary>
        public string FirstButtonText { get; }

        public string SecondButtonText { get; }

        /// <summary>
        /// A tuple of three strings and a flag, stored as given; it is null unless one of the two
        /// longest constructors is used.
        /// </summary>
        public Tuple<string, string, string, bool> Hyperlink { get; }


        public MessageDialogMessage(string a_message, string a_caption, Action<MessageBoxResult> a_callback) : base(ViewControllerMessageState.CreateMessageDialog, a_callback)
        {
            Message = a_message;
            Caption = a_caption;
        }


        public MessageDialogMessage(string a_message, string a_caption, MessageBoxButton a_button, Action<MessageBoxResult> a_callback) : base(ViewControllerMessageState.CreateMessageDialog, a_callback)
        {
            Message = a_message;
            Caption = a_caption;
            Button = a_button;
        }


        public MessageDialogMessage(string a_message, string a_caption, MessageBoxButton a_button, Window a_owner, Action<MessageBoxResult> a_callback) : base(ViewControllerMessageState.CreateMessageDialog, a_callback)
        {
            Message = a_message;
            Caption = a_caption;
            Button = a_button;   
            Owner = a_owner;
        }


        public MessageDialogMessage(string a_message, string a_caption, MessageBoxButton a_button, Window a_owner, Tuple<string, string, string, bool> a_hyperlink, Action<MessageBoxResult> a_callback) : base(ViewControllerMessageState.CreateMessageDialog, a_callback)
        {
            Message = a_message;
            Caption = a_caption;
            Button = a_button;
            Owner = a_owner;
            Hyperlink = a_hyperlink;
        }


        public MessageDialogMessage(string a_message, string a_caption, MessageBoxButton a_button, Window a_owner, string a_firstButtonText, string a_secondButtonText, Tuple<string,string,string,bool> a_hyperlink, Action<MessageBoxResult> a_callback) : base(ViewControllerMessageState.CreateMessageDialog, a_callback)
        {
            Message = a_message;
            Caption = a_caption;
            Button = a_button;
            Owner = a_owner;
            FirstButtonText = a_firstButtonText;
            SecondButtonText = a_secondButtonText;
            Hyperlink = a_hyperlink;
        }
    }
}
