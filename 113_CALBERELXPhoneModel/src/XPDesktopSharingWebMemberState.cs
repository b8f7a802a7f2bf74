/*
 * Data contract carrying a web member's media state in a desktop sharing session, together with
 * the member's and the sharer's URIs. The sharer URI is required at construction and has a private
 * setter. The ExtensionData property keeps data members this type does not know about across
 * serialization round-trips.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas;

namespace CALBEREL.XPhone.Model
{
    [DataContract]
    [ServiceKnownType(typeof(XPCMediaState))]
    [ServiceKnownType(typeof(ATUri))]
    public class XPDesktopSharingWebMemberState : IExtensibleDataObject
    {
        #region [public] {props} WebMember state
        [DataMember]
        public XPCMediaState State { get; set; }
        #endregion //WebMember state

        #region [public] {props} WebMember Uri
        [DataMember]
        public ATUri WebMemberUri { get; set; }
        #endregion //WebMember Uri

        #region [private] {props} Sharer Uri
        [DataMember]
        public ATUri SharerUri { get; private set; }
        #endregion //Sharer Uri

        #region [public] .ctor()
        public XPDesktopSharingWebMemberState(ATUri a_sharerUri)
        {
            // Rejects a null URI object as well as one whose Value is null. DataContractSerializer
            // does not call constructors, so deserialized instances skip this check.
            if (a_sharerUri == null || a_sharerUri.Value == null)
            {
                throw new ArgumentNullException("a_sharerUri");
            }

            SharerUri = a_sharerUri;
        }
        #endregion

        #region [public] {method} ToString()
        public override string ToString()
        {
            // The result spans three lines, one per field.
            return string.Format("XPDesktopSharingWebMemberState(State={0}\nWebMember={1}\nSharer={2})",
                State, WebMemberUri, SharerUri);
        }
        #endregion //ToString()

        #region IExtensibleDataObject Members
        public ExtensionDataObject ExtensionData { get; set; }
        #endregion
    }
}
