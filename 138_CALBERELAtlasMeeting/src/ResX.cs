/*
 * Typed accessors for the Meeting client's localized exception texts, all looked up under the
 * resource identifier that MeetingCltDefines.ResourceInfo also names. Each text comes in two
 * forms. The plain member returns a string from ATResourceServices, and the Obj member builds an
 * ATResourceString from the same identifier, key and arguments instead. Texts with placeholders
 * are methods that take their arguments as objects and pass them in order through an array. Texts
 * without placeholders are properties that call GetString.
 */
namespace CALBEREL.Atlas.Meeting
{
    using System;

    internal sealed class ResX
    {
        /// <summary>
        /// The one argument fills the text's single placeholder; Format receives it as a
        /// one-element array.
        /// </summary>
        public static string Ids_Exception_AddExistingMember(Object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("MeetingCltExport", "ids_Exception_AddExistingMember", new[] { arg0 });
        }

        /// <summary>
        /// Builds an ATResourceString from the same identifier, key and argument as the method
        /// above.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_AddExistingMemberObj(Object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_AddExistingMember", new[] { arg0 });
        }

        public static string Ids_Exception_InvalidMemberUri(Object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("MeetingCltExport", "ids_Exception_InvalidMemberUri", new[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_InvalidMemberUriObj(Object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_InvalidMemberUri", new[] { arg0 });
        }

        /// <summary>
        /// Takes two arguments, passed to Format as a two-element array in the order arg0, arg1.
        /// </summary>
        public static string Ids_Exception_InvalidRole(Object arg0, Object arg1)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("MeetingCltExport", "ids_Exception_InvalidRole", new[] { arg0, arg1 });
        }

        /// <summary>
        /// Same key and arguments as Ids_Exception_InvalidRole, kept as an ATResourceString.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_InvalidRoleObj(Object arg0, Object arg1)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_InvalidRole", new[] { arg0, arg1 });
        }

        /// <summary>
        /// This text has no arguments, so it is a property that calls GetString rather than Format.
        /// </summary>
        public static string Ids_Exception_MeetingCloseFailedWasNotOpen
        {
            get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("MeetingCltExport", "ids_Exception_MeetingCloseFailedWasNotOpen"); }
        }

        /// <summary>
        /// Obj form of the property above, built without arguments.
        /// </summary>
        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_MeetingCloseFailedWasNotOpenObj
        {
            get { return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_MeetingCloseFailedWasNotOpen"); }
        }

        public static string Ids_Exception_MeetingCreationFailed
        {
            get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("MeetingCltExport", "ids_Exception_MeetingCreationFailed"); }
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_MeetingCreationFailedObj
        {
            get { return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_MeetingCreationFailed"); }
        }

        /// <summary>
        /// Each getter runs the lookup again on every access; nothing is cached here.
        /// </summary>
        public static string Ids_Exception_MeetingNotFound
        {
            get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("MeetingCltExport", "ids_Exception_MeetingNotFound"); }
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_MeetingNotFoundObj
        {
            get { return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_MeetingNotFound"); }
        }

        public static string Ids_Exception_MeetingOpenFailedWrongState
        {
            get { return CALBEREL.Atlas.Resource.ATResourceServices.GetString("MeetingCltExport", "ids_Exception_MeetingOpenFailedWrongState"); }
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_MeetingOpenFailedWrongStateObj
        {
            get { return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_MeetingOpenFailedWrongState"); }
        }

        /// <summary>
        /// As with the other one-argument texts, arg0 is the only array element passed to Format.
        /// </summary>
        public static string Ids_Exception_MemberNotFound(Object arg0)
        {
            return CALBEREL.Atlas.Resource.ATResourceServices.Format("MeetingCltExport", "ids_Exception_MemberNotFound", new[] { arg0 });
        }

        public static CALBEREL.Atlas.Resource.ATResourceString Ids_Exception_MemberNotFoundObj(Object arg0)
        {
            return new CALBEREL.Atlas.Resource.ATResourceString("MeetingCltExport", "ids_Exception_MemberNotFound", new[] { arg0 });
        }
    }
}
