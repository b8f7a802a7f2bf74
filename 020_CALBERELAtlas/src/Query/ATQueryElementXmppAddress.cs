/*
 * Filter leaf that matches an attribute against an XMPP address held as an untyped object; both
 * are set once in the constructor, and Clone builds a new node that shares the same references.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementXmppAddress : IATQueryElement
    {
        public ATQueryElementXmppAddress(string a_attribute, object a_xmppAddress)
        {
            Attribute = a_attribute;
            XmppAddress = a_xmppAddress;
        }

        #region ATQueryElement implementation
        public string Attribute { get; private set; }
        public object XmppAddress { get; private set; }

        public object Clone()
        {
            return new ATQueryElementXmppAddress(Attribute, XmppAddress);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementXmppAddress(this);
        }
        #endregion
    }
}
