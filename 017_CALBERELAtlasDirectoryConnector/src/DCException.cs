using CALBEREL.Atlas.Resource;
using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	/// <remarks>
	/// Für das Handling von besonderen Ausnahmesituation bei dem Konnektor.
	/// </remarks>
	[Serializable]
	public class DCException : ATException
	{
		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="T:DCException" />-Klasse. 
		/// </summary> 
		public DCException() : base()
		{
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="T:DCException" />-Klasse mit der angegebenen Meldung. 
		/// </summary> 
		/// <param name="a_message">Nachricht</param>
		public DCException(ATResourceString a_message) : base(a_message)
		{
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der <see cref="T:DCException" />-Klasse mit der angegebenen Nachricht und einer InnerException. 
		/// </summary> 
		/// <param name="a_message">Nachricht</param>
		/// <param name="a_innerException">Enthaltener Fehler</param>
		public DCException(ATResourceString a_message, Exception a_innerException) : base(a_message, a_innerException)
		{
		}

		/// <summary>
		/// Initialisiert eine Instanz der <see cref="T:DCException" />-Klasse mit seralisierten Daten.
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_context"></param>
		protected DCException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context) : base(a_info, a_context)
		{
		}
	}


	/// <summary>
	/// 
	/// </summary>
	/// <remarks>
	/// </remarks>
	[Serializable]
	public class DCInvalidDayException : DCException
	{
		/// <summary>
		/// Filled from the constructor arguments and written out by GetObjectData.
		/// </summary>
		private string m_connectorName;
		private string m_wrongValue;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		public DCInvalidDayException(string a_connectorName, string a_wrongValue) : base(GetMessage(a_connectorName, a_wrongValue))
		{
			// Both fields are stored for serialization; the message itself comes from GetMessage.
			m_connectorName = a_connectorName;
			m_wrongValue = a_wrongValue;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_innerException"></param>
		public DCInvalidDayException(string a_connectorName, Exception a_innerException) : base(GetMessage(a_connectorName, ""), a_innerException)
		{
			// This overload has no wrong value, so m_wrongValue stays null.
			m_connectorName = a_connectorName;
		}

		/// <summary>
		/// Initialisiert eine Instanz der <see cref="T:DCInvalidDayException" />-Klasse mit seralisierten Daten.
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_context"></param>
		protected DCInvalidDayException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context) : base(a_info, a_context)
		{
			// These key names must match the ones in GetObjectData, or deserialization fails to
			// find the values.
			m_connectorName = a_info.GetValue("m_connectorName", typeof(string)) as string;
			m_wrongValue = a_info.GetValue("m_wrongValue", typeof(string)) as string;
		}

		///<summary>
		///Holt das <see cref="T:System.Runtime.Serialization.SerializationInfo"/> mit den Daten zur Ausnahme. 
		///</summary>
		/// <param name="a_info">Das <see cref="T:System.Runtime.Serialization.SerializationInfo"/>, das die zu serialisierende Objektdaten enthält.</param><param name="a_context">Die Zielinformationen.</param><exception cref="T:System.ArgumentNullException">Der <paramref name="a_info"/>-Parameter ist ein null-Verweis.</exception>
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
		{
			// The base data goes first so that the inherited exception state round-trips together
			// with these fields.
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("m_connectorName", m_connectorName, typeof(string));
			a_info.AddValue("m_wrongValue", m_wrongValue, typeof(string));
		}

		/// <summary>
		/// 
		/// </summary>
		public string ConnectorName
		{
			get { return m_connectorName; }
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		/// <returns></returns>
		protected static ATResourceString GetMessage(string a_connectorName, string a_wrongValue)
		{
			// The message is a fixed resource; the connector name and wrong value do not change
			// it.
			return ResX.Ids_InvalidDayObj;
		}
	} // of class DCInvalidDayException

	/// <summary>
	/// 
	/// </summary>
	/// <remarks>
	/// </remarks>
	[Serializable]
	public class DCInvalidHourException : DCException
	{
		/// <summary>
		/// Filled from the constructor arguments and written out by GetObjectData.
		/// </summary>
		private string m_connectorName;
		private string m_wrongValue;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		public DCInvalidHourException(string a_connectorName, string a_wrongValue) : base(GetMessage(a_connectorName, a_wrongValue))
		{
			m_connectorName = a_connectorName;
			m_wrongValue = a_wrongValue;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_innerException"></param>
		public DCInvalidHourException(string a_connectorName, Exception a_innerException) : base(GetMessage(a_connectorName, ""), a_innerException)
		{
			// This overload has no wrong value, so m_wrongValue stays null.
			m_connectorName = a_connectorName;
		}

		/// <summary>
		/// Initialisiert eine Instanz der <see cref="T:DCInvalidHourException" />-Klasse mit seralisierten Daten.
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_context"></param>
		protected DCInvalidHourException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context) : base(a_info, a_context)
		{
			// These key names must match the ones in GetObjectData, or deserialization fails to
			// find the values.
			m_connectorName = a_info.GetValue("m_connectorName", typeof(string)) as string;
			m_wrongValue = a_info.GetValue("m_wrongValue", typeof(string)) as string;
		}

		///<summary>
		///Holt das <see cref="T:System.Runtime.Serialization.SerializationInfo"/> mit den Daten zur Ausnahme. 
		///</summary>
		/// <param name="a_info">Das <see cref="T:System.Runtime.Serialization.SerializationInfo"/>, das die zu serialisierende Objektdaten enthält.</param><param name="a_context">Die Zielinformationen.</param><exception cref="T:System.ArgumentNullException">Der <paramref name="a_info"/>-Parameter ist ein null-Verweis.</exception>
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
		{
			// The base data goes first so that the inherited exception state round-trips together
			// with these fields.
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("m_connectorName", m_connectorName, typeof(string));
			a_info.AddValue("m_wrongValue", m_wrongValue, typeof(string));
		}

		/// <summary>
		/// 
		/// </summary>
		public string ConnectorName
		{
			get { return m_connectorName; }
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		/// <returns></returns>
		protected static ATResourceString GetMessage(string a_connectorName, string a_wrongValue)
		{
			// The message is a fixed resource; the connector name and wrong value do not change
			// it.
			return ResX.Ids_InvalidHoursObj;
		}
	} // of class DCInvalidHourException

	/// <summary>
	/// 
	/// </summary>
	/// <remarks>
	/// </remarks>
	[Serializable]
	public class DCInvalidMinuteException : DCException
	{
		/// <summary>
		/// Filled from the constructor arguments and written out by GetObjectData.
		/// </summary>
		private string m_connectorName;
		private string m_wrongValue;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		public DCInvalidMinuteException(string a_connectorName, string a_wrongValue) : base(GetMessage(a_connectorName, a_wrongValue))
		{
			m_connectorName = a_connectorName;
			m_wrongValue = a_wrongValue;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_innerException"></param>
		public DCInvalidMinuteException(string a_connectorName, Exception a_innerException) : base(GetMessage(a_connectorName, ""), a_innerException)
		{
			// This overload has no wrong value, so m_wrongValue stays null.
			m_connectorName = a_connectorName;
		}

		/// <summary>
		/// Initialisiert eine Instanz der <see cref="T:DCInvalidMinuteException" />-Klasse mit seralisierten Daten.
		/// </summary>
		/// <param name="a_info"></param>
		/// <param name="a_context"></param>
		protected DCInvalidMinuteException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context) : base(a_info, a_context)
		{
			// These key names must match the ones in GetObjectData, or deserialization fails to
			// find the values.
			m_connectorName = a_info.GetValue("m_connectorName", typeof(string)) as string;
			m_wrongValue = a_info.GetValue("m_wrongValue", typeof(string)) as string;
		}

		///<summary>
		///Holt das <see cref="T:System.Runtime.Serialization.SerializationInfo"/> mit den Daten zur Ausnahme. 
		///</summary>
		/// <param name="a_info">Das <see cref="T:System.Runtime.Serialization.SerializationInfo"/>, das die zu serialisierende Objektdaten enthält.</param><param name="a_context">Die Zielinformationen.</param><exception cref="T:System.ArgumentNullException">Der <paramref name="a_info"/>-Parameter ist ein null-Verweis.</exception>
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
		{
			// The base data goes first so that the inherited exception state round-trips together
			// with these fields.
			base.GetObjectData(a_info, a_context);
			a_info.AddValue("m_connectorName", m_connectorName, typeof(string));
			a_info.AddValue("m_wrongValue", m_wrongValue, typeof(string));
		}

		/// <summary>
		/// 
		/// </summary>
		public string ConnectorName
		{
			get { return m_connectorName; }
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connectorName"></param>
		/// <param name="a_wrongValue"></param>
		/// <returns></returns>
		protected static ATResourceString GetMessage(string a_connectorName, string a_wrongValue)
		{
			// The message is a fixed resource; the connector name and wrong value do not change
			// it.
			return ResX.Ids_InvalidMinutesObj;
		}
	} // of class DCInvalidMinuteException
}
