using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.XPhone.Model.Extensions;

using RawObject = System.Object;

namespace CALBEREL.XPhone.Model
{
	public class XPValueContext<TValueType>
		where TValueType: struct
	{
		public XPValueContext(TValueType a_value = default)
		{
			Value = a_value;
		}

		public TValueType Value { get; set; }

		public static TValueType GetValue( XPValueContext<TValueType> a_object, TValueType a_default = default )
		{
			if (a_object == null)
			{
				return a_default;
			}
			return a_object.Value;
		}
	} // XPValueContext<T>

	public abstract class XPCMedia : ATPropertyChangedBase
	{
		private static long m_nextId = 0;

		protected XPCMedia()
		{
			Id = Interlocked.Increment(ref m_nextId);
		}

		public abstract String ToString(bool a_withSource);

		#region Properties

		/// <see cref="XPCMediaProperty.State"/>
		public static readonly ATPropertyInfo StateProperty = ATPropertyInfo.Create<XPCMedia>(c => c.State, true, false);

		/// <see cref="XPCMediaProperty.Description"/>
		public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<XPCMedia>(c => c.Description, true, false);

		/// <see cref="XPCMediaProperty.NativeDescription"/>
		public static readonly ATPropertyInfo NativeDescriptionProperty = ATPropertyInfo.Create<XPCMedia>(c => c.NativeDescription, true, false);

		/// <see cref="XPCMediaProperty.ContactUri"/>
		public static readonly ATPropertyInfo ContactUriProperty = ATPropertyInfo.Create<XPCMedia>(c => c.ContactUri, true, false);

		/// <see cref="XPCMediaProperty.TimeStarted"/>
		public static readonly ATPropertyInfo TimeStartedProperty = ATPropertyInfo.Create<XPCMedia>(c => c.TimeStarted, true, false);

		/// <see cref="XPCMediaProperty.Status"/>
		public static readonly ATPropertyInfo StatusProperty = ATPropertyInfo.Create<XPCMedia>(c => c.Status, true, false);

		/// <see cref="XPCMediaProperty.ContactSearchPending"/>
		public static readonly ATPropertyInfo IsContactSearchPendingProperty = ATPropertyInfo.Create<XPCMedia>(c => c.IsContactSearchPending, true, false);
		#endregion

		public event EventHandler<ATEventArg<Object>> MediaPropertyChanged;

		public Int64 Id { get; private set; }

		public XPCMember Member { get; protected set; }

		public XPCMediaType Type { get; protected set; }

		private Boolean m_firstActiveState;

		[ATSupportPropertyChanged()]
		public XPCMediaState State
		{
			get
			{
				return AutoGet( XPCMediaState.Unknown );
			}
			protected set
			{
				var oldState = State;
				if (AutoSet(value))
				{
					if (m_firstActiveState == false && value.IsActiveState())
					{
					  // Log all state-changes, but log the source only with the first active state
						m_firstActiveState = true;
						XPLog.Conversation.INFO(() => $"{this.ToString( a_withSource: true )}: State changed: {oldState}->{value}");
					}
					else
					{
						XPLog.Conversation.INFO(() => $"{this}: State changed: {oldState}->{value}");
					}
				}
			}
		}

		public bool IsActiveDevice { get; protected set; }

		[ATSupportPropertyChanged()]
		public XPCMediaStatus Status
		{
			get
			{
				return AutoGet( XPCMediaStatus.Active );
			}
			protected set
			{
				var oldStatus = Status;
				if (AutoSet( value ))
				{
					XPLog.Conversation.INFO( "{0}: Status changed: {1}->{2}", this, oldStatus, value );
				}
			}
		}

		[ATSupportPropertyChanged()]
		public Object Description // Object is used to reduce copies when displayed
		{
			get
			{
				return AutoGet( (Object) null );
			}
			protected set
			{
				if (AutoSet( value ))
				{
					XPLog.Conversation.INFO( "{0}: Description changed: {1}", this, value );
				}
			}
		}

		[ATSupportPropertyChanged()]
		public Object NativeDescription // Object is used to reduce copies when displayed
		{
			get
			{
				return AutoGet( (Object) null );
			}
			protected set
			{
				if (AutoSet( value ))
				{
					XPLog.Conversation.INFO( "{0}: NativeDescription changed: {1}", this, value );
				}
			}
		}

