/*
 * Tests FMC settings on virtual lines and how a device list classifies numbers. UserLine builds a
 * connection, puts a Service stub into its private m_service field to report a chosen server
 * release, then builds a dynamic, user-owned IntVirtualLine through its non-public constructor.
 * The first test shows which FMC config objects the line offers for each release. The second test
 * shows which device type a number resolves to.
 */
using System;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;
using Unity;
using Xunit;

namespace Telephony.Tests
{
    public class FmcConfigTests
    {
        /// <summary>The telephony service as a server of the given release reports it.</summary>
        class Service : ATContractWrapper<ITelephonyClient, ITelephonyClientCallback>
        {
            readonly ATClientVersionInfo m_version;
            public Service(ATClientVersionInfo a_version) { m_version = a_version; }
            /// <summary>
            /// No server calls can go through. These tests use only the release the stub reports.
            /// </summary>
            public override ITelephonyClient Interface => null;
            public override ATClientVersionInfo ClientVersion => m_version;
            protected override void Release() { }
        }

        /// <summary>A user's own dynamic line on a server of the given release.</summary>
        static IATTVirtualLine UserLine(ATClientVersionInfo a_version)
        {
            var root = new IntCltConnection(new UnityContainer(), ATTLicense.Null, null);
            // The stub is set before the line is built, so the line only ever sees this release.
            typeof(IntCltConnection).GetField("m_service", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(root, new Service(a_version));
            return (IATTVirtualLine)Activator.CreateInstance(typeof(IntCltConnection).Assembly.GetType("CALBEREL.Atlas.Telephony.IntVirtualLine"),
                BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { root, ATGuid.NewGuid(), "Line", enumVirtualLineType.VLTYPE_DYNAMIC, enumVirtualLineFlags.VLFLAGS_PARENT_IS_USER, ATGuid.EmptyGuid(), 0 }, null);
        }

        [Fact]
        public void FmcSettingsOfAUserLineNeedTheServerReleasesThatBroughtThem()
        {
            // Release 69 gives no device config. 2008_21 gives a device config but no SIP
            // softphone config. 2209_36 gives the SIP softphone config.
            Assert.Null(UserLine(ATClientVersionInfo.Version_69).FmcDeviceConfig);
            var line = UserLine(ATClientVersionInfo.Version_2008_21);
            Assert.NotNull(line.FmcDeviceConfig);
            Assert.Null(line.FmcSipSoftphoneConfig);
            Assert.NotNull(UserLine(ATClientVersionInfo.Version_2209_36).FmcSipSoftphoneConfig);
        }

        [Fact]
        public void DeviceTypeIsFoundForTheMobileNumberBesideAnOfficeNumber()
        {
            var list = new ATTFmcDeviceList(ATTFmcDeviceTypes.OFFICE | ATTFmcDeviceTypes.MOBILE,
                new ATTFmcDeviceEntry(ATTDeviceSymbol.Custom, "Office", "+49301234", false, false),
                new ATTFmcDeviceEntry(ATTDeviceSymbol.Custom, "Mobile", "+491701234", true, false));
            // The mobile number resolves to MOBILE even though the office entry comes first in the
            // list.
            Assert.Equal(ATTFmcDeviceTypes.MOBILE, list.GetTypeForCallNumber(new ATTCallNumber("+491701234")));
        }
    }
}
