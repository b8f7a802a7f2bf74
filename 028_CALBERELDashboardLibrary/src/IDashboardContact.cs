/*
 * Declares the contact record that dashboard contexts carry. Every member is a read-write string
 * with no typed fields, so any conversion falls to the code reading it. DashboardContactWrapper
 * implements the whole set by forwarding each member's name to one getter and one setter.
 */
namespace CALBEREL.DashboardLibrary;

/// <summary>
/// Adding or renaming a member here breaks every implementer until it declares the same property.
/// In DashboardContactWrapper, a new name also becomes the key its subclasses receive.
/// </summary>
public interface IDashboardContact
{
    /// <summary>
    /// Member names are passed verbatim as keys by DashboardContactWrapper, so their exact spelling
    /// matters to anything stored under them.
    /// </summary>
    string DBAPPLICATION { get; set;  }

    string DBNATIVEID { get; set; }

    string DBPARENTID { get; set; }

    string DBSERVER { get; set; }

    string DBAPPVERSION { get; set; }

    string DBINSTANCE { get; set; }

    string DBDATABASE { get; set; }

    string DBENTITYTYPE { get; set; }

    string ID { get; set; }

    string NAME { get; set; }

    string FIRSTNAME { get; set; }

    string TITLE { get; set; }

    string SALUTATION { get; set; }

    string CNOCOMPANY { get; set; }

    string CNOPRIVATE { get; set; }

    string CNOMOBILE { get; set; }

    string CNOMAIN { get; set; }

    string CNOOTHER { get; set; }

    string CNOFAX { get; set; }

    string CNOFAX2 { get; set; }

    string EMAIL1 { get; set; }

    string EMAIL2 { get; set; }

    string EMAIL3 { get; set; }

    string WEB { get; set; }

    string COMPANY { get; set; }

    string COMPANY2 { get; set; }

    string DEPARTMENT { get; set; }

    string PRIVATE { get; set; }

    string STREET1 { get; set; }

    string ZIP1 { get; set; }

    string CITY1 { get; set; }

    string COUNTRY1 { get; set; }

    string STREET2 { get; set; }

    string ZIP2 { get; set; }

    string CITY2 { get; set; }

    string COUNTRY2 { get; set; }

    string BIRTHDAY { get; set; }

    string ACCOUNTCODE { get; set; }

    string CUSTOMERNO { get; set; }

    string POSITION { get; set; }

    string NOTE { get; set; }

    string CATEGORY { get; set; }

    string STATE1 { get; set; }

    string STATE2 { get; set; }

    /// <summary>
    /// USERDEF_1 to USERDEF_20 are twenty separate properties, not an indexed collection, so code
    /// that needs them by number must map each name itself.
    /// </summary>
    string USERDEF_1 { get; set; }

    string USERDEF_2 { get; set; }

    string USERDEF_3 { get; set; }

    string USERDEF_4 { get; set; }

    string USERDEF_5 { get; set; }

    string USERDEF_6 { get; set; }

    string USERDEF_7 { get; set; }

    string USERDEF_8 { get; set; }

    string USERDEF_9 { get; set; }

    string USERDEF_10 { get; set; }

    string USERDEF_11 { get; set; }

    string USERDEF_12 { get; set; }

    string USERDEF_13 { get; set; }

    string USERDEF_14 { get; set; }

    string USERDEF_15 { get; set; }

    string USERDEF_16 { get; set; }

    string USERDEF_17 { get; set; }

    string USERDEF_18 { get; set; }

    string USERDEF_19 { get; set; }

    string USERDEF_20 { get; set; }

    string ADAPTER { get; set; }

    string VDIR { get; set; }

    string DISTINGUISHEDNAME { get; set; }

    string ADAPTERCLASSIFICATION { get; set; }

    string PRIORITY { get; set; }

    string FUZZYMATCH { get; set; }

    string HASPHOTO { get; set; }

    string AGGREGATEDMATCH { get; set; }

    string ICONINDEX { get; set; }

    string SELECTORDISPLAYNAME { get; set; }

    string SELECTORID { get; set; }

    string TEMP { get; set; }

    string WEATHERIMAGE { get; set; }

    string CREATENEWDATA { get; set; }

}
