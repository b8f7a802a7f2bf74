using CALBEREL.Atlas.Resource;
using CALBEREL.Office365.CalendarSync;

// The resource table "XPOffice365CalendarSync": XPOffice365CalendarSync.resx, embedded as CALBEREL.XPOffice365CalendarSync.resources.
[assembly: ATResource(XPOffice365CalendarSyncDefines.ResourceIdentifier, XPOffice365CalendarSyncDefines.SatelliteAssemblyBaseName, XPOffice365CalendarSyncDefines.ResourceBaseName)]
