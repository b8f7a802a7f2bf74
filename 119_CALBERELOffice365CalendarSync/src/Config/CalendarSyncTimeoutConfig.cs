/*
 * Holds the watchdog timeout for the sync task, either as one timeout or as separate day and night
 * timeouts switched by a daily hour window. Create tries the day/night form first and falls back
 * to the single form. The constructors turn out-of-range inputs into 0, and IsValid then rejects
 * or repairs the result. Hours lie in 0..24 and timeouts in 1..24.
 */
namespace CALBEREL.Office365.CalendarSync.Config
{
    public class CalendarSyncTimeoutConfig
    {
        /// <summary>
        /// Example: Create(8, 18, 2, 0, 12) gives a day/night config whose night timeout becomes 2.
        /// Create(0, 0, 0, 0, 12) fails the day/night check because the day timeout is 0, so it
        /// returns a single timeout of 12. Returns null if both forms are invalid.
        /// </summary>
        public static CalendarSyncTimeoutConfig Create(int a_startHour, int a_endHour, int a_dayTimeout, int a_nightTimeout, int a_timeout)
        {
            CalendarSyncTimeoutConfig dayNightConfig = new CalendarSyncTimeoutConfig(a_startHour, a_endHour, a_dayTimeout, a_nightTimeout);
            if (dayNightConfig.IsValid())
            {
                return dayNightConfig;
            }
            dayNightConfig = new CalendarSyncTimeoutConfig(a_timeout);
            if (dayNightConfig.IsValid())
            {
                return dayNightConfig;
            }
            return null;
        }

        public CalendarSyncTimeoutConfig(int a_startHour, int a_endHour, int a_dayTimeout, int a_nightTimeout)
        {
            m_type = CalendarTimeoutType.DayNightTimeout;
            m_dayStartHour = setHour(a_startHour);
            m_dayEndHour = setHour(a_endHour);
            m_dayTimeout = setTimeout(a_dayTimeout);
            m_nightTimeout = setTimeout(a_nightTimeout);
        }

        public CalendarSyncTimeoutConfig(int a_timeout)
        {
            m_type = CalendarTimeoutType.SingleTimeout;
            m_singleTimeout = setTimeout(a_timeout);
        }

        /// <summary>
        /// Copy constructor used by Clone; a null source gives an Udef config, which IsValid
        /// rejects.
        /// </summary>
        private CalendarSyncTimeoutConfig(CalendarSyncTimeoutConfig a_source)
        {
            if (a_source == null)
            {
                m_type = CalendarTimeoutType.Udef;
                return;
            }
            m_type = a_source.m_type;
            m_enabled = a_source.m_enabled;
            m_dayStartHour = a_source.m_dayStartHour;
            m_dayEndHour = a_source.m_dayEndHour;
            m_dayTimeout = a_source.m_dayTimeout;
            m_nightTimeout = a_source.m_nightTimeout;
            m_singleTimeout = a_source.m_singleTimeout;
        }

        public CalendarTimeoutType TimeoutType
        {
            get
            {
                return m_type;
            }
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled = value;
            }
        }

        /// <summary>
        /// Day/night validation can change fields, so calling this normalizes the config as well as
        /// checking it.
        /// </summary>
        public bool IsValid()
        {
            bool isValid;
            switch (m_type)
            {
                case CalendarTimeoutType.SingleTimeout:
                    isValid = isValidSingleTimeout();
                    break;
                case CalendarTimeoutType.DayNightTimeout:
                    isValid = isValidDayNightTimeout();
                    break;
                default:
                    isValid = false;
                    break;
            }
            return isValid;
        }

        public int SingleTimeout
        {
            get
            {
                return m_singleTimeout;
            }
        }

        public int DayStartHour
        {
            get
            {
                return m_dayStartHour;
            }
        }

        public int DayEndHour
        {
            get
            {
                return m_dayEndHour;
            }
        }

        public int DayTimeout
        {
            get
            {
                return m_dayTimeout;
            }
        }

        public int NightTimeout
        {
            get
            {
                return m_nightTimeout;
            }
        }

        public CalendarSyncTimeoutConfig Clone()
        {
            return new CalendarSyncTimeoutConfig(this);
        }

        private bool isValidSingleTimeout()
        {
            if (!checkTimeout(m_singleTimeout))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs a day timeout in 1..24; an invalid night timeout is replaced by the day timeout.
        /// With a nonzero end hour, the window must be at least 2 hours and no shorter than the day
        /// timeout. Start 8 and end 18 give a window of 10, so day timeouts up to 10 pass, while
        /// start 17 and end 18 fail. An end hour of 0 skips the window checks and resets the start
        /// to 0.
        /// </summary>
        private bool isValidDayNightTimeout()
        {
            if (!checkHour(m_dayStartHour))
            {
                return false;
            }
            if (!checkHour(m_dayEndHour))
            {
                return false;
            }
            if (!checkTimeout(m_dayTimeout))
            {
                return false;
            }
            if (!checkTimeout(m_nightTimeout))
            {
                m_nightTimeout = m_dayTimeout;
            }

            int dayDiff = 0;
            if (m_dayEndHour != 0)
            {
                dayDiff = m_dayEndHour - m_dayStartHour;
                if (dayDiff < 2)
                {
                    return false;
                }

                if (m_dayTimeout > dayDiff)
                {
                    return false;
                }
            }
            else
            {
                m_dayStartHour = 0;
            }
            return true;
        }

        /// <summary>
        /// Out-of-range hours become 0 instead of causing an error.
        /// </summary>
        private int setHour(int a_time)
        {
            if (a_time < 0)
            {
                return 0;
            }
            if (a_time > 24)
            {
                return 0;
            }
            return a_time;
        }

        private static bool checkHour(int a_time)
        {
            if (a_time < 0)
            {
                return false;
            }
            if (a_time > 24)
            {
                return false;
            }
            return true;
        }

        private static bool checkTimeout(int a_interval)
        {
            if (a_interval < 1)
            {
                return false;
            }
            if (a_interval > 24)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Out-of-range timeouts become 0, which checkTimeout later rejects.
        /// </summary>
        private static int setTimeout(int a_interval)
        {
            if (a_interval < 1)
            {
                return 0;
            }
            if (a_interval > 24)
            {
                return 0;
            }
            return a_interval;
        }

        private readonly CalendarTimeoutType m_type;
        /// <summary>
        /// Set only through Enabled and copied by Clone; Create does not set it.
        /// </summary>
        private bool m_enabled;
        private int m_dayStartHour;
        private int m_dayEndHour;
        private int m_dayTimeout;
        private int m_nightTimeout;
        private int m_singleTimeout;
    }
}
