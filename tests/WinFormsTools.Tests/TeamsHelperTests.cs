using System.Threading;
using Xunit;

namespace WinFormsTools.Tests
{
    public class TeamsHelperTests
    {
        // Mono shares named mutexes only inside one process, so the helper's Main runs on a thread here.
        [Fact]
        public void Helper_stays_while_the_named_mutex_is_held_and_ends_when_it_is_gone()
        {
            var main = System.Reflection.Assembly.Load("Teams").EntryPoint;
            var alone = new Thread(() => main.Invoke(null, new object[] { new string[0] }));
            alone.Start();
            Assert.True(alone.Join(5000));

            var owner = new Mutex(true, "CALBERELTelephonyHIDTeamsFakeMutex");
            var helper = new Thread(() => main.Invoke(null, new object[] { new string[0] }));
            helper.Start();
            Assert.False(helper.Join(1500));
            owner.ReleaseMutex();
            owner.Dispose();
            Assert.True(helper.Join(5000));
        }
    }
}
