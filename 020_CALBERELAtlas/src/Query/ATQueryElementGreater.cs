/*
 * Greater-than leaf of the filter tree; the constructor hands attribute and value to
 * ATQueryElementSimple, and the diagnostic visitor renders the node as (attr>value).
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementGreater : ATQueryElementSimple, IATQueryElement
    {
        public ATQueryElementGreater (string a_attribute, object a_value)
            : base(a_attribute, a_value)
        {}

        #region IATQueryElement implementation
        /// <summary>
        /// Builds a new node from the same attribute and value references.
        /// </summary>
        public object Clone()
        {
            return new ATQueryElementGreater(m_attribute, m_value);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementGreater(this);
        }
        #endregion
    }
}
