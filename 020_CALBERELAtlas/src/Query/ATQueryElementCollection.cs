/*
 * Typed list of filter nodes built on CollectionBase: every insert goes through OnValidate, which
 * rejects values whose type lacks IATQueryElement. The typed indexer and enumerator cast items
 * back to that interface. Clone copies the list by cloning each node.
 */
using System;
using System.Collections;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQueryElementCollection : CollectionBase
    {
        #region c'tors
        public ATQueryElementCollection()
        {}

        /// <summary>
        /// Builds a new collection and adds each element's own Clone result, in the same order.
        /// </summary>
        public object Clone()
        {
            var clone = new ATQueryElementCollection();

            foreach (IATQueryElement element in List)
                clone.Add((IATQueryElement) element.Clone());

            return clone;
        }

        /// <summary>
        /// Adds each argument through List, which calls OnValidate, so an argument that is not an
        /// IATQueryElement throws ArgumentException during construction.
        /// </summary>
        public ATQueryElementCollection(params object[] a_args)
        {
            foreach(object arg in a_args)
            {
                List.Add(arg);
            }
        }
        #endregion

        #region indexer
        public IATQueryElement this[ int index ]
        {
            get { return (IATQueryElement)List[index]; }
            set { List[index] = value; }
        }
        #endregion

        #region IEnumerator enumaration of IATQueryElements
        /// <summary>
        /// Hides the untyped CollectionBase enumerator, so foreach over this type yields
        /// IATQueryElement items directly; it wraps the base enumerator, so changing the list
        /// during enumeration behaves as it does for CollectionBase.
        /// </summary>
        public IATQueryElementEnumerator GetEnumerator()
        {
            return new ATQueryElementEnumerator(base.GetEnumerator());
        }

        /// <summary>
        /// Thin adapter that forwards MoveNext and Reset to the wrapped enumerator and casts
        /// Current to the typed interface.
        /// </summary>
        internal class ATQueryElementEnumerator : IATQueryElementEnumerator
        {
            internal ATQueryElementEnumerator(IEnumerator a_enumerator)
            {
                m_enumerator = a_enumerator;
            }

// ReSharper disable once InconsistentNaming
            public IATQueryElement Current
            {
                get
                {
                    return (IATQueryElement) m_enumerator.Current;
                }
            }

            public void Reset()
            {
                m_enumerator.Reset();
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            object IEnumerator.Current
            {
                get
                {
                    return m_enumerator.Current;
                }
            }

            private IEnumerator m_enumerator;
        }

        public interface IATQueryElementEnumerator : IEnumerator
        {
// ReSharper disable once InconsistentNaming
            new IATQueryElement Current { get; }
        }
        #endregion

        #region Inherited Methods
        public int Add(IATQueryElement value)
        {
            return List.Add(value);
        }

        public int IndexOf(IATQueryElement value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, IATQueryElement value)
        {
            List.Insert(index, value);
        }

        public void Remove(IATQueryElement value)
        {
            List.Remove(value);
        }

        public bool Contains(IATQueryElement value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// GetInterfaceMap throws ArgumentException when the type does not implement the interface,
        /// and GetType on null throws as well; both are caught and reported as one
        /// ArgumentException, so null is rejected too.
        /// </summary>
        protected override void OnValidate(object value)
        {
            // Only classes that implement the IATQueryElement interface
            // should be added to the collection. The validate method gets
            // called automatically when adding a new element to the list.
            try
            {
                value.GetType().GetInterfaceMap(typeof(IATQueryElement));
            }
            catch
            {
                throw new ArgumentException("value must implement IATQueryElement.", "value");
            }
        }
        #endregion
    }
}
