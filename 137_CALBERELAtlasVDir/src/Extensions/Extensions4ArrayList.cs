/*
 * Adds typed helpers to the non-generic ArrayList: ForEach casts each item to T and runs the
 * action, and ToTypedList and Where build new lists on top of it. Where fills a new list
 * immediately instead of filtering lazily. An item that is not a T makes the cast throw and stops
 * the walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.Extensions
{
    /// <summary>
    /// Datei: Extensions4ArrayList.cs
    /// Beschreibung: Sammlung von Extension-Methods für ArrayList.
    /// </summary>
    public static class Extensions4ArrayList
    {
        public static List<T> ToTypedList<T>(this ArrayList a_list)
        {
            var _buffer = new List<T>();
            a_list.ForEach<T>(x => _buffer.Add(x));
            return _buffer;
        }

        public static void ForEach<T>(this ArrayList a_list, Action<T> a_action)
        {
            foreach(var _item in a_list)
            {
                a_action((T)_item);
            }
        }

        public static IEnumerable<T> Where<T>(this ArrayList a_list, Predicate<T> a_predicate)
        {
            var _result = new List<T>();
            a_list.ForEach<T>(x => { if (a_predicate(x)) { _result.Add(x); } });
            return _result;
        }
    }
}
