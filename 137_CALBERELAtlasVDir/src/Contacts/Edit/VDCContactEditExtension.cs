using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts.Internal;

namespace CALBEREL.Atlas.VDir.Contacts.Edit
{
	/// <summary>
	/// Edit support of the contacts of a set: one instance is added to every contact of the set.
	/// It keeps per contact whether an edit is pending, the names of the changed fields and, if
	/// wanted, the field values at BeginEdit for CancelEdit. Saving and deleting go to the IVDCEdit
	/// of the source the contact's adapter belongs to.
	/// </summary>
	public class VDCContactEditExtension : IExtension<VDCContact>
	{
		private sealed class EditState
		{
			public bool Pending;
			public List<VDCField> Undo;
			public readonly HashSet<string> Changed = new HashSet<string>();
		}

		private readonly IVDCContactEditServices m_services;
		private readonly IATLog m_log;
		private readonly ConditionalWeakTable<VDCContact, EditState> m_states = new ConditionalWeakTable<VDCContact, EditState>();

		public VDCContactEditExtension(IVDCContactEditServices a_services, IATLog a_log = null)
		{
			m_services = a_services;
			m_log = ATLogVerifier.Verify(a_log);
		}

		/// <summary>
		/// The given extension if the contact holds it, else the contact's first edit extension.
		/// Null if there is none, unless a_throw is set.
		/// </summary>
		public static VDCContactEditExtension Lookup(VDCContact a_contact, VDCContactEditExtension a_extension = null, bool a_throw = false)
		{
			VDCContactEditExtension ext = null;
			if (a_contact != null && a_contact.HasExtensions)
			{
				ext = a_extension != null
					? a_contact.Extensions.OfType<VDCContactEditExtension>().FirstOrDefault(x => ReferenceEquals(x, a_extension))
					: a_contact.Extensions.Find<VDCContactEditExtension>();
			}

			if (ext == null && a_throw)
			{
				throw new ApplicationException("VDCContactEditExtension not initialized");
			}

			return ext;
		}

		public void Attach(VDCContact owner)
		{
		}

		public void Detach(VDCContact owner)
		{
			m_states.Remove(owner);
		}

		private EditState GetState(VDCContact a_contact)
		{
			return m_states.GetValue(a_contact, c => new EditState());
		}

		private async Task<IVDCEdit> GetEditAsync(IVDCAdapter a_adapter)
		{
			if (m_services == null)
				return null;
			return await m_services.GetEditAsync(a_adapter).ContinueWithThreadPool(false);
		}

		public VDCEditCaps GetEditCapabilities(VDCContact a_contact)
		{
			try
			{
				var edit = Task.Run(() => GetEditAsync(a_contact.AdapterRef)).Result;
				return edit?.GetEditCapabilities(a_contact) ?? VDCEditCaps.Empty;
			}
			catch (Exception ex)
			{
				m_log.ERROR(ex);
				return VDCEditCaps.Empty;
			}
		}

		/// <summary>
		/// A contact without an edit (new contact) must allow adding, any other one updating.
		/// </summary>
		public bool CanEdit(VDCContact a_contact, string a_fieldOrPropertyName = null)
		{
			var caps = GetEditCapabilities(a_contact);
			return (caps & (VDCEditCaps.Add | VDCEditCaps.Update)) != VDCEditCaps.Empty;
		}

		public bool IsEditPending(VDCContact a_contact)
		{
			return m_states.TryGetValue(a_contact, out var state) && state.Pending;
		}

		public VDCContact BeginEdit(VDCContact a_contact, bool a_enableUndo)
		{
			var state = GetState(a_contact);
			lock (state)
			{
				if (!state.Pending)
				{
					state.Pending = true;
					state.Changed.Clear();
					state.Undo = a_enableUndo ? a_contact.Data.Select(f => f.Clone()).ToList() : null;
				}
			}

			UpdateFieldExtensions(a_contact);
			return a_contact;
		}

		/// <summary>
		/// Restores the values of BeginEdit (if undo was enabled) and ends the edit.
		/// </summary>
		public VDCContact CancelEdit(VDCContact a_contact)
		{
			if (!m_states.TryGetValue(a_contact, out var state))
				return a_contact;

			List<VDCField> undo;
			List<string> changed;
			lock (state)
			{
				undo = state.Undo;
				changed = state.Changed.ToList();
				state.Pending = false;
				state.Undo = null;
				state.Changed.Clear();
			}

			if (undo != null)
			{
				var data = changed.ToDictionary(x => x, x => (object)null);
				undo.Where(f => data.ContainsKey(f.Name)).ForEach(f => data[f.Name] = f);
				a_contact.AssignData(data);
			}

			return a_contact;
		}

