/*
 * Wraps one Lync contact endpoint for display, pairing its type with a readable label. The label
 * is worked out once in the constructor: five phone types map to localized resource strings, and
 * any other type falls back to its enum name. EndpointDisplayString joins that label with the
 * endpoint's display name.
 */
using Microsoft.Lync.Model;

namespace CALBEREL.Xphone.Skype
{
    public class ContactEndpointView
    {
        private string m_contactView;

        public ContactEndpointView(ContactEndpoint a_endpoint)
        {
            Endpoint = a_endpoint;
            EndpointType = a_endpoint.Type;
            EndpointTypeString = ContactEndpointTypeToString();
        }

        public ContactEndpoint Endpoint { get; private set; }

        public ContactEndpointType EndpointType { get; private set; }

        public string EndpointTypeString { get; private set; }

        /// <summary>
        /// The getter always builds "label: display name" from the endpoint, so a value passed to
        /// the setter never shows up in the result.
        /// </summary>
        public string EndpointDisplayString
        {
            get
            {
                return $"{EndpointTypeString}: {Endpoint.DisplayName}";
            }
            set
            {
                m_contactView = value;
            }
        }

        private string ContactEndpointTypeToString()
        {
            if (Endpoint != null)
            {
                switch (Endpoint.Type)
                {
                    case ContactEndpointType.WorkPhone:
                        return ResX.ids_workPhone;
                    case ContactEndpointType.MobilePhone:
                        return ResX.ids_mobilePhone;
                    case ContactEndpointType.HomePhone:
                        return ResX.ids_homePhone;
                    case ContactEndpointType.OtherPhone:
                        return ResX.ids_otherPhone;
                    case ContactEndpointType.VoiceMail:
                        return ResX.ids_voiceMail;
                    // Types outside the five phone kinds, such as Uri, show their enum name, e.g.
                    // "Uri".
                    default:
                        return Endpoint.Type.ToString();
                }
            }

            return "";
        }
    }
}
