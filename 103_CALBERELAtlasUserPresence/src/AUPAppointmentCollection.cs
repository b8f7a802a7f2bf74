using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Strongly typed collection of AppointmentCollection elements.
    /// </summary>
    [Serializable]
    [CollectionDataContract]
    public class AUPAppointmentCollection : CollectionBase, ICloneable, IExtensibleDataObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AUPAppointmentCollection()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_other">The other collection.</param>
        /// <param name="a_clone">The clone flag.</param>
        public AUPAppointmentCollection(ICollection a_other, bool a_clone)
            : base()
        {
            // Items that are not AUPAppointment are skipped. Add still rejects duplicate guids, so
            // a source that contains a guid twice throws ArgumentException.
            IEnumerator enumerator = a_other.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AUPAppointment item = enumerator.Current as AUPAppointment;

                if (item != null)
                {
                    if (a_clone)
                    {
                        Add(item.Clone());
                    }
                    else
                    {
                        Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets an item per index.
        /// </summary>
        public AUPAppointment this[int a_index]
        {
            get { return List[a_index] as AUPAppointment; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // Setting by index skips the duplicate-guid check that Add performs, so this path
                // can store two appointments with the same guid.
                List[a_index] = value;
            }
        }

        /// <summary>
        /// Gets an item per guid.
        /// </summary>
        public AUPAppointment this[ATGuid a_guid]
        {
            get
            {
                // A linear scan that returns the first appointment with the given guid, or null if
                // there is none.
                for (int i = 0; i < List.Count; i++)
                {
                    AUPAppointment result = List[i] as AUPAppointment;

                    if (result != null && result.AppointmentGuid == a_guid)
                    {
                        return result;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the item count.
        /// </summary>
        public new int Count
        {
            get { return List.Count; }
        }

        /// <summary>
        /// Adds one item.
        /// </summary>
        public int Add(AUPAppointment value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // Uniqueness is checked by guid, not by reference, so an appointment and its clone
            // cannot both be added. The scan is linear, so adding n items costs O(n²).
            for (int i = 0; i < List.Count; i++)
            {
                AUPAppointment item = List[i] as AUPAppointment;

                if (item != null && item.AppointmentGuid == value.AppointmentGuid)
                {
                    throw new ArgumentException(ResX.Ids_ObjectGuidIsNotUnique(value.AppointmentGuid), "value");
                }
            }

            return List.Add(value);
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public new void Clear()
        {
            List.Clear();
        }

        /// <summary>
        /// Gets the index of an item.
        /// </summary>
        public int IndexOf(AUPAppointment value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts an item.
        /// </summary>
        public void Insert(int index, AUPAppointment value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // Insert also skips the duplicate-guid check that Add performs.
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes an item.
        /// </summary>
        public void Remove(AUPAppointment value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Checks if an item is contained.
        /// </summary>
        public bool Contains(AUPAppointment value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Returns the synchronisation object.
        /// </summary>
        public object SyncRoot
        {
            get { return InnerList.SyncRoot; }
        }

        /// <summary>
        /// OnValidate.
        /// </summary>
        protected override void OnValidate(object value)
        {
            // This check runs for every List change made through CollectionBase, including calls
            // made through the non-generic IList interface.
            if (!(value is AUPAppointment))
            {
                throw new ArgumentException(ResX.Ids_ValueTypeIsNotValid("AUPAppointment"), "value");
            }
        }

        /// <summary>
        /// Clones the collection.
        /// </summary>
        public AUPAppointmentCollection Clone()
        {
            AUPAppointmentCollection clone = new AUPAppointmentCollection();

            // A non-cloneable element would make this cast fail, but OnValidate lets only
            // appointments in. Adding through List bypasses the guid check, which is fine because
            // the source is already unique.
            foreach (ICloneable item in this)
            {
                clone.List.Add(item.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Cloneible interface.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// <see cref="IExtensibleDataObject.ExtensionData" />
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
