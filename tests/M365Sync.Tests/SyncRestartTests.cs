using System;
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
        /// Signs in the same way as the delta test and wraps the resulting client with the
        /// non-public converter.
        /// </summary>
        static ClientFactory SignedInFactory()
        {
            var helper = GraphClientHelperManager2.GetInstance(null);
            Assert.True(helper.CreateServiceClient(CALBEREL.Atlas.ATGuid.Parse(CalendarData.ClientId), CalendarData.Tenant, CalendarData.Scopes, CalendarData.Mail));
            var converterType = typeof(O365SyncOptions).Assembly.GetType("CALBEREL.Office365.ClientSync.Calendar.O365CalendarDataConverter");
            return new ClientFactory { Client = helper.GraphClient, Converter = (IGraphDataConverter)Activator.CreateInstance(converterType, (IATLog)null) };
        }

        [Fact]
        public void DeltaSyncRunsAgainAfterARunWithoutGraph()
        {
            var factory = SignedInFactory();
            // Same converter but no Graph client.
            var offline = new ClientFactory { Converter = factory.Converter };
            GraphUser user = Office365Functions.Convert(CALBEREL.XPhone.ClientSync.ClientSyncCalendarExtensions.Deserialize(null, CalendarData.UserData()));
            user.GroupWareSyncDays = 7;
            var subscriptions = new CalendarSubscriptionCollection();
            var pushes = new Pushes();
            // The user must be added before any delta run.
            Assert.True(new CalendarSyncStarterDelta().CreateAddOrUpdateUserTasks(factory, null, user).Execute(factory, subscriptions, pushes));

            // a run without a Graph client fails; the next run with one reads the calendar again
            Assert.False(new CalendarTaskSynchronizeDelta(offline, user).Execute(offline, subscriptions, pushes));
            // A failed run must not keep later runs from reading the calendar.
            Assert.True(new CalendarTaskSynchronizeDelta(factory, user).Execute(factory, subscriptions, pushes));
        }

        [Fact]
        public void SynchronizerStartedTwiceStaysInService()
        {
            var factory = SignedInFactory();
            var synchronizer = CalendarSynchronizer.GetInstance(null);
            // No output is written. Only the synchronizer's state is checked.
            var config = CalendarSyncConfig.CreateConfig(CalendarSyncOutputType.Disabled);
            try
            {
                Assert.True(synchronizer.Initialize(factory, StartSyncMethod.Delta, null, () => "M365Sync", config));
                // A second Initialize on the same instance must also succeed and must leave it
                // undisposed.
                Assert.True(synchronizer.Initialize(factory, StartSyncMethod.Delta, null, () => "M365Sync", config));
                Assert.False(synchronizer.IsDisposed);
            }
            finally
            {
                // In finally, so the shared instance from GetInstance is released even when an
                // assertion fails.
                synchronizer.Uninitialize();
            }
        }
    }
}
