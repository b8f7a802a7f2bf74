using System;
using System.IO;

using System.Xml.Serialization;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Types for deserializing an Autodiscover reply with XmlSerializer, plus Print helpers that
    /// dump them as text.
    /// </summary>
    public class AutodiscoverResponse
    {
        /// <summary>
        /// Both namespace strings must match the reply exactly, or the elements will not bind.
        /// </summary>
        const string OutlookResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
        const string AutodiscoverResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";

        [XmlRoot(ElementName = "Autodiscover", Namespace = AutodiscoverResponseNamespace)]
        public class AutodiscoverResponseXml
        {
            /// <summary>
            /// Both fields use the element name "Response" and differ only in namespace. That
            /// namespace decides whether a reply fills OutlookData or ErrorResponse.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute(IsNullable = false, ElementName = "Response", Namespace = OutlookResponseNamespace)]
            public OutlookDataXml OutlookData;

            [System.Xml.Serialization.XmlElementAttribute(IsNullable = false, ElementName = "Response", Namespace = AutodiscoverResponseNamespace)]
            public ErrorResponseXml ErrorResponse;

            /// <summary>
            /// Prints only OutlookData; ErrorResponse is not printed.
            /// </summary>
            public static void Print (TextWriter ostr, AutodiscoverResponseXml instance)
            {
                if(ostr == null)
                {
                    return;
                }
                if (instance == null)
                {
                    return;
                }
                ostr.WriteLine ("AutodiscoverReponseXml:");
                OutlookDataXml.Print(ostr, instance.OutlookData);
            }

            /// <summary>
            /// Every Print helper writes an empty line for a null value, so each label still ends
            /// its line.
            /// </summary>
            private static void write(TextWriter ostr, string data)
            {
                if (ostr == null)
                {
                    return;
                }
                if (data == null)
                {
                    ostr.WriteLine();
                    return;
                }
                ostr.WriteLine(data);
            }
        }

        /// <summary>
        /// User and Account bind to elements of the same names in the Outlook response namespace.
        /// </summary>
        [XmlRoot(ElementName = "Response", Namespace = OutlookResponseNamespace)]
        public class OutlookDataXml
        {
            public UserXml User;
            public AccountXml Account;

            public static void Print(TextWriter ostr, OutlookDataXml instance)
            {
                if (ostr == null)
                {
                    return;
                }
                if (instance == null)
                {
                    return;
                }
                ostr.WriteLine("OutlookDataXml:");
                UserXml.Print(ostr, instance.User);
                AccountXml.Print(ostr, instance.Account);
            }

            private static void write(TextWriter ostr, string data)
            {
                if (ostr == null)
                {
                    return;
                }
                if (data == null)
                {
                    ostr.WriteLine();
                    return;
                }
                ostr.WriteLine(data);
            }
        }


        [XmlRoot(ElementName = "User", Namespace = OutlookResponseNamespace)]
        public class UserXml
        {
            // The user's display name in UTF-8.
            public string DisplayName;

            // The DN of the mailbox of the user.
            public string LegacyDN;

            // The SMTP address of the user.
            public string AutoDiscoverSMTPAddress;

            // A GUID representing the deployment ID. This is optional.
            public string DeploymentId;


            /// <summary>
            /// DeploymentId is deserialized but not printed.
            /// </summary>
            public static void Print(TextWriter ostr, UserXml instance)
            {
                if (ostr == null)
                {
                    return;
                }
                if (instance == null)
                {
                    return;
                }
                ostr.WriteLine("UserXml");
                ostr.Write("DisplayName: ");
                write(ostr, instance.DisplayName);

                ostr.Write("LegacyDN: ");
                write(ostr, instance.LegacyDN);

                ostr.Write("AutoDiscoverSMTPAddress: ");
                write(ostr, instance.AutoDiscoverSMTPAddress);
            }

            private static void write(TextWriter ostr, string data)
            {
                if (ostr == null)
                {
                    return;
                }
                if (data == null)
                {
                    ostr.WriteLine();
                    return;
                }
                ostr.WriteLine(data);
            }
        }

        /// <summary>
        /// RedirectAddr is deserialized but not printed.
        /// </summary>
        [XmlRoot(ElementName = "Account", Namespace = OutlookResponseNamespace)]
        public class AccountXml
        {
            // The type of account of this response.
            // The expected value for the Outlook account type is MailBox.
            public string AccountType;

            // This data in this response element is a redirect.
            // It is defined as either a redirectUrl or redirectAddr.
            // The expected value for the Outlook action type is settings.
            public string Action;

            // The redirect address for discovering the mailbox.
            public string RedirectAddr;

            // The array of protocol elements.
            // This element contains the data needed for a protocol to be set up.
            [XmlElement()]
            public ProtocolXml[] Protocol;

            // Identifies whether ssl will be used when communicating with the mailbox server.
            // Possible values are on/off.
            public string SSL;

            // Identifies the authentication method used when communicating with the server.
            // Possible values are Basic/NTLM.
            public string AuthPackage;

            public static void Print(TextWriter ostr, AccountXml instance)
            {
                if (ostr == null)
                {
                    return;
                }
                if (instance == null)
                {
                    return;
                }
                ostr.WriteLine("AccountXml");
                ostr.Write("AccountType: ");
                write(ostr, instance.AccountType);

                ostr.Write("Action: ");
                write(ostr, instance.Action);

                ostr.Write("SSL: ");
                write(ostr, instance.SSL);

                ostr.Write("AuthPackage: ");
                write(ostr, instance.AuthPackage);

                if (instance.Protocol == null)
                {
                    return;
                }

                foreach (ProtocolXml subProtocol in instance.Protocol)
                {
                    ProtocolXml.Print(ostr, subProtocol);
                }
            }

            private static void write(TextWriter ostr, string data)
            {
                if (ostr == null)
                {
                    return;
                }
                if (data == null)
                {
                    ostr.WriteLine();
                    return;
                }
                ostr.WriteLine(data);
            }

        }

        [XmlRoot(ElementName = "Protocol", Namespace = OutlookResponseNamespace)]
        public class ProtocolXml
        {
            // The type of protocol. Possible values are: WEB/EXPR/EXCH .
            public string Type;

            // The server name that hosts the mailbox.
            public string Server;

            // The legacyDN of the server.
            public string ServerDN;

            // The version number of the server.
            public string ServerVersion;

            // The legacyDN of the mailbox.
            public string MdbDN;

            // The URL for receiving NTLM availability or meeting suggestions.
            // Some mailbox deployments do not have the NTLM interface.
            // Clients can assume that if this element is missing and authentication is NTLM,
            // then the client can choose to have an embedded browser.
            public string ASUrl;

            // The URL for receiving NTLM out-of-office information.
            public string OOFUrl;

            // The URL for receiving NTLM OAB information.
            public string OABUrl;

            // The URL for receiving NTLM unified messaging information.
            public string UMUrl;

            // The server's SMTP communication port.
            public int Port;

            // The port that the server uses to communicate directory information through the Lightweight Directory Service (LDAP).
            public int DirectoryPort;

            // The port that the server uses to receive referrals for server routing information.
            public int ReferralPort;

            // The URL for saving free and busy publishing information.
            public string FBPublish;

            // Identifies whether ssl will be used when communicating
            // with the mailbox server in this protocol. Possible values are on/off
            public string SSL;

            // The time-to-live at which the Autodiscover service can cache the protocols.
            public string TTL;

            // Selects the authentication method to be used when communicating with the server.
            // Possible values are Basic/NTLM/GSSAPI.
            public string AuthPackage;

            // Identifies the name of the principal used as credentials
            // verified by the server’s certificate.
            // This element considered valid only if the AuthPackage is set as GSSAPI.
            public string CertPrincipalName;

            // Allows for other custom protocol definitions to be passed to the client.
            // No definitions are formally in version 1.0.
            // Custom element names are ignored by the client.
            // In release that is designed for EWS, this extensible area is used to pass
            // about server URLs and other settings.
            [XmlAnyElement()]
            public object[] OtherXml;



            /// <summary>
            /// TTL, FBPublish, CertPrincipalName and OtherXml are not printed. A missing port
            /// prints as 0, because int fields default to 0.
            /// </summary>
            public static void Print(TextWriter ostr, ProtocolXml instance)
            {
                if(ostr == null)
                {
                    return;
                }
                if (instance == null)
                {
                    return;
                }
                ostr.WriteLine("ProtocolXml");
                ostr.Write("Type: ");
                write(ostr, instance.Type);

                ostr.Write("Server: ");
                write(ostr, instance.Server);

                ostr.Write("ServerDN: ");
                write(ostr, instance.ServerDN);

                ostr.Write("ServerVersion: ");
                write(ostr, instance.ServerVersion);

                ostr.Write("SSL: ");
                write(ostr, instance.SSL);

                ostr.Write("AuthPackage: ");
                write(ostr, instance.AuthPackage);

                ostr.Write("Port: ");
                write(ostr, instance.Port.ToString());

                ostr.Write("DirectoryPort: ");
                write(ostr, instance.DirectoryPort.ToString());

                ostr.Write("ReferralPort: ");
                write(ostr, instance.ReferralPort.ToString());

                ostr.Write("MdbDB: ");
                write(ostr, instance.MdbDN);

                ostr.Write("ASUrl: ");
                write(ostr, instance.ASUrl);

                ostr.Write("OOFUrl: ");
                write(ostr, instance.OOFUrl);

                ostr.Write("OABUrl: ");
                write(ostr, instance.OABUrl);

                ostr.Write("UMUrl: ");
                write(ostr, instance.UMUrl);
            }

            private static void write(TextWriter ostr, string data)
            {
                if (ostr == null)
                {
                    return;
                }
                if (data == null)
                {
                    ostr.WriteLine();
                    return;
                }
                ostr.WriteLine(data);
            }
        }

        /// <summary>
        /// Binds the error-namespace "Response" element of an Autodiscover reply.
        /// </summary>
        [XmlRoot(ElementName = "Response", Namespace = AutodiscoverResponseNamespace)]
        public class ErrorResponseXml
        {
            public ErrorXml Error;
        }

        [XmlRoot(ElementName = "Error", Namespace = AutodiscoverResponseNamespace)]
        public class ErrorXml
        {
            /// <summary>
            /// Time and Id are read from XML attributes, not from child elements.
            /// </summary>
            [XmlAttribute()]
            public string Time;

            [XmlAttribute()]
            public string Id;

            public string ErrorCode;
            public string Message;
            public string DebugData;
        }


    }
}
