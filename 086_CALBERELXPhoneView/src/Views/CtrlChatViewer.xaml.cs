/*
 * Scrolls each newly added chat message into view and copies its text to an optional live-region
 * TextBlock.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Chat messages of a conversation. A new message is written to the ExternalLiveRegion so screen readers read it.
    /// </summary>
    public partial class CtrlChatViewer
    {
        public CtrlChatViewer()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)MessagesList.Items).CollectionChanged += Messages_CollectionChanged;
        }

        public TextBlock ExternalLiveRegion { get; set; }

        /// <summary>
        /// Unsubscribing here is what stops the handler once the view is discarded.
        /// </summary>
        public void Cleanup()
        {
            ((INotifyCollectionChanged)MessagesList.Items).CollectionChanged -= Messages_CollectionChanged;
            MessagesList.ClearAllBindings();
        }

        private void Messages_CollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_e)
        {
            // Only Add is handled, and only its first new item; when several messages arrive in
            // one change, only the first is scrolled to and announced.
            if (a_e.Action == NotifyCollectionChangedAction.Add && a_e.NewItems?[0] is ChatMessage message)
            {
                MessagesList.ScrollIntoView(message);
                // ExternalLiveRegion is optional; without it the messages are only scrolled into
                // view.
                if (ExternalLiveRegion != null)
                {
                    ExternalLiveRegion.Text = message.Message;
                }
            }
        }
    }
}
