/*
 * Tests three things about ATTCallNumber: how it is formatted for display, how it matches an
 * internal-number pattern read through a CnoServiceClass, and how
 * ATTCallNumberFilter.ValidOrDefault falls back when its filter rejects a number.
 */
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony;
using Xunit;

namespace Telephony.Tests
{
    public class CallNumberTests
    {
        [Fact]
        public void NumbersAreFormattedForDisplay()
        {
            var number = new ATTCallNumber("+49301234567");
            // "+49301234567" is shown as "+49 30 1234567", with a space after the country code and
            // another after the area code.
            Assert.Equal("+49 30 1234567", number.GetCallNumber(enumCallNumberFormat.CNFMT_DISPLAY));
            // service codes are never formatted
            Assert.Equal("*21#", new ATTCallNumber("*21#").GetCallNumber(enumCallNumberFormat.CNFMT_DISPLAY));
        }

        [Fact]
        public void AnInternalNumberPatternTakesItsOptionalDigits()
        {
            // "5XXxx": a 5, two digits that must follow and two more that may
            var cno = new CnoServiceClass();
            var match = new ATTInternalNumberMatch(cno, "5XXxx", CALBEREL.Atlas.Telephony.Config.ATTInternalNumberType.Unknown);

            // "5678" is the 5, the required 6 and 7, and 8 as one of the two optional digits.
            Assert.True(match.IsMatch(new ATTCallNumber("5678", cno)));
        }

        [Fact]
        public async Task FilterFallsBackToTheDefaultForRejectedNumbers()
        {
            // The filter accepts only numbers that begin with "+".
            var filter = new ATTCallNumberFilter(n => Task.FromResult(n.GetCallNumber().StartsWith("+")));
            var fallback = new ATTCallNumber("+4930999");

            // An accepted number comes back with its digits unchanged. A rejected "123" yields the
            // fallback instance itself, and yields a null or empty number when no fallback is
            // given.
            Assert.Equal("+4930123", (await ATTCallNumberFilter.ValidOrDefault(filter, new ATTCallNumber("+4930123"), fallback)).GetCallNumber());
            Assert.Same(fallback, await ATTCallNumberFilter.ValidOrDefault(filter, new ATTCallNumber("123"), fallback));
            Assert.True(ATTCallNumber.IsNullOrEmpty(await ATTCallNumberFilter.ValidOrDefault(filter, new ATTCallNumber("123"))));
        }
    }
}
