/*
 * Checks that an ATTConferenceMember sets CallerFromComputerAudio when the conference info for
 * handle 1 gives CallerFromNumber as a braced guid. The member is built through its non-public
 * constructor from a bare connection, a null second argument and that snapshot.
 */
using System;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using Unity;
using Xunit;

namespace Telephony.Tests
{
    public class ConferenceMemberTests
    {
        [Fact]
        public void AMemberCallingFromABracedGuidJoinsByComputerAudio()
        {
            var snapshot = new PhoneSnapShotClass();
            snapshot.set_CallInfo(1, enumCallInfo.CALLINFO_CONFERENCE, "CallerFromNumber={8509d08e-9688-453b-9816-6adec10ef641}");
            var member = (ATTConferenceMember)Activator.CreateInstance(typeof(ATTConferenceMember), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { new IntCltConnection(new UnityContainer(), ATTLicense.Null, null), null, snapshot, 1, ATGuid.NewGuid() }, null);

            Assert.True(member.CallerFromComputerAudio);
        }
    }
}
