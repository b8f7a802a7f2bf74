/*
 * Picks the dial-parameter object to use by querying every object from the manager and checking
 * HomeNumber lengths. If a guid was delivered through DefaultDialParam, it is kept when its
 * HomeNumber is nonempty. Otherwise it is replaced by the first object with a nonempty HomeNumber,
 * and kept if there is none. Without a delivered guid, the first object whose HomeNumber is longer
 * than four characters is chosen, then the first object at all, then the empty guid. The choice is
 * stored, so later calls take the delivered path.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using System;
using System.Collections;

namespace CALBEREL.Atlas.VDir
{
    class VDTelephonyDefaultDialParam
    {
        /// <summary>
        /// Gibt die Guid des zu verwendende DIalParama-Objektes zurück.
        /// </summary>
        /// <param name="a_dialParamMng">Die mit einer gültgien SioC-Session versorgte Dial-Param-Mng.</param>
        /// <returns>Die Guid des zu verwendende DIalParama-Objektes zurück.</returns>
        public ATGuid GetDefaultDialParamGuid(IATTDialParamManager a_dialParamMng)
        {
            if (WasDefaultDialParamDelivered())
            {
                if (IsHauptRufNrLengthLongerThan0(a_dialParamMng, m_defaultDialParam))
                    return m_defaultDialParam;

                ATGuid dialParamGuid;
                if (ExistsDialParamWithHauptRufNrLengthLongerThan0(a_dialParamMng, out dialParamGuid))
                    m_defaultDialParam = dialParamGuid;
                return m_defaultDialParam;
            }
            else
            {
                ATGuid firstFoundDialParamGuid;
                m_defaultDialParam = GetFirstDialParamGuidWithHauptrufnummerLengthLongerThan4(a_dialParamMng, out firstFoundDialParamGuid);
                // For example, with HomeNumbers "12" for A and "12345" for B, B is chosen. With
                // "12" and "123", neither qualifies, so the first object, A, is used.
                if (WasDialParamNotFound(m_defaultDialParam))
                    m_defaultDialParam = firstFoundDialParamGuid;
                return m_defaultDialParam;
            }
        }

        private bool WasDefaultDialParamDelivered()
        {
            if (m_defaultDialParam == ATGuid.EmptyGuid())
                return false;
            return true;
        }

        private bool IsHauptRufNrLengthLongerThan0(IATTDialParamManager a_dialParamMng, ATGuid a_dialParamGuid)
        {
            bool retVal = false;
            IterateDialParamObjects(
                a_dialParamMng,
                x => x.Guid == a_dialParamGuid && x.HomeNumber.Length > 0,
                x => { retVal = true; });
            return retVal;
        }

        private bool ExistsDialParamWithHauptRufNrLengthLongerThan0(IATTDialParamManager a_dialParamMng, out ATGuid a_dialParamGuid)
        {
            a_dialParamGuid = ATGuid.EmptyGuid();
            bool retVal = false;
            ATGuid tmpDialParamGuid = ATGuid.EmptyGuid();
            IterateDialParamObjects(
                a_dialParamMng,
                x => x.HomeNumber.Length > 0,
                x => { tmpDialParamGuid = x.Guid; retVal = true; });
            a_dialParamGuid = tmpDialParamGuid;
            return retVal;
        }

        private ATGuid GetFirstDialParamGuidWithHauptrufnummerLengthLongerThan4(IATTDialParamManager a_dialParamMng, out ATGuid a_firstFoundDialParamGuid)
        {
            ATGuid dialParamGuidWithHauptRufNrLongerThan4 = ATGuid.EmptyGuid();
            ATGuid firstDialParamGuid = ATGuid.EmptyGuid();

            IterateDialParamObjects(
                a_dialParamMng,
                x => x.HomeNumber.Length > 4,
                x => {dialParamGuidWithHauptRufNrLongerThan4 = x.Guid;},
                x => {firstDialParamGuid = x.Guid;});
            a_firstFoundDialParamGuid = firstDialParamGuid;
            return dialParamGuidWithHauptRufNrLongerThan4;
        }

        private bool WasDialParamNotFound(ATGuid a_dialParam)
        {
            if (a_dialParam == ATGuid.EmptyGuid())
                return true;
            return false;
        }

        private void IterateDialParamObjects(
            IATTDialParamManager a_dialParamMng,
            Predicate<ATTDialParamObjectSerial> a_predicate2ExecuteAction,
            Action<ATTDialParamObjectSerial> a_action)
        {
            IterateDialParamObjects(a_dialParamMng, a_predicate2ExecuteAction, a_action, null);
        }

        private void IterateDialParamObjects(
            IATTDialParamManager a_dialParamMng,
            Predicate<ATTDialParamObjectSerial> a_predicate2ExecuteAction,
            Action<ATTDialParamObjectSerial> a_action,
            Action<ATTDialParamObjectSerial> a_action2ExecuteOnFirstItem)
        {
            try
            {
                // A failing query is swallowed. No callback runs, so callers get the empty guid or
                // false.
                ArrayList dialParamObjects = a_dialParamMng.Query(ATTDialParamQueryParam.All, string.Empty);
                bool firstObject = true;
                foreach (ATTDialParamObjectSerial currentDialParam in dialParamObjects)
                {
                    // The first-item action runs on the first element before its predicate is
                    // checked. Iteration stops at the first element that matches.
                    if (firstObject)
                    {
                        firstObject = false;
                        if (a_action2ExecuteOnFirstItem != null)
                            a_action2ExecuteOnFirstItem(currentDialParam);
                    }

                    if (a_predicate2ExecuteAction(currentDialParam))
                    {
                        a_action(currentDialParam);
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// The empty guid means no object was delivered or found.
        /// </summary>
        ATGuid m_defaultDialParam;

        internal ATGuid DefaultDialParam
        {
            // Write-only. Assigning the empty guid behaves as if nothing was delivered.
            set{ m_defaultDialParam = value; }
        }

        public VDTelephonyDefaultDialParam()
        {
            m_defaultDialParam = ATGuid.EmptyGuid();
        }
    }
}
