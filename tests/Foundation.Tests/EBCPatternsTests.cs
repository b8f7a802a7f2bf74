/*
 * Exercises three flow parts of the event-based component library. Join pairs the latest values
 * from two inputs. Asyncronize runs its handler away from the caller and reports failures through
 * an exception event. Split feeds one input into two typed outputs.
 */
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
            // Only the arrival of the second input fires Output; the two Input1 calls before it
            // overwrite each other, so the tuple carries "b".
            join.Input2(3);
            Assert.Equal(1, count);
            Assert.Equal("b", got.Component1);
            Assert.Equal(3, got.Component2);
        }

        [Fact]
        public void Asyncronize_passes_what_the_worker_throws_to_Out_Exception()
        {
            // A BlockingCollection lets the test wait for reports raised on worker threads;
            // TryTake with a 5000 ms timeout fails the test instead of hanging it.
            var reported = new System.Collections.Concurrent.BlockingCollection<string>();
            var typed = new Asyncronize<int>();
            typed.Out_Process += n => throw new System.InvalidOperationException("n=" + n);
            typed.Out_Exception += e => reported.Add(e.Message);
            typed.In_Execute(7);
            var plain = new Asyncronize();
            plain.Out_Process += () => throw new System.InvalidOperationException("plain");
            plain.Out_Exception += e => reported.Add(e.Message);
            plain.In_Execute(1);

            Assert.True(reported.TryTake(out string first, 5000));
            Assert.True(reported.TryTake(out string second, 5000));
            var got = new[] { first, second };
            // The two workers can finish in either order, so the messages are sorted before they
            // are compared.
            System.Array.Sort(got, System.StringComparer.Ordinal);
            Assert.Equal(new[] { "n=7", "plain" }, got);
        }

        [Fact]
        public void Split_forges_one_input_into_both_ports_Output1_first()
        {
            // Both factories run on the same input: "ab" gives length 2 on Output1 and "AB" on
            // Output2, in that order.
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
            // Casting "x" to string for the first port succeeds; casting it to int for the second
            // port does not.
            Assert.Throws<System.InvalidCastException>(() => cast.Input("x"));
        }
    }
}
