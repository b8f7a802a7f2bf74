/*
 * Implements every IDashboardContact property as a one-line pass-through to two abstract
 * accessors, GetString and SetString. Their last parameter carries [CallerMemberName], so the
 * compiler supplies the calling property's own name. A subclass therefore receives, for example,
 * "NAME" or "EMAIL1" and can back all properties with one store keyed by that name. Subclasses
 * decide only where the values live; the property list here fixes which names they can be asked
 * for.
 */
using System.Runtime.CompilerServices;

namespace CALBEREL.DashboardLibrary;

/// <summary>
/// Abstract and holds no state of its own, so instances come only from subclasses that implement
/// both accessors.
/// </summary>
public abstract class DashboardContactWrapper : IDashboardContact
{
    /// <summary>
    /// Each getter calls this with no arguments, so a_callerMember becomes the property name and
    /// the implementation returns the text stored for it. Called from any other member without an
    /// explicit argument, it would receive that member's name instead.
    /// </summary>
    protected abstract string GetString([CallerMemberName]string a_callerMember = "");
    /// <summary>
    /// Each setter passes its value positionally to a_value and lets the compiler fill
    /// a_callerMember, so setting EMAIL1 = "x" arrives as SetString("x", "EMAIL1").
    /// </summary>
    protected abstract void SetString(string a_value = "", [CallerMemberName]string a_callerMember = "");
#region Properties
    /// <summary>
    /// Every property below repeats this exact pattern, and the property's identifier is the key,
    /// so renaming one changes the name the subclass sees.
    /// </summary>
    public string DBAPPLICATION { get => GetString(); set => SetString(value); }
    public string DBNATIVEID { get => GetString(); set => SetString(value); }
    public string DBPARENTID { get => GetString(); set => SetString(value); }
    public string DBSERVER { get => GetString(); set => SetString(value); }
    public string DBAPPVERSION { get => GetString(); set => SetString(value); }
    public string DBINSTANCE { get => GetString(); set => SetString(value); }
    public string DBDATABASE { get => GetString(); set => SetString(value); }
    public string DBENTITYTYPE { get => GetString(); set => SetString(value); }
    public string ID { get => GetString(); set => SetString(value); }
    public string NAME { get => GetString(); set => SetString(value); }
    public string FIRSTNAME { get => GetString(); set => SetString(value); }
    public string TITLE { get => GetString(); set => SetString(value); }
    public string SALUTATION { get => GetString(); set => SetString(value); }
    public string CNOCOMPANY { get => GetString(); set => SetString(value); }
    public string CNOPRIVATE { get => GetString(); set => SetString(value); }
    public string CNOMOBILE { get => GetString(); set => SetString(value); }
    public string CNOMAIN { get => GetString(); set => SetString(value); }
    public string CNOOTHER { get => GetString(); set => SetString(value); }
    public string CNOFAX { get => GetString(); set => SetString(value); }
    public string CNOFAX2 { get => GetString(); set => SetString(value); }
    public string EMAIL1 { get => GetString(); set => SetString(value); }
    public string EMAIL2 { get => GetString(); set => SetString(value); }
    public string EMAIL3 { get => GetString(); set => SetString(value); }
    public string WEB { get => GetString(); set => SetString(value); }
    public string COMPANY { get => GetString(); set => SetString(value); }
    public string COMPANY2 { get => GetString(); set => SetString(value); }
    public string DEPARTMENT { get => GetString(); set => SetString(value); }
    public string PRIVATE { get => GetString(); set => SetString(value); }
    public string STREET1 { get => GetString(); set => SetString(value); }
    public string ZIP1 { get => GetString(); set => SetString(value); }
    public string CITY1 { get => GetString(); set => SetString(value); }
    public string COUNTRY1 { get => GetString(); set => SetString(value); }
    public string STREET2 { get => GetString(); set => SetString(value); }
    public string ZIP2 { get => GetString(); set => SetString(value); }
    public string CITY2 { get => GetString(); set => SetString(value); }
    public string COUNTRY2 { get => GetString(); set => SetString(value); }
    public string BIRTHDAY { get => GetString(); set => SetString(value); }
    public string ACCOUNTCODE { get => GetString(); set => SetString(value); }
    public string CUSTOMERNO { get => GetString(); set => SetString(value); }
    public string POSITION { get => GetString(); set => SetString(value); }
    public string NOTE { get => GetString(); set => SetString(value); }
    public string CATEGORY { get => GetString(); set => SetString(value); }
    public string STATE1 { get => GetString(); set => SetString(value); }
    public string STATE2 { get => GetString(); set => SetString(value); }
    /// <summary>
    /// USERDEF_1 to USERDEF_20 each get their own key, from "USERDEF_1" up to "USERDEF_20", spelled
    /// exactly as declared.
    /// </summary>
    public string USERDEF_1 { get => GetString(); set => SetString(value); }
    public string USERDEF_2 { get => GetString(); set => SetString(value); }
    public string USERDEF_3 { get => GetString(); set => SetString(value); }
    public string USERDEF_4 { get => GetString(); set => SetString(value); }
    public string USERDEF_5 { get => GetString(); set => SetString(value); }
    public string USERDEF_6 { get => GetString(); set => SetString(value); }
    public string USERDEF_7 { get => GetString(); set => SetString(value); }
    public string USERDEF_8 { get => GetString(); set => SetString(value); }
    public string USERDEF_9 { get => GetString(); set => SetString(value); }
    public string USERDEF_10 { get => GetString(); set => SetString(value); }
    public string USERDEF_11 { get => GetString(); set => SetString(value); }
    public string USERDEF_12 { get => GetString(); set => SetString(value); }
    public string USERDEF_13 { get => GetString(); set => SetString(value); }
    public string USERDEF_14 { get => GetString(); set => SetString(value); }
    public string USERDEF_15 { get => GetString(); set => SetString(value); }
    public string USERDEF_16 { get => GetString(); set => SetString(value); }
    public string USERDEF_17 { get => GetString(); set => SetString(value); }
    public string USERDEF_18 { get => GetString(); set => SetString(value); }
    public string USERDEF_19 { get => GetString(); set => SetString(value); }
    public string USERDEF_20 { get => GetString(); set => SetString(value); }
    public string ADAPTER { get => GetString(); set => SetString(value); }
    public string VDIR { get => GetString(); set => SetString(value); }
    public string DISTINGUISHEDNAME { get => GetString(); set => SetString(value); }
    public string ADAPTERCLASSIFICATION { get => GetString(); set => SetString(value); }
    public string PRIORITY { get => GetString(); set => SetString(value); }
    public string FUZZYMATCH { get => GetString(); set => SetString(value); }
    public string HASPHOTO { get => GetString(); set => SetString(value); }
    public string AGGREGATEDMATCH { get => GetString(); set => SetString(value); }
    public string ICONINDEX { get => GetString(); set => SetString(value); }
    public string SELECTORDISPLAYNAME { get => GetString(); set => SetString(value); }
    public string SELECTORID { get => GetString(); set => SetString(value); }
    public string TEMP { get => GetString(); set => SetString(value); }
    public string WEATHERIMAGE { get => GetString(); set => SetString(value); }
    /// <summary>
    /// A member added to IDashboardContact needs a matching line in this same form here, or this
    /// class no longer compiles as an implementation of it.
    /// </summary>
    public string CREATENEWDATA { get => GetString(); set => SetString(value); }
#endregion Properties
}
