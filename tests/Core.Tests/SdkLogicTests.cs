using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Collection;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.Resource;
using Xunit;

namespace Core.Tests
{
    public class SdkLogicTests
    {
        [Fact]
        public void ATGuid_round_trips_through_its_text_and_works_as_a_key()
        {
            var guid = ATGuid.NewGuid();
            string text = guid.ToString();
            Assert.Equal(36, text.Length);
            Assert.Equal(guid, ATGuid.Parse(text.ToUpperInvariant()));
            Assert.True(guid == new ATGuid("{" + text + "}"));

            var map = new Dictionary<ATGuid, string> { { guid, "x" } };
            Assert.Equal("x", map[new ATGuid(guid.ToByteArray())]);

            Assert.True(ATGuid.EmptyGuid().IsEmptyGuid);
            Assert.False(ATGuid.TryParse("no guid", out ATGuid parsed));
            Assert.True(parsed.IsEmptyGuid);
            // The ref form leaves an initialized target untouched when the text is no guid.
            var target = guid;
            Assert.False(ATGuid.TryParse((object)"no guid", ref target));
            Assert.Equal(guid, target);
            Assert.Throws<FormatException>(() => ATGuid.Parse("no guid"));
        }

        [Fact]
        public void Resource_lookup_gives_the_text_or_reports_a_missing_key()
        {
            Assert.Equal("ids_ConnectionServerNotAvailable", ATResourceServices.GetString("AtlasClt", "ids_ConnectionServerNotAvailable"));

            // Without throwing, a missing key yields the message of the exception that reports it.
            var missing = Assert.Throws<System.Resources.MissingManifestResourceException>(() => ATResourceServices.GetString("AtlasClt", "ids_NoSuchKey", true));
            Assert.Equal(missing.Message, ATResourceServices.GetString("AtlasClt", "ids_NoSuchKey"));
            // No text is stated for these reports: they show the table, or the identifier no table is registered for.
            Assert.Equal("ids_ATResourceLoader CALBEREL.Atlas.AtlasClt AtlasCltExport", missing.Message);
            var unknown = Assert.Throws<ATResourceException>(() => ATResourceServices.GetString("NoSuchResourceTable", "ids_Title", true));
            Assert.Equal("ids_ATResourceException2 NoSuchResourceTable", unknown.Message);
        }

        [Fact]
        public void Argument_helpers_find_flags_and_int_values()
        {
            var args = new[] { "-Silent", "-baudrate= 5 ", "-port=x" };
            Assert.True(ATArgsHelper.ContainsArg(args, "-silent"));
            Assert.False(ATArgsHelper.ContainsArg(null, "-silent"));

            Assert.True(ATArgsHelper.TryGetIntValueFromArgs(args, "-baudrate", out int baudrate));
            Assert.Equal(5, baudrate);
            Assert.False(ATArgsHelper.TryGetIntValueFromArgs(args, "-port", out int port));
            Assert.Equal(0, port);
            Assert.False(ATArgsHelper.TryGetIntValueFromArgs(new[] { "-baudrate=5=6" }, "-baudrate", out _));
        }

        [Fact]
        public void Query_filter_is_written_by_its_visitor_and_cloned_deeply()
        {
            var and = new ATQueryElementAnd(new ATQueryElementEqual("cn", "smith"), new ATQueryElementOr(new ATQueryElementPresent("mail"), new ATQueryElementPresent("tel")));
            var query = new ATQuery { Filter = and };
            Assert.Contains("Filter = [((cn==smith) AND ((is mail present) OR (is tel present)))]", query.ToString());

            var clone = (ATQuery)query.Clone();
            ((ATQueryElementAnd)clone.Filter).AddOperand(new ATQueryElementPresent("sn"));
            Assert.Equal(2, and.Operands.Count);
            Assert.Contains("AND (is sn present)", clone.ToString());

            // An AND needs at least two operands.
            Assert.Throws<ArgumentException>(() => new ATQueryElementAnd(new ATQueryElementPresent("cn")));
        }

        [Fact]
        public void Async_result_waits_for_every_expected_call_and_a_timeout_is_not_synchronous()
        {
            int callbacks = 0;
            var twoCalls = new ATAsyncResultVoid("Two", r => Interlocked.Increment(ref callbacks), null, 2);
            Assert.False(twoCalls.SetAsCompleted(null, false));
            Assert.False(twoCalls.IsCompleted);
            Assert.Equal(0, callbacks);
            Assert.True(twoCalls.SetAsCompleted(null, false));
            Assert.True(twoCalls.IsCompleted);
            Assert.Equal(1, callbacks);

            var timedOut = new ATAsyncResultVoid("Slow", null, null);
            timedOut.HandleTimeout();
            Assert.True(timedOut.IsCompleted && timedOut.CompletedWithTimeout);
            Assert.False(timedOut.CompletedSynchronously);
        }

        [Fact]
        public void Timed_queue_runs_items_queued_before_a_stop_once_started_again()
        {
            var queue = new ATTimedAutoQueue<int>(TimeSpan.FromMilliseconds(200));
            var executed = new List<int>();
            var done = new ManualResetEvent(false);
            queue.ExecuteRequested += (s, e) => { lock (executed) { executed.Add(e.Key); if (executed.Count == 2) done.Set(); } };
            queue.Start();
            queue.Add(1);
            queue.Stop();
            queue.Start();
            queue.Add(2);

            Assert.True(done.WaitOne(TimeSpan.FromSeconds(5)));
            Assert.Equal(new[] { 1, 2 }, executed);
            queue.Stop();
        }

        [Fact]
        public void Certificate_wildcard_after_a_prefix_covers_one_label_only()
        {
            var cert = new ATCertificate("", "", "", "CN=other.example.com", "", new List<string> { "ab*.example.com" });
            Assert.True(cert.CheckFQDNValidation("abc.example.com"));
            Assert.False(cert.CheckFQDNValidation("abc.evil.example.com"));
            Assert.False(cert.CheckFQDNValidation("a.example.com"));
        }
    }
}
