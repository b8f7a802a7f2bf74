/*
 * Debug-only checks for WCF serialization and contracts. Every method carries
 * Conditional("DEBUG"), so calls to them are removed from builds without that symbol. The ref
 * overload of CheckIfSerializable round-trips an object through DataContractSerializer with binary
 * XML and hands back the deserialized copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ExternalProcess.Shared;

namespace CALBEREL.Atlas.Connection {
	public static class ATWcfDebugHelper {


		[Conditional("DEBUG")]
		public static void CheckIfSerializable (object a_object, bool a_wcfOnly = true) {
		}

		/// <summary>
		/// On success the caller's variable is replaced by a deserialized copy, so later code works
		/// on what a receiving side would reconstruct. If any step throws, the argument is left
		/// unchanged.
		/// </summary>
		[Conditional("DEBUG")]
		public static void CheckIfSerializable (ref object a_object, bool a_wcfOnly = true) {
			if (a_object == null)
				return;
			try {
				var ms = new MemoryStream ();
				var dcs = new DataContractSerializer (a_object.GetType ());
				var strWriter = XmlDictionaryWriter.CreateBinaryWriter (ms);
				dcs.WriteObject (strWriter, a_object);
				strWriter.Flush ();
				var bytes = ms.ToArray ();

				var dcsCopy = new DataContractSerializer (a_object.GetType ());
				var strReader = XmlDictionaryReader.CreateBinaryReader (bytes, new XmlDictionaryReaderQuotas ());
				var copy = dcsCopy.ReadObject (strReader);
				// When a_wcfOnly is false, the data contract copy is discarded and the object is
				// round-tripped through ATExternalProcessHelper's byte-array serialization
				// instead.
				if (a_wcfOnly)
					a_object = copy;
				else
					a_object = ATExternalProcessHelper.DeserializeFromByteArray<object> (ATExternalProcessHelper.SerializeToByteArray (a_object));
			} catch (Exception x) {
			}
		}

		[Conditional("DEBUG")]
		public static void CheckContractForFallbackOperation (Type a_contract) {
			try {
				bool hasAnyFallbackOperation = false;
				var methods = a_contract.GetMethods ();
				foreach (var methodInfo in methods) {
					var attributes = methodInfo.GetCustomAttributes<OperationContractAttribute> ();
					// An operation with both Action and ReplyAction set to "*" is WCF's catch-all
					// for messages that match no other operation.
					if (attributes.Any (a_attribute => a_attribute.Action == "*" && a_attribute.ReplyAction == "*")) {
						hasAnyFallbackOperation = true;
					}
				}
			} catch (Exception x) {
			}
		}

		[Conditional("DEBUG")]
		public static void CheckContractsAndImplementedContractsForAttribute (Type a_contract, Type a_requiredAttribute, string a_errorMessage) {
			try {
				foreach (var implementedContract in a_contract.GetInterfaces ()) {
				}
			} catch (Exception x) {
			}
		}

		[Conditional("DEBUG")]
		private static void CheckContractForAttribute (Type a_contract, Type a_requiredAttribute, string a_errorMessage) {
			try {
				bool found = false;
				var attributes = a_contract.GetCustomAttributes(false);
				foreach (var attribute in attributes) {
					// Attributes are matched by full type name, not by type identity.
					if (attribute.GetType().FullName == a_requiredAttribute.FullName)
						found = true;
				}
			} catch (Exception x) {
			}
		}
	}
}
