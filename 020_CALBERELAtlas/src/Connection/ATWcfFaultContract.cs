using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.Serialisation;
using Type = System.Type;

namespace CALBEREL.Atlas.Connection {
	/// <summary>
	/// This class implements encapsulates funcionality to pass data between
	/// WCF service und client.
	/// Expecially exceptions (and its inner exceptions/stack-traces) can be sent.
	/// Usage:
	/// Server side (when exception is caught):
	/// facWcfFaultContract = new WcfFaultContract(e);
	/// throw FaultExceptions&lt;WcfCustomFaultException&gt;(new WcfCustomFaultException(w_faultContract), w_faultContract.ExceptionMessage);
	/// With (facWcfFaultException=null):
	/// throw FaultExceptions&lt;WcfCustomFaultException&gt;(new WcfCustomFaultException(), "Unknown (non AMProtocol) Exception");
	/// 
	/// Client side:
	/// catch (System.ServiceModel.FaultException&lt;WcfCustomFaultException&gt; e) {
	/// WcfFaultContract l_fC = ((System.ServiceModel.FaultException&lt;WcfCustomFaultException&gt;)e).Detail.FaultContract;
	/// // do some error handling / displaying etc. - e.g.
	/// System.Windows.Forms.MessageBox.Show(l_fC)
	/// </summary>
	[Serializable]
	[DataContract]
	public class ATWcfFaultContract : IExtensibleDataObject {
		/// <summary>
		/// Container for <see cref="ExceptionMessages"/>
		/// </summary>
		private System.ServiceModel.FaultReason m_exceptionMessages = null;

		/// <summary>
		/// bytes needed for serialization - access the error message via <see cref="ExceptionMessages"/>
		/// </summary>
		[DataMember]
		private byte[] m_exceptionMessagesBytes = null;

		//
		// General
		//
		/// <summary>
		/// true if originally exception was AtException
		/// </summary>
		[DataMember]
		public bool IsAtException { get; private set; }

		/// <summary>
		/// The binary serialized exception
		/// </summary>
		[DataMember]
		public byte[] SerialException { get; private set; }

		//
		// Access
		//
		/// <summary>
		/// error message for a_fromException
		/// </summary>
		public System.ServiceModel.FaultReason ExceptionMessages {
			get
			{
				// Only the byte array is a DataMember, so after WCF deserialization the
				// FaultReason is rebuilt from it on first access and then cached.
				if (m_exceptionMessages == null && m_exceptionMessagesBytes != null)
					m_exceptionMessages = ATFaultReasonSerializer.DeserializeFromByteArray(m_exceptionMessagesBytes);

				return m_exceptionMessages;
			}

			set
			{
				m_exceptionMessages = value;
				// Setting always refreshes the bytes too, so the transmitted data and the cached
				// FaultReason agree; null clears both.
				m_exceptionMessagesBytes = value == null ? null : ATFaultReasonSerializer.SerializeToByteArray(value);
			}
		}
		
		/// <summary>
		/// copy of <see cref="a_fromException.StackTrace"/> from <see cref="WcfFaultContract(Exception)"/>
		/// </summary>
		[DataMember] 
		public string ExceptionCallStack { get; private set; }

		/// <summary>
		/// copy of <see cref="a_fromException.HResult"/> from <see cref="WcfFaultContract(Exception)"/>
		/// </summary>
		[DataMember] 
		public ATHResult HResult { get; private set; }
		
		/// <summary>
		/// Not used 
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		//
		// WcfFaultContract
		//
		/// <summary>
		/// Extract information from a_exception and write internally for later serialization
		/// </summary>
		/// <param name="a_exception"></param>
		public ATWcfFaultContract(Exception a_exception) {
			// StoreException catches everything, so the constructor never throws; a step that
			// fails leaves the later members at their defaults.
			StoreException(a_exception);
		}
		
		/// <summary>
		/// Create network exception from wcf-exception and throw it
		/// </summary>
		public void CreateAndThrowException()
		{
			throw CreateException();
		}

		/// <summary>
		/// Create exception from wcf-exception
		/// </summary>
		/// <returns></returns>
		public Exception CreateException() {
			try {
				Exception l_result = UnstoreException();
				return l_result;
			}
			catch (Exception ex) {
				// Any failure while restoring becomes an ATException, with the original failure
				// kept as inner exception.
				throw new ATException(ResX.Ids_EmptyObj(ex.Message), ex);
			}
		}
		
		private void StoreException(Exception a_exception) {
			try
			{
				if (a_exception is ATException)
				{
					var failureContractRef = a_exception as ATException;
					IsAtException = true;
					if (failureContractRef.OriginalResourceString != null)
					{
						// The resource string yields the message in every language it holds;
						// without it, only the already formatted message text is sent.
						ExceptionMessages = failureContractRef.OriginalResourceString.GetAsFaultReasons();
					}
					else
					{
						ExceptionMessages = new FaultReason(failureContractRef.Message);
					}
					HResult = failureContractRef.HResult;
					ExceptionCallStack = a_exception.StackTrace;
				}
				else
				{
					IsAtException = false;
					ExceptionMessages = new FaultReason(a_exception.Message);
					HResult = new ATHResult(a_exception.HResult);
					ExceptionCallStack = a_exception.StackTrace;
				}

				// binary serialize object
				SerializeAndStoreException(a_exception);
			}
			catch (Exception) { }
		}

		private void SerializeAndStoreException(Exception a_exception) {
			try
			{
				// Serialised last and on its own, so message, HResult and call stack are kept even
				// when the exception cannot be serialised; SerialException then stays null.
				SerialException = ATSerialisationServices.ToByteArray(a_exception);
			}
			catch (Exception) { }
		}

		private Exception UnstoreException() {
			ATException l_exception;
			System.Exception l_deserialException = ATSerialisationServices.FromByteArray<System.Exception>(SerialException, false);
			bool l_isAtException = l_deserialException is ATException;
			// The transmitted object is reused only when the sender flagged an ATException and the
			// bytes really turn into one. Every other case builds a new ATException from the
			// stored values, so the result is always an ATException.
			if (IsAtException && l_isAtException)
			{
				l_exception = (ATException)l_deserialException;
				l_exception.IsWcfGenerated = true;
				l_exception.OriginalCallStack = ExceptionCallStack;
				// A resource string that cannot be resolved on this side is dropped, and the
				// transmitted texts are used instead.
				if (l_exception.OriginalResourceString == null || 
					l_exception.OriginalResourceString.IsResourceStringValid() == false) {
					l_exception.ClearOriginalResourceString();
					l_exception.OriginalExceptionMessages = ExceptionMessages;
				}
			}
			else
			{
				l_exception = new ATException
				{
					IsWcfGenerated = true,
					HResult = HResult,
					// if OriginalResourceString != null -> extract all languages
					// else we only have a user selected language text
					OriginalExceptionMessages = ExceptionMessages,
					OriginalCallStack = ExceptionCallStack
				};
			}
			return l_exception;
		}

		/// <summary>
		/// Help-function to forward exceptions via wcf
		/// </summary>
		/// <param name="a_exception"></param>
		/// <returns></returns>
		public static System.Exception CreateException(System.Exception a_exception) {
			// Runs the same store and restore steps as the WCF path, without any transport in
			// between.
			ATWcfFaultContract l_faultContract = new ATWcfFaultContract(a_exception);
			return l_faultContract.CreateException();
		}
	}
}
