using CALBEREL.XpSyncNotesDotNet;
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet.CalendarListing
{
    /// <summary>
    /// Extension helpers on automation objects that never throw: every failure ends as null, zero
    /// or no effect, so callers need no try blocks of their own.
    /// </summary>
    public static class NotesFunctionExtensions
    {
        /// <summary>
        /// Liest Property aus einem Notes-Objekt über Reflection aus.
        /// Name der Funktion an die Funktionalität von CreateCategory angelehnt.
        /// </summary>
        /// <param name="notesObject"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public static object InvokePropertyGet(this object notesObject, string memberName)
        {
            // A null object or an empty member name gives null without calling InvokeMember, so
            // null also means "not read".
            if (notesObject == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(memberName))
            {
                return null;
            }
            try
            {
                // Late binding by name: the call is resolved at run time, and a missing member or
                // a failure inside the getter lands in the catch.
                return notesObject
                    .GetType()
                    .InvokeMember(memberName, System.Reflection.BindingFlags.GetProperty, null, notesObject, null);
            }
            catch
            {
                //Bei Fehler Null zurückgeben lassen
            }
            // Reached only after an exception, so a failed read and a property whose value is null
            // look the same to the caller.
            return null;
        }

        /// <summary>
        /// Setzt Property an einem Notes-Objekt über Reflection.
        /// Name der Funktion an die Funktionalität von CreateCategory angelehnt.
        /// </summary>
        /// <param name="notesObject"></param>
        /// <param name="memberName"></param>
        /// <returns></returns>
        public static void InvokePropertySet(this object notesObject, string memberName, object[] objArgs)
        {
            if (notesObject == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(memberName))
            {
                return;
            }
            try
            {
                // Without the catch, a property that is missing, read-only or given wrong
                // arguments would throw here; now nothing is set and nothing is reported.
                notesObject
                    .GetType()
                    .InvokeMember(memberName, System.Reflection.BindingFlags.SetProperty, null, notesObject, objArgs);
            }
            catch
            {
                //Bei Fehler gibt es nichts weiter zu tun
            }
            return;
        }

        /// <summary>
        /// Löst das übergebene Notes-Objekt auf, falls einer übergeben wird. 
        /// </summary>
        public static void ReleaseComObjectSafe(this object a_comObj)
        {
            if (a_comObj == null)
            {
                return;
            }
            try
            {
                // ReleaseComObject throws for objects that are not runtime callable wrappers, so
                // plain .NET objects are skipped here.
                if (!System.Runtime.InteropServices.Marshal.IsComObject(a_comObj))
                {
                    return;
                }
                // Decrements the wrapper's reference count once; the caller must not use this
                // object afterwards, even if other references to it still exist.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(a_comObj);
            }
            catch (Exception ex)
            {
                //Alles i.O. - tritt z.B. das Problem auf, dass das Objekt nicht released werden konnte.
                //Muss nicht nachbearbeitet werden, RELEASE ist die Aufgabe, daher das Notes-Objekt
                //einfach NICHT mehr referenzieren.
            }
        }
        /// <summary>
        /// Alias für <see cref="ReleaseComObjectSafe"/>.
        /// </summary>
        public static void ReleaseSafe(this object a_comObj) => a_comObj.ReleaseComObjectSafe();

        /// <summary>
        /// Gibt die Anzahl der enthaltenen Termine zurück (weitere 
        /// Operationen auf diesem Element werden dadurch nicht blockiert)
        /// </summary>
        /// <param name="appointments"></param>
        /// <returns></returns>
        public static int GetCount(this CNotesAppointments appointments)
        {
            if (appointments == null)
            {
                return 0;
            }
            // A missing list counts as zero, the same as a null container.
            if (appointments.Appointments != null)
            {
                return appointments.Appointments.Count;
            }
            return 0;
        }

        /// <summary>
        /// Kapselt den Aufruf der CloseNotes Methode und fängt eventuell auftretende 
        /// Fehler ab.
        /// </summary>
        /// <param name="catSync"></param>
        internal static void CloseSafe(this ModMasterCategories catSync)
        {
            if (catSync == null)
            {
                return;
            }
            try
            {
                // Any exception from CloseNotes is dropped, so this is fit for cleanup paths where
                // a second error must not hide the first.
                catSync.CloseNotes();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
