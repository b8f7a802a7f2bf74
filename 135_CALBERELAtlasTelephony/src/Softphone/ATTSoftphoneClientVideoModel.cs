using CALBEREL.Atlas.Model;
using System;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony.Softphone
{
	/// <summary>
	/// Wraps *view* and video *stream* communication.
	/// </summary>
	public abstract class ATTSoftphoneClientVideoModel : ATPropertyChangedBase
	{
		/// <summary>
		/// Selectors for GetCustomViewData and SetCustomViewData; the IceLink entries only carry
		/// meaning for an implementation that handles them.
		/// </summary>
		public enum CustomViewData
		{
			/// <summary>
			/// See <see cref="ATTSoftphoneClientVideoModel.GetCustomViewData(CustomViewData, object)"/> for details.
			/// </summary>
			Unknown = 0,

			IceLink_GetViewType,
			IceLink_GetLocalViewSink,
			IceLink_GetRemoteViewSink,
			IceLink_SetLocalView,
			IceLink_SetRemoteView,
			IceLink_GetScreenVideoSource,
		}

		/// <summary>
		/// ctor
		/// </summary>
		protected ATTSoftphoneClientVideoModel()
		{
		}

		/// <summary>
		/// Open <see cref="ATTSoftphoneClientVideoModel"/>
		/// </summary>
		/// <returns>Task</returns>
		public abstract Task<bool> OpenAsync();
		
		/// <summary>
		/// Close <see cref="ATTSoftphoneClientVideoModel"/>
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// IsOpen status of the underlying model
		/// </summary>
		public abstract bool IsOpen { get;}
		
		/// <summary>
		/// Client can enable or disable <see cref="ATTSoftphoneClientVideoModel"/>
		/// </summary>
		[ATSupportPropertyChangedAttribute(true)]
		public bool IsEnabled
		{
			// All three switches default to true until set, so video, local and remote streams
			// start enabled.
			get { return AutoGet(true); }
			set { AutoSet(value); }
		}

		/// <summary>
		/// Client can enable or disable local stream of <see cref="ATTSoftphoneClientVideoModel"/>
		/// </summary>
		[ATSupportPropertyChangedAttribute(true)]
		public bool IsLocalStreamEnabled
		{
			get { return AutoGet(true); }
			set { AutoSet(value); }
		}

		/// <summary>
		/// Client can enable or disable remote media stream of <see cref="ATTSoftphoneClientVideoModel"/>
		/// </summary>
		[ATSupportPropertyChangedAttribute(true)]
		public bool IsRemoteStreamEnabled
		{
			get { return AutoGet(true); }
			set { AutoSet(value); }
		}

		/// <summary>
		/// Custom softphone specific data access
		/// </summary>
		/// <param name="a_dataType">Requested data type</param>
		/// <param name="a_param">Optional parameter or null</param>
		/// <returns>Object or null</returns>
		public abstract object GetCustomViewData(CustomViewData a_dataType, object a_param = null);

		/// <summary>
		/// Custom softphone specific data access
		/// </summary>
		/// <param name="a_dataType">Requested data type</param>
		/// <param name="a_data">Object</param>
		/// <param name="a_param">Optional parameter or null</param>
		/// <returns>(bool CanSet, previous value(null or unspecified)</returns>
		public abstract (bool, object) SetCustomViewData(CustomViewData a_dataType, object a_data, object a_param = null);

		/// <summary>
		/// Property info for property <see cref="IsEnabled"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsEnabledProperty = ATPropertyInfo.Create<ATTSoftphoneClientVideoModel>(c => c.IsEnabled);
		/// <summary>
		/// Property info for property <see cref="IsLocalStreamEnabled"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsLocalStreamEnabledProperty = ATPropertyInfo.Create<ATTSoftphoneClientVideoModel>(c => c.IsLocalStreamEnabled);
		/// <summary>
		/// Property info for property <see cref="IsRemoteStreamEnabled"/>.
		/// </summary>
		public static readonly ATPropertyInfo IsRemoteStreamEnabledProperty = ATPropertyInfo.Create<ATTSoftphoneClientVideoModel>(c => c.IsRemoteStreamEnabled);
	}
}