		[ATSupportPropertyChanged()]
		public ATUri ContactUri
		{
			get
			{
				return AutoGet(ATUri.Empty);
			}
			protected set
			{
				if (value == null)
				{
					value = ATUri.Empty;
				}

				var oldUri = this.ContactUri;
				if (ATUri.IsUriNullOrEmpty( value ))
				{
					this.IsContactSearchPending = false;
				}
				else if ( !Object.Equals( oldUri, value ) )
				{
					this.IsContactSearchPending = true;
				}

				if (AutoSet(value))
				{
					XPLog.Conversation.INFO("{0}: ContactUri changed: {1}->{2}", this, oldUri, value);
				}
			}
		}

		[ATSupportPropertyChanged()]
		public DateTime TimeStarted
		{
			get
			{
				return AutoGet( DateTime.MinValue );
			}
			protected set
			{
				AutoSet( value );
			}
		}

		private Boolean m_contactSearchPending;
		[ATSupportPropertyChanged()]
		public Boolean IsContactSearchPending
		{
			get
			{
				return AutoGet(false);
			}
			protected set
			{
				if (value)
				{
					// Search started
					m_contactSearchPending = true;
				}

				AutoSet( value );
			}
		}

		#region Native commands

		internal IReadOnlyList<ATCommand> GetNativeCommands()
		{
			var cmdList = GetProperty<IReadOnlyList<ATCommand>>(XPCMediaProperty.NativeCommands);
			if (cmdList == null)
			{
				return ATCommand.EmptyList;
			}
			return cmdList;
		}

		#endregion

		#region Source sink
	
		/// <summary>
		/// The destination of the connector. The source repesents the created media. 
		/// </summary>
		public virtual TSource GetSource<TSource>()
			where TSource: class
		{
			return null;
		}

		public static TSource GetSource<TSource>( XPCMedia a_media )
			where TSource: class
		{
			if (a_media != null)
			{
				return a_media.GetSource<TSource>();
			}
			return null;
		}
		#endregion

