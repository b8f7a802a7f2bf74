/*
 * Resolves the dial-parameter guid for a user by following the user to its virtual line with child
 * index 0, then that line's primary PBX line, then the PBX line's dial parameter, and caches each
 * result. Cached entries are indexed three ways, by user, virtual line and PBX line. This lets a
 * configuration-change event for either line find the entry and evict it from all three maps, and
 * the next lookup rebuilds it. Dial-parameter change events go to RemoveDialParamEntry under the
 * shared Sync lock and are then reported through DialParamChanged. Lookups run under a pushed
 * system token, and failures yield the empty guid.
 */
using System;
using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir
{
    class VDTelephonyServicesServer : VDTelephonyServicesBase
    {
        /// <summary>
        /// One entry object can sit in all three maps; the line maps only hold entries whose line
        /// guid is non-empty.
        /// </summary>
        readonly Dictionary<ATGuid, UserDialParamEntry> m_user2DialParam;
        readonly Dictionary<ATGuid, UserDialParamEntry> m_vline2DialParam;
        readonly Dictionary<ATGuid, UserDialParamEntry> m_pline2DialParam;
        readonly VDTelephonyDefaultDialParam m_defaultDialParam;
        
        /// <summary>
        /// Source of all line and dial-parameter queries and of the change events; released on
        /// disposal.
        /// </summary>
        Telephony.Config.ATTConfigManager           m_telManager;

        public VDTelephonyServicesServer()
        {
            m_user2DialParam                                        = new Dictionary<ATGuid, UserDialParamEntry>();
            m_vline2DialParam                                       = new Dictionary<ATGuid, UserDialParamEntry>();
            m_pline2DialParam                                       = new Dictionary<ATGuid, UserDialParamEntry>();

            m_telManager                                            = new Telephony.Config.ATTConfigManager (false);
            m_telManager.OnConfigChange                         += new CALBEREL.Atlas.Telephony.Config.ATTOnConfigChangeEventHandler (telManager_OnConfigChange);
            // Only these three object types are registered, and the handler's switch ignores any
            // other type.
            m_telManager.RegisterEvent (Telephony.Config.ATTConfigObject.DialParamObject,     false);
            m_telManager.RegisterEvent (Telephony.Config.ATTConfigObject.VirtualLineObject,   false);
            m_telManager.RegisterEvent (Telephony.Config.ATTConfigObject.PBXLineObject,       false);

            m_defaultDialParam                                      = new VDTelephonyDefaultDialParam();
        }

        protected override System.Collections.ArrayList QueryATTDialParamObjectSerial(ATGuid a_dialParamGuid)
        {
            return m_telManager.DialParamManager.Query(Telephony.Config.ATTDialParamQueryParam.Guid, a_dialParamGuid.ToString());
        }

        /// <summary>
        /// Runs on the config manager's callback. CheckDispose comes first, and every exception,
        /// including one from it, is logged at debug level and swallowed.
        /// </summary>
        void telManager_OnConfigChange(Telephony.Config.ATTConfigObject a_objectType, ATGuid a_guid,
            Telephony.Config.ATTConfigChangeReason a_reason,
            Telephony.Config.ATTConfigObjectChange a_change,
            Telephony.Config.ATTConfigObjectSerial a_object)
        {
            try
            {
                CheckDispose();

                switch (a_objectType)
                {
                    case Telephony.Config.ATTConfigObject.DialParamObject:
                        lock (Sync)
                        {
                            RemoveDialParamEntry(a_guid);
                        }
                        // Raised after leaving the lock so subscribers do not run while Sync is
                        // held.
                        RaiseDialParamChanged(a_guid);
                        break;

                    case Telephony.Config.ATTConfigObject.VirtualLineObject:
                        lock (Sync)
                        {
                            UserDialParamEntry obj;
                            // A found entry is removed from all three maps under its own keys, not
                            // only under a_guid, so no map keeps a stale copy; an unknown line
                            // guid changes nothing.
                            if(m_vline2DialParam.TryGetValue(a_guid, out obj))
                            {
                                m_user2DialParam.Remove(obj.UserGuid);
                                m_vline2DialParam.Remove(obj.VirtualLine);
                                m_pline2DialParam.Remove(obj.PBXLine);
                            }                           
                        }
                        break;

                    case Telephony.Config.ATTConfigObject.PBXLineObject:
                        lock(Sync)
                        {
                            UserDialParamEntry obj;
                            // Same eviction as for virtual lines, looked up by the PBX line.
                            if(m_pline2DialParam.TryGetValue(a_guid, out obj))
                            {
                                m_user2DialParam.Remove (obj.UserGuid);
                                m_vline2DialParam.Remove(obj.VirtualLine);
                                m_pline2DialParam.Remove(obj.PBXLine);
                            }
                        }
                        break;

                    default:
                        break;
                } //switch
            } //try
            catch(Exception ex)
            {
                Log.Common.LOG_DEBUGHIGH ("VDTelephonyServicesServer.telManager_OnConfigChange", ex);
            }
        }

        /// <summary>
        /// Builds an entry filled only as far as the configuration allows. With no virtual line of
        /// child index 0, or one without a primary line, the entry carries just the user guid; when
        /// the PBX line isn't found, it also carries the virtual line. Query exceptions propagate
        /// to the caller.
        /// </summary>
        private UserDialParamEntry GenerateUserDialParamEntry(ATGuid a_userGuid)
        {
            UserDialParamEntry obj                                  = new UserDialParamEntry (a_userGuid);
            System.Collections.ArrayList arr                        = m_telManager.VirtualLineManager.Query (Telephony.Config.ATTVirtualLineQueryParam.ParentGuid, a_userGuid.ToString ());

            Telephony.Config.ATTVirtualLineObjectSerial vl          = null;

            for(int i = 0; i < arr.Count; i ++)
            {
                Telephony.Config.ATTVirtualLineObjectSerial vl_c    = (Telephony.Config.ATTVirtualLineObjectSerial)arr [i];
                // Only the first virtual line with ChildIndex 0 counts; other lines of the user
                // are ignored.
                if (vl_c.ChildIndex == 0)
                {
                    vl                                              = vl_c;
                    break;
                }
            }

            if (vl == null || vl.PrimaryLine.IsEmptyGuid)
                return obj;           

            obj.VirtualLine                                         = vl.Guid;

            
            System.Collections.ArrayList arr_pline                  = m_telManager.PBXLineManager.Query (Telephony.Config.ATTPBXLineQueryParam.Guid, vl.PrimaryLine.ToString ());
            if (arr_pline == null) 
                return obj;

            // Only the first result of the PBX query is used, and a result of another type counts
            // as not found.
            Telephony.Config.ATTPBXLineObjectSerial pline           = arr_pline [0] as Telephony.Config.ATTPBXLineObjectSerial;
            if (pline == null) 
                return obj;

            obj.PBXLine                                             = pline.Guid;
            obj.DialParam                                           = pline.DialParamGuid;

            return obj;
        }

        /// <summary>
        /// Returns a cached entry or builds one. A cached entry with neither line is rebuilt only
        /// when it is more than one hour old by local time: created at 10:00 with no lines, it is
        /// returned unchanged at 10:30 and rebuilt at 11:05.
        /// </summary>
        private UserDialParamEntry GetUserDialParamEntryByUserGuid (ATGuid a_userGuid)
        {
            lock (Sync)
            {
                CheckDispose();

                UserDialParamEntry obj;
                if (!m_user2DialParam.TryGetValue(a_userGuid, out obj))
                {
                    obj = GenerateUserDialParamEntry (a_userGuid);
                    // Add cannot collide because the lookup just missed. The line maps use the
                    // indexer, so a line already mapped to another entry is overwritten.
                    m_user2DialParam.Add(obj.UserGuid, obj);                    // Add to dicts
                    if (!obj.VirtualLine.IsEmptyGuid) 
                        m_vline2DialParam[obj.VirtualLine] = obj;
                    if (!obj.PBXLine.IsEmptyGuid)     
                        m_pline2DialParam[obj.PBXLine]     = obj;
                }
                else
                {
                    if (obj.VirtualLine.IsEmptyGuid)                            // Maybe was not ready during last call, but now -> retry 
                    {
                        if (obj.PBXLine.IsEmptyGuid && 
                           (DateTime.Now - obj.Creation) > TimeSpan.FromHours(1))      // Remove from dicts
                        {
                            // The old entry had no line keys, so only the user map needs cleaning
                            // before the rebuild.
                            m_user2DialParam.Remove(a_userGuid);

                            obj = GenerateUserDialParamEntry (a_userGuid);
                            m_user2DialParam.Add(obj.UserGuid, obj);                    // Add to dicts
                            if (!obj.VirtualLine.IsEmptyGuid) 
                                m_vline2DialParam[obj.VirtualLine] = obj;
                            if (!obj.PBXLine.IsEmptyGuid)     
                                m_pline2DialParam[obj.PBXLine]     = obj;
                        }
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// Runs the lookup under the system token and pops it in finally. This lock and the one
        /// inside the lookup are the same monitor, which the thread re-enters. Any failure is
        /// logged and becomes the empty guid.
        /// </summary>
        private ATGuid IntGetDialParamGuidByUser(ATGuid a_userGuid)
        {
            Atlas.Security.ATAuthenticationServices.PushSystemToken();
            lock(Sync)
            {
                try
                {
                    return GetUserDialParamEntryByUserGuid (a_userGuid).DialParam;
                }
                catch (Exception ex)
                {
                    Log.Common.LOG_DEBUGHIGH("VDTelephonyServiceServer.IntGetDialParamGuidByUser", ex);
                }
                finally
                {
                    Atlas.Security.ATAuthenticationServices.PopAuthenticationToken ();
                }                    
            }

            return ATGuid.EmptyGuid();
        }

        public override ATGuid GetDialParamGuidByUser(ATGuid a_userGuid)
        {
             return IntGetDialParamGuidByUser (a_userGuid);
        }

        /// <summary>
        /// Delegates to the default-dial-parameter helper with the shared dial-parameter manager;
        /// no token is pushed here.
        /// </summary>
        public override ATGuid GetDefaultDialParamGuid()
        {
            return m_defaultDialParam.GetDefaultDialParamGuid (m_telManager.DialParamManager);
        }

        /// <summary>
        /// When a_inDispose is false, events are unregistered and the manager is released; the
        /// dictionaries are left as they are.
        /// </summary>
        protected override void OnDispose(bool a_inDispose)
        {
            if(!a_inDispose)
            {
                m_telManager.UnregisterAllEvents();
                m_telManager    = null;
            }
        }

        #region DIAL PARAM INFO CHANGED

        private void RaiseDialParamChanged(ATGuid a_dialParamGuid)
        {
            try
            {
                // Copying the delegate first means an unsubscription between the null check and
                // the call can't cause a null invocation. An exception from a subscriber is logged
                // as a warning and stops the remaining subscribers.
                EventHandler<DialParamChangedEventArgs> handler = DialParamChanged;
                if (handler != null)
                {
                    handler(this, new DialParamChangedEventArgs() { DialParamGuid = a_dialParamGuid });
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_WARNING("VDTelephonyServicesServer.RaiseDialParamChanged", ex);
            }
        }

        public event EventHandler<DialParamChangedEventArgs> DialParamChanged;
        #endregion
    }
}
