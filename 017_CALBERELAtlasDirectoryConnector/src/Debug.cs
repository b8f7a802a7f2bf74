using System;
using System.Diagnostics;
using System.Reflection;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Testausgabe - Meldungen werden an einen SysLog-Server gesendet.
	/// </summary>
	public class Debug
	{
		private static bool m_sysLogActivate = false;
		private static int m_sysLogLevel = 0;
		private static string m_ipAdress = "";
		private static int m_port = 514;

        
        /// <summary>
        /// Get or set a flag if SysLog should be written.
        /// </summary>
        /// <value>true if SysLog should be written</value>
		public static bool SyslogActivate
		{
			get
			{
				return Debug.m_sysLogActivate;
			}
			set
			{
        	    Debug.m_sysLogActivate = value;
			}
		}

        /// <summary>
        /// Get or set the SysLog level.
        /// </summary>
        /// <value>SysLog level</value>
		public static int SyslogLevel
		{
			get
			{
				return Debug.m_sysLogLevel;
			}
			set
			{
				Debug.m_sysLogLevel = value;
			}
		}

        /// <summary>
        /// Get or set the adress of the SysLog server.
        /// </summary>
        /// <value>IPv4 address as string</value>
		public static string IPAdress
		{
			get
			{
				return Debug.m_ipAdress;
			}
			set
			{
				Debug.m_ipAdress = value;
			}
		}

        /// <summary>
        /// Get or set the port of the SysLog server.
        /// </summary>
        /// <value>Standard: 514</value>
		public static int Port
		{
			get
			{
				return Debug.m_port;
			}
			set
			{
				Debug.m_port = value;
			}
		}

		/// <summary>
		/// Nothing is sent unless activated. The level property is not checked here.
		/// </summary>
		public static void WriteLine(String a_msg, SysLogSender.PriorityType a_priorityType)
		{
			if (Debug.m_sysLogActivate)
			{
				{
					SysLogSender.PriorityType sevType = a_priorityType;
					string event_location = Debug.GetEventLocation();
					SysLogSender.Send(m_ipAdress, m_port,sevType, DateTime.Now, string.Format("{0} / {1}", event_location, a_msg));
				}
			}

		}

		public static void WriteLine(String a_msg)
		{
			Debug.WriteLine(a_msg, SysLogSender.PriorityType.Notice);
		}

		public static void WriteLine(Object a_value)
		{
			// A null value is logged as an empty string.
			Debug.WriteLine(a_value == null ? "" : a_value.ToString());
		}

		/// <summary>
		/// GetLocation of event
		/// </summary>
		/// <returns>Location....</returns>
		private static string GetEventLocation()
		{
			string event_location = "";
			// If in the future somebody is giving this class a new level in heiracrie this must be changed
			StackFrame frame = null; 
			bool found = true;
			int i = 0;

			// Really no loop condition - I hate this construct, but it works. handle exception when out of stack to return errors
			//if a new level in heiracie, may be i must change the loop coundition
			while (found){
				// new StackFrame never returns null. Past the top of the stack GetMethod returns
				// null, and the search then ends.
				if( (frame = new StackFrame(i)) != null){
					MethodBase func_base = null;
					if((func_base = frame.GetMethod()) != null){
						// Frames from Debug, DCLoggingServicesEx and methods whose names start
						// with "log" are skipped, so the first outside caller is reported.
						if(func_base.ReflectedType.Name != "Debug" && func_base.ReflectedType.Name != "DCLoggingServicesEx" 
                            && !func_base.Name.ToLower().StartsWith("log") && !func_base.Name.ToLower().StartsWith( "datalog"))
						{
							event_location = string.Format("{0}:{1}", func_base.DeclaringType.FullName, func_base.Name);
							found = false; // Job is done!
						}
						i++; // Another stackframe
					}// if (fbase ...
					else
					{
						found = false; // Top of the stack reached
					}
				}// if frame...
			} // While
			return event_location;
		}
		
		private static string GetEventType()
		{
			string event_location = "";
			StackFrame frame = null; 

			// The fixed depth 3 depends on the exact call chain down to this method.
			if( (frame = new StackFrame(3)) != null){
				MethodBase func_base = null;
				if((func_base = frame.GetMethod()) != null){
					event_location = string.Format("{0} / {1} / {2} / {3}", func_base.Attributes, func_base.Name, func_base.IsFamilyAndAssembly, func_base.ReflectedType);
				}// if (fbase ...
			}// if frame...
			return event_location;
		}

		private static string GetReflectedType()
		{
			string event_location = "";
			StackFrame frame = null;
			if ((frame = new StackFrame(4)) != null)
			{
				MethodBase func_base = null;
				if ((func_base = frame.GetMethod()) != null)
				{
					event_location = string.Format("{0}", func_base.ReflectedType.FullName);
				} //if
			} // if
			return event_location;
		}

		private static bool LoggingActive()
		{
			if (GetReflectedType().StartsWith("CALBEREL.Atlas.DirectoryConnector"))
			{
				return true;
			} //if
			return false;
		}

	} //Debug
} //Namespace
