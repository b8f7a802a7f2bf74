/*
 * A list of forward data records that can be built from one simple mode. It can be queried for the
 * forward and do-not-disturb states, the set of feature types present, and a single record that
 * sums up the list's simple mode. Create adds a callback record and then a forward record, and the
 * queries search in list order and take the first match. Equality ignores order, and Clone copies
 * every record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Telephony
    {
    [Serializable]
    [KnownType(typeof(ATTForwardData))]
    [DataContract]
    public class ATTForwardDataList : List<ATTForwardData>, ICloneable, IEquatable<ATTForwardDataList>
        {
        /// <summary> Creates a default forward data list.
        /// </summary>
        public ATTForwardDataList()
            {
            }

        public ATTForwardDataList(bool a_advanced)
            {
            // Advanced is set only by this constructor and is carried over by Clone.
            Advanced = a_advanced;
            }

        /// <summary>
        /// Creates a forward data list based on simple settings.
        /// </summary>
        public static ATTForwardDataList Create(ATTSimpleForwardMode a_mode, ATTCallNumber a_fwdNumber)
            {
            ATTForwardDataList lv_list = new ATTForwardDataList();

            ATTForwardData lv_fd = new ATTForwardData();
            // The callback record goes first and the forward record second, both built from the
            // same mode and so kept in step.
            lv_fd.SetSimpleDND(a_mode);
            lv_list.Add(lv_fd);

            lv_fd = new ATTForwardData();
            lv_fd.SetSimpleForward(a_mode, a_fwdNumber);
            lv_list.Add(lv_fd);

            return lv_list;
            }

        [DataMember]
        public bool Advanced
            { get; private set; }

        /// <summary>
        /// Stays at FEATURESTATE_UNKNOWN unless the internal setter assigns it; any other value
        /// overrides the state taken from the records.
        /// </summary>
        private enumFeatureStates m_forwardState;

        public enumFeatureStates ForwardState
            {
            get
                {
                if (m_forwardState != enumFeatureStates.FEATURESTATE_UNKNOWN)
                    return m_forwardState;

                // Otherwise the first unconditional forward record decides the state; a list
                // without one reports unknown.
                ATTForwardData lv_targetEntry = this.FirstOrDefault(x => ((x.Type == enumFeatures.FEATURE_FORWARD) && (x.Mode == enumFeatureForwardFlags.FWDMODE_UNCOND)));
                if (lv_targetEntry != null)
                    return lv_targetEntry.State;

                return enumFeatureStates.FEATURESTATE_UNKNOWN;
                }
            internal set { m_forwardState = value; }
            }

        public enumFeatureStates DNDState
            {
            get
                {
                // The first callback record decides the do-not-disturb state.
                ATTForwardData lv_targetEntry = this.FirstOrDefault(x => (x.Type == enumFeatures.FEATURE_CALLBACK));
                if (lv_targetEntry != null)
                    return lv_targetEntry.State;

                return enumFeatureStates.FEATURESTATE_UNKNOWN;
                }
            }

        public enumFeatures TypeMask
            {
            get
                {
                enumFeatures lv_typeMask = enumFeatures.FEATURE_UNKNOWN;
                // ORs together the types of all records; an empty list gives FEATURE_UNKNOWN.
                ForEach(x => { lv_typeMask |= x.Type; });
                return lv_typeMask;
                }
            }

        public ATTForwardData FirstOrDefault(enumFeatures a_type)
            {
            return this.FirstOrDefault(x => x.Type == a_type);
            }

        /// <summary>
        /// Returns the record that sums up the list, or null. Records with Unknown mode are skipped
        /// and the first known one is taken. A later record that is not Off replaces an Off match,
        /// and replaces a DoNotDisturb match only if it is not DoNotDisturb itself. A second active
        /// forward next to an active forward match makes the result ambiguous and gives null. For
        /// example, [DND on, Unconditional] gives the forward record, and [UnconditionalInternal,
        /// UnconditionalExternal] gives null.
        /// </summary>
        public ATTForwardData FindSimpleMode()
            {
            ATTForwardData lv_match = null;

            foreach (ATTForwardData lv_fwd in this)
                {
                ATTSimpleForwardMode lv_mode = lv_fwd.SimpleMode;
                if (lv_mode == ATTSimpleForwardMode.Unknown)
                    continue;

                if (lv_match == null)
                    lv_match = lv_fwd;
                else if (lv_mode != ATTSimpleForwardMode.Off)
                    {
                    if (lv_match.SimpleMode == ATTSimpleForwardMode.DoNotDisturb)
                        {
                        if (lv_fwd.SimpleMode != ATTSimpleForwardMode.DoNotDisturb)
                            lv_match = lv_fwd;
                        }
                    else
                        {
                        if (lv_match.SimpleMode != ATTSimpleForwardMode.Off)
                            {
                            if (lv_mode == ATTSimpleForwardMode.DoNotDisturb)
                                continue;
                            lv_match = null;
                            break;
                            }

                        lv_match = lv_fwd;
                        }
                    }
                }

            return lv_match;
            }

        #region IEquatable<ATTForwardDataList> Members
        public bool Equals(ATTForwardDataList other)
            {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;

            if (Count != other.Count)
                return false;

            // Works on a copy and removes each matched record so it cannot be matched twice; for
            // example, [A, A] against [A, B] fails on the second A.
            List<ATTForwardData> lv_lOther = other.ToList();

            foreach (ATTForwardData it in this)
                {
                ATTForwardData lv_target = lv_lOther.FirstOrDefault(x => x.Equals(it));
                if (lv_target == null)
                    return false;
                lv_lOther.Remove(lv_target);
                }

            return true;
            }
        #endregion

        #region ICloneable Members
        object System.ICloneable.Clone()
            {
            return Clone();
            }

        public ATTForwardDataList Clone()
            {
            ATTForwardDataList ret = new ATTForwardDataList(Advanced);
            // Each record is cloned, so the new list shares no records with this one.
            ForEach(x => { ret.Add(x.Clone()); });
            return ret;
            }
        #endregion
        }
    }
