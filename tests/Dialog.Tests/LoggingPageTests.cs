/*
 * Installs an in-memory log manager as the global instance, builds the logging page from it and
 * switches every category on, then sends the dialog's save message through the default messenger.
 * The page answers on the Configuration token with itself, and the save reaches the manager's
 * recorded copy and its live configuration. The static manager instance and the messenger
 * registration are shared state, so the test runs in the "Settings pages" collection and
 * unregisters and cleans up the page in its finally block.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace Dialog.Tests
{
    /// <summary>
    /// The logging page reads the categories of the log manager and, when the dialog saves, writes the changed levels
    /// and answers the dialog.
    /// </summary>
    [Collection("Settings pages")]
    public class LoggingPageTests
    {
        /// <summary>A log manager that keeps its levels in memory and records what the page saves.</summary>
        private sealed class MemoryLogManager : ATLogManagerBase
        {
            /// <summary>
            /// The test's dictionary becomes the manager's categories, so the page sees exactly the
            /// two categories the test builds.
            /// </summary>
            public MemoryLogManager(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_infos) : base(false)
            {
                CategoryInfos = a_infos;
            }

            /// <summary>
            /// Stays null until SaveConfigurationToStore runs, which lets the test tell whether the
            /// page wrote anything before the save message.
            /// </summary>
            public Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> Saved { get; private set; }

            public override bool IsReadOnly => false;

            /// <summary>
            /// Records the dictionary in Saved instead of storing it anywhere.
            /// </summary>
            protected override void SaveConfigurationToStore(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos) => Saved = a_categoryInfos;

            protected override List<TraceListener> CreateTraceListener() => new List<TraceListener>();

            protected override void ReloadCategories(Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo> a_categoryInfos)
            {
            }
        }

        [Fact]
        public void Save_writes_changed_levels_and_answers_the_dialog()
        {
            var manager = new MemoryLogManager(new Dictionary<ATLogLevelCategory, ATClientLogCategoryInfo>
            {
                [ATLogLevelCategory.Common] = new ATClientLogCategoryInfo(ATLogLevelCategory.Common, TraceLevel.Verbose),
                [ATLogLevelCategory.Exceptions] = new ATClientLogCategoryInfo(ATLogLevelCategory.Exceptions, TraceLevel.Off),
            });
            // Replaces the global manager that the page reads for every later test in the run, so
            // tests sharing it must not run at the same time.
            ATLogManagerBase.Instance = manager;

            var page = new CtrlLoggingViewModel();
            CtrlLoggingViewModel answer = null;
            // The test waits on this event, up to 10 seconds, in case the answer does not arrive
            // while Send is still running.
            var answered = new ManualResetEventSlim();
            // The handler matches messages of the page's type on the Configuration token;
            // registering under this test instance lets the finally block remove it.
            Messenger.Default.Register<CtrlLoggingViewModel>(this, MessengerToken.Configuration, a_page => { answer = a_page; answered.Set(); });
            try
            {
                page.Initialize();
                Assert.Equal(2, page.Categories.Count);
                // Null means a mixed state: Common is Verbose and Exceptions is Off.
                Assert.Null(page.AllCategoriesChecked);

                // Switches each category fully on, so Exceptions goes from Off to Verbose.
                page.AllCategoriesChecked = true;
                Assert.True(page.AllCategoriesChecked);
                // The page edits copies: nothing reaches the manager before the dialog saves.
                Assert.Null(manager.Saved);

                // A bool true on the Configuration token is the dialog's save message.
                Messenger.Default.Send(true, MessengerToken.Configuration);
                Assert.True(answered.Wait(10000));
                Assert.Same(page, answer);
                Assert.Equal(TraceLevel.Verbose, manager.Saved[ATLogLevelCategory.Exceptions].LogLevel);
                // The manager's own configuration also reads Verbose, so the save changes its
                // state and not just the recorded copy.
                Assert.Equal(TraceLevel.Verbose, manager.GetConfiguration()[ATLogLevelCategory.Exceptions].LogLevel);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                page.Cleanup();
            }
        }
    }
}
