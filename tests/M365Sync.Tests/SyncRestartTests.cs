/*
 * Tests three ways a calendar sync recovers against a signed-in Graph client: a delta sync that
 * runs again after a run without a client, a subscription task that replaces an expired
 * subscription it holds, and a synchronizer that is initialized twice. Each test starts from the
 * ClientFactory that SignedInFactory builds. The internal webhook types and the calendar data
 * converter are reached through reflection by their full names. The tests assert on return values,
 * on the subscription map and on the disposed flag.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync;
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.ClientSync.Calendar;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Graph;
using Xunit;

namespace M365Sync.Tests
{
    public partial class M365SyncTests
    {
        /// <summary>
        /// Fails the calling test through Assert.True when the service client cannot be created, so
        /// no later step runs without a signed-in client.
        /// </summary>
        static ClientFactory SignedInFactory()
        {
            var helper = GraphClientHelperManager2.GetInstance(null);
            Assert.True(helper.CreateServiceClient(CALBEREL.Atlas.ATGuid.Parse(CalendarData.ClientId), CalendarData.Tenant, CalendarData.Scopes, CalendarData.Mail));
            // The converter type is resolved by name from the options' assembly and is then used
            // through IGraphDataConverter only.
            var converterType = typeof(O365SyncOptions).Assembly.GetType("CALBEREL.Office365.ClientSync.Calendar.O365CalendarDataConverter");
            // The cast to IATLog makes the null a single constructor argument; a bare null would
            // be taken as the params array itself and would select a parameterless constructor.
            return new ClientFactory { Client = helper.GraphClient, Converter = (IGraphDataConverter)Activator.CreateInstance(converterType, (IATLog)null) };
        }

        [Fact]
        public void DeltaSyncRunsAgainAfterARunWithoutGraph()
        {
            var factory = SignedInFactory();
            // Shares the converter but sets no Client, so the synchronize task built on it runs
            // without Graph.
            var offline = new ClientFactory { Converter = factory.Converter };
            GraphUser user = Office365Functions.Convert(CALBEREL.XPhone.ClientSync.ClientSyncCalendarExtensions.Deserialize(null, CalendarData.UserData()));
            // Set before any task is made from the user, so every run below uses the same value.
            user.GroupWareSyncDays = 7;
            var subscriptions = new CalendarSubscriptionCollection();
            var pushes = new Pushes();
            // The first full run fills subscriptions and pushes; both runs below reuse these same
            // collections, so the failed run must not leave state in them that keeps the next run
            // from reading the calendar.
            Assert.True(new CalendarSyncStarterDelta().CreateAddOrUpdateUserTasks(factory, null, user).Execute(factory, subscriptions, pushes));

            // a run without a Graph client fails; the next run with one reads the calendar again
            Assert.False(new CalendarTaskSynchronizeDelta(offline, user).Execute(offline, subscriptions, pushes));
            Assert.True(new CalendarTaskSynchronizeDelta(factory, user).Execute(factory, subscriptions, pushes));
        }

        [Fact]
        public void SubscriptionTaskRecreatesAnExpiredHeldSubscription()
        {
            var factory = SignedInFactory();
            GraphUser user = Office365Functions.Convert(CALBEREL.XPhone.ClientSync.ClientSyncCalendarExtensions.Deserialize(null, CalendarData.UserData()));
            Assembly part = typeof(CalendarSubscriptionCollection).Assembly;
            // Both webhook types are internal, so they are looked up by name in the assembly that
            // holds CalendarSubscriptionCollection.
            Type resultType = part.GetType("CALBEREL.Office365.CalendarSync.Webhook.SubscriptionResult");
            Type taskType = part.GetType("CALBEREL.Office365.CalendarSync.Webhook.SubscriptionTask");
            // A ConcurrentDictionary<string, SubscriptionResult> built with MakeGenericType,
            // because its value type cannot be named here; the test reads it only as IDictionary.
            var map = (IDictionary)Activator.CreateInstance(typeof(ConcurrentDictionary<,>).MakeGenericType(typeof(string), resultType));
            // Uses the non-public constructor with the factory, the user, the result map and an
            // empty map keyed by ATGuid.
            var task = (CalendarTaskBase)Activator.CreateInstance(taskType, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { factory, user, map, new ConcurrentDictionary<CALBEREL.Atlas.ATGuid, Tuple<string, DateTime>>() }, null);
            var expired = new Microsoft.Graph.Subscription { Id = "expired-1", ExpirationDateTime = DateTimeOffset.UtcNow.AddHours(-1) };
            // Sets the task's non-public Result so that it starts out holding the expired
            // subscription before Execute runs.
            taskType.GetProperty("Result", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(task, Activator.CreateInstance(resultType, expired, user));

            // the held subscription expired an hour ago: it is made anew, not renewed by id
            Assert.True(task.Execute(factory, new CalendarSubscriptionCollection(), new Pushes()));
            // Assert.Single also fails when the run adds a second entry next to a renewed one;
            // exactly one key has to remain.
            string id = Assert.Single(map.Keys.Cast<string>());
            Assert.NotEqual("expired-1", id);
        }

        [Fact]
        public void SynchronizerStartedTwiceStaysInService()
        {
            var factory = SignedInFactory();
            var synchronizer = CalendarSynchronizer.GetInstance(null);
            var config = CalendarSyncConfig.CreateConfig(CalendarSyncOutputType.Disabled);
            try
            {
                // Both Initialize calls go to the same instance with the same arguments, and both
                // must report success.
                Assert.True(synchronizer.Initialize(factory, StartSyncMethod.Delta, null, () => "M365Sync", config));
                Assert.True(synchronizer.Initialize(factory, StartSyncMethod.Delta, null, () => "M365Sync", config));
                Assert.False(synchronizer.IsDisposed);
            }
            finally
            {
                // Runs in finally so that the synchronizer is not left initialized for later tests
                // when an assertion fails.
                synchronizer.Uninitialize();
            }
        }
    }
}
