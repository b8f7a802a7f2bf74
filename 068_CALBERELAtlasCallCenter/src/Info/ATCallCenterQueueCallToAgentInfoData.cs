/*
 * Serializable record of a single queue call offered to one agent: which agent, when the call was
 * offered, connected and ended, when wrap-up ended, and why it ended. IExtensibleDataObject keeps
 * data members this class does not know about, so they survive a deserialize and reserialize round
 * trip. A timestamp equal to DateTime.MinValue means that stage was never reached, and ToString
 * leaves it out.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using CALBEREL.Atlas.CallCenter.API;
namespace CALBEREL.Atlas.CallCenter.Info;

[DataContract]
public class ATCallCenterQueueCallToAgentInfoData : IExtensibleDataObject
{
    [DataMember]
    public ATGuid          Agent        { get; private set; }
    [DataMember]
    public DateTime        Offering     { get; private set; }
    [DataMember]
    public DateTime        Connected    { get; private set; }
    [DataMember]
    public DateTime        End          { get; private set; }
    [DataMember]
    public DateTime        EndWrapUp    { get; private set; }
    [DataMember]
    public ATCallCenterAgentEndCause EndCause    { get; private set; }

    public  ExtensionDataObject ExtensionData { get; set; }

    public ATCallCenterQueueCallToAgentInfoData(ATGuid a_agent, DateTime a_offering, DateTime a_connected, DateTime a_end, DateTime a_endWrapup, ATCallCenterAgentEndCause a_endCause)
    {
        Agent     = a_agent;
        Offering  = a_offering;
        Connected = a_connected;
        End       = a_end;
        EndWrapUp = a_endWrapup;
        EndCause  = a_endCause;
    }

    /// <summary>
    /// Fields are written in call order: offering, connected, end, cause, then wrap-up end, all as
    /// times of day. Any formatting exception is returned as the text instead of being thrown.
    /// </summary>
    public override string ToString()
    {
        try
        {
            StringBuilder l_sb = new StringBuilder();
            l_sb.Append(Agent.ToString() + " offering:" + Offering.ToString("HH:mm:ss"));
            if (Connected != DateTime.MinValue)
            {
                l_sb.Append(" connected:" + Connected.ToString("HH:mm:ss"));
            }
            if (End != DateTime.MinValue)
            {
                l_sb.Append(" end:" + End.ToString("HH:mm:ss"));
            }
            l_sb.Append(String.Format(" cause:{0}", EndCause));
            if (EndWrapUp != DateTime.MinValue)
            {
                l_sb.Append(" endWrapUp:" + EndWrapUp.ToString("HH:mm:ss"));
            }
            return l_sb.ToString();
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
}
