/*
 * Produces a role suffix for a conversation member from its flags. The only recognized parameter
 * is "IsModerator", matched without regard to letter case. For that parameter, an organizer or
 * moderator gets "- " followed by the localized moderator label. Every other value, parameter or
 * flag combination gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Converters
{
 public sealed   class XPCMemberFlagsConverter:IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if(a_value is XPCMemberFlags)
            {
                XPCMemberFlags value = (XPCMemberFlags)a_value;
                string param = a_parameter as string;
                
                if( param != null)
                {
                    if(string.Compare(param,"IsModerator",StringComparison.OrdinalIgnoreCase)== 0)
                    {
                        // The check passes when either flag bit is set, so a member flagged as
                        // both organizer and moderator still gets a single label.
                        if ( value.HasFlag(XPCMemberFlags.Organizer)||value.HasFlag(XPCMemberFlags.Moderator))
                        {
                            return string.Format("- {0}", Resource.Principal_ConversationModerator);
                        }
                    }
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
