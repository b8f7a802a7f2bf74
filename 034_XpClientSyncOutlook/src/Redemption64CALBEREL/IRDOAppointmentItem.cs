/*
 * Describes a COM appointment object to .NET so its data can be read and changed through interop.
 * The interface extends IRDOMail with appointment data: subject, categories, sender, attendees,
 * organizer, timing in UTC and per time zone, busy and response state, location and recurrence.
 * Every member carries a dispatch id. Strings, dates, flags and nested COM objects are converted
 * at the boundary by the marshalling attributes, not by code here. Nothing here creates an
 * instance; callers get one from another COM object and cast it.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Redemption64CALBEREL
{
    /// <summary>
    /// DispId 0 is the COM default value member, which matches the DefaultMember on Subject.
    /// ComImport binds the interface to the COM type with this Guid. TypeIdentifier lets other
    /// declarations with the same Guid count as the same type, so the Guid must not change.
    /// </summary>
    [DefaultMember("Subject")]
    [Guid("4959BA11-F9D0-4E57-AA7E-125636EEE44A")]
    [ComImport]
    [TypeIdentifier]
    public interface IRDOAppointmentItem : IRDOMail
    {
        /// <summary>
        /// Read-only: the id comes back as a BSTR and becomes a .NET string, and there is no setter
        /// to change it through this interface.
        /// </summary>
        [DispId(201)]
        string EntryID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(201)]
            get;
        }

        /// <summary>
        /// The getter and setter share DispId 0. The setter passes the new text in as a BSTR.
        /// </summary>
        [DispId(0)]
        string Subject
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(13)]
        string Categories
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(13)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// COM dates cross as DATE values and become DateTime. This one has only a getter.
        /// </summary>
        [DispId(29)]
        DateTime LastModificationTime
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(29)]
            get;
        }




        [DispId(50)]
        string SenderEmailAddress
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(50)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(50)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Exposed as a plain int, not an enum, so callers must pass the raw numeric value the COM
        /// side expects.
        /// </summary>
        [DispId(54)]
        int Sensitivity
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(54)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(54)]
            [param: In]
            set;
        }

        /// <summary>
        /// Sender and SentOnBehalfOf cross as COM interface pointers. The result is a wrapper
        /// around the live COM address entry.
        /// </summary>
        [DispId(79)]
        RDOAddressEntry Sender
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(79)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(79)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(80)]
        RDOAddressEntry SentOnBehalfOf
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(80)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(80)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }




        /// <summary>
        /// A bool in a COM interface marshals as VARIANT_BOOL by default, which is why no MarshalAs
        /// is given.
        /// </summary>
        [DispId(1610874880)]
        bool AllDayEvent
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874880)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874880)]
            [param: In]
            set;
        }

        /// <summary>
        /// The enum crosses the boundary as its underlying integer.
        /// </summary>
        [DispId(1610874882)]
        rdoBusyStatus BusyStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874882)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874882)]
            [param: In]
            set;
        }

        [DispId(1610874888)]
        int Duration
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874888)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874888)]
            [param: In]
            set;
        }

        /// <summary>
        /// The end is paired with EndTimeZone and EndUTC below, and the start side has the same
        /// three members.
        /// </summary>
        [DispId(1610874892)]
        DateTime EndInEndTimeZone
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874892)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874892)]
            [param: In]
            set;
        }

        [DispId(1610874894)]
        RDOTimeZone EndTimeZone
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1610874894)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874894)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(1610874895)]
        DateTime EndUTC
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874895)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874895)]
            [param: In]
            set;
        }

        /// <summary>
        /// Read-only, like Organizer and ResponseStatus, which also have getters only.
        /// </summary>
        [DispId(1610874903)]
        bool IsRecurring
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874903)]
            get;
        }

        /// <summary>
        /// Attendee lists are single BSTR strings, not collections, so any splitting is left to the
        /// caller.
        /// </summary>
        [DispId(1610874922)]
        string OptionalAttendees
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1610874922)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874922)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1610874925)]
        string Organizer
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1610874925)]
            get;
        }

        [DispId(1610874939)]
        string RequiredAttendees
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1610874939)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874939)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(1610874945)]
        rdoResponseStatus ResponseStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874945)]
            get;
        }

        [DispId(1610874948)]
        DateTime StartInStartTimeZone
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874948)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874948)]
            [param: In]
            set;
        }

        [DispId(1610874950)]
        RDOTimeZone StartTimeZone
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1610874950)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874950)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(1610874952)]
        DateTime StartUTC
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874952)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874952)]
            [param: In]
            set;
        }

        /// <summary>
        /// This is the only method here; its result is marshalled as a COM interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1610874955)]
        RDORecurrencePattern GetRecurrencePattern();

        /// <summary>
        /// For a ComImport interface, member order sets the slot order, so members must not be
        /// reordered, even this one declared after the method.
        /// </summary>
        [DispId(1610874953)]
        string Location
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1610874953)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610874953)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
