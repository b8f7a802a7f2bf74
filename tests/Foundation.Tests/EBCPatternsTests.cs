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

        [Fact]
        public void Split_forges_one_input_into_both_ports_Output1_first()
        {
            var split = new Split<string, int, string>(x => x.Length, x => x.ToUpperInvariant());
            var seen = new System.Collections.Generic.List<string>();
            split.Output1 += n => seen.Add("1:" + n);
            split.Output2 += s => seen.Add("2:" + s);
            split.Input("ab");
            Assert.Equal(new[] { "1:2", "2:AB" }, seen);

            // The default factories cast; a mismatch fails at Input, not at construction.
            var cast = new Split<object, string, int>();
            cast.Output1 += _ => { };
            cast.Output2 += _ => { };
            Assert.Throws<System.InvalidCastException>(() => cast.Input("x"));
        }
    }
}
