using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace CALBEREL.Atlas.VDir.Contacts.Internal
{
	/// <summary>
	/// These extensions are for internal use only.
	/// </summary>
	public class VDCContactInternalExtension : IExtension<VDCContact>
	{
		/// <summary>
		/// Each entry pairs a field extension with the field name it is limited to; a null name
		/// means the extension goes onto every field. The list stays null until the first extension
		/// is registered.
		/// </summary>
		private List<KeyValuePair<IExtension<VDCField>, string>> m_fieldExtensions;
		/// <summary>
		/// Guards m_fieldExtensions; registration takes the write lock, while adding to or removing
		/// from fields only reads the list.
		/// </summary>
		private readonly ReaderWriterLockSlim m_lock = new ReaderWriterLockSlim();

		public VDCContactInternalExtension()
		{
		}

		/// <summary>
		/// Returns null when the contact has no extensions or none of this type, unless a_throw is
		/// set, in which case both cases raise ApplicationException.
		/// </summary>
		internal static VDCContactInternalExtension Lookup(VDCContact a_this, bool a_throw = false)
		{
			// HasExtensions is checked first so a contact without extensions is not asked for its
			// collection.
			if (!a_this.HasExtensions)
			{
				if (a_throw)
				{
					throw new System.ApplicationException("InternalExtension not initialized");
				}

				return null;
			}

			VDCContactInternalExtension retVal = a_this.Extensions.Find<VDCContactInternalExtension>();

			if ((retVal == null) && a_throw)
			{
				throw new System.ApplicationException("InternalExtension not initialized");
			}

			return retVal;
		}

		/// <summary>
		/// Registering the same extension again for the same field name moves it to the end of the
		/// list rather than adding a duplicate pair.
		/// </summary>
		public void AddFieldExtension(IExtension<VDCField> a_extension, string a_fieldName = null)
		{
			m_lock.EnterWriteLock();

			try
			{
				if (m_fieldExtensions == null)
				{
					m_fieldExtensions = new List<KeyValuePair<IExtension<VDCField>, string>>();
				}

				// KeyValuePair is a struct, so a miss yields a default pair whose Key is null;
				// that null Key is the not-found signal below.
				var existing = m_fieldExtensions.FirstOrDefault(x => ((x.Key == a_extension) && string.Equals(x.Value, a_fieldName)));

				if (existing.Key != null)
				{
					m_fieldExtensions.Remove(existing);
				}
				
				m_fieldExtensions.Add(new KeyValuePair<IExtension<VDCField>, string>(a_extension, a_fieldName));
			}
			finally
			{
				m_lock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Adds all managed field extensions to the VDCField objects within contact a_contact if they do not have it already.
		/// a_fields is an optional list of fieldsnames that is used to limit the number.
		/// </summary>
		/// <param name="a_contact"></param>
		internal void AddFieldExtensions(VDCContact a_contact, List<string> a_fields = null)
		{
			m_lock.EnterReadLock();

			try
			{
				if (m_fieldExtensions == null)
				{
					return;
				}

				// With a_fields only the named fields are extended; otherwise every field in Data
				// is.
				IEnumerable<VDCField> dataToExtend;

				if (a_fields != null)
				{
					dataToExtend = a_contact.GetData(a_fields, false);
				}
				else
				{
					dataToExtend = a_contact.Data;
				}

				foreach (var field in dataToExtend)
				{
					// Null-valued entries apply to all fields, named entries only to the field
					// with that name.
					foreach (var fExtension in m_fieldExtensions.Where(x => x.Value == null || x.Value == field.Name))
					{
						// The Contains check keeps an extension from being attached twice when
						// this runs repeatedly for the same contact.
						if (!field.Extensions.Contains(fExtension.Key))
						{
							((SynchronizedCollection<IExtension<VDCField>>)field.Extensions).Insert(0, fExtension.Key);
						}
					}
				}
			}
			finally
			{
				m_lock.ExitReadLock();
			}
		}

		/// <summary>
		/// Removes all managed field extensions from VDCField objects within contact a_contact
		/// because we should no longer modify them.
		/// </summary>
		/// <param name="a_contact"></param>
		private void RemoveFieldExtensions(VDCContact a_contact)
		{
			m_lock.EnterReadLock();

			try
			{
				if (m_fieldExtensions == null)
				{
					return;
				}

				foreach (var field in a_contact.Data)
				{
					// Fields without extensions are skipped, so their extension collections are
					// not touched.
					if (field.HasExtensions)
					{
						foreach (var fExtension in m_fieldExtensions)
						{
							// Only extensions registered here are removed; other extensions on the
							// field stay.
							field.Extensions.Remove(fExtension.Key);
						}
					}
				}
			}
			finally
			{
				m_lock.ExitReadLock();
			}
		}

		/// <summary>
		/// Attaching this extension to a contact immediately extends all of its current fields.
		/// </summary>
		public void Attach(VDCContact owner)
		{
			AddFieldExtensions(owner);
		}

		/// <summary>
		/// Detaching strips the managed field extensions so the fields are no longer modified
		/// through them.
		/// </summary>
		public void Detach(VDCContact owner)
		{
			RemoveFieldExtensions(owner);
		}
	}
}
