/*
 * Round-trips two kinds of softphone XML messages, operation data and configuration data, through
 * Serialize and Deserialize. It checks that every field survives the trip. It also checks how each
 * type reports input it cannot read.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using Xunit;
using Action = CALBEREL.Atlas.Telephony.SoftphoneXmlLib.Action;

namespace Foundation.Tests
{
    public class SoftphoneXmlLibTests
    {
        [Fact]
        public void OperationData_round_trips_through_its_xml()
        {
            Guid call = Guid.NewGuid(), client = Guid.NewGuid();
            var xml = new OperationData(call, DataType.Sdp, "v=0", Action.SDPInitOffer, client, Status.OK, "m",
                new[] { "stun:127.0.0.1" }).Serialize();
            // The serialized form is a single line with no newline characters.
            Assert.DoesNotContain("\n", xml);

            var back = OperationData.Deserialize(xml);
            Assert.Equal(call, back.ID);
            Assert.Equal(client, back.ClientGuid);
            Assert.Equal(DataType.Sdp, back.Type);
            Assert.Equal("v=0", back.Data);
            Assert.Equal(Action.SDPInitOffer, back.Action);
            Assert.Equal(Status.OK, back.Status);
            Assert.Equal("m", back.ErrorMsg);
            Assert.Equal(new[] { "stun:127.0.0.1" }, back.StunTurn);
            // An empty string deserializes to null instead of throwing.
            Assert.Null(OperationData.Deserialize(""));
        }

        [Fact]
        public void ConfigurationData_round_trips_and_reports_a_bad_document_as_version_minus_one()
        {
            var id = Guid.NewGuid();
            var config = new ConfigurationData(new List<ConfigurationData.Entry> {
                new ConfigurationData.Entry(id, ConfigurationType.AudioLocalIce, "1", true, ConfigurationStatus.ON, Status.SUCCESS, null) });
            var back = ConfigurationData.Deserialize(config.Serialize());
            // A readable configuration document reports interface version 3 after reading back.
            Assert.Equal(3, back.InterfaceVersion);
            var entry = Assert.Single(back.Entries);
            Assert.Equal(id, entry.ID);
            Assert.Equal(ConfigurationType.AudioLocalIce, entry.Type);
            Assert.Equal("1", entry.Data);
            Assert.True(entry.Supported);
            Assert.Equal(ConfigurationStatus.ON, entry.ConfigurationStatus);

            // Unreadable XML does not throw; it comes back as an object whose version is -1.
            Assert.Equal(-1, ConfigurationData.Deserialize("<broken").InterfaceVersion);
            // A configuration without entries also reads back as version -1 with an empty list, so
            // -1 marks an empty document as well as a parse failure.
            var empty = ConfigurationData.Deserialize(new ConfigurationData().Serialize());
            Assert.Equal(-1, empty.InterfaceVersion);
            Assert.Empty(empty.Entries);
        }
    }
}
