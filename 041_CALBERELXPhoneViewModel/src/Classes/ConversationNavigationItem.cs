/*
 * Holds the bindable state of one conversation entry in the navigation list. This covers the
 * conversation, its talk count and duration, and whether it is blinking. It also covers the
 * softphone quality display, made of a QoS snapshot, a description, icons and one indicator brush
 * per metric. Each property stores its value through the base class's AutoGet and AutoSet, with
 * the default given to AutoGet, and is marked for property-change support. The constructor fixes
 * the item type to Conversation and passes the accessibility name, help text and principal view
 * model on to the base.
 */
using System;
using System.Windows.Media;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public sealed class ConversationNavigationItem : NavigationItem
    {
        public ConversationNavigationItem(string a_automationPropertiesName, string a_automationPropertiesHelpText, PrincipalViewModel a_principalViewModel) : base(NavigationItemType.Conversation, false, a_automationPropertiesName, a_automationPropertiesHelpText, a_principalViewModel)
        {}

        [ATSupportPropertyChanged]
        public XPConversation Conversation { get => AutoGet<XPConversation>(); set => AutoSet(value); }
        
        [ATSupportPropertyChanged]
        public int TalkCount{ get => AutoGet(0); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public TimeSpan Duration{ get => AutoGet(default(TimeSpan)); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public bool IsSoftphoneQualityInfoVisible{ get => AutoGet(false); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public ATTQoSSnapshot QoSSnapshot{ get => AutoGet<ATTQoSSnapshot>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public string SoftphoneQualityDescription { get => AutoGet<string>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush SoftphoneQualityIcon { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush SoftphoneQualityHoverIcon { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush MosQualityIndicator { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush JitterQualityIndicator { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush RttQualityIndicator { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush BufferSizeIndicator { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public Brush PacketLossQualityIndicator { get => AutoGet<Brush>(); set => AutoSet(value); }

        [ATSupportPropertyChanged]
        public bool IsBlinking { get => AutoGet(false); set => AutoSet(value); }

        /// <summary>
        /// Static descriptor for IsSoftphoneQualityInfoVisible, built from a lambda over the
        /// property rather than from a string name.
        /// </summary>
        public static readonly ATPropertyInfo IsSoftphoneQualityInfoVisibleProperty = ATPropertyInfo.Create<ConversationNavigationItem>(a_n => a_n.IsSoftphoneQualityInfoVisible);

        public override string ToString()
        {
            // E.g. a conversation whose ToString gives "X" with TalkCount 2 yields "X | Talk
            // count: 2".
            return string.Format("{0} | Talk count: {1}", Conversation, TalkCount);
        }
    }
}
