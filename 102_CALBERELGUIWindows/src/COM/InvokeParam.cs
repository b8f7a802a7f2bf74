/*
 * Describes a list of late-bound member calls and runs them against one COM object. InvokeParams
 * collects InvokeParam entries, each holding a member name, optional arguments and binding flags.
 * The Invoke extension checks its inputs, then calls each entry in list order through
 * Type.InvokeMember on that same object. It returns the last call's result and can gather every
 * COM object those calls returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace CALBEREL.GUI.Windows.COM
{
    public class InvokeParam
    {
        /// <summary>
        /// The default flags reach instance members of any visibility and call them as methods;
        /// Args stays null, so the call passes no arguments.
        /// </summary>
        private InvokeParam()
        {
            Args = null;
            Name = null;
            BindingFlags = BindingFlags.Instance |
                           BindingFlags.Public   |
                           BindingFlags.NonPublic|
                           BindingFlags.InvokeMethod;
        }

        public InvokeParam(string name) : this()
        {
            Name = name;
        }

        public InvokeParam(string name, object[] args) : this(name)
        {
            Args = args;
        }

        /// <summary>
        /// Replaces the default InvokeMethod with the caller's flags but keeps Instance, Public and
        /// NonPublic; for example, passing GetProperty yields
        /// Instance|Public|NonPublic|GetProperty.
        /// </summary>
        public InvokeParam(string name, BindingFlags bindingFlags) : this(name)
        {
            BindingFlags &= ~BindingFlags.InvokeMethod;
            BindingFlags |= bindingFlags;
        }

        public InvokeParam(string name, object[] args, BindingFlags bindingFlags) : this(name, args)
        {
            BindingFlags &= ~BindingFlags.InvokeMethod;
            BindingFlags |= bindingFlags;
        }

        public object[]    Args { get; private set; }
        public BindingFlags BindingFlags { get; private set; }
        public string       Name { get; private set; }
    }


    public class InvokeParams : IEnumerable<InvokeParam>
    {
        private readonly List<InvokeParam> invokeParams;

        public InvokeParams()
        {
            this.invokeParams = new List<InvokeParam>();
        }

        public void Add(string name)
        {
            this.invokeParams.Add(new InvokeParam(name));
        }

        /// <summary>
        /// Because of params, Add("Open", path, true) stores {path, true}; a call with only a name
        /// binds to the single-argument overload instead.
        /// </summary>
        public void Add(string name, params object[] args)
        {
            this.invokeParams.Add(new InvokeParam(name, args));
        }

        public void Add(string name, BindingFlags bindingFlags)
        {
            this.invokeParams.Add(new InvokeParam(name, bindingFlags));
        }

        public void Add(string name, object[] args, BindingFlags bindingFlags)
        {
            this.invokeParams.Add(new InvokeParam(name, args, bindingFlags));
        }

        public IEnumerator<InvokeParam> GetEnumerator()
        {
            return this.invokeParams.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class COMObjectExtensions
    {
        internal static object Invoke( this object comObject, InvokeParams invokeParams, List<object> comObjects = null)
        {
            if (comObject == null)
            {
                throw new ArgumentNullException("comObject");
            }
            if (!comObject.GetType().IsCOMObject)
            {
                throw new ArgumentException("You have to pass a COM object.", "comObject");
            }
            if (invokeParams == null)
            {
                throw new ArgumentNullException("invokeParams");
            }

            // Stays null when the list is empty, so an empty list returns null.
            object result = null;
            foreach (InvokeParam invokeParam in invokeParams)
            {
                // Every entry targets the original comObject, not the previous result.
                result = comObject.GetType().InvokeMember(invokeParam.Name, invokeParam.BindingFlags, null, comObject, invokeParam.Args);
                // Only non-null results that are themselves COM objects are recorded, in call
                // order.
                if( (comObjects != null) && (result != null) && result.GetType().IsCOMObject)
                {
                    comObjects.Add(result);
                }
            }
            return result;
        }
    }
}
