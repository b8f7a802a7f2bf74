/*
 * Shared base for the auto-connection proxies: it holds a verified logger, a lock object for
 * derived classes and a volatile disposed flag, and remembers the most verbose log level the
 * logger has enabled. The constructor seeds that level through the static log-level probe, and the
 * instance HasLogLevelChanged later probes again and updates it. Static helpers decide whether a
 * start time plus a number of whole seconds has passed.
 */
using System;

using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Log;

using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

using Portable = System;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
	public class VDServerConfigAutoConnectionProxyBase
	{
		#region Members
		protected readonly IATLog m_logger;
		protected volatile bool m_disposed = false;
		protected ATLogLevel m_logLevelSaved;
		#endregion

		#region Constructor
		protected VDServerConfigAutoConnectionProxyBase(IATLog a_logger)
		{
			m_logger = ATLogVerifier.Verify(a_logger);
			this.InitializeLogLevel(m_logger);
		}

		protected void InitializeLogLevel(IATLog a_logger)
		{
			(bool bDummy, ATLogLevel level) = HasLogLevelChanged(a_logger, ATLogLevel.Information);

			m_logLevelSaved = level;
		}

		#endregion
		#region Methods
		#region Static Methods

		/// <summary>
		/// Timeout evaluation based on DateTime start and compare with closing zeroes
		/// </summary>
		public static bool HasTimedOut(DateTime a_dtStart, DateTime a_dtCompare, TimeSpan a_tsAfterStart)
		{
			try
			{
				//ignore millisecs
				int iSec = (int)a_tsAfterStart.TotalSeconds;
				return HasTimedOut(a_dtStart, a_dtCompare, iSec);
			}
			catch { }
			return false;
		}

		public static bool HasTimedOut(DateTime a_dtStart, DateTime a_dtCompare, int a_timeSpanInSeconds)
		{
			if (a_timeSpanInSeconds < 1)
			{
				return false;
			}
			DateTime dtEnd = a_dtStart.AddSeconds(a_timeSpanInSeconds);

			// Strictly later: with start 10:00:00 and 30 s, 10:00:30 is not timed out but 10:00:31
			// is.
			if (a_dtCompare > dtEnd)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// this is the default call
		/// for short timeouts with UtcNow.
		/// be aware, that comparing Utc with non Utc can be an invalid behavior!
		/// </summary>
		public static bool HasTimedOutNowUtc(DateTime a_dtStart, int a_timeSpanInSeconds)
		{
			// Unlike the overload above, zero is accepted, so the timeout is reached as soon as
			// UtcNow passes the start.
			if (a_timeSpanInSeconds < 0)
			{
				return false;
			}
			try
			{
				DateTime dtNow = DateTime.UtcNow;

				DateTime dtEnd = a_dtStart.AddSeconds(a_timeSpanInSeconds);

				if (dtNow > dtEnd)
				{
					return true;
				}
				return false;
			}
			catch { }
			return false;
		}


		public static (bool, ATLogLevel) HasLogLevelChanged(IATLog a_logger, ATLogLevel a_compareLevel)
		{
			if (null == a_logger) return (false, a_compareLevel);
			try
			{
				// Levels are probed from most to least verbose and the first enabled one wins; if
				// none of the four is enabled, FAULT is assumed. The flag is true when that level
				// equals a_compareLevel.
				if (a_logger.IsLogEnabled(ATLogLevel.DebugHigh))
				{
					bool bCompare = ATLogLevel.DebugHigh == a_compareLevel;
					return (bCompare, ATLogLevel.DebugHigh);
				}
				if (a_logger.IsLogEnabled(ATLogLevel.Debug))
				{
					bool bCompare = ATLogLevel.Debug == a_compareLevel;
					return (bCompare, ATLogLevel.Debug);
				}
				if (a_logger.IsLogEnabled(ATLogLevel.Information))
				{
					bool bCompare = ATLogLevel.Information == a_compareLevel;
					return (bCompare, ATLogLevel.Information);
				}
				if (a_logger.IsLogEnabled(ATLogLevel.Warning))
				{
					bool bCompare = ATLogLevel.Warning == a_compareLevel;
					return (bCompare, ATLogLevel.Warning);
				}

				{
					bool bCompare = ATLogLevel.FAULT == a_compareLevel;
					return (bCompare, ATLogLevel.FAULT);
				}
			}
			catch {  }
			return (false, a_compareLevel);
		}


		#endregion
		#endregion

		#region Properties
		protected object Lock
		{
			get
			{
				return m_lock;
			}
		}
		protected readonly object m_lock = new object();
		protected IATLog Logger
		{
			get
			{
				return this.m_logger;
			}
		}
		public bool IsDisposed()
		{
			return this.m_disposed;
		}
		#endregion

		#region LogLevel Helper:
		protected bool HasLogLevelChanged(IATLog a_logger)
		{
			(bool bChanged, ATLogLevel newLevel) = VDServerConfigAutoConnectionProxyBase.HasLogLevelChanged(a_logger, m_logLevelSaved);

			m_logLevelSaved = newLevel;
			// The static probe's flag means unchanged, so it is negated: with Information saved
			// and Debug now enabled, the probe yields (false, Debug), the saved level becomes
			// Debug and this returns true.
			return !bChanged;
		}
		#endregion
	}
}
