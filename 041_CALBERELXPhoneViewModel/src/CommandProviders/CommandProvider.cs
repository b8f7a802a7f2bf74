/*
 * Serves commands for many kinds of context, from contacts, conversations and groups to toasts,
 * labels and plain strings. The constructor sets up three property observers that re-raise command
 * features or handle state changes when conversation or member properties change, and it registers
 * with the default messenger for dashboard enqueue and dequeue requests. The help and feedback
 * section opens a numbered help page, opens a feedback web page tagged with the product version,
 * and decides whether the feedback menu is shown from client template settings and the master data
 * language.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;

using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.MessengerArgs;

using TaskWithResult = System.Threading.Tasks.Task<bool>;
using CALBEREL.Dashboard;
using CALBEREL.Dashboard.Actions;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider : IXPCommandProvider<XPContact>,
                                           IXPCommandProvider<XPJournalEntry>,
                                           IXPCommandProvider<XPCMember>,
                                           IXPCommandProvider<XPConversation>,
                                           IXPCommandProvider<Tuple<XPContact, string>>,
                                           IXPCommandProvider<string>,
                                           IXPCommandProvider<CLSGroup>,
                                           IXPCommandProvider<XPEmptyContext>,
                                           IXPCommandProvider<XPJournalToast>,
                                           IXPCommandProvider<XPFederationContactRequest>,
                                           IXPCommandProvider<Label>,
                                           IXPCommandProvider<XPCToast>,
                                           IXPCommandProvider<IEnumerable<XPContact>>,
                                           IDisposable
    {
        /// <summary>
        /// Created when the field is initialised, so it already exists when the constructor
        /// registers the conversation State handler on it.
        /// </summary>
        private readonly ATPropertyObserver _observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
        private readonly ATPropertyObserver PropertyObserverForChatShow;

        /// <summary>
        /// One observer re-raises CanExecute of the conversation contact card command; another
        /// re-raises chat visibility when IsConference, PrimaryMember or a member's Uri changes;
        /// the third watches conversation state. Each ends with CompleteRegistration after its
        /// handlers are added.
        /// </summary>
        public CommandProvider()
        {
            // PropertyObserver is a readonly field declared in the contact card part of this
            // class, so it can be assigned only here.
            this.PropertyObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
            this.PropertyObserver.RegisterHandler<XPCMember>(XPCMember.ContactProperty, OnConversationContactChanged);
            this.PropertyObserver.RegisterHandler<XPConversation>(XPConversation.IsConferenceProperty, OnConversationConferenceChanged);
            this.PropertyObserver.CompleteRegistration();

            this.PropertyObserverForChatShow = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong);
            this.PropertyObserverForChatShow.RegisterHandler<XPConversation>(XPConversation.IsConferenceProperty, (a_conversation, a_args) => {
                this.RaiseVisibleFeatureChangedChat();
            });
            this.PropertyObserverForChatShow.RegisterHandler<XPConversation>(XPConversation.PrimaryMemberProperty, (a_conversation, a_args) => {
                this.RaiseVisibleFeatureChangedChat();
            });
            this.PropertyObserverForChatShow.RegisterHandler<XPCMember>(XPCMember.UriProperty, (a_conversation, a_args) => {
                this.RaiseVisibleFeatureChangedChat();
            });
            this.PropertyObserverForChatShow.CompleteRegistration();

            _observer.RegisterHandler<XPConversation>(XPConversation.StateProperty, OnConversationStateChanged);
            _observer.CompleteRegistration();

            // Registers this instance for Tuple<XPConversation, int> messages sent with the
            // DashboardEnqueueDequeue token; other message types or tokens do not reach
            // ProcessDashboardRequest.
            Messenger.Default.Register<Tuple<XPConversation, int>>(this, MessengerToken.DashboardEnqueueDequeue, ProcessDashboardRequest);
        }
        
        #region Help and Feedback

        /// <summary>
        /// A context that is not an integer, including null or empty, falls back to the default
        /// page 0xB0; for example "42" opens page 42. Errors are logged, and the result is true
        /// either way.
        /// </summary>
        private static Task ExecuteHelpString(string a_context, IATCommandData a_data)
        {
            try
            {
                // check if it is a number otherwise show default help page
                if (!int.TryParse(a_context, out int helpPage))
                {
                    helpPage = 0xB0;
                }

                DocumentationHelper.Open(App.DocumentationUrl, helpPage);
            }
            catch (Exception ex)
            {
                App.Logger.ERROR(ex);
            }

            return TaskWithResult.FromResult(true);
        }

        private static Task ExecuteFeedback(IATCommandData a_data)
        {
            try
            {
                string url = string.Empty;
                string xpPart = string.Empty;
                string urlPart = string.Empty;

                // The version comes from the file version info of the executing assembly.
                FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                xpPart = ParseProductVersion(versionInfo.ProductVersion);

                // Major version 9 selects one feedback page and any other major version selects
                // the other; the shortened product version is appended as the utm_content value.
                if (versionInfo.ProductMajorPart.ToString() == "9")
                {
                    urlPart = "https://www.product.example/de/hilfe/xphone-connect-9/user-feedback?utm_source=user&utm_campaign=feedback&utm_medium=client&utm_content=";
                }
                else
                {
                    urlPart = "https://www.product.example/de/hilfe/xphone-connect-10/user-feedback?utm_source=user&utm_campaign=feedback&utm_medium=client&utm_content=";
                }
                url = urlPart + xpPart;

                // Failures, such as an unparsable ProductVersion making the Version constructor
                // throw, are logged, and the method still returns true.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                App.Logger.ERROR(ex);
            }

            return TaskWithResult.FromResult(true);
        }

        private static string ParseProductVersion(string a_productVersion)
        {
            Version productVersion = new Version(a_productVersion);
            if (productVersion.Build == 0 && productVersion.Revision == 0)
            {
                return string.Format("{0}.{1}", productVersion.Major, productVersion.Minor);
            }
            else if (productVersion.Build != 0 && productVersion.Revision == 0)
            {
                return string.Format("{0}.{1}.{2}", productVersion.Major, productVersion.Minor, productVersion.Build);
            }
            else
            {
                return productVersion.ToString();
            }
        }

        /// <summary>
        /// Hidden when there is no configuration component, when the client template suppresses it
        /// globally, or when the template sets FeedbackMenu to false (a missing key counts as
        /// true). It is also hidden when the master data language is not German; a missing template
        /// or missing master data skips that check.
        /// </summary>
        private static bool IsFeedbackVisible()
        {
            // check master data for language
            XPComponentConfiguration comp = MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>();

            if (comp == null)
            {
                return false;
            }

            var clientTemplate = MasterViewModel.Instance.Configuration.ClientTemplate;

            if (clientTemplate != null)
            {
                if (clientTemplate.GlobalSuppressFeedbackMenu)
                {
                    return false;
                }

                if (!clientTemplate.GetBool("FeedbackMenu", true))
                {
                    return false;
                }
            }

            // The comparison ignores case, so "DE" keeps the menu visible and "en" hides it; null
            // MasterData leaves it visible.
            if (comp.MasterData != null && string.Compare(comp.MasterData.Language, "de", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
