/*
 * Serves meeting settings templates from the server's storage. InitTemplates hands storage the two
 * built-in default templates. GetSettingsTemplatesAsync runs each storage read through a task
 * queue and turns a failure into an empty array. GetDefaultSettingsTemplateAsync then picks the
 * first template marked as default for a meeting origin. Errors are logged, not rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
// ReSharper disable once RedundantUsingDirective
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
    internal class ATCMeetingSettingsTemplateService
    {
        public ATCMeetingSettingsTemplateService(ATCMeetingServerImpl server, IATLog log = null)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            
            // Sets _logSource, which both ToString and the log helper's source callback read.
            UpdateLogSource();
            Log = new ATLogSourceHelper(log, () => _logSource, true);
        }

        public override string ToString()
        {
            return _logSource;
        }

        private void UpdateLogSource()
        {
            _logSource = GetType().Name ?? "";
        }

        public void InitTemplates()
        {
            try
            {
                // Storage exceptions are logged and not rethrown, so a failed init does not stop
                // construction of the server.
                Server.Storage.InitDefaultSettingsTemplates(_defaultSettingsTemplates);
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        public Task<ATCMeetingSettingsTemplate[]> GetSettingsTemplatesAsync(ATUri? calledFromUserId = null)
        {
            return Queue.EnqueueFunc2(() =>
            {
                // The catch covers only exceptions thrown while starting the storage call; a task
                // that faults later reaches the caller unchanged.
                try
                {
                    return Server.Storage.GetSettingsTemplatesAsync(calledFromUserId);
                }
                catch (Exception e)
                {
                    Log.ERROR(e);
                    return Task.FromResult(Array.Empty<ATCMeetingSettingsTemplate>());
                }
            });
        }

        public async Task<ATCMeetingSettingsTemplate?> GetDefaultSettingsTemplateAsync(ATCMeetingOrigin meetingOrigin, ATUri? calledFromUserId = null)
        {
            var settings = await GetSettingsTemplatesAsync(calledFromUserId).ConfigureAwait(false);
            // Null when no template lists meetingOrigin in IsDefault, which includes the
            // empty-array case after a storage failure.
            return settings.FirstOrDefault(template => template.IsDefault.Contains(meetingOrigin));
        }

        private static readonly ATCMeetingSettingsTemplate[] _defaultSettingsTemplates =
        {
            ATCMeetingSettingsTemplate.DefaultUnmoderatedMeeting,
            ATCMeetingSettingsTemplate.DefaultModeratedMeeting
        };

        protected readonly ATTaskQueueEx Queue = new();

        protected internal readonly IATLog Log;
        private readonly ATCMeetingServerImpl Server;
        private string _logSource;
    }
}
