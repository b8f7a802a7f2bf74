/*
 * Carries options for placing a call. Most options are nullable so that "not given" can be told
 * apart from false. Internal extension methods read each option with a caller-supplied default and
 * accept a null params object. ConferenceRoom and TeamPickupCall are stored inside CallData, which
 * is created only when a non-null value is assigned. NewCallGuid picks the guid for a new call
 * from an ordered list of sources.
 */
namespace CALBEREL.Atlas.Telephony
{
using CALBEREL.Atlas;

using System;
using System.Runtime.CompilerServices;

public class ATTMakeCallParams
{
    /// <summary>
    /// Null means GetAutoPublish returns the caller's default.
    /// </summary>
    public bool? AutoPublish { get; set; } = null;

    // a_idx : 0 == masterCall ; one based index number for conference calls in progress
    public Action<IATTCall, int> OnPreCallPublish { get; set; } = null;

    /// <summary>
    /// CreateAsyncCalls applies to every call. CreateAsyncConfMasterCall takes precedence for a
    /// conference master call when set; see GetCreateAsyncCalls.
    /// </summary>
    public bool? CreateAsyncCalls { get; set; } = null;
    public bool? CreateAsyncConfMasterCall { get; set; } = null;

    private bool m_bIncognito = false;
    public bool Incognito
    {
        set
        {
            m_bIncognito = value;
        }
        get
        {
            return m_bIncognito;
        }
    }

    private string m_sUserUserInfo = null;
    public string UserUserInfo
    {
        set
        {
            m_sUserUserInfo = value;
        }
        get
        {
            return m_sUserUserInfo;
        }
    }

    private ATTCallData m_callData = null;
    public ATTCallData CallData
    {
        set
        {
            m_callData = value;
        }
        get
        {
            return m_callData;
        }
    }
    /// <summary>
    /// The getter returns null when there is no CallData. The setter writes through to an existing
    /// CallData, or creates one only for a non-null value, so assigning null never allocates.
    /// </summary>
    public ATGuid? ConferenceRoom
    {
        get
        {
            return m_callData?.ConferenceRoom;
        }
        set
        {
            var pCallData = m_callData;
            if (pCallData != null)
            {
                pCallData.ConferenceRoom = value;
            }
            else
            {
                if (value.HasValue)
                    m_callData = new ATTCallData { ConferenceRoom = value };
            }

        }
    }

    /// <summary>
    /// Works like ConferenceRoom: it writes through to CallData and creates CallData only for a
    /// non-null value.
    /// </summary>
    public (ATGuid, ATGuid)? TeamPickupCall
    {
        get
        {
            return m_callData?.TeamPickupCall;
        }
        set
        {
            var pCallData = m_callData;
            if (pCallData != null)
            {
                pCallData.TeamPickupCall = value;
            }
            else
            {
                if (value.HasValue)
                    m_callData = new ATTCallData { TeamPickupCall = value };
            }
        }
    }

    /// <summary>
    /// Preset guids that NewCallGuid uses for index 0 and index 1; an empty guid counts as not set.
    /// </summary>
    public ATGuid? NewCallGuid0 { get; set; }
    public ATGuid? NewCallGuid1 { get; set; }
}



internal static class ATTMakeCallParamsExtension
{
    /// <summary>
    /// Returns either the given instance, modified in place, or a new one when given null. Callers
    /// must keep the return value. Passing a_verifyCallData false skips creating CallData.
    /// </summary>
    public static ATTMakeCallParams Verify(this ATTMakeCallParams a_makeCallParams, bool a_verifyCallData = true)
    {
        if (a_makeCallParams == null)
        {
            a_makeCallParams = new ATTMakeCallParams();
        }
        if (a_verifyCallData && a_makeCallParams.CallData == null)
        {
            a_makeCallParams.CallData = new ATTCallData();
        }
        return a_makeCallParams;
    }

    public static bool GetAutoPublish(this ATTMakeCallParams? a_this, bool a_default)
    {
        if (a_this != null)
        {
            if (a_this.AutoPublish.HasValue)
            {
                return a_this.AutoPublish.Value;
            }
        }
        return a_default;
    }

    /// <summary>
    /// For a conference master call, CreateAsyncConfMasterCall wins. Otherwise, or when it is
    /// unset, CreateAsyncCalls applies, and failing both the default. Example: master true, master
    /// option null, CreateAsyncCalls false gives false.
    /// </summary>
    public static bool GetCreateAsyncCalls(this ATTMakeCallParams? a_this, bool a_default, bool a_confMaster = false)
    {
        if (a_this != null)
        {
            if (a_confMaster)
            {
                if (a_this.CreateAsyncConfMasterCall.HasValue)
                {
                    return a_this.CreateAsyncConfMasterCall.Value;
                }
            }
            if (a_this.CreateAsyncCalls.HasValue)
            {
                return a_this.CreateAsyncCalls.Value;
            }
        }
        return a_default;
    }

    /// <summary>
    /// Any exception thrown by the callback is swallowed, so it cannot stop the call from being
    /// placed.
    /// </summary>
    public static void FireOnPreCallPublish(this ATTMakeCallParams? a_this, IATTCall? a_call, int a_idx = 0)
    {
        try
        {
            if (a_call != null && a_this != null && a_this.OnPreCallPublish != null)
            {
                a_this.OnPreCallPublish(a_call, a_idx);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns null both when there is no CallData and when serialization produced an empty string.
    /// </summary>
    public static string? CallDataSerialize(this ATTMakeCallParams? a_this, CnoServiceClass a_cnoService)
    {
        ATTCallData? callData = a_this?.CallData;
        if (callData == null)
        {
            return null;
        }

        string data = "";
        callData.SerializeData(ref data, a_cnoService);
        if (data.Length == 0)
        {
            return null;
        }
        return data;
    }

    public static string? UserUserInfo(this ATTMakeCallParams? a_this)
    {
        return a_this?.UserUserInfo;
    }

    public static bool Incognito(this ATTMakeCallParams? a_this)
    {
        return a_this?.Incognito ?? false;
    }

    /// <summary>
    /// Priority order: a non-empty a_prio1Guid, then NewCallGuid0 or NewCallGuid1 for index 0 or 1,
    /// then a non-empty a_prio3Guid, then a fresh guid. Other indices skip the preset step. Empty
    /// guids are treated as absent at every step.
    /// </summary>
    public static ATGuid NewCallGuid(this ATTMakeCallParams? a_this, int a_idx = 0, ATGuid? a_prio1Guid = null, ATGuid? a_prio3Guid = null)
    {
        if (a_prio1Guid.HasValue && !a_prio1Guid.Value.IsEmptyGuid)
        {
            return a_prio1Guid.Value;
        }
        if (a_this != null)
        {
            switch (a_idx)
            {
                case 0:
                if (a_this.NewCallGuid0 != null && !a_this.NewCallGuid0.Value.IsEmptyGuid)
                {
                    return a_this.NewCallGuid0.Value;
                }
                break;
                case 1:
                if (a_this.NewCallGuid1 != null && !a_this.NewCallGuid1.Value.IsEmptyGuid)
                {
                    return a_this.NewCallGuid1.Value;
                }
                break;
            }
        }
        if (a_prio3Guid.HasValue && !a_prio3Guid.Value.IsEmptyGuid)
        {
            return a_prio3Guid.Value;
        }
        return ATGuid.NewGuid();
    }
}

}
