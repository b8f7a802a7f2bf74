using System.ServiceModel.Dispatcher; // IClientMessageInspector
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel.Channels; // Message, MessageVersion, MessageHeaders
using System.Runtime.Serialization; // DataContractAttribute

namespace CALBEREL.Atlas.Connection {
	//
	// Create a new contract as new type - Implement it dynamically
	//

	/// <summary>
	/// Creates types at runtime that implement WCF service contracts
	/// </summary>
	public static class ATWcfImplementContractGenerator {
		/// <summary>
		/// Key is built by GetHashString; value is the generated type.
		/// </summary>
		private static readonly Dictionary<string /*a_contractName + a_baseType.FullName + a_contractTypes all .FullName*/, Type /*a type that implements a_contractTypes (i.e. which were copied and where each function-body is replaced by a throw)*/> s_typeCache = new Dictionary<string, Type>();
		private static readonly object s_sync = new object();

		/// <summary>
		/// Create type that implements the interfaces inside a_xyzContractInterface
		/// The given types ai_xyzContractInterface are not altered, they are used as the template to build a new type that is returned
		/// </summary>
		/// <param name="a_contractName">the name of the type that will be built, can be anything</param>
		/// <param name="a_baseType">the base type of the returned type - since this can not be altered, the <see cref="a_handleUnknownMessageMethodInBaseType"/> can be given to call in the reimplementation</param>
		/// <param name="a_contractType">all interfaces contained in interfaces/types (and its interfaces) will be implemented to not 'throw new System.ServiceModel.FaultException()')
		/// <param name="a_handleUnknownMessageMethodInBaseType">specify the name of the method inside the <see cref="a_baseType"/> instance that should be called - must have signature '(System.ServiceModel.Channels.Message) void'</param>
		/// <returns>
		/// the cached or newly created type
		/// </returns>
		public static Type GetOrCreateType(string a_contractName, Type a_baseType, Type[] a_contractType, string a_handleUnknownMessageMethodInBaseType = null) {
			// Lookup and insertion are locked, but the type is built outside the lock. Two first
			// calls with the same key may both build a type; only the first is cached, yet each
			// caller gets the type it built.
			string key = GetHashString(a_contractName, a_baseType, a_contractType);
			lock (s_sync) {
				if (s_typeCache.ContainsKey(key))
					return s_typeCache[key];
			}

			MethodInfo handleUnknownMessage = null;
			if (!string.IsNullOrWhiteSpace(a_handleUnknownMessageMethodInBaseType)) {
				// GetMethod returns null for an unknown name and throws for an ambiguous overload.
				// Both leave handleUnknownMessage null, so the catch-all method just throws
				// FaultException.
				try { handleUnknownMessage = a_baseType.GetMethod(a_handleUnknownMessageMethodInBaseType); }
				catch (Exception) { handleUnknownMessage = null; }
			}

			var newType = CreateType(a_contractName, a_baseType, a_contractType, handleUnknownMessage);

			lock (s_sync) {
				if (!s_typeCache.ContainsKey(key))
					s_typeCache.Add(key, newType);
			}
			return newType;
		}

		/// <summary>
		/// Create hash string from name and types - does not create string of given parameters but of the types inside each (form recursive called with same name each parameter)
		/// </summary>
		/// <param name="a_contractName"></param>
		/// <param name="a_baseType"></param>
		/// <param name="a_contractTypes"></param>
		/// <returns></returns>
		private static string GetHashString(string a_contractName, Type a_baseType, IEnumerable<Type> a_contractTypes) {
			StringBuilder sb = new StringBuilder();
			foreach (Type t in a_contractTypes)
				sb.Append(t.FullName);
			// Plain concatenation without separators, and the order of a_contractTypes matters:
			// {IA, IB} and {IB, IA} give two keys and two generated types.
			return string.Format("{0}{1}{2}", a_contractName, a_baseType.FullName, sb);
		}

