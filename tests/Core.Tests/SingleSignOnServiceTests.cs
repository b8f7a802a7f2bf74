/*
 * Exercises the process-wide connection manager and single-sign-on config singletons. A numeric
 * lock id decides who may change the allowed connection mode. The mode also reacts to a cancelled
 * login and to connection state refreshes. Both tests share these singletons, so each one unlocks
 * in finally and sets the menu permission back to true to leave a known state.
 */
using System.ServiceModel;
using System.Threading;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.SingleSignOn;
using Xunit;

namespace Core.Tests
{
    public class SingleSignOnServiceTests
    {
        [Fact]
        public void Lock_holder_alone_sets_the_mode_and_a_cancelled_login_turns_the_user_offline()
        {
            var manager = ConnectionManager.Instance;
            var config = ATClientConnectorUcSsoConfigManager.Instance;
            config.SetAllowConnectionByMenu(true);

            // CancellationToken.None waits without a limit, and a positive id means the lock was
            // taken.
            int lockId = manager.Lock(CancellationToken.None);
            try
            {
                Assert.True(lockId > 0);
                // A second client waits for the lock and gives up when its wait ends.
                using (var timeout = new CancellationTokenSource(500))
                    Assert.Equal(0, manager.Lock(timeout.Token));
                // An id other than the holder's is refused with a WCF fault carrying
                // ATWcfFaultContract; here the id is the next integer after the valid one.
                Assert.Throws<FaultException<ATWcfFaultContract>>(() => manager.SetConnectionAllowed(lockId + 1, ATAllowedConnectionMode.Offline));

                manager.SetConnectionAllowed(lockId, ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable);
                Assert.Equal(ATAllowedConnectionMode.ConnectionCurrentlyNotAvailable, manager.GetConnectionAllowed());

                // The user cancelled the login dialog: the tray menu now offers to go online.
                manager.SetConnectionAllowed(lockId, ATAllowedConnectionMode.ClientChangedToTemporaryOffline);
                Assert.False(config.IsConnectionAllowedByUser);
                Assert.Equal(ATAllowedConnectionMode.Offline, manager.GetConnectionAllowed());
            }
            finally
            {
                manager.Unlock(lockId);
                config.SetAllowConnectionByMenu(true);
            }
            // Unlock with the holder's id leaves the manager unlocked.
            Assert.False(manager.IsLocked);
        }

        /// <summary>
        /// The once-per-day mode is never set by a client; the first successful connection turns it into Online.
        /// </summary>
        [Fact]
        public void Once_per_day_mode_turns_online_on_the_first_connection()
        {
            var manager = ConnectionManager.Instance;
            var config = ATClientConnectorUcSsoConfigManager.Instance;
            // The config allows the once-per-day mode from the client before the lock holder sets
            // that mode.
            config.AllowConnectionModeFromClient = ATAllowedConnectionMode.AllowConnectionOncePerDay;
            int lockId = manager.Lock(CancellationToken.None);
            try
            {
                manager.SetConnectionAllowed(lockId, ATAllowedConnectionMode.AllowConnectionOncePerDay);
                // A NotConnected refresh leaves the mode as it is; only the Connected refresh
                // below switches it to Online.
                manager.RefreshConnectionState(ATConnectionState.NotConnected);
                Assert.Equal(ATAllowedConnectionMode.AllowConnectionOncePerDay, manager.GetConnectionAllowed());
                manager.RefreshConnectionState(ATConnectionState.Connected);
                Assert.Equal(ATAllowedConnectionMode.Online, manager.GetConnectionAllowed());
            }
            finally
            {
                manager.Unlock(lockId);
                config.SetAllowConnectionByMenu(true);
            }
        }
    }
}