		public void AssignData(VDCContact a_contact, string a_name, object a_value)
		{
			AssignData(a_contact, new Dictionary<string, object> { { a_name, a_value } });
		}

		/// <summary>
		/// Changes fields of the contact; an edit is begun (with undo) if none is pending.
		/// </summary>
		public void AssignData(VDCContact a_contact, IReadOnlyDictionary<string, object> a_data)
		{
			if (!IsEditPending(a_contact))
				BeginEdit(a_contact, true);

			var state = GetState(a_contact);
			lock (state)
			{
				foreach (var name in a_data.Keys)
					state.Changed.Add(VDCContact.ToField(name)?.Name ?? name);
			}

			a_contact.AssignData(a_data, true, true);
			UpdateFieldExtensions(a_contact);
		}

		/// <summary>
		/// Gives each field of the contact the edit extension, so the field can be written.
		/// </summary>
		public void UpdateFieldExtensions(VDCContact a_contact)
		{
			foreach (var field in a_contact.Data)
			{
				if (VDCFieldEditExtension.Lookup(field, false) == null)
					field.Extensions.Add(new VDCFieldEditExtension(a_contact, this));
			}
		}

		/// <summary>
		/// Sends the changed fields (all when nothing is known) to the source of the adapter and
		/// ends the edit. A contact the source gives back replaces the edited one in the set.
		/// </summary>
		public async Task<VDCContact> SaveAsync(VDCContact a_contact, IVDCAdapter a_adapter, Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo)
		{
			var adapter = a_adapter ?? a_contact.AdapterRef;
			var edit = await GetEditAsync(adapter).ContinueWithThreadPool(false);
			if (edit == null)
				throw new ApplicationException($"No edit for adapter {adapter.Name}");

			var state = GetState(a_contact);
			List<string> filter;
			VDCContact original = null;
			lock (state)
			{
				filter = state.Changed.Count > 0 ? state.Changed.ToList() : null;
				if (state.Undo != null)
					original = new VDCContact(a_contact.AdapterRef, state.Undo);
			}

			var saved = await edit.AddOrUpdateAsync(a_contact, original, filter, a_providerInfo).ContinueWithThreadPool(false);

			lock (state)
			{
				state.Pending = false;
				state.Undo = null;
				state.Changed.Clear();
			}

			if (saved != null && !ReferenceEquals(saved, a_contact))
			{
				m_services?.Merge(a_contact, saved);
				return saved;
			}

			return a_contact;
		}

		public async Task DeleteAsync(VDCContact a_contact)
		{
			var edit = await GetEditAsync(a_contact.AdapterRef).ContinueWithThreadPool(false);
			if (edit == null)
				throw new ApplicationException($"No edit for adapter {a_contact.AdapterRef.Name}");

			await edit.DeleteAsync(a_contact).ContinueWithThreadPool(false);
			m_states.Remove(a_contact);
			m_services?.Delete(a_contact);
		}
	}

	/// <summary>
	/// Edit support of a single field: writing the field goes through its contact's edit extension.
	/// </summary>
	public class VDCFieldEditExtension : IExtension<VDCField>
	{
		private readonly WeakReference m_contact;
		private readonly VDCContactEditExtension m_edit;

		public VDCFieldEditExtension(VDCContact a_contact, VDCContactEditExtension a_edit)
		{
			m_contact = new WeakReference(a_contact);
			m_edit = a_edit;
		}

		public static VDCFieldEditExtension Lookup(VDCField a_field, bool a_throw)
		{
			var ext = a_field != null && a_field.HasExtensions ? a_field.Extensions.Find<VDCFieldEditExtension>() : null;
			if (ext == null && a_throw)
			{
				throw new ApplicationException("VDCFieldEditExtension not initialized");
			}

			return ext;
		}

		private VDCContact Contact
		{
			get
			{
				var contact = m_contact.Target as VDCContact;
				if (contact == null)
				{
					throw new ObjectDisposedException(nameof(VDCFieldEditExtension));
				}

				return contact;
			}
		}

		public void AddOrUpdateData(string a_name, object a_value)
		{
			m_edit.AssignData(Contact, a_name, a_value);
		}

		public bool CanEdit(string a_name)
		{
			var contact = m_contact.Target as VDCContact;
			return contact != null && m_edit.CanEdit(contact, a_name);
		}

		public void Attach(VDCField owner)
		{
		}

		public void Detach(VDCField owner)
		{
		}
	}
}
