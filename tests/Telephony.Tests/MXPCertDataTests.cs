/*
 * Writes XmlSerializerMXPCertData, holding one certificate item and one action, to a base64 string
 * and reads it back, checking that each field set survives the round trip.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;
using CALBEREL.Atlas.Telephony.Config.Serialization;
using LiquidTechnologies.Runtime.Net35;
using Xunit;

namespace Telephony.Tests
{
    public class MXPCertDataTests
    {
        [Fact]
        public void Certificate_of_a_user_on_a_PBX_is_written_and_read_back()
        {
            var user = ATGuid.NewGuid();
            var pbx = ATGuid.NewGuid();
            // A fixed UTC time lets the read-back value be compared exactly.
            var created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var data = new XmlSerializerMXPCertData { FilterFlags = 3 };
            data.CertItems.Add(new TMXPCertItem
            {
                ATUser = user, ATGuid = ATGuid.NewGuid(), ATPBX = pbx, ATCreated = created, TANExpired = new XmlDateTime(created),
                CertExpired = new XmlDateTime(created), TAN = "4711", ATState = ATTMXPCertState.Available,
                ATFlags = TMXPCertItem.MXPCertFlags.UseUserPwd | TMXPCertItem.MXPCertFlags.Locked,
            });
            data.CertActions.Add(new TMXPCertAction { Time = new XmlDateTime(created), Action = "Activate" });

            // ToBase64String serializes the data and FromBase64String rebuilds a new object from
            // that string.
            var back = XmlSerializerMXPCertData.FromBase64String(data.ToBase64String());

            Assert.Equal(3, back.FilterFlags);
            var item = Assert.Single(back.CertItems);
            Assert.Equal(user, item.ATUser);
            Assert.Equal(pbx, item.ATPBX);
            Assert.Equal(created, item.ATCreated);
            Assert.Equal("4711", item.TAN);
            Assert.Equal(ATTMXPCertState.Available, item.ATState);
            Assert.Equal(TMXPCertItem.MXPCertFlags.UseUserPwd | TMXPCertItem.MXPCertFlags.Locked, item.ATFlags);
            // The item set no last-sync value, so none is valid after reading.
            Assert.False(item.IsValidLastSync);
            var action = Assert.Single(back.CertActions);
            Assert.Equal("Activate", action.Action);
            // No result was set on the action either.
            Assert.False(action.IsValidResult);
        }
    }
}
