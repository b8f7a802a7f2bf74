using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
#if NETFRAMEWORK
#endif

namespace CALBEREL.Office365.CalendarSync.Config
{
    public class CalendarSyncTraceConfig : CalendarConfigFunctions
    {
        public string LastError
        {
            get
            {
                return m_lastError;
            }
        }

        public bool IsTraceEnabled
        {
            get
            {
                return m_traceEnabled;
            }
        }

        public bool IsTraceSerializationEnabled
        {
            get
            {
                if (!m_traceEnabled)
                {
                    return false;
                }
                return m_traceSerializationEnabled;
            }
        }

        public CalendarMailboxTraceListingType MailboxTraceListingType
        {
            get
            {
                return m_mailboxTraceListingType;
            }
        }

        public Dictionary<string, string> MailboxTraceList
        {
            get
            {
                lock (m_lock)
                {
                    return m_mailboxTraceList;
                }
            }
            protected set
            {
                lock (m_lock)
                {
                    m_mailboxTraceList = value;
                }
            }
        }

        public string TraceSerializationDirectory
        {
            get
            {
                lock (m_lock)
                {
                    return m_traceSerializationDirectory;
                }
            }
            protected set
            {
                lock (m_lock)
                {
                    m_traceSerializationDirectory = value;
                }
            }
        }

        public bool UseInOutTraceSerializationSubdirectories
        {
            get
            {
                lock (m_lock)
                {
                    return m_useInOutSerializationSubdirectories;
                }
            }
            protected set
            {
                lock (m_lock)
                {
                    m_useInOutSerializationSubdirectories = value;
                }
            }
        }

        public CalendarUserAppointmentListing UserAppointmentListing
        {
            get
            {
                lock (m_lock)
                {
                    return m_userAppointmentListing;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_userAppointmentListing = value;
                }
            }
        }

        protected void initTraceMailboxSettings(XPathNavigator a_navigator)
        {
            string nodeX;
            string valueS;
            bool valueB;
            XPathNavigator subNavP;
            XPathNodeIterator iterC;
            Dictionary<string, string> mailboxes = null;

            try
            {
                nodeX = String.Format(FormatCalendarSyncNode, NodeCalendarSyncTrace);
                subNavP = a_navigator.SelectSingleNode(nodeX);
                if (!getAttribute(subNavP, AttrCalendarSyncEnabled, out valueB))
                {
                    getAttribute(subNavP, AttrCalendarSyncEnable, out valueB);
                }
                m_traceEnabled = valueB;

                nodeX = String.Format(FormatCalendarSyncTraceNode, NodeCalendarSyncSerialization);
                subNavP = a_navigator.SelectSingleNode(nodeX);
                if (!getAttribute(subNavP, AttrCalendarSyncEnabled, out valueB))
                {
                    getAttribute(subNavP, AttrCalendarSyncEnable, out valueB);
                }
                m_traceSerializationEnabled = valueB;

                nodeX = String.Format(FormatCalendarSyncTraceNode, NodeCalendarSyncMailboxList);
                subNavP = a_navigator.SelectSingleNode(nodeX);
                getAttribute(subNavP, AttrCalendarSyncMailboxListing, out valueS);
                tryParseCalendarMailboxTraceListingType(valueS, out m_mailboxTraceListingType);

                if (m_mailboxTraceListingType != CalendarMailboxTraceListingType.None)
                {
                    iterC = subNavP.SelectChildren(XPathNodeType.All);
                    if (iterC != null)
                    {
                        mailboxes = new Dictionary<string, string>();
                        foreach (object oNav in iterC)
                        {
                            XPathNavigator subNavC = oNav as XPathNavigator;
                            if (subNavC != null && subNavC.NodeType != XPathNodeType.Comment)
                            {
                                getValue(subNavC, out valueS);
                                add(valueS, mailboxes);
                            }
                        }
                    }
                }
            }
            catch
            {
                //--nothing to do
            }
            MailboxTraceList = mailboxes;
        }

