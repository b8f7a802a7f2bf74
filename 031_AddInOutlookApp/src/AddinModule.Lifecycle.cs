using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.AddIn.Outlook.Model;
using CALBEREL.Component.contracts.GetUMSettings;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Outlook = Microsoft.Office.Interop.Outlook;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.GetUMSettings.Atlas;
using RegistryAccess = CALBEREL.AddIn.Outlook.Common.RegistryAccess;
using System.Threading;
using System.Linq;
using CALBEREL.Outlook.Forms.Core;
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model;
using AddinOutlookApp.CTI;

namespace AddinOutlookApp
{
	#region Add-in Express automatic code

// Required by Add-in Express - do not modify
// to hold inheritance from AddinExpress.MSO.ADXAddinModule

	public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
	{
		#region COM Registration
		/// <summary>
		/// This function is called by .Net framework when the add-in DLL is being registered.
		/// DO NOT REMOVE the ComRegisterFunctionAttribute attribute - this may cause your code incorrectly work.
		/// </summary>
		[System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
		public static void AddinRegister(System.Type t)
		{
			AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
		}

		/// <summary>
		/// This function is called by .Net framework when the add-in DLL is being unregistered.
		/// DO NOT REMOVE the ComUnregisterFunctionAttribute attribute - this may cause your code incorrectly work.
		/// </summary>
		[System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
		public static void AddinUnregister(System.Type t)
		{
			AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
		}
		#endregion

		#region UI Designer generated code

		/// <summary>
		/// Required by Add-in Express - do not modify
		/// the following method
		/// </summary>
		public override System.ComponentModel.IContainer GetContainer()
		{
			if (components == null)
			{
				components = new System.ComponentModel.Container();
			}
			return components;
		}

		/// <summary>
		/// Required by Add-in Express - do not modify
		/// the following method.
		/// Uninstalls Add-in Express modules.
		/// </summary>
		///
		public override void UninstallControls()
		{
			base.UninstallControls();
		}
		#endregion

		/// <summary>
		/// The current AddinModule instance. Use it if you need access to the add-in environment 
		/// and the Microsoft Office application object model.
		/// </summary>
		public new static AddinModule CurrentInstance => AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;

		/// <summary>
		/// Use this property to get access to the current Outlook application object 
		/// </summary>
		public Outlook._Application OutlookApp => HostApplication as Outlook._Application;

		/// <summary>
		/// Determined from Outlook version via assemblyFileVersion
		/// </summary>
		public string CurrentOutlookVersion { get; private set; }

		internal GetDependency DI => m_getDependency;

		//Add-in Express add-in module events

		private void AddinModule_AddinInitialize(Object a_sender, EventArgs a_e)
		{
			System.Diagnostics.ProcessModule module = System.Diagnostics.Process.GetCurrentProcess().MainModule;
			
			if (module != null) 
			{
				// Only the major part of the host executable's file version is passed in, for
				// example "16" for a 16.0.x file version.
				CurrentOutlookVersion = OutlookVersion.CheckOutlookVersionFromFileVersionInfo(module.FileVersionInfo.FileMajorPart.ToString());
			}

			// If the main module is null, CurrentOutlookVersion stays unset, and that unset value
			// is what gets checked for support.
			m_isSupportedOutlookVersion = OutlookVersions.IsSupportedVersion(CurrentOutlookVersion);

			// Class members are created here, before the first log call, because the logger comes
			// from m_getDependency.
			Create_Class_Members();
			m_getDependency.GetLogger().INFO("#####################################################################");
			m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_AddinInitialize ###########");
			m_getDependency.GetLogger().INFO("#####################################################################");
		}

		private void adxOlFormsManager_OnInitialize()
		{
			try
			{
				// A leftover resource DLL in the temp folder is deleted when the forms manager
				// starts. If the delete fails, for example because the file is locked, the error
				// is ignored on purpose so startup goes on.
				string ExtensionMachineResDll = Path.Combine(Path.GetTempPath(), "intresource64.dll");
				if (File.Exists(ExtensionMachineResDll))
					File.Delete(ExtensionMachineResDll);
			}
			catch (Exception)
			{
			}
		}
		
		private void AddinModule_AddinStartupComplete(object a_sender, EventArgs a_e)
		{
			m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_AddinStartupComplete ###########");
		}

		private void AddinModule_OnRibbonLoaded(object a_sender, IRibbonUI a_ribbon)
		{
			m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_OnRibbonLoaded ###########");
		}


		private void Create_AdxOlFrmItems()
		{
			// When IsV4UmInstalled is true, the form items keep the enabled state they already
			// had.
			if (AccessCheck.IsV4UmInstalled())
			{
				return;
			}

			if (AccessCheck.AllowFaxUsage())
			{
				// Even with a fax licence, fax forms stay off when a Win10 manifest was found.
				adxOlFrmColItem_fax.Enabled = !m_isSupportWin10ManifestFound;
			}
			else
			{
				adxOlFrmColItem_fax.Enabled = false; // all fax-addin functions are disabled 
			}

			// Voice forms are always enabled once the V4 UM check has passed.
			if (!adxOlFrmColItem_voice.Enabled)
			{
				adxOlFrmColItem_voice.Enabled = true;
			}
			m_getDependency.GetLogger().INFO($"{LogPrefix} Create_AdxOlFrmItems -> adxOlFrmColItem_voice.enabled = {adxOlFrmColItem_voice.Enabled},  adxOlFrmColItem_fax.enabled = {adxOlFrmColItem_fax.Enabled}");
		}
		
		/// <summary>
		/// This is async void, so Add-in Express does not wait for the awaited CloseAsync.
		/// Everything after the await may run after the shutdown event has returned.
		/// </summary>
		private async void AddinModule_AddinBeginShutdown(object a_sender, EventArgs a_e)
		{
			try
			{
				m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_AddinBeginShutdown ###########");

				// The model is stopped before the client connection is closed and the modules are
				// disposed.
				await m_xphoneModelSync.WaitAsync().ContinueWithThreadPool();
				try
				{
					StopXPhoneModelUnsynced();
				}
				catch (Exception ex)
				{
					m_getDependency.GetLogger().ERROR(ex);
				}
				finally
				{
					m_xphoneModelSync.Release();
				}
				await ClientConnection.ClientConnector.CloseAsync("");
				ClientConnection.ClientConnector.Dispose();
				DisposeModules();
			}
			catch (Exception e)
			{
				m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {e}");
			}
		}

		/// <summary>
		/// Executes an action which uses 'XPhone Model' or any other services.
		/// After finishing this action the model is stopped by a delayed action - if the actions are not repeated at once. 
		/// </summary>
		private async void UseXPhoneModelSynced(Action a_exec, bool a_isUsedToStopModel = false)
		{
			// A new use cancels the pending five-minute stop timer, which restarts the idle
			// period. The stop call itself never cancels it, so a stop fired by the timer does not
			// cancel its own token source.
			if (!a_isUsedToStopModel && m_xphoneModelCancellationTokenSource != null)
			{
				try
				{
					m_xphoneModelCancellationTokenSource.Cancel();
					m_xphoneModelCancellationTokenSource.Dispose();
					m_xphoneModelCancellationTokenSource = null;
				}
				catch (Exception ex)
				{
					m_getDependency.GetLogger().ERROR(ex);
				}
			}

			m_getDependency.GetLogger().INFO("UseXPhoneModelSynced before wait on Semaphore. ManagedThreadId: '{0}'", new object[] { Thread.CurrentThread.ManagedThreadId });
			// Waits for any running model action to finish, so two actions, or an action and a
			// stop, never touch the model at the same time. Only one action runs at once.
			await m_xphoneModelSync.WaitAsync().ContinueWithThreadPool();
			m_getDependency.GetLogger().INFO("UseXPhoneModelSynced waiting on Semaphore finished. ManagedThreadId: '{0}'", new object[] { Thread.CurrentThread.ManagedThreadId });

			try
			{
				a_exec();
			}
			catch (Exception e)
			{
				m_getDependency.GetLogger().ERROR(e);
			}
			finally
			{
				try
				{
					// The semaphore is released in finally, so a failing action cannot block later
					// model use.
					m_xphoneModelSync.Release();
				}
				catch (Exception e)
				{
					m_getDependency.GetLogger().ERROR(e);
				}
			}

			// A stop call must not start another idle timer, or stopping the model would schedule
			// yet another stop.
			if (a_isUsedToStopModel)
			{
				return;
			}

			// Each finished action starts a fresh timer. If another call cancels it within five
			// minutes, the delay throws, the log says the model is still in use, and the model is
			// not stopped.
			m_xphoneModelCancellationTokenSource = new CancellationTokenSource();
			TimeSpan waitUntilStopModel = TimeSpan.FromMinutes(5);
			var stopModelTask = Task.Run(async () =>
			{
				await Task.Delay(waitUntilStopModel, m_xphoneModelCancellationTokenSource.Token).ContinueWithThreadPool();
			});

			try
			{
				await stopModelTask.ContinueWithThreadPool();
			}
			catch (Exception)
			{
				// waitUntilStopModel.Minutes is the minutes part of the TimeSpan, which is 5 here.
				// For a span of an hour or more it would not give the total.
				m_getDependency.GetLogger().INFO("Model is used again withint '{0}' minutes. Do not close model.", new object[] { waitUntilStopModel.Minutes });
			}

			// Only a delay that ran its full five minutes reaches RanToCompletion. A cancelled
			// delay ends as Canceled, so the model stays running.
			if (stopModelTask.Status == TaskStatus.RanToCompletion)
			{
				m_getDependency.GetLogger().INFO("Model is not used for '{0}' minutes. Close model.", new object[] { waitUntilStopModel.Minutes });
				StopXPhoneModel();
			}
		}

		

		private void AddinModule_AddinFinalize(object a_sender, EventArgs a_e)
		{
			m_getDependency.GetLogger().INFO("########### AddinOutlookApp.AddInModule - AddinModule_AddinFinalize ###########");
		}

		
		/// <summary>
		/// This method is called when Outlook is ready to accept events.
		/// </summary>
		private void adxOutlookEvents_Startup(object a_sender, EventArgs a_e)
		{
			try
			{
				m_getDependency.GetLogger().INFO($"########### {AddinModule.LogPrefix} - adxOutlookEvents_Startup - Start ###########");
				OutlookInstance.OutlookApp = OutlookApp;

				// While forms registration is running, the rest of the Outlook startup steps are
				// skipped. The finally block still writes the "Finished" log entry.
				if (FormsRegistrationInProgress.In_Execute(a_dbg =>
				{
					m_getDependency.GetLogger().INFO(AddinModule.LogPrefix + a_dbg);
				}, a_ex =>
				{
					m_getDependency.GetLogger().ERROR($"{AddinModule.LogPrefix} Reading 'RegisterForms' from Registry Exception: {a_ex}");
				}))
				{
					m_getDependency.GetLogger().INFO($"{AddinModule.LogPrefix} Forms Registration is in progress => cancel initialization");
					return;
				}

				//Test, whether our RibbonGroup must be hidden because of firstOutlookStart: Solves AE-Bug: Custom Action not running during setup which causes outlook error message.

				string firstStart = string.Empty;
				
				if(RegistryAccess.Try_GetValue<string>(Microsoft.Win32.Registry.CurrentUser, "Software\\CALBEREL\\XPhone50\\Outlook", "FirstOutlookStart", a_x =>
				{
					firstStart = a_x;
				}, a_err => 
				{
					m_getDependency.GetLogger().INFO(a_err);
				}))
				{
					m_getDependency.GetLogger().INFO($"{AddinModule.LogPrefix}RegVal 'FirstOutlookStart' value: '{firstStart}'");

					// Only the exact string "1" hides the main ribbon group, in both Explorer and
					// Inspector windows. A missing value or any other value leaves it visible.
					if (firstStart == "1")
					{
						// This indexer throws when "id_rbn_group_main" or the context is missing
						// from the map. The exception is not caught in this method.
						_controlIDs_2_ctrls["id_rbn_group_main"][ControlOlContext.Explorer].ForEach(a_ctrl => { a_ctrl.AsRibbonGroup.Visible = false; });
						_controlIDs_2_ctrls["id_rbn_group_main"][ControlOlContext.Inspector].ForEach(a_ctrl => { a_ctrl.AsRibbonGroup.Visible = false; });
						m_getDependency.GetLogger().INFO($"{AddinModule.LogPrefix}Hide AddOn to avoid Outlook Message 'Could not install Custom Action'");
					}
				}
			}
			finally
			{
				m_getDependency.GetLogger().INFO($"########### {AddinModule.LogPrefix} - adxOutlookEvents_Startup - Finished ###########");
			}
		}

		private void AddinModule_OnSendMessage(object a_sender, ADXSendMessageEventArgs a_e)
		{
			try
			{
				// Message codes not listed here are ignored. Exceptions are logged, not rethrown
				// to Add-in Express.
				switch ((MsgCodes)a_e.Message)
				{
					// message from XpCtrlLib that Connection has been disconnected
					case MsgCodes.DelConnectionDisconnected:
						ProcessConnectionStateChange(false);
						break;
					
					// message from XpCtrlLib that connection could be reestablished
					case MsgCodes.DelConnectionConnected:
						ProcessConnectionStateChange(true);
						break;
						
					case MsgCodes.UpdateButtonQuickStart:
						InitializeModules();
						break;
					
					case MsgCodes.EventSetSettingEBCs:
					{
						Tuple<UMSettings, bool> umSettingsToSucceeded;

						lock (m_currentSettingsToSucceededSync)
						{
							// When no settings have been stored yet, the message is ignored.
							if (m_currentSettingsToSucceeded == null)
							{
								return;
							}

							// Only the reference is read under the lock. SettingsCreated runs
							// outside the lock so the lock is not held during that call.
							umSettingsToSucceeded = m_currentSettingsToSucceeded;
						}

						SettingsCreated(umSettingsToSucceeded.Item1, umSettingsToSucceeded.Item2);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
			}
		}
	}

	#endregion

}
