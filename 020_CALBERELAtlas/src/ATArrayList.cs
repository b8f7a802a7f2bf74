/*
 * Extends ArrayList with value equality: two lists are equal when they hold the same number of
 * elements and each pair at the same position is equal. The == and != operators handle null
 * references first and then use that comparison. The other side of the comparison may be any
 * ArrayList, not only this type.
 */
using System;
using System.Collections;


namespace CALBEREL.Atlas
{
    [Serializable]
    public class ATArrayList : ArrayList
    {

        /// <summary>
        /// Each pair must agree in both directions, and two nulls at the same position match, so
        /// [1, "a"] against [1, "a"] passes every Equals call and gives true.
        /// </summary>
        public override bool Equals(object a_obj)
        {
            var a_arrayList2 = a_obj as ArrayList;
            if (a_arrayList2 == null)
            {
                return false;
            }
            // The other list is copied under its own SyncRoot, then this list is locked alone,
            // so no two locks are held at once.
            object[] a_other;
            lock (a_arrayList2.SyncRoot)
            {
                a_other = a_arrayList2.ToArray();
            }
            {
                lock (SyncRoot)
                {
                    if (Count != a_other.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < Count; i++)
                    {
                        object a_o1 = this[i];
                        object a_o2 = a_other[i];
                        if (a_o1 != null && !a_o1.Equals(a_o2))
                        {
                            return false;
                        }
                        if (a_o2 != null && !a_o2.Equals(a_o1))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;            
        }

        public override int GetHashCode()
        {            
            return base.GetHashCode();
        }

        /// <summary>
        /// Two null references are equal and a null left side against a list is not; otherwise
        /// Equals decides, so a null right side gives false.
        /// </summary>
        public static bool operator ==(ATArrayList a_obj1, ATArrayList a_obj2)
        {
            if (ReferenceEquals(a_obj1, null))
            {
                if (ReferenceEquals(a_obj2, null))
                {
                    return true;
                }
                return false;
            }
            return a_obj1.Equals(a_obj2);
        }

        public static bool operator !=(ATArrayList a_obj1, ATArrayList a_obj2)
        {
            if (ReferenceEquals(a_obj1, null))
            {
                if (!ReferenceEquals(a_obj2, null))
                {
                    return true;
                }
                return false;
            }
            return !a_obj1.Equals(a_obj2);
        }
    }
}