		#region Connect/Disconnect
		/// <summary>
		/// Fetch a property requested by the data connector
		/// </summary>
		public virtual TProperty GetProperty<TProperty>( XPCMediaProperty a_property )
		{
			try
			{
				switch (a_property)
				{
					case XPCMediaProperty.State:
						return (TProperty) (Object) State;
					case XPCMediaProperty.Description:
						return (TProperty) Description;
					case XPCMediaProperty.NativeDescription:
						return (TProperty) NativeDescription;
					case XPCMediaProperty.ContactUri:
						return (TProperty) (Object) ContactUri;
					case XPCMediaProperty.TimeStarted:
						return (TProperty) (Object) TimeStarted;
					case XPCMediaProperty.Status:
						return (TProperty) (Object) Status;
					case XPCMediaProperty.ContactSearchPending:
						return (TProperty) (Object) IsContactSearchPending;
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR( e );
			}

			Debug.Fail( "Property not supported" );
			return default;
		}

		internal virtual XPCMediaConnector<TSource> GetConnector<TSource>()
				where TSource: class, IExtensibleObject<TSource>
		{
			return null;
		}

		internal Boolean AttachMember( XPCMember a_member, Boolean a_overwriteMember = false )
		{
			if (a_member == null)
			{
				throw new ArgumentNullException("a_member");
			}

			if (Member == null || a_overwriteMember)
			{
				Member = a_member;
			}
			else if (Member != a_member)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Terminates an active media session.
		/// </summary>
		internal Task TerminateAsync( bool a_disconnect = true )
		{
			try
			{
				var tasklist = new List<Task>();
				// if conversation is an active call, drop it:
				var xpCall = GetSource<XPCall>();
				if (xpCall != null)
				{
					var call = xpCall.BaseCall;
					if ( call != null && (call.Flags & enumCallStateFlags.CSA_CONF_MASTER) == 0 )
					{
						if (a_disconnect)
						{
							call.ClearCall( null );
						}
						else
						{
							tasklist.Add( call.DropAsync() );
						}
					}
				}

				// if conversation is a MUC member, remove it:
				var imMucMember = GetSource<IMChatMember>();
				if (imMucMember != null && !imMucMember.IsSelf && imMucMember.Session.IsMUC && imMucMember.Session.IsOffline )
				{
					tasklist.Add( imMucMember.RemoveAsync() );
				}

				if (tasklist.Count > 0)
				{
					return Task.WhenAll( tasklist );
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR( e );
			}
			return Task.FromResult( true );
		}

		internal Boolean ContactSearchEnd()
		{
			if (!m_contactSearchPending)
			{
				return false;
			}
			m_contactSearchPending = false;
			this.IsContactSearchPending = false;
			return true;
		}

		#endregion

		#region ATPropertyChanged

		protected void FirePropertyChanged( ATEventArg<Object> a_args )
		{
			MediaPropertyChanged.SaveInvoke(this, a_args);
		}
		#endregion
	} // XPCMedia

	public class XPCMedia<T> : XPCMedia
		where T: class, IExtensibleObject<T>
	{
		internal readonly XPCMediaConnector<T> Connector;

		internal XPCMedia( XPCMember a_member, T a_source )
									: this( a_member, XPCMediaConnector<T>.FindConnector( a_source, a_member ) )
		{
		}

		/// <summary>
		/// Creates the conversation and connects it to an provided object
		/// </summary>
		internal XPCMedia( XPCMember a_member, XPCMediaConnector<T> a_connector )
		{
			XPCMediaType retval;
			// Validate media connection is a valid connection, cache type is any:
			if (!m_resolveMediaType.TryGetValue( typeof( T ), out retval ))
			{
				throw new ArgumentOutOfRangeException("Unknown media source");
			}
			this.Type = retval;

			if (a_member == null) { throw new ArgumentNullException( "a_member" ); }
			if (a_connector == null) { throw new ArgumentNullException( "a_connector" ); }

			// Conenct the media to the provided client:
			Member = a_member;
			Connector = a_connector;
			IsActiveDevice = true;
			Connector.MediaPropertyChanged += connector_MediaPropertyChanged;
			// Fetch the state of the conversation from the connector
			Update();
			var xpcDevice = Connector.GetProperty<Object>( this, XPCMediaProperty.IsActiveDevice );
			if (xpcDevice is Boolean)
			{
				IsActiveDevice = (Boolean) xpcDevice;
			}
		}
		#region Connector event

		private void connector_MediaPropertyChanged(Object sender, ATEventArg<Object> e)
		{
			var update = Update( e.Data );

			// remove handler when media is disconnected:
			if (State == XPCMediaState.Disconnected)
			{
				Connector.MediaPropertyChanged -= connector_MediaPropertyChanged;
			}

			if (update)
			{
				FirePropertyChanged( e );
			}
		}
		#endregion 
		#region Update Methods

		/// <summary>
		/// Fetches properties requested for the connector, results are stored locally
		/// </summary>
		private Boolean Update( RawObject a_property = null )
		{
			var update = true;
			if (a_property == null)
			{
				// Update all properties:
				using ( SuspendPropertyChanged() )
				{
					m_defaultPropertys.ForEach( p => DoUpdate( p ) );
				}
			}
			else if (a_property is IEnumerable<XPCMediaProperty>)
			{
				// Update defined properties:
				using (SuspendPropertyChanged())
				{
					((IEnumerable<XPCMediaProperty>) a_property).ForEach( p => DoUpdate( p ) );
				}
			}
			else if (a_property is XPCMediaProperty)
			{
				var property = (XPCMediaProperty) a_property;
				update = property != XPCMediaProperty.ContactSearchPending;
				// update only a single property:
				DoUpdate( property );
			}
			else
			{
				XPLog.Conversation.ASSERT( false );
				update = false;
			}
			return update;
		}

		private void DoUpdate( XPCMediaProperty a_property )
		{
			try
			{
				switch (a_property)
				{
					case XPCMediaProperty.State:
						State = Connector.GetProperty<XPCMediaState>( this, a_property );
						break;
					case XPCMediaProperty.Description:
						Description = Connector.GetProperty<RawObject>( this, a_property );
						break;
					case XPCMediaProperty.NativeDescription:
						NativeDescription = Connector.GetProperty<RawObject>( this, a_property );
						break;
					case XPCMediaProperty.ContactUri:
						ContactUri = Connector.GetProperty<ATUri>( this, a_property );
						break;
					case XPCMediaProperty.TimeStarted:
						TimeStarted = Connector.GetProperty<DateTime>( this, a_property );
						break;
					case XPCMediaProperty.Status:
						Status = Connector.GetProperty<XPCMediaStatus>( this, a_property );
						break;
					case XPCMediaProperty.ContactSearchPending:
						IsContactSearchPending = true;
						break;
					case XPCMediaProperty.NativeCommands:
						break;
#if DEBUG
					default:
						Debug.Fail( "Unknown property" );
						break;
#endif
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR( e );
			}
		}
		#endregion

		#region Source sink
		internal override XPCMediaConnector<TSource> GetConnector<TSource>()
		{
			// Cast the connector to the required type:
			return Connector as XPCMediaConnector<TSource>;
		}

		internal void GoOffline()
		{
			Connector.MediaPropertyChanged -= connector_MediaPropertyChanged;
			using (SuspendPropertyChanged())
			{
				State = XPCMediaState.Offline;
				Status = XPCMediaStatus.Disabled;
			}
		}
	
		public T Source
		{
			get
			{
				return Connector.Source;
			}
		}

		/// <summary>
		/// The destination of the connector. The source repesents the created media. 
		/// </summary>
		public override TSource GetSource<TSource>()
		{
			// if interface
			if (typeof(TSource) == typeof( XPChatSession ))
			{
				var imMember = Source as IMChatMember;
				if (imMember != null)
				{
					var session = imMember.Session.Extensions.Find<XPChatSession>();
					if (session != null)
					{
						return session as TSource;
					}
				}
			}
			else if (typeof( TSource ) == typeof( XPDevice ))
			{ // Device extension for xpcall:
				var call = Source as XPCall;
				if (call != null)
				{
					return call.Device as TSource;
				}
			}

			return Source as TSource;
		}
		#endregion

		#region Property access

		/// <summary>
		/// Fetches a property from the connector, or the locally cached one if the connector has none
		/// </summary>
		public override TProperty GetProperty<TProperty>( XPCMediaProperty a_property )
		{
			try
			{
				// Get conversation property sent by the creator/connector:
				var leasedProperty = Connector.GetProperty<object>( this, a_property );
				if (leasedProperty != null)
				{
					return (TProperty) leasedProperty;
				}

				// Fetch local cached property:
				return base.GetProperty<TProperty>( a_property );
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR( e );
			}
			return default;
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			return this.ToString(false);
		}

		public override String ToString(bool a_withSource)
		{
			if (a_withSource)
			{
				return String.Format("XPCMedia({5}, {0}, {1}/{7}): {4}, {2}/{3}, searchPending={6}, source={8}",
									Type, State, Description, NativeDescription, TimeStarted, Id, IsContactSearchPending, Status, Source);
			}
			return String.Format("XPCMedia({5}, {0}, {1}/{7}): {4}, {2}/{3}, searchPending={6}",
									Type, State, Description, NativeDescription, TimeStarted, Id, IsContactSearchPending, Status);
		}
		#endregion

		private static readonly IReadOnlyDictionary<Type, XPCMediaType> m_resolveMediaType = new Dictionary<Type, XPCMediaType>()
		{
			{ typeof( XPCall ), XPCMediaType.CTI },
			{ typeof( IMChatMember ), XPCMediaType.Chat },
			{ typeof( IMConversationMember ), XPCMediaType.Conversation },
			{ typeof( IMDesktopSharingMember ), XPCMediaType.DesktopSharing },
			{ typeof( IMVideoMember ), XPCMediaType.Video },
			{ typeof( ATTConferenceMember ), XPCMediaType.Conference },
			{ typeof( ATCMeetingRoomMember ), XPCMediaType.Meeting },
		};

		private static readonly IReadOnlyList<XPCMediaProperty> m_defaultPropertys = new List<XPCMediaProperty>()
		{
			XPCMediaProperty.State,
			XPCMediaProperty.Status,
			XPCMediaProperty.ContactUri,
			XPCMediaProperty.Description,
			XPCMediaProperty.NativeDescription,
			XPCMediaProperty.TimeStarted
		}.AsReadOnly();
	} // XPCMedia<T>
}
