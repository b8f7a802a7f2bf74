using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Contact extension
	/// </summary>
	internal class XPContactSelfAgent : IExtension<XPContact>
	{
		private readonly XPComponentTelephony Component;
		private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default);
		/// <summary>
		/// Contacts are held weakly so this extension does not keep a contact alive after it is
		/// dropped elsewhere.
		/// </summary>
		private readonly ATThreadSafeList<WeakReference<XPContact>> Contacts = new ATThreadSafeList<WeakReference<XPContact>>();

		/// <summary>
		/// Constructor
		/// </summary>
		public XPContactSelfAgent(XPComponentTelephony a_component)
		{
			Component = a_component ?? throw new ArgumentNullException(nameof(a_component));

			m_observer.RegisterHandler<XPComponentTelephony>(XPComponentTelephony.AgentStateProperty, (s, c) => RaiseAgentChanged());
			m_observer.AddSource(a_component);
		}

		/// <summary>
		/// Notifies attached contacts that something has changed
		/// </summary>
		internal void RaiseAgentChanged()
		{
			try
			{
				Lazy<List<WeakReference<XPContact>>> remove = new Lazy<List<WeakReference<XPContact>>>();

				// A snapshot is iterated so that removal of dead references below does not change
				// the list while it is walked.
				Contacts
					.ToList()
					.ForEach(x =>
					{
						if (x.TryGetTarget(out var contact))
						{
							contact.RaiseAgentChanged();
						}
						else
						{
							// The removal list is only created when a collected contact is found,
							// which avoids an allocation on the common path.
							remove.Value.Add(x);
						}
					});

				if (remove.IsValueCreated)
				{
					remove.Value.ForEach(x => Contacts.Remove(x));
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns the extension from the contact, otherwise null
		/// </summary>
		public static XPContactSelfAgent? GetSelfAgent(XPContact? a_contact)
		{
			// Only the user's own contact carries this extension, so other contacts return null
			// without searching.
			if (a_contact == null || !a_contact.HasExtensions || !a_contact.IsSelf)
			{
				return null;
			}

			return a_contact.Extensions.Find<XPContactSelfAgent>();
		}

		/// <summary>
		/// Returns the own agent status
		/// </summary>
		public enumAgentStates AgentState => Component.AgentState;

		/// <summary>
		/// Returns the simplified agent status of the current user
		/// </summary>
		public ATCallCenterAgentSimpleState? CallCenterAgentState
		{
			get
			{
				var agent = Component.CallCenter.FindSelfAgent();
				return agent?.GetAgentStateOnline(true);
			}
		}

		/// <summary>
		/// Is called when the extensions is attached to the contact
		/// </summary>
		public void Attach(XPContact owner)
		{
			if (owner == null) return;

			Contacts.Add(new WeakReference<XPContact>(owner));

			// The notification runs on the thread pool so attaching does not run contact handlers
			// on the caller's thread.
			System.Threading.Tasks.Task.Run(() => owner.RaiseAgentChanged());
		}

		/// <summary>
		/// Is called when the extensions is detached from the contact
		/// </summary>
		public void Detach(XPContact owner)
		{
			if (owner == null) return;

			// Dead references are removed together with the detached owner.
			Contacts.RemoveAll(x =>
			{
				if (x.TryGetTarget(out var contact))
				{
					return contact == owner;
				}
				return true;
			});

			System.Threading.Tasks.Task.Run(() => owner.RaiseAgentChanged());
		}
	}
}
