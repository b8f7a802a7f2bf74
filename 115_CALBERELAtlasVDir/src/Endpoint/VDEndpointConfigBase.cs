using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Threading;
using System.Security;
using System.Security.Cryptography;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Endpoint
{
	#region IVDEndpointConfig

	/// <summary>
	/// Base class for endpoint configuration objects. The object can be retrieved by VDEndpointBase.GetConfig(), VDEndpointBase.GetEndpointAdminConfig()
	/// the repsected virtual directory.
	/// </summary>
	public abstract class VDEndpointConfigBase : IVDKeepAlive, IVDEndpointConfig, IVDEndpointAdminConfig, IVDMappingAdminConfig
	{
		/// <summary>
		/// Guarded by SyncRoot; only the State setter changes it, and that setter allows only the
		/// listed transitions.
		/// </summary>
		private VDEndpointConfigState m_state;

		/// <summary>
		/// Created lazily by InitializeSourceDataConnection; stays null until the first preview
		/// request.
		/// </summary>
		private PreviewDataManager m_previewMng;
		private IVDVirtualDirectory m_vd;

		/*
		 * Constructors
		 */
		public VDEndpointConfigBase(IVDVirtualDirectory a_vd)
		{
			m_vd = a_vd;
			// The field already holds the default member, so this goes through the setter's
			// same-state early return and only sets a defined starting point.
			this.State = VDEndpointConfigState.Created;
		}

		/// <summary>
		/// Modify the wrappered endpoint according to    the endpoint configuration.
		/// </summary>
		public virtual void ModifyEndpoint()
		{
			// Throws if the virtual directory has no endpoint under this Guid, because the lookup
			// result is used without a null check.
			this.VirtualDirectory.GetEndpoint(this.Guid).BeginModify(this.GetConfiguration());
		}

		#region Implementation

		/// <summary>
		/// Get/set the configuration state.
		/// </summary>
		public virtual VDEndpointConfigState State
		{
			get
			{
				lock (this.SyncRoot)
				{
					return m_state;
				}
			}

			protected set
			{
				lock (this.SyncRoot)
				{
					// Every rejected transition raises InvalidOperationException inside this try,
					// so it is logged with both state names and rethrown with a readable message.
					try
					{
						switch (value)
						{
							// Going back to Unintialized is allowed only from Deinitializing;
							// setting it again when already there does nothing.
							case VDEndpointConfigState.Created:
								if (value == m_state)
								{
									return;
								}
								if (m_state != VDEndpointConfigState.Deinitializing)
								{
									throw new InvalidOperationException();
								}
								break;

							// A state it is already in is not accepted here, so calling
							// BeginInitialize twice without an intervening ConfigIncomplete
							// throws.
							case VDEndpointConfigState.Initializing:
								if ((m_state != VDEndpointConfigState.Created) &&
									(m_state != VDEndpointConfigState.Error))
								{
									throw new InvalidOperationException();
								}
								break;

							case VDEndpointConfigState.Initialized:
								if (value == m_state)
								{
									return;
								}
								if (m_state != VDEndpointConfigState.Initializing)
								{
									throw new InvalidOperationException();
								}
								break;

							// Deinitializing and Deinitialized both require Initialized as the
							// current state, so neither can follow the other directly.
							case VDEndpointConfigState.Deinitializing:
								if (m_state != VDEndpointConfigState.Initialized)
								{
									throw new InvalidOperationException();
								}
								break;

							case VDEndpointConfigState.Deinitializing_Because_Of_Error:
								if (m_state != VDEndpointConfigState.Initialized)
								{
									throw new InvalidOperationException();
								}
								break;

							// ConfigIncomplete can be entered from Initializing or Deinitialized,
							// which lets a failed setup go back to Initializing.
							case VDEndpointConfigState.Error:
								if (value == m_state)
								{
									return;
								}
								if ((m_state != VDEndpointConfigState.Initializing) &&
										(m_state != VDEndpointConfigState.Deinitializing_Because_Of_Error))
								{
									throw new InvalidOperationException();
								}
								break;
						}
						// The old value is kept only for the log entry that records the
						// transition.
						VDEndpointConfigState currentState = m_state;
						m_state = value;
						Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.State",
							ResXEngine.Ids_VDValidStateChangeLog("EndpointConfig", this.Name, Enum.GetName(typeof(VDEndpointConfigState), currentState), Enum.GetName(typeof(VDEndpointConfigState), m_state)));
						return;
					}
					catch (InvalidOperationException)
					{
						Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.State",
							ResXEngine.Ids_VDInvalidStateChangeExceptionObj("EndpointConfig", this.Name, Enum.GetName(typeof(VDEndpointConfigState), m_state), Enum.GetName(typeof(VDEndpointConfigState), value)));
						throw new InvalidOperationException(ResXEngine.Ids_VDInvalidStateChangeException("EndpointConfig", this.Name, Enum.GetName(typeof(VDEndpointConfigState), m_state), Enum.GetName(typeof(VDEndpointConfigState), value)));
					}
				}
			}
		}

		#endregion

		#region IVDEndpointConfig Members
		/// <summary>
		/// Intentionally has no body; the directory and endpoint come from the constructor and the
		/// abstract Guid.
		/// </summary>
		public void Init(ATGuid a_vdGuid, ATGuid a_endpointGuid)
		{
		}

		public ATGuid VDirGuid
		{
			get
			{
				return m_vd.Guid;
			}
		}
		#endregion

		#region IVDKeepAlive Members
		public virtual void Dispose()
		{
			// Nothing to shut down before initialization has started, so no background work is
			// queued.
			if (this.State == VDEndpointConfigState.Created)
			{
				return;
			}
			// Shutdown runs on a pool thread, so Dispose returns at once and completion is
			// signalled only by ShutdownTaskDone.
			ThreadPool.QueueUserWorkItem(new WaitCallback(Shuttingdown));
		}

		private void Shuttingdown(object a_obj)
		{
			// Clears the authentication context of this pool thread before it runs the
			// deinitialize steps.
			AuthenticationCallContext.DeleteContext();
			Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.Shuttingdown",
				ResXEngine.Ids_VDEndpointConfigStopStartedObj(this.Name));
			bool finished = false;
			// Polls every 100 ms until a subclass moves the state to Unintialized or
			// ConfigIncomplete; if that never happens, the loop never ends.
			while (!finished)
			{
				try
				{
					// BeginDeinitialize is called only in Initialized; in the transitional states
					// the loop just waits for the subclass to finish.
					switch (State)
					{
						case VDEndpointConfigState.Initialized:
							BeginDeinitialize();
							break;

						case VDEndpointConfigState.Created:
						case VDEndpointConfigState.Error:
							finished = true;
							break;
					}
				}
				catch
				{
				}
				// The pause also applies after finishing, so shutdown always takes at least 100
				// ms.
				Thread.Sleep(100);
			}
			Log.Common.LOG_DEBUGHIGH("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.Shuttingdown",
				ResXEngine.Ids_VDEndpointConfigStopFinishedObj(this.Name));

			// Fire event
			if (this.ShutdownTaskDone != null)
			{
				// The handler is read twice, so one that unsubscribes between the check and the
				// call can cause a NullReferenceException.
				this.ShutdownTaskDone(this.Guid);
			}
		}
		#endregion

		#region IVDEndpointAdminConfig Members
		public virtual IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid)
		{
			// Refreshing the columns clears cached preview data so that later previews match the
			// current schema.
			if (m_previewMng != null)
			{
				m_previewMng.ClearCache();
			}
			return m_vd.Schema.GetAttributesAsColumns();
		}

		public bool CanCreateNewSourceColumns(string a_mappingKey)
		{
			return false;
		}

		public IVDColumn CreateNewSourceColumn(string a_mappingKey, string a_displayName, string a_id)
		{
			throw new NotSupportedException();
		}

		public virtual bool CanCreateNewDestinationColumns(string a_mappingKey)
		{
			return false;
		}

		public virtual IVDColumn CreateNewDestinationColumn(string a_mappingKey, string a_displayName, string a_id)
		{
			throw new NotSupportedException();
		}

		public virtual bool AllowMultiSourceBindings(string a_mappingKey)
		{
			return false;
		}

		/// <summary>
		/// Replaces any earlier preview manager; a_mappingKey is ignored, and one manager serves
		/// every mapping key.
		/// </summary>
		public virtual bool InitializeSourceDataConnection(string a_mappingKey)
		{
			VDEndpointBase ep = this.VirtualDirectory.GetEndpoint(this.Guid);
			m_previewMng = new PreviewDataManager(this.VirtualDirectory, ep);
			return true;
		}

		public virtual VDRecord GetNextSourceData(string a_mappingKey, string a_sid)
		{
			// Lets GetNextSourceData be called without an explicit connection setup.
			if (m_previewMng == null)
			{
				InitializeSourceDataConnection(a_mappingKey);
			}
			return m_previewMng.GetSourceData(a_sid);
		}

		public virtual VDTransferer GetSourceDataTransferer(string a_mappingKey)
		{
			return new VDAdminUIMappingTransferer(new VDDefaultTransferStrategyFactory());
		}
		#endregion

		#region Protected Implementation members
		/// <summary>
		/// Intentionally has no body; this config object has no expiry to extend.
		/// </summary>
		public void RenewTimeToLive()
		{
		}

		/// <summary>
		/// reference to the corresponding virtual directory object.
		/// </summary>
		public IVDVirtualDirectory VirtualDirectory
		{
			get
			{
				return m_vd;
			}
		}

		/// <summary>
		/// SyncRoot object to lock access to this object
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return m_syncRoot;
			}
		}
		private object m_syncRoot = new object();
		#endregion

		#region Dummy members for later fill in, from 'Begin' (public interface) to 'On'
		#region NOT OK
		/// <summary>
		/// Initialize the endpoint configuration.
		/// </summary>
		public virtual void BeginInitialize()
		{
			// Throws unless the current state is Unintialized or ConfigIncomplete.
			this.State = VDEndpointConfigState.Initializing;
		}

		/// <summary>
		/// Deinit the endpoint configuration.
		/// </summary>
		public virtual void BeginDeinitialize()
		{
			// Throws unless the current state is Initialized.
			this.State = VDEndpointConfigState.Deinitializing;
		}

		/// <summary>
		/// This method fills or renews the configuration endpoint configuration from the
		/// configuration element
		/// </summary>
		/// <param name="a_configXml">configuration element for the virtual directory</param>
		public virtual void SetConfiguration(XElement a_configXml)
		{
			// Any failure that escapes is logged with the full XML and rethrown; the dial
			// parameter block alone handles its own errors.
			try
			{
				/*
				 * Get all properties for endpoint from XML-element
				*/
				XElement configElem;
				// A missing element leaves the current value unchanged, so calling this again only
				// overwrites the fields that are present.
				configElem = a_configXml.Element("Name");
				if (configElem != null)
				{
					this.Name = configElem.Value;
				}

				configElem = a_configXml.Element("Description");
				if (configElem != null)
				{
					this.Description = configElem.Value;
				}

				configElem = a_configXml.Element("Autostart");
				if (configElem != null)
				{
					// Convert.ToBoolean accepts only "True"/"False" in any case; other text throws
					// and aborts the whole load.
					this.Autostart = Convert.ToBoolean(configElem.Value);
				}

				configElem = a_configXml.Element("SizeLimit");
				if (configElem != null)
				{
					// A non-numeric value or one outside the Int32 range throws and aborts the
					// load.
					this.SizeLimit = Convert.ToInt32(configElem.Value);
				}

				configElem = a_configXml.Element("DialParameter");
				// Client processes skip this step, so their DialParamGuid stays as it was.
				if (configElem != null && !ATProcessInfo.IsClientProcess)
				{
					try
					{
						ATGuid dpGuid = new ATGuid(configElem.Value);
						// An empty guid is accepted without a lookup; it stands for no dial
						// parameter.
						if (dpGuid.IsEmptyGuid)
						{
							this.DialParamGuid = dpGuid;
						}
						else
						{
							IATTConfigManager configManager = new ATTConfigManager(true);
							ArrayList result = configManager.DialParamManager.Query(ATTDialParamQueryParam.Guid, dpGuid.ToString());
							// A guid the dial parameter manager does not know is dropped silently,
							// and the previous value remains.
							if (result != null && result.Count > 0)
							{
								this.DialParamGuid = dpGuid;
							}
						}
					}
					catch (Exception exc)
					{
						Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.SetConfiguration",
							new ATFormatString("Exception: {0}\r\nConfiguration: {1}", exc.ToString(), a_configXml.ToString()));
					}
				}

				configElem = a_configXml.Element("PhoneNumberFormat");
				if (configElem != null)
				{
					try
					{
						// Enum.Parse also accepts numeric text, even for values that are not
						// defined members.
						object o = Enum.Parse(typeof(VDPhoneNumberFormat), configElem.Value);
						this.PhoneNumberFormat = (VDPhoneNumberFormat)o;
					}
					catch
					{
						this.PhoneNumberFormat = VDPhoneNumberFormat.NotDefined;
					}
				}
				else
				{
					// Unlike the other fields, a missing element resets this one to the default
					// rather than keeping the old value.
					this.PhoneNumberFormat = VDPhoneNumberFormat.NotDefined;
				}

				// Process generic configuration parameters
				foreach (XElement generic in a_configXml.Elements("ConfigParams"))
				{
					// A parameter is applied only when both name and value are non-empty, so an
					// empty value cannot clear a setting.
					string pn = string.Empty;
					string pv = string.Empty;
					XAttribute attr = generic.Attribute("ParamName");
					if (attr != null)
					{
						pn = attr.Value;
					}

					attr = generic.Attribute("ParamValue");
					if (attr != null)
					{
						pv = attr.Value;
					}

					if (!string.IsNullOrEmpty(pn) && !string.IsNullOrEmpty(pv))
					{
						this.SetConfigValue(pn, pv);
					}
				}

				configElem = a_configXml.Element("Mapping");
				if (configElem != null)
				{
					VDMapping mapping = CreateMappingFromXml(configElem);
					// The mapping is stored under its own name attribute; without one, the key is
					// whatever VDMapping.Name defaults to.
					this.SetCurrentMapping(mapping.Name, mapping);
				}
			}
			catch (Exception exc)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.Endpoint.VDEndpointConfigBase.SetConfiguration",
					new ATFormatString("Exception: {0}\r\nConfiguration: {1}", exc.ToString(), a_configXml.ToString()));
				throw;
			}
		}
		
		private VDMapping CreateMappingFromXml(XElement a_configXml)
		{
			VDMapping mapping = new VDMapping();

			XAttribute attr = a_configXml.Attribute("name");
			if (attr != null)
			{
				mapping.Name = attr.Value;
			}

			// Version 1 is used when the attribute is missing or not an integer.
			int mappingVersion = 1;
			attr = a_configXml.Attribute("Version");
			if (attr != null)
			{
				int val;
				if (Int32.TryParse(attr.Value, out val))
				{
					mappingVersion = val;
				}
			}
			mapping.Version = mappingVersion;

			// Process mapping entries
			foreach (XElement configMappingEntry in a_configXml.Descendants("MappingEntry"))
			{
				// The shown method never returns null, so every MappingEntry element is added.
				VDMappingEntry mapEntry = this.CreateMappingEntryFromXml(configMappingEntry);
				if (mapEntry != null)
				{
					mapping.AddMappingEntry(mapEntry);
				}
			}
			return mapping;
		}

		private VDMappingEntry CreateMappingEntryFromXml(XElement a_configXml)
		{
			VDMappingEntry entry = new VDMappingEntry();

			// Process destination
			IVDColumn column = null;
			XElement destElem = a_configXml.Element("Destination");
			if (destElem != null)
			{
				XElement colElem = destElem.Element("Column");
				if (colElem != null)
				{
					XAttribute attr = colElem.Attribute("type");
					if (attr != null)
					{
						// An unknown type gives a null Destination, and the entry is still kept.
						column = CreateVDColumnFromXml(attr.Value, colElem);
					}
				}
			}
			entry.Destination = column;

			// Process source
			List<IVDColumn> cols = new List<IVDColumn>();
			foreach (XElement source in a_configXml.Descendants("Source"))
			{
				XElement colSrcElem = source.Element("Column");
				if (colSrcElem != null)
				{
					XAttribute attr = colSrcElem.Attribute("type");
					if (attr != null)
					{
						// An unknown column type adds a null to the source array.
						IVDColumn colSrc = this.CreateVDColumnFromXml(attr.Value, colSrcElem);
						cols.Add(colSrc);
					}
				}
			}
			entry.Source = cols.ToArray();

			// Process transfer mode
			destElem = a_configXml.Element("TransferStrategySettings");
			if (destElem != null)
			{
				XAttribute attr = destElem.Attribute("type");
				if (attr != null)
				{
					IVDTransferStrategySettings transMode = this.CreateTSSFromXml(attr.Value, destElem);
					entry.TransferStrategySettings = transMode;
				}
			}

			// Process flags
			destElem = a_configXml.Element("Flags");
			if (destElem != null)
			{
				// Parsing goes through VDEnumHelper.SafeParse instead of Enum.Parse.
				entry.Flags = (VDMappingEntryFlags)VDEnumHelper.SafeParse(typeof(VDMappingEntryFlags), destElem.Value);
			}
			return entry;
		}

		/// <summary>
		/// Factory method to create strategy settings
		/// </summary>
		/// <param name="a_strategyType">Type of strategy set</param>
		/// <param name="a_columnConfig">xml element</param>
		/// <returns>IVDTransferStrategySettings instance</returns>
		protected virtual IVDTransferStrategySettings CreateTSSFromXml(string a_strategyType, XElement a_columnConfig)
		{
			// Matched by exact, case-sensitive type name; subclasses can override to add
			// strategies, and unknown names give null.
			switch (a_strategyType)
			{	
				case "VDAppendTransferStrategy":
					return VDAppendTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDCopyTransferStrategy":
					return VDCopyTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDDocRefTransferStrategy":
					return VDDocRefTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDNoOperationTransferStrategy":
					return VDNoOperationTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDEditTransferStrategy":
					return VDEditTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDScriptTransferStrategy":
					return VDScriptTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDImageTransferStrategy":
					return VDImageTransferStrategySettings.CreateFromXml(a_columnConfig);
				case "VDDenormalizeTransferStrategy":
					return VDDenormalizeTransferStrategySettings.CreateFromXml(a_columnConfig);
				default:
					break;
			}
			return null;
		}

		/// <summary>
		/// Factory method to create mapping columns
		/// </summary>
		/// <param name="a_columnType">Type of column</param>
		/// <param name="a_columnConfig">xml element</param>
		/// <returns>IVDColumn instance</returns>
		protected virtual IVDColumn CreateVDColumnFromXml(string a_columnType, XElement a_columnConfig)
		{
			// The const and adapter column types ignore their XML element; only
			// VDConfigSchemaAttribute needs the directory schema.
			switch (a_columnType)
			{
				case "RfcAttributeDescription":
					return RfcAttributeDescription.CreateFromXml(a_columnConfig);
				case "VDColumn":
					return VDColumn.CreateFromXml(a_columnConfig);
				case "VDConfigSchemaAttribute":
					return VDConfigSchemaAttribute.CreateFromXml(a_columnConfig, m_vd.Schema);
				case "VDConstColumn":
					return VDConstColumn.CreateFromXml(a_columnConfig);
				case "VDConstColumnAdapter":
					return new VDConstColumnAdapter();
				case "VDConstColumnDataSource":
					return new VDConstColumnDataSource();
				case "VDConstColumnDistinguishedName":
					return new VDConstColumnDistinguishedName();
				case "VDConstColumnDN":
					return new VDConstColumnDN();
				case "VDConstColumnDocRef":
					return new VDConstColumnDocRef();
				case "VDConstColumnEditInfo":
					return new VDConstColumnEditInfo();
				case "VDConstColumnObjectClass":
					return new VDConstColumnObjectClass();
				case "VDConstColumnRecordInfo":
					return new VDConstColumnRecordInfo();
				case "VDConstColumnVDir":
					return new VDConstColumnVDir();
				default:
					break;
			}
			return null;
		}

		/// <summary>
		/// Returns the hash code of the configuration string
		/// </summary>
		/// <returns>HashString for the configuration</returns>
		protected virtual string GetConfigHashString()
		{
			return VDConfigHashCodeHelper.GetConfigHashString(this.GetConfiguration());
		}
		
		/// <summary>
		/// Returns the hash code of the configuration
		/// </summary>
		/// <returns>HashCode for the configuration</returns>
		public virtual Int32 GetConfigHashCode()
		{
			// string.GetHashCode on .NET Framework is stable within one process, but the value
			// must not be persisted or compared across runtimes.
			return this.GetConfigHashString().GetHashCode();
		}
		#endregion

		#region IVDEndpointConfig Members

		/// <summary>
		/// Returns the type name of the wrapping endpoint.
		/// </summary>
		/// <returns>Type name of the endpoint</returns>
		public abstract string GetProxyType();

		/// <summary>
		/// Get the configuration for this endpoint
		/// </summary>
		/// <returns>XML representation of the endpoint configuration</returns>
		public abstract VDEndpointSerial GetConfiguration();

		/// <summary>
		/// Get the guid of the endpoint.
		/// </summary>
		public abstract ATGuid Guid { get; }

		/// <summary>
		/// Get EndpointType
		/// </summary>
		public abstract string EndpointType { get; }

		/// <summary>
		/// Get/set name for endpoint
		/// </summary>
		public abstract string Name { get; set; }

		/// <summary>
		/// Get/set description for endpoint
		/// </summary>
		public abstract string Description { get; set; }

		/// <summary>
		/// Holds the Guid that identifies the dialling configuration to the dial service
		/// </summary>
		public abstract ATGuid DialParamGuid
		{
			get;
			set;
		}

		/// <summary>
		/// Controls how phone numbers are formatted while being transferred.
		/// </summary>
		public abstract VDPhoneNumberFormat PhoneNumberFormat
		{
			get;
			set;
		}

		/// <summary>
		/// Get/set the restart flag. When set to false, the endpoint won't be started wen this virtual directory starts
		/// </summary>
		public abstract bool Autostart
		{
			get;
			set;
		}

		/// <summary>
		/// Get/set the sizelimit
		/// </summary>
		public abstract int SizeLimit
		{
			get;
			set;
		}

		/// <summary>
		///  Returns an string arry with all mapping keys
		/// </summary>
		/// <returns></returns>
		public abstract string[] GetMappingKeys();

		/// <summary>
		/// Returns the current mapping for a given key. If none is defined (e.g. no key was added)
		/// the default mapping will be returned.
		/// </summary>
		/// <param name="a_mappingKey">The mapping key, e.g. <see cref="VDAbstractXpUser.VDCMappingKey"/>
		/// or <see cref="VDAbstractXpUser.VDCPrivateMappingKey"/></param>
		/// <returns>The current <see cref="VDMapping"/></returns>
		public abstract VDMapping GetCurrentMapping(string a_mappingKey);

		/// <summary>
		/// Sets the current mapping. This must be one or more distinct keys registed 
		/// via <see cref="VDEndpointBase.AddMappingKey"/>. 
		/// </summary>
		/// <param name="a_mappingKey">The mapping key, e.g. <see cref="VDAbstractXpUser.VDCMappingKey"/>
		/// or <see cref="VDAbstractXpUser.VDCPrivateMappingKey"/></param>
		/// <param name="a_mapping">The <see cref="VDMapping"/></param>
		public abstract void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping);

		/// <summary>
		/// Verifies the mapping and throws an <see cref="VDMappingFormatException"/> if the
		/// mapping is invalid.
		/// </summary>
		/// <param name="a_mappingKey">The mapping key for which the mapping was defined, e.g. <see cref="VDAbstractXpUser.VDCMappingKey"/>
		/// or <see cref="VDAbstractXpUser.VDCPrivateMappingKey"/></param>
		/// <param name="a_mapping">The <see cref="VDMapping"/></param>
		public abstract void VerifyMapping(string a_mappingKey, VDMapping a_mapping);

		/// <summary>
		/// Returns the default mapping if the mapping is invalid
		/// </summary>
		/// <param name="a_mappingKey">The mapping key for which the mapping was defined, e.g. <see cref="VDAbstractXpUser.VDCMappingKey"/>
		/// or <see cref="VDAbstractXpUser.VDCPrivateMappingKey"/></param>
		/// <returns>The default <see cref="VDMapping"/></returns>
		public abstract VDMapping GetDefaultMapping(string a_mappingKey);

		/// <summary>
		/// Returns the destination columns for a given mapping
		/// </summary>
		/// <param name="a_mappingKey">The mapping key for which the columns were registered, e.g. <see cref="VDAbstractXpUser.VDCMappingKey"/>
		/// or <see cref="VDAbstractXpUser.VDCPrivateMappingKey"/></param>
		/// <param name="a_sid">If not null or empty, the column information is retriewed in an user context</param>
		/// <returns>An array of <see cref="IVDColumn"/></returns>
		public abstract IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid);

		/// <summary>
		/// Sets $a_paramValue to $a_paramName
		/// </summary>
		public abstract void SetConfigValue(string a_paramName, string a_paramValue);
		#endregion

		/// <summary>
		/// Occurs when the shutdown of the endpoint config is done
		/// </summary>
		public event OnShutdownTaskDoneEventHandler ShutdownTaskDone;
		#endregion
	}
	#endregion
}
