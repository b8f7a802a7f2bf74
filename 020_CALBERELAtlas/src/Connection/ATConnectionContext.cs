/*
 * Keeps a per-call string tag in the remoting CallContext, so code running during a call can read
 * a value taken from the incoming message. ATConnectionContext is the facade, and
 * ConnectionContextData is the object stored under a fixed key that serializes its single value
 * itself.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Hilfsklasse um bei WCF das CallContext Objekt serverseitig zu nutzen.
	/// </summary>
	public static class ATConnectionContext
	{
		public static string Tag
		{
			get
			{
				return ConnectionContextData.GetContext().Tag;
			}
			set
			{
				// Setting the tag always stores a fresh data object rather than changing the one
				// already in the context.
				ConnectionContextData.SetContext(new ConnectionContextData{Tag = value});
			}
		}
	}

	/// <summary>
	/// ILogicalThreadAffinative makes CallContext carry this object in the logical call context,
	/// and ISerializable lets it cross serialization boundaries with its Tag value.
	/// </summary>
	[Serializable]
	public class ConnectionContextData : ILogicalThreadAffinative, ISerializable
	{
		public const string ConnectionContextName = "ConnectionContextName";

		private string m_tag = String.Empty;
		public string Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				m_tag = value;
			}
		}

		public ConnectionContextData()
		{ }

		public ConnectionContextData(SerializationInfo a_info, StreamingContext a_context)
		{
			try
			{
				m_tag = (string) a_info.GetValue("Tag", typeof (string));
			}
			catch (Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
			}
		}

		public void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
		{
			a_info.AddValue("Tag", m_tag);
		}

		public static ConnectionContextData GetContext()
		{
			ConnectionContextData data = null;
			try
			{
				data = CallContext.GetData(ConnectionContextName) as ConnectionContextData;
			}
			catch (Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
			}
			// This never returns null: when nothing is stored, a new instance with an empty tag is
			// returned, so the Tag getter yields an empty string.
			return data ?? new ConnectionContextData();
		}

		public static void SetContext(ConnectionContextData a_data)
		{
			try
			{
				CallContext.SetData(ConnectionContextName, a_data);
			}
			catch (Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
			}
		}
	}
}
