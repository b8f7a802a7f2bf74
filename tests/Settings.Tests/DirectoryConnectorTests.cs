/*
 * Checks the directory connector's configuration round trip through DCXMLFactory: a
 * DCConfigShuttle is exported to a temporary XML file, imported again and compared field by field,
 * including time properties, resource mappings and anonymous config strings. Other tests check
 * that DCScheduledEvent and DCTimeProperties reject hours and minutes out of range and that the
 * ConnectorCapability flags combine as bit flags. Each file test deletes its file in finally, also
 * when an assertion fails.
 */
using System;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.DirectoryConnector;
using Xunit;

namespace Settings.Tests
{
    public class DirectoryConnectorTests
    {
        [Fact]
        public void ConfigurationWrittenAsXmlIsReadBackEqual()
        {
            // Every string differs from the others, so a mix-up between two fields on export or
            // import shows in the array comparison below; the '&' in Description has to be escaped
            // in XML and read back unescaped.
            var shuttle = new DCConfigShuttle
            {
                Guid = ATGuid.NewGuid(),
                PreliminaryGuid = ATGuid.NewGuid(),
                Typ = "AD",
                DisplayName = "Directory",
                DisplayNameTyp = "Active Directory",
                Description = "users & groups",
                ConfigAssemblyname = "Cfg.dll",
                ConfigWizzardAssemblyName = "Wiz.dll",
                SmartClientName = "client",
                DataOriginDescription = "origin",
                CreationFlags = DCResource.DCCreationFlags.PBX,
                CyclesBeforeDelete = 5,
            };
            // DaysOfWeek is compared through its ToString form below.
            shuttle.TimeProperties.DaysOfWeek[1].Active = true;
            shuttle.TimeProperties.Starttime = new DateTime(2020, 1, 1, 8, 15, 0);
            // Every field of the mapping is set to something other than its default, so the import
            // must read back each one.
            var person = new DCResourceTypes(DCResource.DCResourceType.Person) { Mappings = new DCMappingElementCollection() };
            person.Mappings.Add(new DCMappingElement { AtlasName = "LastName", Source = "sn", Start = 1, Len = 20, Default = "-", Sequence = 2, Flags = DCResource.DCResourceFlags.Store });
            shuttle.Resources.Add(person);
            shuttle.AnonymousConfigString.Add("ldap://dc");
            // The order counts: the strings are compared index by index.
            shuttle.AnonymousConfigString.Add("secret");

            var file = Path.Combine(Path.GetTempPath(), "dc-" + Guid.NewGuid() + ".xml");
            try
            {
                DCXMLFactory.ExportShuttle2XML(shuttle, file);
                var back = DCXMLFactory.ImportXMLFile(file);

                Assert.Equal(shuttle.Guid, back.Guid);
                Assert.Equal(shuttle.PreliminaryGuid, back.PreliminaryGuid);
                // Version is never set here; the import returns "1.0".
                Assert.Equal(new[] { "AD", "Directory", "Active Directory", "users & groups", "Cfg.dll", "Wiz.dll", "client", "origin", "1.0" },
                    new[] { back.Typ, back.DisplayName, back.DisplayNameTyp, back.Description, back.ConfigAssemblyname, back.ConfigWizzardAssemblyName, back.SmartClientName, back.DataOriginDescription, back.Version });
                Assert.Equal(DCResource.DCCreationFlags.PBX, back.CreationFlags);
                Assert.Equal(5, back.CyclesBeforeDelete);
                Assert.Equal(shuttle.TimeProperties.DaysOfWeek.ToString(), back.TimeProperties.DaysOfWeek.ToString());
                // Endtime keeps its default and must come back unchanged.
                Assert.Equal(new[] { shuttle.TimeProperties.Starttime, shuttle.TimeProperties.Endtime }, new[] { back.TimeProperties.Starttime, back.TimeProperties.Endtime });
                // Active is not set either, yet reads true after import.
                Assert.True(back.Active);
                var mapping = back.Resources[0].Mappings[0];
                Assert.Equal(DCResource.DCResourceType.Person, back.Resources[0].Type);
                Assert.Equal(new object[] { "LastName", "sn", 1, 20, "-", 2, DCResource.DCResourceFlags.Store },
                    new object[] { mapping.AtlasName, mapping.Source, mapping.Start, mapping.Len, mapping.Default, mapping.Sequence, mapping.Flags });
                Assert.Equal(new[] { "ldap://dc", "secret" }, new[] { back.AnonymousConfigString[0], back.AnonymousConfigString[1] });

                // A configuration without an identity gets a new one on import.
                shuttle.Guid = ATGuid.EmptyGuid();
                DCXMLFactory.ExportShuttle2XML(shuttle, file);
                // The import gives the empty identity a new, non-empty GUID.
                Assert.False(DCXMLFactory.ImportXMLFile(file).Guid.IsEmptyGuid);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ConfigurationWithEmptyListsIsReadBack()
        {
            // Only identities and type are set; Resources and AnonymousConfigString stay empty.
            var shuttle = new DCConfigShuttle { Guid = ATGuid.NewGuid(), PreliminaryGuid = ATGuid.NewGuid(), Typ = "AD" };
            var file = Path.Combine(Path.GetTempPath(), "dc-" + Guid.NewGuid() + ".xml");
            try
            {
                // No resource types and no config strings: both lists are written as empty elements.
                DCXMLFactory.ExportShuttle2XML(shuttle, file);
                var back = DCXMLFactory.ImportXMLFile(file);
                Assert.Equal(shuttle.Guid, back.Guid);
                Assert.Empty(back.Resources);
                Assert.Empty(back.AnonymousConfigString);

                // A resource type without mappings before one with a mapping.
                shuttle.Resources.Add(new DCResourceTypes(DCResource.DCResourceType.Line) { Mappings = new DCMappingElementCollection() });
                var person = new DCResourceTypes(DCResource.DCResourceType.Person) { Mappings = new DCMappingElementCollection() };
                // Default is an empty string and Start, Len and Sequence keep their defaults.
                person.Mappings.Add(new DCMappingElement { AtlasName = "LastName", Source = "sn", Default = "", Flags = DCResource.DCResourceFlags.Store });
                shuttle.Resources.Add(person);
                shuttle.AnonymousConfigString.Add("ldap://dc");
                DCXMLFactory.ExportShuttle2XML(shuttle, file);
                back = DCXMLFactory.ImportXMLFile(file);
                // The resource types keep their order, and the empty mapping list of Line does not
                // take Person's mapping.
                Assert.Equal(new[] { DCResource.DCResourceType.Line, DCResource.DCResourceType.Person }, new[] { back.Resources[0].Type, back.Resources[1].Type });
                Assert.Empty(back.Resources[0].Mappings);
                Assert.Equal("sn", back.Resources[1].Mappings[0].Source);
                Assert.Equal("ldap://dc", back.AnonymousConfigString[0]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ScheduleRejectsInvalidHourAndMinute()
        {
            // Day, hour, minute and action are all given as strings; "di" is read as Tuesday.
            var ok = new DCScheduledEvent("di", "23", "59", "cycle");
            Assert.Equal(DayOfWeek.Tuesday, ok.EventTime.DayOfWeek);
            // 23:59 is 23 * 60 + 59 = 1439 minutes after midnight.
            Assert.Equal(23 * 60 + 59, ok.EventTime.Hour * 60 + ok.EventTime.Minute);
            Assert.Equal(DCScheduledEvent.Actions.Cycle, ok.Action);

            // An hour of 24 is out of range and "x" is no number; both are hour errors, while a
            // minute of 60 and an unknown day have exceptions of their own.
            Assert.Throws<DCInvalidHourException>(() => new DCScheduledEvent("mon", "24", "0", "start"));
            Assert.Throws<DCInvalidHourException>(() => new DCScheduledEvent("mon", "x", "0", "start"));
            Assert.Throws<DCInvalidMinuteException>(() => new DCScheduledEvent("mon", "0", "60", "start"));
            Assert.Throws<DCInvalidDayException>(() => new DCScheduledEvent("xyz", "0", "0", "start"));

            // The default time properties as a string hold the times 7:0 and 17:0 between
            // backslashes; the test depends on that, since a replacement that finds nothing would
            // leave the string valid and nothing would be thrown.
            var timeProperties = new DCTimeProperties().ToString();
            Assert.Throws<ArgumentException>(() => new DCTimeProperties(timeProperties.Replace("\\7:0\\", "\\24:0\\")));
            Assert.Throws<ArgumentException>(() => new DCTimeProperties(timeProperties.Replace("\\17:0\\", "\\17:60\\")));
        }

        [Fact]
        public void CapabilityOfDownSyncEventsAndUpSyncCycleLacksUpSyncEvents()
        {
            var capability = ConnectorCapability.DownSyncEvents | ConnectorCapability.UpSyncCycle;
            // HasFlag is true only if every bit of its argument is set, so combining two other
            // capabilities does not give UpSnycEvents.
            Assert.False(capability.HasFlag(ConnectorCapability.UpSnycEvents));
        }
    }
}
