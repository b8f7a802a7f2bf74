/*
 * Loads a contact's picture on demand through a ContactSearch when the contact reports having one
 * that is not yet loaded. Per-contact load state (an in-flight flag, a cancellation source and the
 * last failure) is kept in a private extension added to the same contact. Attaching the public
 * extension starts a load unless optional loading is enabled, in which case
 * ChangeOptionalExtension starts or cancels it. Detaching cancels any pending load.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.VDir.Contacts
{
	public class AutoLoadPictureExtension : System.ServiceModel.IExtension<VDCContact>, IVDCContactOptionalExtension
	{
		private readonly ContactSearch m_search;

		private class AutoLoadPictureExtensionPending : System.ServiceModel.IExtension<VDCContact>, IDisposable
		{
			private CancellationTokenSource m_cancel;

			/// <summary>
			/// Replaces a missing or already-cancelled source, so a load started after Cancel gets
			/// a fresh, uncancelled token.
			/// </summary>
			public CancellationToken Cancellation
			{ get {
				if (m_cancel == null ||
					 m_cancel.IsCancellationRequested)
				{
					m_cancel.SafeDispose();
					m_cancel = new CancellationTokenSource();
				}
				return m_cancel.Token;
			} }

			public void Cancel()
			{
				if (m_cancel != null &&
					 !m_cancel.IsCancellationRequested)
					m_cancel.Cancel();
			}

			public Exception Failed
			{get;set;}

			public bool Pending
			{get;set;}

			#region IExtension<VDCContact>
			public void Attach(VDCContact owner) {}

			/// <summary>
			/// Clears the source after disposing it; a later Cancellation read creates a new one.
			/// </summary>
			public void Detach(VDCContact owner)
			{
				Cancel();
				m_cancel.SafeDispose();
				m_cancel = null;
			}
			#endregion

			#region IDisposable
			public void Dispose()
			{
				m_cancel.SafeDispose();
			}
			#endregion
		}

		public AutoLoadPictureExtension(ContactSearch a_search, bool a_enableOptionalLoad = false)
		{
			if (a_search == null)
				throw new ArgumentNullException(nameof(a_search));
			m_search = a_search;
			EnableOptionalLoad = a_enableOptionalLoad;
		}

		public bool EnableOptionalLoad { get; set; }

		internal async Task<VDCFieldPicture> QueueLoadPictureAsync(VDCContact a_contact)
		{
			if (a_contact == null)
				return null;
			// A null at either nullable level counts as no picture.
			if (!a_contact.HasPicture.GetValueOrDefault(false).GetValueOrDefault(false))
				return null;
			VDCFieldPicture picture = a_contact.Picture;
			if (picture != null)
				return picture;

			var loadPending = a_contact.Extensions.GetOrAddExtension<VDCContact, AutoLoadPictureExtensionPending>(() => new AutoLoadPictureExtensionPending());

			// A recorded failure is rethrown on every later call, so a failed load is not retried
			// while this state stays attached.
			if (loadPending.Failed != null)
				throw loadPending.Failed;
			// A second caller during an in-flight load gets null rather than the eventual picture.
			if (loadPending.Pending)
				return null;

			loadPending.Pending = true;
			CancellationToken cancellation = loadPending.Cancellation;
			try {
				return await m_search.QueueLoadPicture(a_contact, cancellation).ContinueWithThreadPool(false);
			} catch (OperationCanceledException) {
				throw;
			} catch (Exception e) {
				// Failures after cancellation are not recorded, leaving a later call free to
				// retry.
				if (!cancellation.IsCancellationRequested)
					loadPending.Failed = e;
				throw;
			} finally {
				loadPending.Pending = false;
			}
		}

		#region System.ServiceModel.IExtension<VDCContact>
		public void Attach(VDCContact owner)
		{
			// With optional loading enabled, attaching loads nothing;
			// ChangeOptionalExtension(true) starts the load instead.
			if (!EnableOptionalLoad)
			{ try {
				QueueLoadPictureAsync(owner).Forget();
			} catch {} }
		}

		public void Detach(VDCContact owner)
		{
			try {
				var loadPending = owner.Extensions.Find<AutoLoadPictureExtensionPending>();
				loadPending?.Cancel();
			} catch {}
		}
		#endregion

		#region IVDCContactOptionalExtension
		public void ChangeOptionalExtension(VDCContact a_contact, bool? a_enable)
		{
			if (a_contact == null)
				return;

			// A null flag leaves any load as it is.
			if (a_enable != null)
			{
				if (a_enable.Value)
				{ try {
					QueueLoadPictureAsync(a_contact).Forget();
				} catch {} }
				else
				{
					var loadPending = a_contact.Extensions.Find<AutoLoadPictureExtensionPending>();
					loadPending?.Cancel();
				}
			}
		}
		#endregion
	}

	public static class AutoLoadPictureExtensionMethods
	{
		/// <summary>
		/// Without an attached AutoLoadPictureExtension, the result is the current Picture, which
		/// may be null.
		/// </summary>
		public static Task<VDCFieldPicture> QueueLoadPictureAsync(this VDCContact a_this)
		{
			if (!a_this.HasExtensions)
				return Task.FromResult(a_this.Picture);
			var al = a_this.Extensions.Find<AutoLoadPictureExtension>();
			return al == null ? Task.FromResult(a_this.Picture) : al.QueueLoadPictureAsync(a_this);
		}
	}
}
