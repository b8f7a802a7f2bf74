/*
 * Adapts one IATLog so that code using the older compatibility logging surface (IATLoggingEx) and
 * code using IATLog can share a single underlying log. Every member forwards to the wrapped m_log,
 * and the class keeps no other state, so enablement checks, filtering and output all depend on
 * that one instance. The compatibility overloads merge their source, message or exception
 * arguments into one text and send it to m_log.TRACE with a fixed ATLogLevel per method family:
 * LOG_ALERT to Alert, LOG_ERROR to Error, LOG_WARNING to Warning, LOG_INFO to Information,
 * LOG_DEBUG to Debug, and LOG_DEBUGHIGH and WriteLine to DebugHigh. Fail and Assert go to
 * m_log.ASSERT instead. The IATLog members pass their arguments, caller info included, straight
 * through.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.Log {
	/// <summary>
	/// Most compatibility overloads build the text as a_source, then Environment.NewLine, then the
	/// message. For example, "Loader" and "file missing" become "Loader", a line break, then "file
	/// missing". Any params array is passed on as a_params, not applied here. Exception and
	/// ATFormatString messages go through string.Format, so each appears by its string form, and a
	/// null one becomes empty. With no ATLogEventType given, the Exception overloads other than
	/// LOG_ALERT's pass Error. The ATFormatString overloads pass Error, Warning or Information to
	/// match their level, Information for Debug and DebugHigh, and Auto for Alert.
	/// </summary>
	public class ATLogBridgeToATLoggingEx : IATLoggingEx, IATLog {
		/// <summary>
		/// This is the only state. It is shared by every member, is set once in the constructor and
		/// is never replaced, so routing to a different log needs a new bridge.
		/// </summary>
		private readonly IATLog m_log;

		/// <summary>
		/// a_log is stored as given with no null check, so a null one makes the first member call
		/// throw NullReferenceException.
		/// </summary>
		public ATLogBridgeToATLoggingEx( IATLog a_log ) {
			m_log = a_log;
		}
		/// <summary>
		/// This is true only when m_log reports ATLogLevel.Debug as enabled. DebugHigh is not
		/// asked, even though the WriteLine and LOG_DEBUGHIGH overloads log at that level.
		/// </summary>
		public bool IsDebugEnabled { get { return m_log.IsLogEnabled( ATLogLevel.Debug ); } }

		/// <summary>
		/// This explicit implementation is reachable only through an IATLog reference. It forwards
		/// the level unchanged, so it always agrees with IsActive and the IATLoggingEx version.
		/// </summary>
		bool IATLog.IsLogEnabled( ATLogLevel a_logLevel ) {
			return m_log.IsLogEnabled( a_logLevel );
		}

		/// <summary>
		/// This is a public alias of the same check, for callers that hold the concrete type and
		/// want it without casting to either interface.
		/// </summary>
		public bool IsActive( ATLogLevel a_logLevel ) { return m_log.IsLogEnabled( a_logLevel ); }

		#region ロガー互換
		/// <summary>[互換]即座にプログラムを終了させる場合に使用</summary>
		public void Fail( string a_source, string a_msg ) { m_log.ASSERT( a_source + Environment.NewLine + a_msg, null, false ); }

		/// <summary>[互換]即座にプログラムを終了させる場合に使用</summary>
		public void Fail( string a_source, Exception a_msg ) { m_log.ASSERT( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, false ); }

		/// <summary>[互換]即座にプログラムを終了させる場合に使用</summary>
		public void Fail( string a_source, string a_msg, params object[] a_msgArgs ) { m_log.ASSERT( a_source + Environment.NewLine + a_msg, a_msgArgs, false ); }

		/// <summary>[互換]変数の値、式の結果が正しいかどうかを調べる。そうでないならダイアログを表示してプログラムを終了させる場合に使用</summary>
		public void Assert( bool a_switch, string a_source ) { m_log.ASSERT( a_source, null, a_switch ); }

		/// <summary>[互換]変数の値、式の結果が正しいかどうかを調べる。そうでないならダイアログを表示してプログラムを終了させる場合に使用</summary>
		public void Assert( bool a_switch, string a_source, string a_msg ) { m_log.ASSERT( a_source + Environment.NewLine + a_msg, null, a_switch ); }

		/// <summary>[互換]変数の値、式の結果が正しいかどうかを調べる。そうでないならダイアログを表示してプログラムを終了させる場合に使用</summary>
		public void Assert( bool a_switch, string a_source, Exception a_msg ) { m_log.ASSERT( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_switch ); }

		/// <summary>[互換]変数の値、式の結果が正しいかどうかを調べる。そうでないならダイアログを表示してプログラムを終了させる場合に使用</summary>
		public void Assert( bool a_switch, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.ASSERT( a_source + Environment.NewLine + a_msg, a_msgArgs, a_switch ); }

		/// <summary>[互換]情報イベントを記録する場合に使用</summary>
		public void WriteLine( string a_source, string a_msg ) { m_log.TRACE( a_msg, null, ATLogEventType.Auto, ATLogLevel.DebugHigh ); }

		/// <summary>[互換]エラーイベントを記録する場合に使用</summary>
		public void WriteLine( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.DebugHigh ); }

		/// <summary>[互換]情報イベントを記録する場合に使用</summary>
		public void WriteLine( string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, ATLogEventType.Auto, ATLogLevel.DebugHigh ); }

		/// <summary>[互換]条件に応じて情報イベントを記録する場合に使用</summary>
		public void WriteLineIf( bool a_condition, string a_source, string a_msg ) { if( a_condition ) { WriteLine( a_source, a_msg ); } }

		/// <summary>[互換]条件に応じてエラーイベントを記録する場合に使用</summary>
		public void WriteLineIf( bool a_condition, string a_source, Exception a_msg ) { if( a_condition ) { WriteLine( a_source, a_msg ); } }

		/// <summary>[互換]条件に応じて情報イベントを記録する場合に使用</summary>
		public void WriteLineIf( bool a_condition, string a_source, string a_msg, params object[] a_msgArgs ) { if( a_condition ) { WriteLine( a_source, a_msg, a_msgArgs ); } }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_msg, a_msgArgs, ATLogEventType.Auto, ATLogLevel.Alert ); }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, ATLogEventType.Auto, ATLogLevel.Alert ); }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Auto, ATLogLevel.Alert ); }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Alert ); }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Auto, ATLogLevel.Alert ); }

		/// <summary>[互換]ALERT ログ記録</summary>
		public void LOG_ALERT( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Alert ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, a_type, ATLogLevel.Error ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, a_type, ATLogLevel.Error ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.Error ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Error ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.Error ); }

		/// <summary>[互換]ERROR ログ記録</summary>
		public void LOG_ERROR( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Error ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, a_type, ATLogLevel.Warning ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, a_type, ATLogLevel.Warning ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Warning, ATLogLevel.Warning ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Warning ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.Warning ); }

		/// <summary>[互換]WARNING ログ記録</summary>
		public void LOG_WARNING( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Warning ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, a_type, ATLogLevel.Information ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, a_type, ATLogLevel.Information ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Information, ATLogLevel.Information ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Information ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.Information ); }

		/// <summary>[互換]INFO ログ記録</summary>
		public void LOG_INFO( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Information ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, ATLogEventType.Information, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, ATLogEventType.Information, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, a_type, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, a_type, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Information, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.Debug ); }

		//Release時のDebugはDefaultでは出力していない
		/// <summary>[互換]DEBUG ログ記録</summary>
		public void LOG_DEBUG( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.Debug ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, ATLogEventType.Information, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, ATLogEventType.Information, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( ATLogEventType a_type, string a_source, string a_msg, params object[] a_msgArgs ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, a_msgArgs, a_type, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( ATLogEventType a_type, string a_source, string a_msg ) { m_log.TRACE( a_source + Environment.NewLine + a_msg, null, a_type, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Information, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( ATLogEventType a_type, string a_source, ATFormatString a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, ATLogEventType.Error, ATLogLevel.DebugHigh ); }

		//DebugHighは種類別に抑止し易いのでDebugに積極的に使ってください。
		/// <summary>[互換]DEBUGHIGH ログ記録</summary>
		public void LOG_DEBUGHIGH( ATLogEventType a_type, string a_source, Exception a_msg ) { m_log.TRACE( string.Format( "{0}{1}{2}", a_source, Environment.NewLine, a_msg ), null, a_type, ATLogLevel.DebugHigh ); }

		/// <summary>
		/// This explicit IATLoggingEx implementation asks the same m_log as IATLog.IsLogEnabled,
		/// IsActive and IsDebugEnabled, so all four give the same answer for a given level.
		/// Wrapping the LOG_ calls in this check lets callers skip building the source and message
		/// text when the level is off.
		/// </summary>
		bool IATLoggingEx.IsLogEnabled( ATLogLevel a_logLevel ) {
			return m_log.IsLogEnabled( a_logLevel );
		}

		#endregion ロガー互換

		/// <summary>実行時エラーの記録。処理を継続できない場合に使用</summary>
		public void ERROR( object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// The caller member, path and line are passed on explicitly rather than left to
			// defaults. This keeps the location the compiler filled in at the original call site,
			// not a location inside this bridge. Unlike the compatibility overloads, which pass no
			// location arguments, these members keep the caller's position.
			m_log.ERROR( a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>実行時エラーの記録。処理を継続できない場合に使用</summary>
		public void ERROR( Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Error, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// The message delegate is handed over without being invoked, so this bridge adds no
			// cost of building the message. Whether and when a_msgFunc runs is left to m_log.
			m_log.ERROR( a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>警告。処理を継続できるが動作に不具合が発生している場合に使用</summary>
		public void WARNING( object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// Forwarding works as in ERROR. a_params goes on untouched and is null by default.
			// a_level defaults to Warning, but any level the caller passes is forwarded as is.
			m_log.WARNING( a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>警告。処理を継続できるが動作に不具合が発生している場合に使用</summary>
		public void WARNING( Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Warning, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// This is the lazy variant. As with ERROR's delegate overload, this method never calls
			// a_msgFunc itself and does not check the level first.
			m_log.WARNING( a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>オペレータが知ることが望ましい情報を記録する。</summary>
		public void INFO( object a_msg, IEnumerable<object> a_params = null, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// a_level defaults to Information and is forwarded unchanged, so m_log receives the
			// caller's level rather than one implied by the method name.
			m_log.INFO( a_msg, a_params, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>オペレータが知ることが望ましい情報を記録する。</summary>
		public void INFO( Func<object> a_msgFunc, ATLogLevel a_level = ATLogLevel.Information, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// This is the delegate form of INFO with the same Information default. The caller's
			// location arguments are passed on alongside the unevaluated delegate.
			m_log.INFO( a_msgFunc, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>デバッグ時に記録する情報。デバッグ開発時に用途に応じて使い分けます。</summary>
		public void TRACE( object a_msg, IEnumerable<object> a_params = null, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// Unlike the compatibility overloads, which fix both event type and level per method,
			// this one forwards the caller's a_type and a_level, defaulting to Auto and Debug. It
			// is the same m_log.TRACE that every LOG_ and WriteLine overload above feeds.
			m_log.TRACE( a_msg, a_params, a_type, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>デバッグ時に記録する情報。デバッグ開発時に用途に応じて使い分けます。</summary>
		public void TRACE( Func<object> a_msgFunc, ATLogEventType a_type = ATLogEventType.Auto, ATLogLevel a_level = ATLogLevel.Debug, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// This is the delegate form of TRACE with the same Auto and Debug defaults. The
			// delegate is passed on without being called here.
			m_log.TRACE( a_msgFunc, a_type, a_level, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>実行時エラー。プログラムを継続できない場合。引数に条件を渡して、条件不成立の場合に例外を発生させる。条件不成立でも継続する場合はIsLogEnabled(条件判定)で分岐し記録してください。</summary>
		public void ASSERT( object a_msg, IEnumerable<object> a_params = null, bool? a_condition = null, [CallerMemberName] string a_memberName = "", [CallerFilePath] string a_filePath = "", [CallerLineNumber] int a_lineNumber = 0 ) {
			// The compatibility Fail overloads reach m_log.ASSERT with a condition of false, and
			// the Assert overloads pass their a_switch, so both always send a non-null bool. Only
			// direct callers of this overload can leave a_condition null and let m_log decide how
			// to treat that.
			m_log.ASSERT( a_msg, a_params, a_condition, a_memberName, a_filePath, a_lineNumber );
		}

		/// <summary>活動時間記録用オブジェクト生成</summary>
		public CALBEREL.Atlas.Log.TraceListenerExtensions.IATActivityTracer StartTraceActivity( string a_activityName, Guid? a_guid = null ) {
			// Returns whatever tracer m_log creates. A null a_guid is passed on as null, so any
			// choice of activity ID is made by m_log, not by this bridge.
			return m_log.StartTraceActivity( a_activityName, a_guid );
		}

		/// <summary>処理の流れの識別用ID 指定。振るまいを変更する用途には使わないでください。</summary>
		public CALBEREL.Atlas.Log.TraceListenerExtensions.IATActivityTracer UseTraceActivity( Guid a_guid ) {
			// Forwards the given ID unchanged and returns m_log's tracer without keeping a
			// reference to it. Disposing or ending the activity stays the caller's job.
			return m_log.UseTraceActivity( a_guid );
		}
	}
}
