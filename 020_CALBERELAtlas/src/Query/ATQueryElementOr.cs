/*
 * OR node of the filter tree, holding its operands in an ATQueryElementCollection that must have
 * at least two entries whenever it is created or replaced.
 */
using System;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementOr : IATQueryElement
    {
        /// <summary>
        /// Each argument becomes one operand and must implement IATQueryElement, or the collection
        /// throws; fewer than two arguments throw ArgumentException from Validate.
        /// </summary>
        public ATQueryElementOr(params object[] a_args)
        {
            m_operands = new ATQueryElementCollection(a_args);

            Validate();
        }

        public object Clone()
        {
            // The cast selects the collection constructor; without it, the params overload would
            // receive the clone as one object argument, which the collection rejects.
            return new ATQueryElementOr((ATQueryElementCollection) m_operands.Clone());
        }

        public ATQueryElementOr(ATQueryElementCollection a_operands)
        {
            m_operands = a_operands;

            Validate();
        }

        public ATQueryElementCollection Operands
        {
            get { return m_operands; }
            set
            {
                m_operands = value;

                Validate();
            }
        }

        /// <summary>
        /// Appends without calling Validate, so the count only grows from here.
        /// </summary>
        public void AddOperand(IATQueryElement a_op)
        {
            m_operands.Add(a_op);
        }

        #region IATQueryElement implementation
        private void Validate ()
        {
            if (m_operands == null || m_operands.Count < 2)
                throw new ArgumentException(ResX.Ids_ExceptionATQueryWrongOperantCount);
        }

        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQueryElementOr(this);
        }
        #endregion

        #region private member
        private ATQueryElementCollection m_operands;
        #endregion
    }
}
