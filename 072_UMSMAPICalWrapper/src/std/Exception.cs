using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace std
{
    /// <summary>
    /// Type representing pointers to exception objects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        /// <summary>
        /// The struct is sized 16 bytes to match the native layout; this field alone does not fill
        /// it.
        /// </summary>
        long data;

        /// <summary>
        /// Release an instance of the exception_ptr class
        /// </summary>
        public unsafe static void Destroy(exception_ptr* @__that) //Destructor
        {
            // Native release of the pointed-to object; calling it twice on the same instance would
            // release it twice.
            CppCliModule.__ExceptionPtrDestroy((void*)@__that);
        }
    }
}

namespace b
{
    /// <summary>
    /// The base exception type for all the exceptions thrown within the CLR module. 
    /// An object of this type is generally thrown when an unmanaged exception bubble up to the managed level
    /// in a managed assembly that is compiled with /CLR.
    /// </summary>   
    [Serializable]
    internal class Exception : System.Exception
    {
        /// <summary>
        /// This constructor is required by the framework for object serialization to be supported.
        /// </summary>
        /// <param name="info">The serialization object that contains all the data the exception was serialized with.</param>
        /// <param name="context">The contextual information on the source or destination of the exception.</param>
        protected Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructs an exception object with a message and a nested exceptionr
        /// </summary>
        /// <param name="message">The message to put in the exception. This message is displayed to the user as well.</param>
        /// <param name="innerException">The nested exception to this exception which is the cause of this exception.</param>
        public Exception(String message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructs an exception object with a message.
        /// </summary>
        /// <param name="message">The message to put in the exception. This message is displayed to the user as well.</param>
        public Exception(String message)
            : base(message)
        {
        }
    }

    /// <summary>This exception class represents errors that occur during the loading of a managed 
    /// C++ assembly module.
    /// </summary>
    [Serializable]
    internal class ModuleLoadException : System.Exception 
    {
        /// <summary>The message to display about a nested exception.</summary>   
        public const String Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
            
        /// <summary>
        /// This constructor is required by the framework for object serialization to be supported.
        /// </summary>
        /// <param name="info">The serialization object that contains all the data the exception was serialized with.</param>
        /// <param name="context">The contextual information on the source or destination of the exception.</param>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructs an exception object with a message and a nested exceptionr
        /// </summary>
        /// <param name="message">The message to put in the exception. This message is displayed to the user as well.</param>
        /// <param name="innerException">The nested exception to this exception which is the cause of this exception.</param>
        public ModuleLoadException(String message, System.Exception innerException)
            : base(message, innerException)
        {
        }

         /// <summary>
        /// Constructs an exception object with a message.
        /// </summary>
        /// <param name="message">The message to put in the exception. This message is displayed to the user as well.</param>
        public ModuleLoadException(String message)
            : base(message)
        {
        }
    }

