/*
 * Extension methods that expose the asynchronous Begin/End operations of the public line and call
 * interfaces by casting the receiver to the internal IntLine or IntCall type and forwarding every
 * argument unchanged. Each Begin method returns the IAsyncResult produced by the internal object.
 * That same result must then be handed to the matching End method on the same line or call to
 * finish the operation or collect its result. The receiver must actually be an internal
 * implementation; a direct cast of any other object throws InvalidCastException before anything is
 * forwarded.
 */
using System;

namespace CALBEREL.Atlas.Telephony.APM
{
    /// <summary>
    /// Line methods come first (open, features, forwarding, make call), then call methods (dial,
    /// drop, pickup, hold, transfer, redirect, consultation, conference), each as a Begin/End pair
    /// that only casts and delegates.
    /// </summary>
    public static class ATTAPMExtensionMethods
    {
        #region IATTLine - Interface
        /// <summary>
        /// Opens the line with only an event filter; the overload below also passes an access code
        /// through.
        /// </summary>
        public static System.IAsyncResult BeginOpen(this IATTLine a_this, ATTEventFilter a_eventFilter, AsyncCallback a_callback, object a_state)
        {
            return ((IntLine)a_this).BeginOpen(a_eventFilter, a_callback, a_state);
        }
        public static System.IAsyncResult BeginOpen(this IATTLine a_this, ATTEventFilter a_eventFilter, string a_accessCode, AsyncCallback a_callback, object a_state)
        {
            return ((IntLine)a_this).BeginOpen(a_eventFilter, a_accessCode, a_callback, a_state);
        }
        /// <summary>
        /// Completes a BeginOpen started on this same line, passing the result object back to the
        /// internal line.
        /// </summary>
        public static void EndOpen(this IATTLine a_this, System.IAsyncResult a_result)
        {
            ((IntLine)a_this).EndOpen(a_result);
        }

        /// <summary>
        /// Feature, new state and data string go to the internal line exactly as given; nothing is
        /// checked here.
        /// </summary>
        public static System.IAsyncResult BeginSetFeature(this IATTLine a_this, enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data, AsyncCallback a_callback, object a_state)
        {
            return ((IntLine)a_this).BeginSetFeature(a_nFeature, a_nNewState, a_data, a_callback, a_state);
        }
        public static void EndSetFeature(this IATTLine a_this, System.IAsyncResult a_result)
        {
            ((IntLine)a_this).EndSetFeature(a_result);
        }

        public static System.IAsyncResult BeginSetFeatureForward(this IATTLine a_this, enumFeatures a_nFeatures, ATTForwardDataList a_listForwardData, AsyncCallback a_callback, object a_state)
        {
            // This overload always passes FWDFLAG_UNKNOWN as the forward flags, so a caller of
            // this extension cannot choose the flags.
            return ((IntLine)a_this).BeginSetFeatureForward(a_nFeatures, a_listForwardData, enumFeatureForwardFlags.FWDFLAG_UNKNOWN, a_callback, a_state);
        }
        public static void EndSetFeatureForward(this IATTLine a_this, System.IAsyncResult a_result)
        {
            ((IntLine)a_this).EndSetFeatureForward(a_result);
        }