		/// <summary>
		/// Create assembly which contains a type that inherits a_baseType and implements all contracts.
		/// Methods from a_contractTypes are created which throw a FaultException or forward to a_handleUnknownMessage.
		/// </summary>
		/// <param name="a_nameOfNewType">the name of the type that will be built, can be anything</param>
		/// <param name="a_baseType">the base type of the returned type - since this can not be altered, the <see cref="a_handleUnknownMessage"/> can be given to call in the reimplementation</param>
		/// <param name="a_contractTypes">all interfaces contained in interfaces/types (and its interfaces) will be implemented to not 'throw new System.ServiceModel.FaultException()')
		/// <param name="a_handleUnknownMessage">specifies the method inside the <see cref="a_baseType"/> instance that should be called - must have signature '(System.ServiceModel.Channels.Message) void'</param>
		/// <returns>a type that inherits from a_baseType and implements a_contractTypes</returns>
		private static Type CreateType(string a_nameOfNewType, Type a_baseType, Type[] a_contractTypes, MethodInfo a_handleUnknownMessage) {
			// Every call defines a new run-only dynamic assembly with this fixed name; nothing is
			// saved, and the cache keeps repeated calls from defining more of them.
			string assemblyName = string.Format("{0}{1}", "ConnectionBase", "_DataContract");

			AssemblyName a = new AssemblyName() { Name = assemblyName, Version = new Version("1.0.0.0") };
			AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(a, AssemblyBuilderAccess.Run);

			var moduleBuilder = builder.DefineDynamicModule(assemblyName);

			// Listing the contracts here obliges the builder to supply a method for every member
			// of them and of their base interfaces; otherwise CreateType fails.
			var typeBuilder = moduleBuilder.DefineType(a_nameOfNewType, TypeAttributes.Public, a_baseType, a_contractTypes);
			// Copies attributes such as DataContract from the base type; a failure is ignored and
			// the type is built without them.
			TryCopyCustomAttributesToTypeBuilder(a_baseType, typeBuilder);

			// Distinct keeps a base interface shared by several contracts from getting its methods
			// defined twice.
			foreach (Type t in a_contractTypes.SelectMany(a_type => new[] { a_type }.Concat(a_type.GetInterfaces())).Distinct()) {
				// use the base interfaces to find the method that's not implemented
				CreateMethodsOnType(typeBuilder, t, a_handleUnknownMessage);
			}

			var generatedType = typeBuilder.CreateType();
			return (generatedType);
		}

		/// <summary>
		/// TryCatch of <see cref="CopyCustomAttributesToTypeBuilder"/>
		/// </summary>
		/// <param name="a_fromType"></param>
		/// <param name="a_toTypeBuilder"></param>
		private static void TryCopyCustomAttributesToTypeBuilder(Type a_fromType, TypeBuilder a_toTypeBuilder) {
			try {
				CopyCustomAttributesToTypeBuilder(a_fromType, a_toTypeBuilder);
			}
			catch (Exception) { } // do not shoot for logs
		}

		/// <summary>
		/// Get custom attributes from <see cref="a_fromType"/>
		/// and set them to the <see cref="a_toTypeBuilder"/>
		/// </summary>
		/// <param name="a_fromType"></param>
		/// <param name="a_toTypeBuilder"></param>
		/// <remarks>
		/// Use it to copy a DataContractAttribute
		/// </remarks>
		private static void CopyCustomAttributesToTypeBuilder(Type a_fromType, TypeBuilder a_toTypeBuilder) {
			// Get all custome atributes defined on the base class
			foreach (CustomAttributeData attr in a_fromType.CustomAttributes)
			{
				// Create custom attribute values
				IEnumerable<object> Arguments = from a_arg in attr.ConstructorArguments
										 select a_arg.Value;

				List<PropertyInfo> NamedProperties = new List<PropertyInfo>();
				List<object> NamedPropertyValues = new List<object>();
				List<FieldInfo> NamedFields = new List<FieldInfo>();
				List<object> NamedFieldValues = new List<object>();

				// Get named property values if set
				if (attr.NamedArguments != null) {
					foreach (CustomAttributeNamedArgument namedArgument in attr.NamedArguments) {
						if (namedArgument.MemberInfo is PropertyInfo) {
							NamedProperties.Add(namedArgument.MemberInfo as PropertyInfo);
							NamedPropertyValues.Add(namedArgument.TypedValue.Value);
						} else if (namedArgument.MemberInfo is FieldInfo) {
							NamedFields.Add(namedArgument.MemberInfo as FieldInfo);
							NamedFieldValues.Add(namedArgument.TypedValue.Value);
						}
					}
				}

				// Create attribute
				a_toTypeBuilder.SetCustomAttribute(
						 new CustomAttributeBuilder(attr.Constructor, Arguments.ToArray(),
						 NamedProperties.ToArray(), NamedPropertyValues.ToArray(),
						 NamedFields.ToArray(), NamedFieldValues.ToArray()));
			}
		}
		
