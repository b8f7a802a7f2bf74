/*
 * Represents one entry of a comma-separated list: a text value with an optional one-character
 * modifier. SplitString parses such text into items and takes a leading modifier character from a
 * given set, while SelectItems filters items by modifier. Each item lazily builds and caches a
 * regular-expression form of its value through ATTCltRoot.ToRegExpString.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Element einer Liste.
/// </summary>
[Serializable]
public class ATTStringListItem
{
    private string          m_value; // Value
    /// <summary>
    /// Boxed char, or null when no modifier is set; a space cannot be stored, since the setter maps
    /// it to null.
    /// </summary>
    private object          m_modifier; // Modifizierer
    /// <summary>
    /// Cached regex text, excluded from serialization, so it is rebuilt on first use after
    /// deserialization.
    /// </summary>
    [NonSerialized]
    private string          m_valueRegExp;

    /// <summary>
    /// Element erstellen.
    /// </summary>
    public ATTStringListItem(string a_value, char a_modifier)
    {
        m_value = a_value;
        m_modifier = a_modifier;
    }
    /// <summary>
    /// Element erstellen.
    /// </summary>
    public ATTStringListItem(string a_value)
    {
        m_value = a_value;
        m_modifier = null;
    }

    /// <summary>
    /// Value
    /// </summary>
    public string Value
    {
        get { return m_value; }
        set {
            if (string.Equals(value, m_value)) { return; }
            m_value = value;
            // Clearing the cache on a real change makes RegExpValue rebuild from the new value.
            m_valueRegExp = null;
        }
    }
    /// <summary>
    /// Value RegExp-Text
    /// </summary>
    public string RegExpValue
    {
        get {
            string  valueRegExp = m_valueRegExp;
            if (valueRegExp == null) {
                valueRegExp = ATTCltRoot.ToRegExpString(Value);
                m_valueRegExp = valueRegExp;
            }
            return valueRegExp;
        }
    }
    /// <summary>
    /// Modifier.
    /// </summary>
    public char Modifier
    {
        get { if (m_modifier != null) { return (char)m_modifier; } return ' '; }
        set {
            if (value == ' ') { m_modifier = null; }
            else { m_modifier = value; }
        }
    }
    public bool HasModifier
    {
        get { return m_modifier != null; }
    }
    /// <summary>
    /// Liste selektieren.
    /// </summary>
    public static IEnumerable<ATTStringListItem> SelectItems(IEnumerable<ATTStringListItem> a_list, params char[] a_modifiers)
    {
        if (a_list == null) { return null; }

        if (a_modifiers == null || a_modifiers.Length == 0) { return a_list; }

        // Modifier reports ' ' for items without one, so passing ' ' selects unmodified items; the
        // filter runs lazily when enumerated.
        return a_list.Where(x => a_modifiers.Contains(x.Modifier));
    }
    /// <summary>
    /// Kommagetrennten Text in Elemente zerlegen.
    /// </summary>
    public static List<ATTStringListItem> SplitString(string a_value, params char[] a_modifiers)
    {
        List<ATTStringListItem>       list = new List<ATTStringListItem>();

        if (a_value == null || string.IsNullOrWhiteSpace(a_value)) { return list; }

        // For "+a, b,-, ++c" with modifiers + and -, the result is (a,+), (b, none) and (+c,+);
        // the lone - becomes empty after stripping and is skipped.
        foreach (string value in a_value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {

            string  itemValue = value.Trim();
            if (itemValue.Length == 0) { continue; }

            char?   itemModifier = null;
            if (a_modifiers != null) {
                foreach (char modifier in a_modifiers) {
                    // Only one leading modifier is removed per item.
                    if (modifier == itemValue[0]) {
                        itemModifier = modifier;
                        itemValue = itemValue.Remove(0, 1);
                        itemValue = itemValue.Trim();
                        break;
                    }
                }
                if (itemValue.Length == 0) { continue; }
            }
            if (itemModifier != null) {
                list.Add(new ATTStringListItem(itemValue, (char)itemModifier));
            } else {
                list.Add(new ATTStringListItem(itemValue));
            }
        }

        return list;
    }
}

}