    /// <summary>Represents a C++ module loading exception that carries a nested exception
    /// which occurred after the primary exception.</summary>
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException 
    {
        /// <summary>
        /// Slots: {0} type, {1} message, {2} primary exception, {3} nested exception.
        /// </summary>
        private const String formatString = "\n"
            + "{0}: {1}\n"
            + "--- Start of primary exception ---\n"
            + "{2}\n"
            + "--- End of primary exception ---\n\n"
            + "--- Start of nested exception ---\n"
            + "{3}\n"
            + "--- End of nested exception ---\n";

         /// <summary>
        /// This constructor is required by the framework for object serialization to be supported.
        /// </summary>
        /// <param name="info">The serialization object that contains all the data the exception was serialized with.</param>
        /// <param name="context">The contextual information on the source or destination of the exception.</param>
        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            System.Type t = typeof(System.Exception);
            String nestedName = "NestedException";
            // Reads the value stored under the same name that GetObjectData writes; the two names
            // must stay identical or deserialization fails.
            NestedException =
                    (System.Exception)info.GetValue( nestedName, t);
            // Keeps this object reachable until the nested value is stored.
            System.GC.KeepAlive(this);
        }
         /// <summary>
        /// Constructs an exception object with a message and a nested exceptionr
        /// </summary>
        /// <param name="message">The message to put in the exception. This message is displayed to the user as well.</param>
        /// <param name="innerException">The primary exception which is the cause of this exception.</param>
        /// <param name="nestedException">The exception that occurred after the primary exception.</param>
        public ModuleLoadExceptionHandlerException(String message, System.Exception innerException, System.Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// Gets the nested exception contained in this ModuleLoadException.
        /// </summary>
        public System.Exception NestedException { get; set; } 
        
        /// <summary>Returns a string that represents the current LoadException.</summary>
        /// <returns>A string representation of the current LoadException.</returns>
        public override String ToString()
        {
            // A missing inner or nested exception renders as an empty section rather than failing.
            String expP = InnerException != null ? InnerException.ToString() : String.Empty;
            String expN = NestedException != null ? NestedException.ToString() : String.Empty;

            Object[] args = new Object[4];
            args[0] = GetType();
            args[1] = Message != null ? Message : String.Empty;
            args[2] = expP != null ? expP : String.Empty;
            args[3] = expN != null ? expN : String.Empty;

            String expA = String.Format(formatString, args);
            // Keeps the object alive until formatting has read all its members.
            System.GC.KeepAlive(this);
            
            return expA;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            base.GetObjectData(info, context);

            System.Type t = typeof(System.Exception);
            String fieldName = "NestedException";
            System.Exception fieldValue = this.NestedException;
            // Stored with the declared type Exception so the deserializing constructor can read it
            // back with the same type.
            info.AddValue( fieldName, fieldValue, t);
            System.GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// An object derived from stack that registers atexit shutdown handlers for C++ Global Initializers.
    /// </summary>
    /// <remarks>
    /// The object is a stack where the last atexit function to be registered is the first closed.
    /// This gives correct semantics for LIFO finalization order of module instances where the last
    /// module initializer that is run, should be the first module finalizer that is called.
    /// </remarks>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>This lock protects the ModuleUninitializer singleton.
        /// </summary>
        static Object _lock = new Object();
        
        /// <summary>
        /// Created at type load, so the unload and exit handlers are registered exactly once per
        /// domain.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// Registers this module for atexit callbacks for the domain and process.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool tookLock = false;
            // Prepares the finally ahead of time so the lock release can run even under
            // out-of-memory or thread abort.
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                // tookLock becomes true only if the lock was actually taken, so the finally never
                // releases a lock it does not hold.
                Monitor.Enter (_lock, ref tookLock);
                // Prepares the handler now so running it at shutdown needs no further compilation.
                RuntimeHelpers.PrepareDelegate (handler);
                // Stack order makes the last registered handler run first at shutdown.
                Push( handler );
                return;
            } finally {
                if ( tookLock ) Monitor.Exit (_lock);
            }
        }


        /// <summary>
        /// Security-critical static constructor that establish handlers for atexit shutdown.
        /// </summary>
        [SecurityCritical] static ModuleUninitializer() {

        }

        /// <summary>
        /// Private constructor that creates the singleton instance.
        /// </summary>
        [SecuritySafeCritical]
        ModuleUninitializer()
        {
            //Register SingletonDomainUnload on both the ProcessExit and DomainUnload event for the domain

            EventHandler domainUnload = new EventHandler( SingletonDomainUnload );
             
            // The same handler goes on both events, so it may run twice when a domain unloads
            // during process exit.
            AppDomain.CurrentDomain.DomainUnload += domainUnload;
            AppDomain.CurrentDomain.ProcessExit += domainUnload;
        }
        /// <summary>
        /// This function is the event handler is called when an app domain / or the process
        /// unloads to call the termination handlers that must be called at that time.
        /// </summary>
        [PrePrepareMethod] [SecurityCritical]
        private void SingletonDomainUnload( Object source, EventArgs arguments) 
        {
            bool tookLock = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter (_lock, ref tookLock);
                // Stack enumeration yields newest entries first, giving last-in, first-out
                // shutdown.
                IEnumerator e = GetEnumerator();
                try {
                    // An exception from one handler ends the loop, so later handlers do not run.
                    while ( e.MoveNext())
                    {
                        ( (EventHandler)e.Current ).Invoke( source, arguments );
                    }
                } finally {
                    // Disposes the enumerator only if it supports IDisposable.
                    System.IDisposable disposable_ie = e as System.IDisposable;
                    if (disposable_ie != null) disposable_ie.Dispose();
                }
                return;
            } finally {
                if ( tookLock ) Monitor.Exit (_lock);
            }
        }
    }
    
    /// <summary>An exception class for OpenMP use with multiple application domains.</summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        /// <summary>
        /// This constructor is required by the framework for object serialization to be supported.
        /// </summary>
        /// <param name="info">The serialization object that contains all the data the exception was serialized with.</param>
        /// <param name="context">The contextual information on the source or destination of the exception.</param>
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructs the OpenMPWithMultipleAppdomainsException.
        /// </summary>
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
}
