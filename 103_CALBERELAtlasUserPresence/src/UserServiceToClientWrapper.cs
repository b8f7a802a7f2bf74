/*
 * Implements the client contract on top of a user service contract wrapper for one fixed user,
 * passing that user's GUID as the first argument of every forwarded service call. The user is set
 * at construction, with null stored as ATGuid.Empty, and never changes. Attach only checks that
 * the caller asks for that same user and for no events. Connection state and user language come
 * straight from the wrapped service. The appointment, pattern, capability and calendar sync calls
 * pass their results through, and no exception is caught here.
 */
namespace CALBEREL.Atlas.UserPresence
{
    using CALBEREL.Atlas.Connection;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Globalization;
    using CALBEREL.Atlas.UserPresence.CalendarSync;

    internal class UserServiceToClientWrapper : IAUPClientContract
    {
        /// <summary>
        /// The constructor rejects null, so every member uses this field without a null check.
        /// </summary>
        private readonly ATContractWrapper<IAUPUserServiceContract> m_service;
        /// <summary>
        /// Empty stands for a null user given to the constructor and is sent to the service as is.
        /// </summary>
        private readonly ATGuid m_user;

        #region Constructor

        public UserServiceToClientWrapper(ATContractWrapper<IAUPUserServiceContract> a_service, ATGuid? a_user = default(ATGuid?))
        {
            if (a_service == null)
            {
                throw new ArgumentNullException(nameof(a_service));
            }

            m_service = a_service;
            m_user = a_user ?? ATGuid.Empty;
        }
        #endregion

        #region State

        public bool IsConnected
        {
            get
            {
                return m_service.IsConnected;
            }
        }

        public CultureInfo UserLanguage
        {
            get
            {
                return m_service.UserLanguage;
            }
        }
        #endregion

        #region Public Methods

        public void Attach(ATGuid? a_user, bool a_enableStatusEvent, bool a_enableConfigEvent)
        {
            // Null is compared as ATGuid.Empty, so a wrapper built without a user accepts only a
            // null or Empty user here; any other GUID throws.
            if (m_user != (a_user ?? ATGuid.Empty))
            {
                throw new ArgumentOutOfRangeException("a_user");
            }

            // This class raises no status or config events, so asking for either throws instead of
            // being accepted and then never delivered.
            if (a_enableStatusEvent)
            {
                throw new ArgumentOutOfRangeException("a_enableStatusEvent");
            }

            if (a_enableConfigEvent)
            {
                throw new ArgumentOutOfRangeException("a_enableConfigEvent");
            }
        }

        public void Detach()
        {
            // Nothing to do 
        }

        public AUPSystemCaps GetSystemCaps()
        {
            return m_service.Interface.GetSystemCaps(m_user);
        }

        public AUPUserCaps GetUserCaps()
        {
            return m_service.Interface.GetUserCaps(m_user);
        }

        public Task<AUPUserCaps> GetUserCapsAsync()
        {
            // The service task is returned without awaiting, so the caller observes its completion
            // and any fault.
            return m_service.Interface.GetUserCapsAsync(m_user);
        }

        #endregion

        #region User Config Service

        public AUPUserConfig GetUserConfig()
        {
            return m_service.Interface.GetUserConfig(m_user);
        }

        public void SetUserConfig(AUPUserConfig a_newConfig)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Appointment Patterns API