		/// <summary>
		/// Go through a_contractType (its inherited interfaces are passed separately by the caller) and create all public methods
		/// using <see cref="GenerateIlForMethod"/>
		/// </summary>
		/// <param name="a_typeBuilder"></param>
		/// <param name="a_contractType"></param>
		/// <param name="a_handleUnknownMessage">optional - specify the method which should handle the ProcessMessage wcf-part instead of the automatically generated method</param>
		private static void CreateMethodsOnType(TypeBuilder a_typeBuilder, Type a_contractType, MethodInfo a_handleUnknownMessage) {
			// methods from inherited interfaces are created by the caller, each interface once

			// create method from the interface itself
			foreach (MethodInfo method in a_contractType.GetMethods()) {
				MethodAttributes methAttr = method.Attributes;
				// Interface methods are abstract. Removing only that flag keeps public, virtual
				// and new-slot, so the method gets a body and implements the interface member by
				// name and signature.
				if (methAttr.HasFlag(MethodAttributes.Abstract))
					methAttr ^= MethodAttributes.Abstract;

				// Create the method builder
				MethodBuilder methodBuilder = a_typeBuilder.DefineMethod(method.Name, methAttr, method.CallingConvention, 
					method.ReturnType, method.GetParameters().Select(a_param => a_param.ParameterType).ToArray()); // returnType and parameters are what we want (based on above)

				var operationContractATtribute = method.GetCustomAttribute<OperationContractAttribute>();
				// Only the WCF catch-all operation (Action and ReplyAction both "*") is forwarded,
				// and only when a handler method was found; all other methods throw.
				if (operationContractATtribute != null && operationContractATtribute.Action == "*" && operationContractATtribute.ReplyAction == "*" && a_handleUnknownMessage != null) {
					// ProcessMessage
					//
					GenerateIlForProcessMessageMethod(methodBuilder.GetILGenerator(), a_handleUnknownMessage);
				} else {
					// Parameter position 0 is the return value, so parameters start at 1. They are
					// named Param1, Param2 and so on; the original names are not kept.
					int counter = 1;
					foreach (var param in method.GetParameters()) {
						methodBuilder.DefineParameter(counter, param.Attributes, string.Format("Param{0}", counter));
						counter++;
					}

					// Create the method calls in MSIL
					// 'raise' exceptions or return primitive types
					//
					GenerateIlForMethod(methodBuilder.GetILGenerator());
				}
			}
		}

		/// <summary>
		/// Replaces body of each called method with a throw new System.ServiceModel.FaultException()
		/// </summary>
		/// <param name="a_iLGenerator"></param>
		private static void GenerateIlForMethod(ILGenerator a_iLGenerator) {
			// The body only throws, so it is valid for any return type and no return value needs
			// to be emitted.
			a_iLGenerator.ThrowException(typeof(FaultException));
		}

		/// <summary>
		/// Warning: may only be called once
		/// </summary>
		/// <param name="a_iLGenerator"></param>
		/// <param name="a_handleUnknownMessage"></param>
		private static void GenerateIlForProcessMessageMethod(ILGenerator a_iLGenerator, MethodInfo a_handleUnknownMessage) {
			a_iLGenerator.Emit(OpCodes.Nop);
			// Passes 'this' and the incoming Message on unchanged; Call binds to the given method
			// directly, without virtual dispatch.
			a_iLGenerator.Emit(OpCodes.Ldarg_0); // load instance parameter ("this")
			a_iLGenerator.Emit(OpCodes.Ldarg_1); // load first parameter 

			a_iLGenerator.Emit(OpCodes.Call, a_handleUnknownMessage);
			a_iLGenerator.Emit(OpCodes.Ret);
		}


	}
}
