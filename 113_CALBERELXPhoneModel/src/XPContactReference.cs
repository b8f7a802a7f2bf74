/*
 * Links a VDCContact back to the XPContact that wraps it, through an extension stored on the base
 * contact. Attach creates or reuses that link, and Resolve reads it back from a VDCContact,
 * returning null when there is none.
 */
using System;
using System.ServiceModel;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Model
{
    //////////////////////////////////////////////////////////////////////////
    //
    // XPContactReference - C#-File
    //
    // attaches an complete XPContact to an VDCContact, as an extension
    //
    //////////////////////////////////////////////////////////////////////////

    internal class XPContactReference : IExtension<VDCContact>
    {
        //--------------------------------------------------------------------
        // constructor
        //
        private XPContactReference(XPContact contact)
        {
            // Instances are made only by the static Attach, which ties each one to a single
            // contact.
            Contact = contact;
        }

        //--------------------------------------------------------------------
        // property: Contact
        //
        public XPContact Contact { get; private set; }

        //--------------------------------------------------------------------
        // method: Resolve
        //
        public static XPContact Resolve(VDCContact a_contact)
        {
            // A null contact, or one without extensions, resolves to null without reading
            // Extensions.
            if (a_contact == null || !a_contact.HasExtensions)
            {
                return null;
            }
            var xpContactReference = a_contact.Extensions.Find<XPContactReference>();
            if (xpContactReference != null)
            {
                return xpContactReference.Contact;
            }
            return null;
        }

        //--------------------------------------------------------------------
        // method: Attach
        //
        public static XPContactReference Attach(XPContact a_contact)
        {
            // A missing base contact is reported the same way as a null contact, since the
            // reference has nowhere to be stored without one.
            if ((a_contact == null) || (a_contact.BaseContact == null))
            {
                throw new ArgumentNullException(nameof(a_contact));
            }
            // A reference already found in the XPContact's own extensions is returned instead of a
            // new one being created.
            var reference = a_contact.Extensions.Find<XPContactReference>();
            if (reference != null)
            {
                return reference;
            }
            reference = new XPContactReference(a_contact);
            // The reference is stored on the base contact's extensions, which is the collection
            // Resolve searches.
            a_contact.BaseContact.Extensions.ReplaceExtensionByType<VDCContact>(reference);
            return reference;
        }

        //--------------------------------------------------------------------
        // method: Attach
        //
        public void Attach(VDCContact owner)
        {
        }

        //--------------------------------------------------------------------
        // method: Detach
        //
        public void Detach(VDCContact owner)
        {
        }
    }
}
