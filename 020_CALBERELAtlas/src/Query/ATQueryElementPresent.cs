/*
 * Filter leaf that tests whether an attribute exists; it carries no value, only a name that must
 * be non-null and non-empty.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementPresent : IATQueryElement
    {
        public ATQueryElementPresent (string a_attribute)
        {
            m_attribute = a_attribute;

            Validate();
        }

        public string Attribute
        {
            get { return m_attribute; }
        }

        /// <summary>
        /// Rejects null and empty names with ArgumentException; Clone goes through the constructor,
        /// so every copy is checked again.
        /// </summary>
        private void Validate()
        {
            if( m_attribute == null || m_attribute.Length == 0 )
                throw new ArgumentException(ResX.Ids_ExceptionATQueryAttributeNameMissing);
        }

        #region IATQueryElement implementation
        public object Clone()
        {
            return new ATQueryElementPresent(m_attribute);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementPresent(this);
        }
        #endregion

        private string m_attribute;
    }
}
