/*
 * Pairs a partner's call state with its call number and serializes both with a version byte.
 * Instances cannot be changed after construction. A list type compares partner calls regardless of
 * order and clones them one element at a time.
 */
namespace CALBEREL.Atlas.Telephony
{

using CALBEREL.Atlas;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;


[Serializable, System.Runtime.Serialization.KnownType(typeof(ATTCallNumber))]
public class ATTPartnerCall : ICloneable, ISerializable
{
    private enumCallStates m_state = enumCallStates.CS_IDLE;
    private ATTCallNumber m_number;
    private const byte m_streamVersion = 1;

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("ver", m_streamVersion);
        info.AddValue("state", (uint)m_state);
        // A null number is stored with the declared type ATTCallNumber, because GetType needs an
        // instance.
        info.AddValue("number", m_number, m_number != null ? m_number.GetType() : typeof(ATTCallNumber));
    }

    protected ATTPartnerCall(SerializationInfo info, StreamingContext context)
    {
        byte x = info.GetByte("ver");
        m_state = (enumCallStates)info.GetUInt32("state");
        m_number = (ATTCallNumber)info.GetValue("number", typeof(ATTCallNumber));
    }

    public ATTPartnerCall(enumCallStates a_state, ATTCallNumber a_number)
    {
        m_state = a_state;
        m_number = a_number;
    }

    #region Properties
    public enumCallStates State { get { return m_state; } }

    public ATTCallNumber PartnerNumber { get { return m_number; } }

    #endregion

    public override bool Equals(Object a_obj)
    {
        ATTPartnerCall partnerCall = a_obj as ATTPartnerCall;
        if (partnerCall == null)
        {
            return false;
        }
        // Compares the number with the == operator available for ATTCallNumber.
        return m_state == partnerCall.m_state && m_number == partnerCall.m_number;
    }

    /// <summary>
    /// Uses the number's hash when one is present; otherwise it falls back to the state value.
    /// </summary>
    public override int GetHashCode()
    {
        if (m_number != null)
        {
            return m_number.GetHashCode();
        }
        return (int)m_state;
    }

    public override String ToString()
    {
        return String.Format("PartnerCall: {0}, {1}", ATTCltRoot.EnumToString((int)m_state, "enumCallStates"), m_number);
    }
    object ICloneable.Clone()
    {
        // Builds a new partner call with the same state and a clone of the number, or null when
        // there is none.
        return new ATTPartnerCall(m_state, m_number?.Clone(false));
    }    


    public ATTPartnerCall Clone() { return (this as ICloneable).Clone() as ATTPartnerCall; }
}


[Serializable, System.Runtime.Serialization.CollectionDataContract, System.Runtime.Serialization.KnownType(typeof(ATTPartnerCall))]
public class ATTPartnerCallList : List<ATTPartnerCall>, ICloneable, IEquatable<ATTPartnerCallList>
{
    public ATTPartnerCallList() : base() { }

    /// <summary>
    /// Compares as a multiset: order is ignored, but duplicates must appear equally often. Each
    /// element must find an equal partner in a copy of the other list, and that partner is removed
    /// once matched. Example: [A,A,B] against [A,B,B] fails on the second A.
    /// </summary>
    public bool Equals(ATTPartnerCallList? a_other)
    {
        if (this == a_other)
            return true;

        if (a_other == null)
            return false;

        if (Count != a_other!.Count)
            return false;


        var listOther = a_other.ToList();

        using (var iter = this.GetEnumerator())
        {
            while (iter.MoveNext())
            {
                var it = iter.Current;
                var p = listOther.FirstOrDefault(x => x.Equals(it));
                if (p == null)
                {
                    return false;
                }
                listOther.Remove(p);
            }
        }

        return true;
    }


    object ICloneable.Clone()
    {
        return Clone();
    }

    public ATTPartnerCallList Clone()
    {
        ATTPartnerCallList ret = new ATTPartnerCallList();
        // Every element is cloned, so the new list shares no partner call objects with this one.
        this.ForEach(x => ret.Add(x.Clone()));
        return ret;
    }
}

}
