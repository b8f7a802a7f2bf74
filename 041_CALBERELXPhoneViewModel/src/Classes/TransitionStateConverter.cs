/*
 * Translates between the XPhone presence model and TransitionState, which has a phone part and a
 * presence part. ConvertToTransitionState derives the phone part from the telephone line flags,
 * from whether the input is a telephone state update, and from a Skype call state passed by
 * reference; it maps the appointment's status icon to the presence part, and the private
 * predicates serve it. The two TryConvert methods go the other way and yield a status icon with an
 * empty color string. Apart from the ref argument the caller holds, no state is kept between
 * calls.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Dashboard.SkypeClientSync;
using System;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public static class TransitionStateConverter
    {
        /// <summary>
        /// The phone part is settled in order, with each later step overriding the earlier ones and
        /// the Skype switch applied last. For example, a non-update with a Busy line and Skype
        /// state None is first marked InCall and then reset to None by the third check, while the
        /// same line on an update stays InCall.
        /// </summary>
        public static TransitionState ConvertToTransitionState(AUPAppointment a_currentXPhoneAppointment,
                                                               USMDataTelephoneState a_statusTelephone,
                                                               bool a_isXPhoneTelephoneStateUpdate,
                                                               ref PhoneTransitionState a_currentSkypeCallState)
        {
            TransitionState transitionState = new TransitionState();

            // With no status, the default TransitionState is returned before the ref argument is
            // touched, so a pending Skype state carries over to the next call.
            if (a_currentXPhoneAppointment.Status == null)
            {
                MasterViewModel.Instance.Logger.WARNING($"Current XPhone Appointment has no status and can not be converted to TransitionState." + Environment.NewLine + $" = {a_currentXPhoneAppointment}");
                return transitionState;
            }

            if (IsInCall(a_statusTelephone, a_currentXPhoneAppointment, a_currentSkypeCallState))
            {
                transitionState.PhoneTS = PhoneTransitionState.InCall;
            }

            // On an update whose line is neither busy nor ringing, this replaces any InCall set
            // above with CallEnded.
            if (DroppedXPhoneCall(a_statusTelephone, a_isXPhoneTelephoneStateUpdate))
            {
                transitionState.PhoneTS = PhoneTransitionState.CallEnded;
            }

            // Outside telephone updates, an active XPhone line clears the phone part unless Skype
            // is ringing, so InCall survives only on telephone updates or alongside a ringing
            // Skype state.
            if (!a_isXPhoneTelephoneStateUpdate && IsInXPhoneCall(a_statusTelephone) && a_currentSkypeCallState != PhoneTransitionState.CallRinging)
            {
                transitionState.PhoneTS = PhoneTransitionState.None;
            }

            MasterViewModel.Instance.Logger.TRACE($"StatusIcon to convert = {a_currentXPhoneAppointment.Status.Icon}");

            transitionState.PresenceTS = IconToPresenceTransitionState(a_currentXPhoneAppointment.Status.Icon);

            // The Skype state is applied after the XPhone checks and therefore wins over them.
            switch (a_currentSkypeCallState)
            {
                // CallEnded and IncommingCall are reported once: the ref argument is reset to None
                // so the following conversion does not repeat them.
                case PhoneTransitionState.CallEnded:
                    a_currentSkypeCallState = PhoneTransitionState.None;
                    transitionState.PhoneTS = PhoneTransitionState.CallEnded;
                    break;

                case PhoneTransitionState.CallRinging:
                    // A ringing Skype call is reported only outside telephone updates and when
                    // presence maps to DND. The ref value stays CallRinging, so it keeps applying
                    // on later calls until the caller changes it.
                    if (!a_isXPhoneTelephoneStateUpdate && transitionState.PresenceTS == PresenceTransitionState.DND)
                    {
                        transitionState.PhoneTS = PhoneTransitionState.CallRinging;
                        break;
                    }
                    break;

                case PhoneTransitionState.IncommingCall:
                    a_currentSkypeCallState = PhoneTransitionState.None;
                    transitionState.PhoneTS = PhoneTransitionState.IncommingCall;
                    break;

                case PhoneTransitionState.None:
                case PhoneTransitionState.InCall:
                default:
                    break;
            }

            return transitionState;
        }

        private static bool DroppedXPhoneCall(USMDataTelephoneState a_statusTelephone, bool a_isXPhoneTelephoneStateUpdate)
        {
            // A call counts as dropped only on a telephone state update that shows neither a busy
            // nor a ringing line.
            bool result = !IsInXPhoneCall(a_statusTelephone) && a_isXPhoneTelephoneStateUpdate;
            MasterViewModel.Instance.Logger.TRACE($"droppedXPhoneCall = {result}");
            return result;
        }

        /// <summary>
        /// Presence chooses the icon starting from Offline, so Available and None also yield
        /// Offline, and an InCall phone part then overrides the icon with Away. The color is always
        /// empty. The method returns false only for phone None with presence Available: that pair
        /// gives (Offline, "") and false, while DND with InCall gives Away and true.
        /// </summary>
        public static bool TryConvertFromTransitionState(TransitionState a_transitionState, out (AUPStatusIcon, string) a_status)
        {
            var icon = AUPStatusIcon.Offline;
            var baseColor = "";

            switch (a_transitionState.PresenceTS)
            {
                case PresenceTransitionState.Offline:
                    icon = AUPStatusIcon.Offline;
                    break;

                case PresenceTransitionState.Away:
                    icon = AUPStatusIcon.Away;
                    break;

                case PresenceTransitionState.DND:
                    icon = AUPStatusIcon.DoNotDisturb;
                    break;

                case PresenceTransitionState.DND_InCall:
                    icon = AUPStatusIcon.InCall;
                    break;

                case PresenceTransitionState.Available:
                case PresenceTransitionState.None:
                default:
                    break;
            }

            switch (a_transitionState.PhoneTS)
            {
                case PhoneTransitionState.InCall:
                    icon = AUPStatusIcon.Away;
                    break;

                case PhoneTransitionState.None:
                case PhoneTransitionState.CallEnded:
                default:
                    break;
            }

            a_status = (icon, baseColor);

            return a_transitionState.PhoneTS != PhoneTransitionState.None || a_transitionState.PresenceTS != PresenceTransitionState.Available;
        }

        /// <summary>
        /// Unlike the method above, Available, None and any unlisted presence return false with the
        /// default tuple, and there is no phone part to consider.
        /// </summary>
        public static bool TryConvertFromPresenceTransitionState(PresenceTransitionState a_presenceTransitionState, out (AUPStatusIcon, string) a_status)
        {
            var icon = AUPStatusIcon.Offline;
            var baseColor = "";

            switch (a_presenceTransitionState)
            {
                case PresenceTransitionState.Offline:
                    icon = AUPStatusIcon.Offline;
                    break;

                case PresenceTransitionState.Away:
                    icon = AUPStatusIcon.Away;
                    break;

                case PresenceTransitionState.DND:
                    icon = AUPStatusIcon.DoNotDisturb;
                    break;

                case PresenceTransitionState.DND_InCall:
                    icon = AUPStatusIcon.InCall;
                    break;

                case PresenceTransitionState.Available:
                case PresenceTransitionState.None:
                default:
                    a_status = default((AUPStatusIcon, string));
                    return false;
            }

            a_status = (icon, baseColor);

            return true;
        }

        /// <summary>
        /// The result equals IsInXPhoneCall and is traced before it is returned.
        /// </summary>
        private static bool IsInCall(USMDataTelephoneState a_statusTelephone, AUPAppointment a_currentXPhoneAppointment, PhoneTransitionState a_currentSkypeCallState)
        {
            bool isInXPhoneCall = IsInXPhoneCall(a_statusTelephone);
            bool isInCall = isInXPhoneCall;
            MasterViewModel.Instance.Logger.TRACE($"isInCall = {isInCall} : isInXPhoneCall = {isInXPhoneCall}");
            return isInCall;
        }

        private static bool IsInSkypeCall(AUPAppointment a_currentXPhoneAppointment, PhoneTransitionState a_currentSkypeCallState)
        {
            return a_currentSkypeCallState == PhoneTransitionState.InCall;
        }

        private static bool IsInXPhoneCall(USMDataTelephoneState a_statusTelephone)
        {
            // Both an active (busy) line and a ringing line count as being in a call.
            return a_statusTelephone.HasFlag(USMDataTelephoneState.Busy) || a_statusTelephone.HasFlag(USMDataTelephoneState.Ringing);
        }

        /// <summary>
        /// Any icon not listed maps to Available, so only the five named icons produce a different
        /// presence state.
        /// </summary>
        private static PresenceTransitionState IconToPresenceTransitionState(AUPStatusIcon a_statusIcon)
        {
            switch (a_statusIcon)
            {
                case AUPStatusIcon.None:
                    return PresenceTransitionState.None;

                case AUPStatusIcon.Offline:
                    return PresenceTransitionState.Offline;

                case AUPStatusIcon.Away:
                    return PresenceTransitionState.Away;

                case AUPStatusIcon.DoNotDisturb:
                    return PresenceTransitionState.DND;

                case AUPStatusIcon.InCall:
                    return PresenceTransitionState.DND_InCall;

                default:
                    return PresenceTransitionState.Available;
            }
        }
    }
}