        public static System.IAsyncResult BeginMakeCall(this IATTLine a_this, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
        {
            return ((IntLine)a_this).BeginMakeCall(a_number, a_makeCallParams, a_callback, a_state);
        }
        /// <summary>
        /// The internal EndMakeCall result is cast directly to IATTCall, so an internal result of
        /// another type throws InvalidCastException here.
        /// </summary>
        public static IATTCall EndMakeCall(this IATTLine a_this, System.IAsyncResult a_result)
        {
            return (IATTCall)((IntLine)a_this).EndMakeCall(a_result);
        }

        #endregion IATTLine - Interface

        #region IATTCall - Interface
        public static IAsyncResult BeginDial(this IATTCall a_this, ATTCallNumber a_number, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginDial(a_number, a_callback, a_state);
        }
        public static void EndDial(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndDial(a_result);
        }

        /// <summary>
        /// The user-user info string is forwarded as is, null included.
        /// </summary>
        public static IAsyncResult BeginDrop(this IATTCall a_this, string a_sUserUserInfo, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginDrop(a_sUserUserInfo, a_callback, a_state);
        }
        public static void EndDrop(this IATTCall a_this, IAsyncResult a_result)
        {
            ((IntCall)a_this).EndDrop(a_result);
        }

        public static System.IAsyncResult BeginPickup(this IATTCall a_this, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginPickup(a_callback, a_state);
        }
        public static void EndPickup(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndPickup(a_result);
        }

        public static System.IAsyncResult BeginHold(this IATTCall a_this, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginHold(a_callback, a_state);
        }
        public static void EndHold(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndHold(a_result);
        }

        /// <summary>
        /// Swaps hold between this call and the other consultation call passed in.
        /// </summary>
        public static System.IAsyncResult BeginSwapHold(this IATTCall a_this, IATTCall a_otherConsultationCall, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginSwapHold(a_otherConsultationCall, a_callback, a_state);
        }
        public static void EndSwapHold(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndSwapHold(a_result);
        }

        public static System.IAsyncResult BeginTransferBlind(this IATTCall a_this, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginTransferBlind(a_number, a_makeCallParams, a_callback, a_state);
        }
        public static void EndTransferBlind(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndTransferBlind(a_result);
        }

        public static System.IAsyncResult BeginRedirect(this IATTCall a_this, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginRedirect(a_number, a_makeCallParams, a_callback, a_state);
        }
        public static void EndRedirect(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndRedirect(a_result);
        }

        public static System.IAsyncResult BeginConsultationSetup(this IATTCall a_this, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginConsultationSetup(a_number, a_makeCallParams, a_callback, a_state);
        }
        /// <summary>
        /// Returns the consultation call produced by the matching BeginConsultationSetup.
        /// </summary>
        public static IATTCall EndConsultationSetup(this IATTCall a_this, System.IAsyncResult a_result)
        {
            return ((IntCall)a_this).EndConsultationSetup(a_result);
        }

        public static System.IAsyncResult BeginConsultationTransfer(this IATTCall a_this, IATTCall a_otherConsultationCall, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginConsultationTransfer(a_otherConsultationCall, a_callback, a_state);
        }
        public static void EndConsultationTransfer(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndConsultationTransfer(a_result);
        }

        /// <summary>
        /// The auto-connect flag is forwarded unchanged to the internal conference setup.
        /// </summary>
        public static System.IAsyncResult BeginConferenceSetup(this IATTCall a_this, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams, bool a_bAutoConnect, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginConferenceSetup(a_number, a_makeCallParams, a_bAutoConnect, a_callback, a_state);
        }
        /// <summary>
        /// Overload that builds the conference from an existing consultation call; it passes null
        /// as the second argument of the internal BeginConferenceSetup.
        /// </summary>
        public static System.IAsyncResult BeginConferenceSetup(this IATTCall a_this, IATTCall a_otherConsultationCall, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginConferenceSetup(a_otherConsultationCall, null, a_callback, a_state);
        }
        /// <summary>
        /// Both overloads of BeginConferenceSetup end here; the conference master call comes back
        /// through the out parameter and the other call as the return value.
        /// </summary>
        public static IATTCall EndConferenceSetup(this IATTCall a_this, System.IAsyncResult a_result, out IATTCall a_confMasterCall)
        {
            // The master call goes through a local first, then is copied into the out parameter
            // before returning.
            IATTCall confMasterCall;
            IATTCall result = ((IntCall)a_this).EndConferenceSetup(a_result, out confMasterCall);
            a_confMasterCall = confMasterCall;
            return result;
        }


        /// <summary>
        /// Joins this call with the other call passed in; finish it with EndConferenceConnect on
        /// the same call.
        /// </summary>
        public static System.IAsyncResult BeginConferenceConnect(this IATTCall a_this, IATTCall a_otherCall, AsyncCallback a_callback, object a_state)
        {
            return ((IntCall)a_this).BeginConferenceConnect(a_otherCall, a_callback, a_state);
        }
        public static void EndConferenceConnect(this IATTCall a_this, System.IAsyncResult a_result)
        {
            ((IntCall)a_this).EndConferenceConnect(a_result);
        }
        #endregion IATTCall - Interface
    }
}