        public AUPAppointmentPatternCollection AppointmentPatterns
        {
            get
            {
                // Each read of the property makes a new service call for the fixed user.
                return m_service.Interface.GetAppointmentPatterns(m_user);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public void SetAppointmentPatterns(List<ATGuid> a_order, List<AUPAppointmentPattern> a_modified)
        {
            throw new NotImplementedException();
        }

        public AUPAppointmentPattern GetAppointmentPattern(ATGuid a_appointmentPatternGuid)
        {
            return m_service.Interface.GetAppointmentPattern(m_user, a_appointmentPatternGuid);
        }

        public void AddAppointmentPattern(AUPAppointmentPattern a_pattern)
        {
            throw new NotImplementedException();
        }

        public void UpdateAppointmentPattern(AUPAppointmentPattern a_pattern)
        {
            throw new NotImplementedException();
        }

        public void DeleteAppointmentPattern(ATGuid a_appointmentPatternGuid)
        {
            throw new NotImplementedException();
        }

        public ATGuid GetDefaultAppointmentPattern(ATGuid a_appointmentStatusGuid)
        {
            return m_service.Interface.GetDefaultAppointmentPattern(m_user, a_appointmentStatusGuid);
        }

        public void SetDefaultAppointmentPattern(ATGuid a_appointmentStatusGuid, ATGuid a_appointmentPatternGuid)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Appointments API

        public AUPAppointment GetCurrentAppointment()
        {
            return m_service.Interface.GetCurrentAppointment(m_user);
        }

        public AUPAppointmentCollection GetAppointments()
        {
            return m_service.Interface.GetAppointments(m_user);
        }

        public AUPAppointment GetAppointment(ATGuid a_appointmentGuid)
        {
            return m_service.Interface.GetAppointment(m_user, a_appointmentGuid);
        }

        public ATGuid AddAppointment(AUPAppointment a_appointment, AUPAddAppointmentFlags a_flags, bool a_autoDelete)
        {
            return m_service.Interface.AddAppointment(m_user, a_appointment, a_flags, a_autoDelete);
        }

        public ATGuid AddAppointment(ATGuid a_appointmentPatternGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete)
        {
            return m_service.Interface.AddAppointment(m_user, a_appointmentPatternGuid, a_period, a_flags, a_autoDelete);
        }

        public ATGuid AddWellknownAppointment(ATGuid a_appointmentStatusGuid, AUPPeriod a_period, AUPAddAppointmentFlags a_flags, bool a_autoDelete)
        {
            return m_service.Interface.AddWellknownAppointment(m_user, a_appointmentStatusGuid, a_period, a_flags, a_autoDelete);
        }

        public void UpdateAppointment(AUPAppointment a_appointment)
        {
            m_service.Interface.UpdateAppointment(m_user, a_appointment);
        }

        public void UpdateAppointments(List<ATGuid> a_delete, List<AUPAppointment> a_addOrUpdate)
        {
            // The deletions and the additions or updates go to the service together in a single
            // call.
            m_service.Interface.UpdateAppointments(m_user, a_delete, a_addOrUpdate);
        }

        public void DeleteAppointment(ATGuid a_appointmentGuid)
        {
            m_service.Interface.DeleteAppointment(m_user, a_appointmentGuid);
        }

        public void DeleteAllAppointments()
        {
            m_service.Interface.DeleteAllAppointments(m_user);
        }

        public void DeleteCurrentAppointments(AUPAddAppointmentFlags a_flags)
        {
            m_service.Interface.DeleteCurrentAppointments(m_user, a_flags);
        }

        public AUPAppointmentData GetCurrentAppointmentData(string a_identifier)
        {
            return m_service.Interface.GetCurrentAppointmentData(m_user, a_identifier);
        }

        public void SetCurrentAppointmentData(AUPAppointmentData a_data)
        {
            m_service.Interface.SetCurrentAppointmentData(m_user, a_data);
        }

        /// <summary>
        /// The language string goes to the service unchanged; the UserLanguage property is not used
        /// here.
        /// </summary>
        public AUPAppointmentInfo GetCurrentAppointmentInfo(string a_language)
        {
            return m_service.Interface.GetCurrentAppointmentInfo(m_user, a_language);
        }

        public AUPAppointmentInfo GetNextAppointmentInfo(string a_language)
        {
            return m_service.Interface.GetNextAppointmentInfo(m_user, a_language);
        }

        public AUPAppointmentInfo GetAppointmentInfo(DateTime a_dateTime, string a_language)
        {
            return m_service.Interface.GetAppointmentInfo(m_user, a_dateTime, a_language);
        }
        #endregion

        #region AutoSignedOff API

        public void AddAutoSignedOff()
        {
            throw new NotImplementedException();
        }

        public bool RemoveAutoSignedOff(bool a_doSignOff)
        {
            throw new NotImplementedException();
        }

        public string ExchangePresenceInfo(string a_key, string a_defaultValue, string a_newValue, bool a_forceModify)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region CalendarSync
        public void UpdateAppointments2( CalendarAppointmentListData a_calendarAppointmentListData)
        {
            // Sends the whole list object, including both appointment lists, for the fixed user.
            // The UserGuid inside the list is not compared with m_user here.
            m_service.Interface.UpdateAppointments2(m_user, a_calendarAppointmentListData);
        }
        #endregion

    }


}
