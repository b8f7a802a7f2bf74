/*
 * AddHandler finds the event by reflection and wraps the handler in a Forwarder that keeps only
 * weak references to the source and to the handler's target. It records the forwarder in a shared
 * list and then attaches it to the event. RemoveHandler collects the matching forwarders under the
 * same lock and detaches them after releasing it. The list keeps forwarders reachable, and every
 * add and remove prunes the dead ones from it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CALBEREL.Atlas.Model
{
	/// <summary>
	/// Weak event subscriptions without WPF: the source's event gets a forwarder that holds the
	/// handler's target only weakly, so the subscriber can be collected; the forwarder unsubscribes
	/// itself once the target is gone.
	/// </summary>
	public static class ATWeakEventManager
	{
		/// <summary>
		/// Guarded by locking the list itself. A forwarder whose target or source has been
		/// collected stays here until the next AddHandler or RemoveHandler prunes it.
		/// </summary>
		private static readonly List<Forwarder> s_forwarders = new List<Forwarder>();

		public static void AddHandler<TEventSource, TEventArgs>(TEventSource source, string eventName, EventHandler<TEventArgs> handler) where TEventArgs : EventArgs
		{
			EventInfo eventInfo = GetEvent(source, typeof(TEventSource), eventName);
			var forwarder = new Forwarder<TEventArgs>(source, eventInfo, handler);
			lock (s_forwarders)
			{
				s_forwarders.RemoveAll(f => !f.IsAlive);
				s_forwarders.Add(forwarder);
			}
			// Subscribing happens after the lock is released, so the event's add accessor never
			// runs while the list is locked.
			forwarder.Subscribe();
		}

		public static void RemoveHandler<TEventSource, TEventArgs>(TEventSource source, string eventName, EventHandler<TEventArgs> handler) where TEventArgs : EventArgs
		{
			List<Forwarder> matches;
			lock (s_forwarders)
			{
				matches = s_forwarders.FindAll(f => f.Matches(source, eventName, handler));
				// A match is removed together with any dead forwarder. If the same handler was
				// added twice, both forwarders match and both are detached.
				s_forwarders.RemoveAll(f => matches.Contains(f) || !f.IsAlive);
			}
			foreach (Forwarder forwarder in matches)
				forwarder.Unsubscribe();
		}

		private static EventInfo GetEvent(object a_source, Type a_sourceType, string a_eventName)
		{
			// The runtime type of the source is searched, so events declared on a subclass are
			// found. A null source means a static event, which is looked up on TEventSource.
			Type type = a_source != null ? a_source.GetType() : a_sourceType;
			EventInfo eventInfo = type.GetEvent(a_eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			if (eventInfo == null)
				throw new ArgumentException("Event not found: " + a_eventName, nameof(a_eventName));
			return eventInfo;
		}

		private abstract class Forwarder
		{
			public abstract bool IsAlive { get; }
			public abstract bool Matches(object a_source, string a_eventName, Delegate a_handler);
			public abstract void Subscribe();
			public abstract void Unsubscribe();
		}

		private sealed class Forwarder<TEventArgs> : Forwarder where TEventArgs : EventArgs
		{
			private readonly WeakReference m_source;
			private readonly bool m_isStatic;
			private readonly EventInfo m_event;
			private readonly WeakReference m_target;
			private readonly MethodInfo m_method;
			private readonly Delegate m_forward;

			public Forwarder(object a_source, EventInfo a_event, EventHandler<TEventArgs> a_handler)
			{
				m_source = new WeakReference(a_source);
				m_isStatic = a_source == null;
				m_event = a_event;
				// A static method handler has no target, so m_target stays null and the target
				// side of IsAlive never fails.
				m_target = a_handler.Target == null ? null : new WeakReference(a_handler.Target);
				m_method = a_handler.Method;
				EventHandler<TEventArgs> forward = OnEvent;
				// OnEvent is rebound to the event's declared delegate type, which need not be
				// EventHandler<TEventArgs>, so AddEventHandler accepts it. The source then holds
				// the forwarder strongly, while the forwarder holds neither the source nor the
				// target strongly.
				m_forward = Delegate.CreateDelegate(a_event.EventHandlerType, forward.Target, forward.Method);
			}

			public override bool IsAlive => (m_target == null || m_target.IsAlive) && (m_isStatic || m_source.IsAlive);

			public override bool Matches(object a_source, string a_eventName, Delegate a_handler)
			{
				// Source and target are compared by reference. Once an instance handler's target
				// is collected, m_target.Target is null, and a handler that has a target can no
				// longer match it.
				return ReferenceEquals(m_source.Target, a_source) && m_event.Name == a_eventName && m_method == a_handler.Method
					&& (m_target == null ? a_handler.Target == null : ReferenceEquals(m_target.Target, a_handler.Target));
			}

			public override void Subscribe()
			{
				m_event.AddEventHandler(m_source.Target, m_forward);
			}

			public override void Unsubscribe()
			{
				object source = m_source.Target;
				// With the source collected there is nothing to detach from. A static event has a
				// null source by design and is still detached.
				if (source != null || m_isStatic)
					m_event.RemoveEventHandler(source, m_forward);
			}

			private void OnEvent(object a_sender, TEventArgs a_args)
			{
				object target = m_target?.Target;
				if (m_target != null && target == null)
				{
					Unsubscribe();
					return;
				}
				// The original method is called by reflection, with a null target for a static
				// handler. An exception thrown by the handler arrives wrapped in a
				// TargetInvocationException.
				m_method.Invoke(target, new[] { a_sender, a_args });
			}
		}
	}
}
