/*
 * Hands out per-meeting access PINs and per-member PINs from cryptographically random numbers
 * within a configured digit range, and keeps them in the shared Access map. GetAccess creates or
 * refreshes a meeting's entry. AddMemberAccess needs that entry to exist first. ReleaseAccess
 * drops it. Change notifications from the URL provider are re-raised from this service through a
 * task queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    public abstract class
        ATCRandomMeetingAccessServiceBase : IATCMeetingAccessService
    {
        protected readonly IATLog Log;
        protected readonly IATCMeetingWebMeetingUrlProvider WebMeetingUrlProvider;
        /// <summary>
        /// Six digits gives PINs from 100000 to 999999 via CalculatePinBoundaries.
        /// </summary>
        public const int DefaultAccessDigits = 6;
        protected (int min, int max, int pinLength) MeetingAccess { get; private set; }
        protected (int min, int max, int pinLength) MemberAccess { get; private set; }

        public Uri WebMeetingUrl => WebMeetingUrlProvider.WebMeetingUrl;
        public event EventHandler OnWebMeetingUrlChanged;
        protected bool AllowEmptyWebMeetingAccessUrl { get; set; }

        /// <summary>
        /// Meeting id maps to the meeting PIN pair plus the list of member PINs. The list instance
        /// also serves as the lock for adding members.
        /// </summary>
        protected readonly ConcurrentDictionary<ATGuid, (ATCMeetingAccess, List<ATCMeetingMemberAccess>)> Access = new ConcurrentDictionary<ATGuid, (ATCMeetingAccess, List<ATCMeetingMemberAccess>)>();

        protected readonly Random Rand = new Random();

        /// <summary>
        /// Shared by all instances and used only by NextPin.
        /// </summary>
        private static readonly RandomNumberGenerator PinGenerator = RandomNumberGenerator.Create();

        /// <summary>
        /// Re-raised URL change events run on this queue instead of on the provider's calling
        /// thread.
        /// </summary>
        private readonly ATTaskQueueEx _queue = new ATTaskQueueEx();

        protected ATCRandomMeetingAccessServiceBase(IATCMeetingWebMeetingUrlProvider webMeetingUrlProvider,
            int meetingAccessDigits = DefaultAccessDigits, int memberAccessDigits = DefaultAccessDigits,
            bool allowEmptyWebMeetingAccessUrl = false, IATLog logger = null)
        {
            Log = ATLogVerifier.Verify(logger);
            SetMeetingAccessPinLength(meetingAccessDigits);
            SetMemberAccessPinLength(memberAccessDigits);

            WebMeetingUrlProvider = webMeetingUrlProvider ?? throw new ArgumentNullException(nameof(webMeetingUrlProvider));
            WebMeetingUrlProvider.OnWebMeetingUrlChanged += WebMeetingUrlChangedEvent;
            AllowEmptyWebMeetingAccessUrl = allowEmptyWebMeetingAccessUrl;
        }

        protected void SetMeetingAccessPinLength(int meetingAccessDigits)
        {
            MeetingAccess = CalculatePinBoundaries(meetingAccessDigits);
        }

        protected void SetMemberAccessPinLength(int memberAccessDigits)
        {
            MemberAccess = CalculatePinBoundaries(memberAccessDigits);
        }

        protected void SetAccessPinLength(int meetingAccessDigits, int memberAccessDigits)
        {
            SetMeetingAccessPinLength(meetingAccessDigits);
            SetMemberAccessPinLength(memberAccessDigits);
        }

        /// <summary>
        /// The minimum is 10^(digits-1) and the maximum is 10^digits - 1, which keeps the leading
        /// digit non-zero. For 6 digits that is 100000 to 999999. Anything outside 0 to 9 throws.
        /// </summary>
        protected (int min, int max, int pinLength) CalculatePinBoundaries(int digits)
        {
            if (digits < 0 || digits > 9)
            {
                throw new ArgumentOutOfRangeException(nameof(digits), "Only pins with length between 0 to 9 are supported");
            }
            var e = Math.Max(digits - 1, 0);
            return ((int)Math.Pow(10, e), (int)Math.Pow(10, e+1) - 1,digits);
        }

        /// <summary>
        /// Returns a value from min up to max - 1 with no modulo bias. When max is not above min,
        /// it returns min without using the generator.
        /// </summary>
        private static int NextPin(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }

            var range = (uint)(max - min);
            // The limit is the largest multiple of range that fits in a uint. Rejecting values at
            // or above it means each remainder has an equal share. For range 899999 the loop
            // rarely repeats.
            var limit = uint.MaxValue - uint.MaxValue % range;
            var bytes = new byte[4];
            uint value;
            do
            {
                PinGenerator.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);

            return (int)(min + value % range);
        }

        /// <summary>
        /// Re-raises the provider's change with this service as sender. Errors while enqueueing are
        /// logged rather than thrown back into the provider's event.
        /// </summary>
        private void WebMeetingUrlChangedEvent(object sender, EventArgs e)
        {
            try
            {
                _queue.EnqueueAction(() =>
                {
                    OnWebMeetingUrlChanged?.Invoke(this, EventArgs.Empty);
                });
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        /// <summary>
        /// The URL is read once before the update, so the new or refreshed entry uses the URL that
        /// is current at call time.
        /// </summary>
        public ATCMeetingAccess GetAccess(ATGuid meetingId)
        {
            var webMeetingAccessUrl = WebMeetingUrlProvider.WebMeetingUrl;
            // For a new meeting, two distinct random PINs are drawn that clash with no common or
            // moderator PIN already stored. For an existing meeting, its PINs and member list are
            // kept and only the URL is replaced.
            return Access.AddOrUpdate(meetingId, k =>
            {
                var accessTuple = MeetingAccess;
                var count = 0;

                // At least 999999 attempts are allowed, so short PIN lengths also get a large
                // retry budget before the call gives up with IndexOutOfRangeException.
                var maxGenerationCount = Math.Max(accessTuple.max, 999999);
                while (true)
                {
                    if (Access.Count > int.MaxValue - 2)
                    {
                        throw new IndexOutOfRangeException($"Cannot generate access. All possible combinations exhausted. Current Access count: {Access?.Count} (Pin min: {MeetingAccess.min} max: {MeetingAccess.max})");
                    }
                    if (count > maxGenerationCount)
                    {
                        throw new IndexOutOfRangeException($"Cannot generate access. Maximum generation attempts reached ({maxGenerationCount})");
                    }

                    var commonId = NextPin(accessTuple.min, accessTuple.max).ToString();
                    var moderatorId = NextPin(accessTuple.min, accessTuple.max).ToString();

                    // Neither new PIN may equal any common or moderator PIN of another meeting.
                    // The two new PINs may not equal each other either.
                    if (commonId != moderatorId && Access.Values.All(x => x.Item1.CommonId != commonId
                                               && x.Item1.CommonId != moderatorId
                                               && x.Item1.ModeratorId != commonId
                                               && x.Item1.ModeratorId != moderatorId))
                    {
                        return (new ATCMeetingAccess(commonId, moderatorId, webMeetingAccessUrl), new List<ATCMeetingMemberAccess>());

                    }
                    count++;
                }
                
            }, (k, v) => (new ATCMeetingAccess(v.Item1.CommonId, v.Item1.ModeratorId, webMeetingAccessUrl), v.Item2)).Item1;;
        }

        /// <summary>
        /// Throws KeyNotFoundException unless GetAccess has created the meeting's entry and
        /// ReleaseAccess has not removed it.
        /// </summary>
        public ATCMeetingMemberAccess AddMemberAccess(ATGuid meetingId)
        {
            if (!Access.TryGetValue(meetingId, out var initialAccess))
            {
                throw new KeyNotFoundException(nameof(meetingId));
            }

            // Locking the meeting's own list serialises concurrent member additions for that
            // meeting only.
            lock (initialAccess.Item2)
            {
                var accessTuple = MemberAccess;
                var count = 0;

                var maxGenerationCount = Math.Max(accessTuple.max, 999999);
                while (true)
                {
                    if (Access.Count > int.MaxValue - 1)
                    {
                        throw new IndexOutOfRangeException($"Cannot generate access. All possible combinations exhausted. Current Access count: {initialAccess.Item2?.Count} (Pin min: {MemberAccess.min} max: {MemberAccess.max})");
                    }
                    if (count > maxGenerationCount)
                    {
                        throw new IndexOutOfRangeException($"Cannot generate access. Maximum generation attempts reached ({maxGenerationCount})");
                    }

                    var id = NextPin(accessTuple.min, accessTuple.max);
                    var memberId = id.ToString();
                    // Uniqueness is checked only against this meeting's member PINs, so the same
                    // member PIN may exist in another meeting.
                    if (initialAccess.Item2.All(x => x.MemberPin != memberId))
                    {
                        var memberAccess = new ATCMeetingMemberAccess(memberId);
                        initialAccess.Item2.Add(memberAccess);
                        return memberAccess;
                    }

                    count++;
                }
            }


        }

        /// <summary>
        /// Removing an unknown meeting id is a no-op.
        /// </summary>
        public void ReleaseAccess(ATGuid meetingId)
        {
            Access.TryRemove(meetingId, out _);
        }



    }
}
