/*
 * Tells whether the team group in a_values[0] has customized item positions, or, with the
 * parameter "SearchBoxVisibility", whether the search box shows. The XPhoneClient is fetched by
 * sending a GetModel message whose callback stores the model. With no handler filling it, no
 * contacts component, or no group, the result is false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using GalaSoft.MvvmLight.Ioc;

using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.Converters
{
    public sealed class IsCustomizedItemPositionsGroupConverter : IMultiValueConverter
    {
        public object Convert(object[] a_values, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            XPhoneClient model = null;
            // MVVM Light's Messenger delivers Send synchronously, so model is set, if at all,
            // before the next line runs.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(ViewControllerMessages.GetModelCallbackMessage.GetModel(
            a_res => model = a_res));


            if (model != null)
            {
                CLSGroup group = a_values[0] as CLSGroup;
                if (group != null)
                {
                    var xpComponentContacts = model.GetComponent<XPComponentContacts>();
                    if (xpComponentContacts == null)
                    {
                        return false;
                    }

                    bool ps = xpComponentContacts.TeamList.GetIsCustomizedTeamPositioning(group);

                    // Search box example: edit mode on with positions not customized gives true;
                    // customized positions, or edit mode off, give false.
                    if (a_parameter != null && a_parameter.Equals("SearchBoxVisibility"))
                    {
                        // If a_values[2] is not a bool, the plain positioning flag is returned
                        // instead.
                        if (a_values[2] is bool ineditMode)
                        {
                            if(ineditMode && !ps )
                                return true;
                            
                            return false;
                        }
                    }
                    return ps;
                }
            };
            
            return false;

        }

        public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, CultureInfo a_culture)
        {
            return null;
        }
    }
}
