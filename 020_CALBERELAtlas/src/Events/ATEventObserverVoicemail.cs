using System.Reflection;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events.Wcf.Contracts;

namespace CALBEREL.Atlas.Events
{
	/// <summary>
	/// Implements the oldone obsolete client-callback for voicemail-hash changed events
	/// </summary>
	public class ATEventObserverVoicemail : ATEventObserver, IATEventsDistributorVoicemailCallbackContract
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ATEventObserverVoicemail"/> class.
		/// </summary>
		public ATEventObserverVoicemail(global::Unity.IUnityContainer unity)
		{
			// The wrapper is created in the constructor because Initialize throws if it is
			// missing.
			ContractWrapper = ATContractWrapper<IATEventsDistributorVoicemailContract, IATEventsDistributorVoicemailCallbackContract>.Create(unity, this);
			Initialized = false;
		}

		/// <summary>
		/// Gets the user guid.
		/// </summary>
		/// <value>
		/// The user guid.
		/// </value>
		public override string UserGuid
		{
			get { return this.ContractWrapper?.UserInfo == null ? null : this.ContractWrapper.UserInfo.Guid.ToString(); }
		}

		/// <summary>
		/// Gets the name of the user language.
		/// </summary>
		/// <value>
		/// The name of the user language.
		/// </value>
		public override string UserLanguageName
		{
			get { return this.ContractWrapper?.UserInfo == null ? null : this.ContractWrapper.UserInfo.LanguageName; }
		}

		/// <summary>
		/// Gets or sets the contract wrapper.
		/// </summary>
		/// <value>
		/// The contract wrapper.
		/// </value>
		private ATContractWrapper<IATEventsDistributorVoicemailContract, IATEventsDistributorVoicemailCallbackContract> ContractWrapper { get; set; }

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{
			if (!Initialized)
			{
				ATContractWrapper<IATEventsDistributorVoicemailContract, IATEventsDistributorVoicemailCallbackContract> contractWrapper;

				if ((contractWrapper = this.ContractWrapper) != null)
				{
					// Init is called through reflection on the contract interface. If the
					// interface lacks it, the method throws instead of failing silently.
					MethodInfo methodInitialize = typeof(IATEventsDistributorVoicemailContract).GetMethod("Init");

					if (methodInitialize != null)
					{
						try
						{
							// A failing Init is swallowed and Initialized stays false, so a later
							// Initialize call retries it.
							methodInitialize.Invoke(contractWrapper.Interface, null);

							Initialized = true;
						}
						catch
						{
						}
					}
					else
					{
						// The German message says the contract must implement a method "Init".
						throw new System.MethodAccessException(string.Format("Der Kontrakt \"{0}\" muss eine Methode \"Init\" implementieren. Bitte korrigieren Sie entspr. den Kontrakt.", typeof(IATEventsDistributorVoicemailContract).Name));
					}
				}
				else
				{
					// The German message says ContractWrapper must be set in the inheriting
					// class's constructor before Init is called.
					throw new System.MethodAccessException("Sie müssen die Eigenschaft \"ContractWrapper\" im Konstruktor der erbenden Klasse festlegen, bevor Sie die Methode \"Init\" aufrufen.");
				}
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting resources.
		/// </summary>
		public override void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="disposing">
		/// The disposing.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ATContractWrapper<IATEventsDistributorVoicemailContract, IATEventsDistributorVoicemailCallbackContract> contractWrapper;
					
					if ((contractWrapper = ContractWrapper) != null)
					{
						// The wrapper is disposed before base.Dispose removes the event handlers.
						// Errors here are swallowed so that the handlers are still removed.
						contractWrapper.Dispose();
					}
				}
				catch
				{
				}
			}

			base.Dispose(disposing);
		}
	}
}
