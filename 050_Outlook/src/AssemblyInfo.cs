using System;
using System.Reflection;
using System.Runtime.InteropServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die mit einer Assembly verknüpft sind.
[assembly : AssemblyTitle( "DashboardActionExecutorOutlook" )]
[assembly : AssemblyDescription( "" )]
[assembly : AssemblyConfiguration( "" )]
[assembly : AssemblyCompany( "" )]
[assembly : AssemblyProduct( "DashboardActionExecutorOutlook" )]
[assembly : AssemblyCopyright( "Copyright ©  2013, 2014" )]
[assembly : AssemblyTrademark( "" )]
[assembly : AssemblyCulture( "" )]

// Durch Festlegen von ComVisible auf FALSE werden die Typen in dieser Assembly
// für COM-Komponenten unsichtbar. Wenn Sie auf einen Typ in dieser Assembly von
// COM aus zugreifen müssen, legen Sie das ComVisible-Attribut für diesen Typ auf TRUE fest.
[assembly : ComVisible( false )]

// Die folgende GUID bestimmt die ID der Typbibliothek, wenn dieses Projekt für COM verfügbar gemacht wird.
[assembly : Guid( "f0a314b8-d298-4082-a79d-457d13cfa384" )]

// Versionsinformationen für eine Assembly bestehen aus den folgenden vier Werten:
//
//      Hauptversion
//      Nebenversion 
//      Buildnummer
//      Revision
//
[assembly : AssemblyVersion( "10.1.0.0" )]
[assembly : AssemblyFileVersion( "10.1.0.0" )]
