/*
 * Writes each appointment list as a text dump to a new file in an output folder. The constructor
 * fixes the folder and creates it, falling back to the default trace directory when none is given.
 * SendAppointments renders the data and tries up to MaxRetries generated file names, using the
 * base class helpers to create and write the file.
 */
using System;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace XpClientSyncOutlook.Output
{
	public class XpSyncOutputXml : XpMailboxFileHelper, IAppointmentDataOutput
	{
		#region Constants

		/// <summary>
		/// Number of file names tried per write, using counters 0 through 4.
		/// </summary>
		public const int MaxRetries = 5;

		#endregion

		#region Protected Members

		private readonly IATLog m_logger;
		private readonly bool _verbose;
		/// <summary>
		/// Set once the folder is known to exist, so later checks skip the file system.
		/// </summary>
		private bool m_existsOutputDir;
		private string m_ouputDir;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates new object.
		/// </summary>
		/// <param name="a_outputDir"></param>
		/// <param name="verbose"></param>
		/// <param name="a_log"></param>
		public XpSyncOutputXml(string a_outputDir, bool verbose, IATLog a_log = null)
		{
			m_logger = a_log;
			if (m_logger == null)
				m_logger = ATLog.Write;

			_verbose = verbose;

			m_ouputDir = a_outputDir;
			// Creates the given directory when it is missing; an empty directory argument selects
			// the default trace folder.
			CreateOutdirIfNecessary();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// A null list is only logged and returns true; exceptions are logged and return false.
		/// </summary>
		public bool SendAppointments(CalendarAppointmentListData a_appointmentData)
		{
			try
			{
				if (a_appointmentData == null)
				{
					Logger.WARNING("InvalidParamter: AppointmentData == null.");
					return true;
				}
				return Write(a_appointmentData);
			}
			catch (Exception ex)
			{
				Logger.ERROR(ex);
			}
			return false;
		}

		#endregion

		#region Protected & Private (Static) Methods

		protected bool Write(CalendarAppointmentListData a_mailboxData)
		{
			return Write(m_ouputDir, a_mailboxData, _verbose, Logger);
		}

	    protected static bool Write(string a_dir, CalendarAppointmentListData a_mailboxData, bool verbose, IATLog a_log = null)
		{
			var useLog = ATLogVerifier.Verify(a_log);

			if (string.IsNullOrEmpty(a_dir)) return false;
			if (a_mailboxData == null) return false;

			try
			{
				// verbose is passed inverted to ToDisplayString. An empty rendering writes nothing
				// and returns false.
				var content = a_mailboxData.ToDisplayString(!verbose);//too verbose...
				if (string.IsNullOrEmpty(content))
					return false;

				for (var count = 0; count < MaxRetries; count++)
				{
					// Each attempt gets a new counter suffix, so a name that fails to create or
					// write is followed by a fresh one. The loop stops at the first successful
					// write.
					var filename =  CreateFilename(a_mailboxData, count);
					var fullpath = CreateFullpath(a_dir, filename, useLog);

					if (string.IsNullOrEmpty(fullpath))
						continue;

                    if (WriteText(fullpath, content))
						return true;
				}
			}
			catch (Exception ex)
			{
				useLog.ERROR(ex);
			}
			return false;
		}

		protected bool CreateOutdirIfNecessary()
		{
			if (m_existsOutputDir)
				return true;

			if (!string.IsNullOrWhiteSpace(m_ouputDir))
			{
				m_existsOutputDir = ExistsDirectory(m_ouputDir);
				return m_existsOutputDir;
			}

			// With no folder given, the default trace directory is used. false here only computes
			// the path, and ExistsDirectory then creates it.
			m_ouputDir = GetDefaultTraceDirectory(false);
			m_existsOutputDir = ExistsDirectory(m_ouputDir);
			return m_existsOutputDir;
		}

		/// <summary>
		/// Builds a UTC-stamped name with no extension, like
		/// client.usr.{user}.ts{yyyy-MM-dd-HH-mm-ss}{ms}.count{n}. For millisecond 7 and counter 2
		/// it ends in 7.count2, since milliseconds are not zero padded. A blank mailbox falls back
		/// to the data type's full name.
		/// </summary>
		protected static string CreateFilename(CalendarAppointmentListData a_mailboxData, int a_counter)
		{
			if (a_mailboxData == null)
				return null;

			try
			{
			    var user = a_mailboxData.UserMailbox;
                if (string.IsNullOrWhiteSpace(user))
				    user = typeof(CalendarAppointmentListData).FullName;

				var now = DateTime.UtcNow;

				var sb = new StringBuilder($"client.usr.{user}.ts");
				sb.Append(now.ToString("yyyy-MM-dd-HH-mm-ss"));
				sb.Append(now.Millisecond);
                sb.Append($".count{a_counter}");

				return sb.ToString();
			}
			catch { }
			return null;
		}

        protected IATLog Logger { get { return m_logger; } }

		#endregion
	}
}
