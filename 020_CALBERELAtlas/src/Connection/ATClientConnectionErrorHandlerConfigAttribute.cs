using System;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Defines the configuration of error handling.
    /// For more details see 'ATClientConnectionErrorHandlerConfig'.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ATClientConnectionErrorHandlerConfigAttribute : Attribute
    {       
        /// <summary>
        /// Determines whether on errors the connection should be
        /// reset or not.
        /// Default is false.
        /// </summary>
        public bool SuppressConnectionResetOnError { get; set; }
          
        /// <summary>
        /// Constructor
        /// </summary>
        public ATClientConnectionErrorHandlerConfigAttribute()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ATClientConnectionErrorHandlerConfigAttribute(bool a_suppressConnectionResetOnError)
        {
            // Calls without an argument use the parameterless constructor, where the value stays
            // false.
            SuppressConnectionResetOnError = a_suppressConnectionResetOnError;           
        }
    }       
}
