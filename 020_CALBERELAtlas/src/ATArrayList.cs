using System;
using System.Collections;


namespace CALBEREL.Atlas
{
    [Serializable]
    public class ATArrayList : ArrayList
    {

        /// <summary>
        /// Element-wise equality against any ArrayList. Equals is checked both ways so that
        /// asymmetric Equals implementations still count as unequal. Two nulls are equal.
        /// </summary>
        public override bool Equals(object a_obj)
        {
            var a_arrayList2 = a_obj as ArrayList;
            if (a_arrayList2 == null)
            {
                return false;
            }
            // Both SyncRoots are locked, the other list first; comparing a and b on two threads in
            // opposite order can deadlock.
            lock (a_arrayList2.SyncRoot)
            {
                lock (SyncRoot)
                {
                    if (Count != a_arrayList2.Count)
                    {
                        return false;
                    }
                    for (int i = 0; i < Count; i++)
                    {
                        object a_o1 = this[i];
                        object a_o2 = a_arrayList2[i];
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

        /// <summary>
        /// The hash stays based on reference, so equal lists can hash differently.
        /// </summary>
        public override int GetHashCode()
        {            
            return base.GetHashCode();
        }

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
