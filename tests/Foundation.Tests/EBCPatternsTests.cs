using CALBEREL.EBCPatterns;
using CALBEREL.EBCPatterns.flow;
using Xunit;

namespace Foundation.Tests
{
    public class EBCPatternsTests
    {
        [Fact]
        public void Join_emits_one_tuple_when_both_inputs_arrived_last_value_wins()
        {
            var join = new Join<string, int>();
            CALBERELTuple<string, int> got = null;
            var count = 0;
            join.Output += t => { got = t; count++; };
            join.Input1("a");
            join.Input1("b");
            join.Input2(3);
            Assert.Equal(1, count);
            Assert.Equal("b", got.Component1);
            Assert.Equal(3, got.Component2);
        }
    }
}
