/*
 * Checks that FindSimpleMode, given a list with an unconditional forward to 201 followed by a
 * do-not-disturb entry, returns the forward entry itself rather than a copy.
 */
using CALBEREL.Atlas.Telephony;
using Xunit;

namespace Telephony.Tests
{
    public class ForwardTests
    {
        [Fact]
        public void AForwardBeforeDoNotDisturbIsTheSimpleMode()
        {
            var forward = new ATTForwardData();
            forward.SetSimpleForward(ATTSimpleForwardMode.Unconditional, new ATTCallNumber("201"));
            var dnd = new ATTForwardData();
            dnd.SetSimpleDND(ATTSimpleForwardMode.DoNotDisturb);

            var list = new ATTForwardDataList { forward, dnd };

            Assert.Same(forward, list.FindSimpleMode());
        }
    }
}
