using CALBEREL.Atlas.TPL;
using NAudio.CoreAudioApi;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    // Mixer related code that is based on NAudio and shared between audio source and audio sink module
    internal class NAAudioMixerHelpers
    {
        /// <summary>
        /// Single shared queue so audio source and sink can serialize their work on the same
        /// instance.
        /// </summary>
        public readonly ATTaskQueueEx SharedTaskQueue = new ATTaskQueueEx();

        // - Mute policy: avoid simultaneous modification of the mute flag, but keep taking changes over time seriously
        // - So we bump a per-device-id reference counter when we want our settings (source: call, sink: forward direction (call support)) and reset when not needed anymore  

        private readonly Dictionary<string, int> m_resetMuteRefCount = new Dictionary<string, int>();

        /// <summary>
        /// Adds a reference for a device id. An unknown id is only registered when a_newId is true,
        /// so a later caller can join an existing registration but cannot start one. Returns
        /// whether a reference was taken.
        /// </summary>
        public bool ResetMuteAddRef(string a_deviceId, bool a_newId = false)
        {
            lock (m_resetMuteRefCount)
            {
                // TryGetValue leaves refCount at 0 when the id is absent, so the reset below only
                // makes that explicit.
                var wasActive = m_resetMuteRefCount.TryGetValue(a_deviceId, out var refCount);
                if (!wasActive)
                {
                    if (!a_newId)
                        return false;
                    refCount = 0;
                }

                refCount++;
                m_resetMuteRefCount[a_deviceId] = refCount;
                return true;
            }
        }

        /// <summary>
        /// Returns true only for the release that drops the count to zero and removes the entry.
        /// That is the single point where the caller may stop enforcing its mute settings. Unknown
        /// ids return false.
        /// </summary>
        public bool ResetMuteRelease(string a_deviceId)
        {
            lock (m_resetMuteRefCount)
            {
                var wasActive = m_resetMuteRefCount.TryGetValue(a_deviceId, out var refCount);
                if (!wasActive)
                    return false;

                refCount--;
                // Uses <= rather than == so an entry that somehow holds zero or less is still
                // removed instead of going negative.
                if (refCount <= 0)
                {
                    m_resetMuteRefCount.Remove(a_deviceId);
                    return true;
                }

                m_resetMuteRefCount[a_deviceId] = refCount;
                return false;
            }
        }

        /// <summary>
        /// Clears the session-level mute (SimpleAudioVolume), not the endpoint mute. Returns true
        /// only if it actually changed something. Any COM failure reads as "nothing changed".
        /// </summary>
        public bool UnmuteAudioSession(MMDevice a_device)
        {
            if (a_device == null)
                return false;
            try
            {
                var audioSessionManager2 = a_device.AudioSessionManager;
                if (audioSessionManager2 != null)
                {
                    var currentVolume = audioSessionManager2.SimpleAudioVolume;
                    if (currentVolume != null && currentVolume.Mute)
                    {
                        currentVolume.Mute = false;
                        return true; // Audio was muted
                    }
                }
            }
            catch (Exception)
            {
                // do nothing, modul building during SoftphoneXComm
            }

            return false; // Audio is not muted
        }

        /// <summary>
        /// Mutes the whole endpoint. Returns true only when it was unmuted before, so a caller can
        /// undo exactly what it changed.
        /// </summary>
        public bool MuteAudioEndpoint(MMDevice a_device)
        {
            if (a_device == null)
                return false; // no default microphone

            try
            {
                var audioEndpointVolume = a_device.AudioEndpointVolume;
                if (audioEndpointVolume != null)
                {
                    if (audioEndpointVolume.Mute == false)
                    {
                        audioEndpointVolume.Mute = true;
                        return true; // there was something to mute
                    }
                }
            }
            catch (Exception)
            {
                // do nothing, modul building during SoftphoneXComm
            }
            return false;
        }

        /// <summary>
        /// Mirror of MuteAudioEndpoint: returns true only when the endpoint was muted and this call
        /// cleared it.
        /// </summary>
        public bool UnmuteAudioEndpoint(MMDevice a_device)
        {
            if (a_device == null)
                return false; // no default microphone

            try
            {
                var audioEndpointVolume = a_device.AudioEndpointVolume;
                if (audioEndpointVolume != null)
                {
                    if (audioEndpointVolume.Mute)
                    {
                        audioEndpointVolume.Mute = false;
                        return true; // there was something to unmute
                    }
                }
            }
            catch (Exception)
            {
                // do nothing, modul building during SoftphoneXComm
            }

            return false;
        }
    }
}