        protected void initTraceSerializationSettings(XPathNavigator a_navigator)
        {
            string nodeX;
            string valueS = null;
            bool valueB;
            CalendarUserAppointmentListing calendarAppointmentUser = null;
            XPathNavigator subNavP, subNavC;
            XPathNavigator ourNav = a_navigator;

            try
            {
                subNavC = null;
                valueS = null;
                nodeX = String.Format(FormatCalendarSyncTraceNode, NodeCalendarSyncSerialization);
                subNavP = ourNav.SelectSingleNode(nodeX);
                if (subNavP != null)
                {
                    subNavC = subNavP.SelectSingleNode(NodeCalendarSyncDirectory);
                    getValue(subNavC, out valueS);
                    if (getAttribute(subNavC, AttrCalendarSyncUseInOutSubirectories, out valueB))
                    {
                        m_useInOutSerializationSubdirectories = valueB;
                    }
                }

                if (string.IsNullOrEmpty(valueS))
                {
                    if (!getAttribute(subNavC, AttrCalendarSyncUseTemp, out valueB))
                    {
                        getAttribute(subNavC, AttrCalendarSyncUseTemporary, out valueB);
                    }
                    if (valueB)
                    {
                        valueS = Path.GetTempPath();
                    }
                }
                TraceSerializationDirectory = valueS;

                subNavC = null;
                valueS = null;
                nodeX = String.Format(FormatCalendarSyncTraceNode, NodeCalendarSyncSerialization);
                subNavP = ourNav.SelectSingleNode(nodeX);
                if (subNavP != null)
                {
                    subNavC = subNavP.SelectSingleNode(NodeCalendarSyncSuffix);
                    getValue(subNavC, out valueS);
                }
                if (string.IsNullOrEmpty(valueS))
                {
                    m_traceSerializationFileSuffix = null;
                }
                else
                {
                    m_traceSerializationFileSuffix = valueS;
                }

                nodeX = String.Format(FormatCalendarSyncTraceCalendarListingNode, NodeCalendarSyncUser);
                subNavP = ourNav.SelectSingleNode(nodeX);
                if (subNavP != null)
                {
                    calendarAppointmentUser = new CalendarUserAppointmentListing();

                    subNavC = subNavP.SelectSingleNode(NodeCalendarSyncGuid);
                    getValue(subNavC, out valueS);
                    calendarAppointmentUser.Guid = valueS;

                    subNavC = subNavP.SelectSingleNode(NodeCalendarSyncMail);
                    getValue(subNavC, out valueS);
                    calendarAppointmentUser.Mailbox = valueS;
                }
                m_userAppointmentListing = calendarAppointmentUser;
            }
            catch
            {
                //--nothing to do
            }
        }

        protected virtual void clear()
        {
            m_lastError = null;
            m_traceEnabled = false;
            m_traceSerializationEnabled = false;
            m_traceSerializationDirectory = null;
            m_traceSerializationFileSuffix = null;
            m_useInOutSerializationSubdirectories = false;
            m_mailboxTraceListingType = CalendarMailboxTraceListingType.None;
            m_mailboxTraceList = null;
            m_userAppointmentListing = null;
        }

        protected virtual T cloneT<T>() 
            where T : CalendarSyncTraceConfig, new()
        {
            T clone = new T();
            clone.m_lastError = m_lastError;
            clone.m_traceEnabled = m_traceEnabled;
            clone.m_traceSerializationEnabled = m_traceSerializationEnabled;
            clone.m_traceSerializationDirectory = m_traceSerializationDirectory;
            clone.m_traceSerializationFileSuffix = m_traceSerializationFileSuffix;
            clone.m_useInOutSerializationSubdirectories = m_useInOutSerializationSubdirectories;
            clone.m_mailboxTraceListingType = m_mailboxTraceListingType;
            clone.m_mailboxTraceList = m_mailboxTraceList;
            clone.m_userAppointmentListing = m_userAppointmentListing;
            return clone;
        }

        protected static bool tryParseCalendarMailboxTraceListingType(string a_value, out CalendarMailboxTraceListingType a_what)
        {
            a_what = CalendarMailboxTraceListingType.None;
            if (string.IsNullOrEmpty(a_value))
            {
                return false;
            }

            string vcplv = a_value.ToLower();
            if (vcplv.CompareTo("all") == 0)
            {
                a_what = CalendarMailboxTraceListingType.All;
                return true;
            }
            if (vcplv.CompareTo("list") == 0)
            {
                a_what = CalendarMailboxTraceListingType.List;
                return true;
            }
            return false;
        }

        protected readonly object m_lock = new object();
        protected string m_lastError;
        protected bool m_traceEnabled;
        protected bool m_traceSerializationEnabled;
        protected string m_traceSerializationFileSuffix;
        protected string m_traceSerializationDirectory;
        protected bool m_useInOutSerializationSubdirectories;
        protected CalendarMailboxTraceListingType m_mailboxTraceListingType;
        protected Dictionary<string, string> m_mailboxTraceList;
        protected CalendarUserAppointmentListing m_userAppointmentListing;
    }
}
