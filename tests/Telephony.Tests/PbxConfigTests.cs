/*
 * Round-trips PBX configuration values through their typed properties: the conference dial-in
 * entries of a FreeSwitchGateway, its range pattern after Detach, an emptied XCC ACL list on
 * FreeSwitch, and the STUN/TURN list of the empty WebRTC config. Each test builds a fresh
 * container.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.WebRTC;
using Xunit;

namespace Telephony.Tests
{
    public class PbxConfigTests
    {
        /// <summary>
        /// A new guid and the current UTC time on each call, so no two tests share a container.
        /// </summary>
        static ATTPBXObjectSerial Container() => new ATTPBXObjectSerial(ATGuid.NewGuid(), DateTime.UtcNow, "PBX");

        [Fact]
        public void ConferenceDialInNumberWithoutPrettyFormReadsBack()
        {
            var gateway = new ATTConfigPBX.FreeSwitchGateway(Container());
            gateway.ConferenceDialInEntries = new List<ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry>
            {
                new ATTConfigPBX.FreeSwitchGateway.ConferenceDialInEntry(new CultureInfo("de"), "1230", "+49301231230")
            };
            Assert.Equal("+49301231230", gateway.ConferenceDialInEntries.Single().Extern);
        }

        [Fact]
        public void RangePatternIsStoredOnDetach()
        {
            var gateway = new ATTConfigPBX.FreeSwitchGateway(Container());
            gateway.AnyDeviceRangePattern = @"^1\d{3}$";
            // Detach returns an object whose variable config holds the pattern under
            // "AnyDeviceRangePattern"; the "" default would show if the value had not been
            // written.
            Assert.Equal(@"^1\d{3}$", gateway.Detach().GetVarConfigString("AnyDeviceRangePattern", ""));
        }

        [Fact]
        public void EmptiedAclListReadsAsEmpty()
        {
            // Starts from an empty "XccLocalACLs" value and then assigns an empty list; reading it
            // back must give no entries at all, not one empty entry.
            var freeSwitch = new ATTConfigPBX.FreeSwitch(Container(), new Dictionary<string, string> { { "XccLocalACLs", "" } });
            freeSwitch.XccLocalAclEntries = new List<ATTConfigPBX.FreeSwitch.XccAclEntry>();
            Assert.Empty(freeSwitch.XccLocalAclEntries);
        }

        [Fact]
        public void EmptyWebRTCConfigListsNoStunTurnServers()
        {
            // The shared Empty instance must still give an empty list of servers.
            Assert.Empty(ATTWebRTCConfig.Empty.StunTurnServers);
        }
    }
}
