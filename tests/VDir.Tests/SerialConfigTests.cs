/*
 * Checks that directory and endpoint settings survive conversion to and from their string
 * collection of "<key>:<value>" entries. It also checks that the private address-book index config
 * keeps its expiration through XML. Each copy is made by assigning the collection to a new object
 * and reading the values back.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint;
using Xunit;

namespace VDir.Tests
{
    public class SerialConfigTests
    {
        [Fact]
        public void DirectoryConfigRoundTripsThroughKeyValueStrings()
        {
            var serial = new VDDirectorySerial("VDir");
            // 500 lies above JobManagerThreadCount_Max, so the copy's property below reports the
            // maximum.
            serial.SetConfigValue("JobManagerThreadCount", "500");
            serial.SetConfigValue("fnsExtSwitchBoard", "9");
            serial.SetConfigValue("proxyUrl", "http://proxy:8080/");

            var strings = serial.ConfigStringCollection;
            Assert.Contains("<proxyUrl>:<http://proxy:8080/>", strings.Cast<string>());

            var copy = new VDDirectorySerial("Copy") { ConfigStringCollection = strings };

            Assert.Equal("http://proxy:8080/", copy.GetConfigValue("proxyUrl"));
            Assert.Equal("9", copy.FNSExtSwitchBoard);
            // Out-of-range values are clamped when read.
            Assert.Equal(VDDirectorySerial.JobManagerThreadCount_Max, copy.JobManagerThreadCount);
        }

        [Fact]
        public void EndpointConfigRoundTripsAndIgnoresMalformedEntries()
        {
            var endpoint = new VDEndpointSerial { Name = "XPS", EndpointType = "XPS" };
            endpoint.SetConfigValue("AuthenticationType", "Windows");

            var strings = endpoint.ConfigStringCollection;
            strings.Add("no separator");
            // Neither entry yields a value: one lacks the separator and the other has an empty
            // value. The copy therefore ends with the single key AuthenticationType.
            strings.Add("<empty>:<>");

            var copy = new VDEndpointSerial { ConfigStringCollection = strings };

            Assert.Equal("Windows", copy.GetConfigValue("AuthenticationType"));
            Assert.Single(copy.GetConfigValues().AllKeys);
            Assert.Equal("XPS", endpoint.Clone().Name);
        }

        [Fact]
        public void PrivateAddressbookIndexConfigKeepsItsExpiration()
        {
            var config = new VDPrivateAddressbookIndexConfig { ExpirationPeriod = TimeSpan.FromDays(7) };

            // The output of CreateConfigXml is wrapped in a Config element, the shape that
            // CreateFromXml reads.
            var copy = VDPrivateAddressbookIndexConfig.CreateFromXml(new XElement("Config", config.CreateConfigXml()));

            Assert.Equal(TimeSpan.FromDays(7), copy.ExpirationPeriod);
        }
    }
}
