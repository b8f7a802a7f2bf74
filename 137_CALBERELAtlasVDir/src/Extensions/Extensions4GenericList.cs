using System;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4GenericList.cs
    /// Sammlung von Extension-Methods für den Typ List<T>.
    /// </summary>
    public static class Extensions4GenericList
    {
        /// <summary>
        /// Konvertiere die Impelmentation von List<T> in ArrayList.
        /// </summary>
        /// <typeparam name="T">Typ des Wertes</typeparam>
        /// <param name="a_list">One Dimenial Type List</param>
        /// <returns>ArrayList</returns>
        public static ArrayList ToArrayList<T>(this List<T> a_list)
        {
            var _arrayList = new ArrayList();
            
            foreach (T _item in a_list)
            {
                try
                {
                    // Adding never fails on an ArrayList, so every item is copied in order.
                    _arrayList.Add(_item);
                }
                catch (Exception) { }
            }
            return _arrayList;
        }
    }
}
