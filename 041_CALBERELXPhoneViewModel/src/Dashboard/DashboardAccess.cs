/*
 * Connects contact commands to dashboard actions held in an ActionFactory. A command id is mapped
 * to an action id through DashboardDefines.CommandToActionIds, and the contact's "dbApplication"
 * field gives the application id. Together they select an action and its executor from the
 * factory. Availability, validity, display texts and execution all use that same lookup, and the
 * validity, action-text and execute paths also wrap the contact, the main window handle and the
 * current resource culture into a DashboardContext for the action. Execution runs on a worker
 * thread, and a second Execute overload takes ready ids, an action string and JSON directly.
 */
namespace CALBEREL.XPhone.ViewModel.Dashboard
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Interop;
    using Atlas.Model;
    using Atlas.Resource;
    using Atlas.VDir.Contacts;
    using CALBEREL.XPhone.Extensions;
    using CALBEREL.XPhone.Model;
    using CALBEREL.Dashboard;
    using CALBEREL.Dashboard.Actions;
    using DashboardLibrary;

    #endregion

    public class DashboardAccess
    {
        /// <summary>
        /// The single factory behind every lookup in this class; all action and executor queries go
        /// through it.
        /// </summary>
        private readonly ActionFactory m_factory;

        public DashboardCommandProvider CommandProvider { get; }

        public DashboardAccess()
        {
            m_factory = new ActionFactory();

            this.CommandProvider = new DashboardCommandProvider();
        }

        /// <summary>
        /// Reports only whether the factory knows an action for this command and contact, without
        /// building a context or asking the action whether it is valid. It returns false when the
        /// command has no mapped action id or the contact has no dbApplication value. It has no
        /// catch, so exceptions from the factory reach the caller.
        /// </summary>
        internal bool IsAvailable(ATCommandId a_commandId, XPContact a_contact)
        {
            var actionId = this.GetActionIdFromCommandId(a_commandId); 

            if (string.IsNullOrEmpty(actionId))
            {
                return false;
            }

            var dbApplicationId = this.GetDbApplication(a_contact);

            if (string.IsNullOrEmpty(dbApplicationId))
            {
                return false;
            }

            var exists = this.m_factory.ExistsAction(dbApplicationId, actionId);

            return exists;
        }

        /// <summary>
        /// Does the same lookup as IsAvailable, then fetches the action and asks whether it is
        /// valid in a DashboardContext built for the contact. Any exception is logged and yields
        /// false. It reads the WPF main window, so it has to be called on the UI thread.
        /// </summary>
        internal bool CanExecute(ATCommandId a_commandId, XPContact a_contact)
        {
            // These are set before the try so the catch block can log whichever ids were resolved
            // before the failure.
            var actionId = string.Empty;
            var dbApplicationId = string.Empty;

            try
            {
                actionId = this.GetActionIdFromCommandId(a_commandId); 

                if (string.IsNullOrEmpty(actionId))
                {
                    return false;
                }

                dbApplicationId = this.GetDbApplication(a_contact);

                if (string.IsNullOrEmpty(dbApplicationId))
                {
                    return false;
                }

                var action = this.m_factory.GetAction(dbApplicationId, actionId);

                if (action is null)
                {
                    Log.Common.WARNING("DashboardAction is null!  ActionId: {0} ApplicationId: {1} ", new[] { actionId, dbApplicationId });

                    return false;
                }

                var windowHandle = this.GetMainWindowHandle();
        
                var dashboardContext = this.CreateDashboardContext(a_contact, windowHandle);

                var res =  action.IsValid(dashboardContext);

                return res;
            }
            catch (Exception ex)
            {
                Log.Common.WARNING("DashboardAction: CanExecute Failed!   ActionId: {0} ApplicationId: {1} Exception: {2}", new object[] { actionId, dbApplicationId, ex });
            }

            return false;
        }

        /// <summary>
        /// Runs an action whose ids and action string are already resolved, on a worker thread. The
        /// returned task ends when DoExecute has returned. The application id, action id and action
        /// string must be non-empty, while the JSON data is passed on unchecked, even when null or
        /// empty.
        /// </summary>
        public Task Execute(string a_applicationId, string a_actionId, string a_actionString, string a_jsonData)
        {
            return Task.Run(() => this.DoExecute(a_applicationId, a_actionId, a_actionString, a_jsonData));
        }

        /// <summary>
        /// Empty inputs and a missing executor complete with false. Every other path completes with
        /// true, including one where the executor threw and the exception was logged.
        /// </summary>
        private Task DoExecute(string a_applicationId, string a_actionId, string a_actionString, string a_jsonData)
        {
            try
            {
                if (string.IsNullOrEmpty(a_applicationId))
                {
                    Log.Common.WARNING("ApplicationId is null or empty!");

                    return Task.FromResult(false);
                }

                if (string.IsNullOrEmpty(a_actionId))
                {
                    Log.Common.WARNING("ActionId is null or empty");

                    return Task.FromResult(false);
                }

                if (string.IsNullOrEmpty(a_actionString))
                {
                    Log.Common.WARNING("ActionString is null or empty");

                    return Task.FromResult(false);
                }

                //Execute
        
                var actionExecutor = this.m_factory.GetActionExecutor(a_applicationId, a_actionId);

                if (actionExecutor is null)
                {
                    Log.Common.WARNING("ActionExecutor is null. ApplicationId: '{0}' ActionId: '{1}'", new object[] { a_applicationId, a_actionId });
                    return Task.FromResult(false);
                }

                actionExecutor.Execute(a_actionString, a_jsonData);

                Log.Common.INFO("ActionExecutor executed. ApplicationId: '{0}' ActionId: '{1}'", new object[] { a_applicationId, a_actionId });
            }
            catch (Exception ex)
            {
                Log.Common.WARNING("DashboardAction: Failed!   ActionId: {0} ApplicationId: {1} Exception: {2}", new object[] { a_actionId, a_applicationId, ex });
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// The window handle is read here, on the calling thread, before Task.Run. WPF windows can
        /// only be accessed from the thread that owns them, so reading
        /// Application.Current.MainWindow inside the worker would throw.
        /// </summary>
        internal Task Execute(ATCommandId a_commandId, XPContact a_contact, XPJournalEntry a_journalEntry)
        {
            var windowHandle = this.GetMainWindowHandle();

            return Task.Run(() => this.DoExecute(a_commandId, a_contact, a_journalEntry, windowHandle));
        }

        /// <summary>
        /// Resolves the ids, the action and the executor as CanExecute does, and asks the action
        /// for its action string in the contact's context. It then hands that string, together with
        /// one JSON payload describing the user, the contact and the journal entry, to the
        /// executor. Any exception is logged, not rethrown.
        /// </summary>
        private Task DoExecute(ATCommandId a_commandId, XPContact a_contact, XPJournalEntry a_journalEntry, IntPtr a_windowHandle)
        {
            var actionId = string.Empty;
            var dbApplicationId = string.Empty;

            try
            {
                actionId = this.GetActionIdFromCommandId(a_commandId);

                dbApplicationId = this.GetDbApplication(a_contact);

                if (string.IsNullOrEmpty(actionId) || string.IsNullOrEmpty(dbApplicationId))
                {
                    return Task.FromResult(false);
                }

                var action = this.m_factory.GetAction(dbApplicationId, actionId);

                if (action is null)
                {
                    Log.Common.WARNING("DashboardAction is null!  ActionId: {0} ApplicationId: {1} ", new[] { actionId, dbApplicationId });

                    return Task.FromResult(false);
                }
         
                var dashboardContext = this.CreateDashboardContext(a_contact, a_windowHandle);

                var actionString = action.GetActionString(dashboardContext);
                
                //Execute
        
                var actionExecutor = this.m_factory.GetActionExecutor(dbApplicationId, actionId);

                if (actionExecutor is null)
                {
                    Log.Common.WARNING("DashboardAction is null!  ActionId: {0} ApplicationId: {1} ", new[] { actionId, dbApplicationId });
                    return Task.FromResult(false);
                }

                // The three JSON parts are built separately and merged into one payload; the
                // journal entry supplies the call part.
                var jsonUser = DashboardContextConverter.CreateJsonCtxUser();
                var jsonContact = DashboardContextConverter.CreateJsonCtxContact(a_contact);
                var jsonCall = DashboardContextConverter.CreateJsonCtxCall(a_journalEntry);
                var jsonData = DashboardContextConverter.MergeJsonContexts(jsonUser, jsonContact, jsonCall);
                actionExecutor.Execute(actionString, jsonData);

                Log.Common.TRACE("DashboardAction: Executed!   ActionId: {0} ApplicationId: {1} ", new[] { actionId, dbApplicationId } );
            }
            catch (Exception ex)
            {
                Log.Common.WARNING("DashboardAction: Failed!   ActionId: {0} ApplicationId: {1} Exception: {2}", new object[] { actionId, dbApplicationId, ex });
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the action's display text for this contact. It returns an empty string when
        /// either id is missing, the factory has no such action, or anything throws.
        /// </summary>
        internal string GetActionText(ATCommandId a_commandId, XPContact a_contact)
        {
            var actionId = string.Empty;
            var dbApplicationId = string.Empty;

            try
            {
                actionId = this.GetActionIdFromCommandId(a_commandId);

                dbApplicationId = this.GetDbApplication(a_contact);

                if (string.IsNullOrEmpty(actionId) || string.IsNullOrEmpty(dbApplicationId))
                {
                    return string.Empty;
                }

                var action = this.m_factory.GetAction(dbApplicationId, actionId);

                if (action is null)
                {
                    return string.Empty;
                }

                var dashboardContext = this.CreateDashboardContext(a_contact, this.GetMainWindowHandle());

                return action.GetActionText(dashboardContext);
            }
            catch (Exception ex)
            {
                Log.Common.WARNING("DashboardAction: GetCommandText Failed!   ActionId: {0} ApplicationId: {1} Exception: {2}", new object[] { actionId, dbApplicationId, ex });
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the application display name of the resolved action. Unlike GetActionText, it
        /// needs no context or window handle, so it does not touch the main window.
        /// </summary>
        internal string GetApplicationText(ATCommandId a_commandId, XPContact a_contact)
        {
            var actionId = string.Empty;
            var dbApplicationId = string.Empty;

            try
            {
                actionId = this.GetActionIdFromCommandId(a_commandId);

                dbApplicationId = this.GetDbApplication(a_contact);

                if (string.IsNullOrEmpty(actionId) || string.IsNullOrEmpty(dbApplicationId))
                {
                    return string.Empty;
                }

                var action = this.m_factory.GetAction(dbApplicationId, actionId);

                if (action is null)
                {
                    return string.Empty;
                }

                return action.ApplicationDisplayName;
            }
            catch (Exception ex)
            {
                Log.Common.WARNING("DashboardAction: GetCommandText Failed!   ActionId: {0} ApplicationId: {1} Exception: {2}", new object[] { actionId, dbApplicationId, ex });
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the dashboard application id from the contact's "dbApplication" field. A null
        /// contact, a missing BaseContact, a missing field or an empty field all give an empty
        /// string, which every caller treats as no application.
        /// </summary>
        private string GetDbApplication(XPContact a_contact)
        {
            if (a_contact?.BaseContact is null)
            {
                return string.Empty;
            }

            var field = a_contact.BaseContact.GetData("dbApplication");

            if (!(field is null) && !field.IsEmpty)
            {
                return field.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps a toolbar command to its dashboard action id. Commands absent from
        /// DashboardDefines.CommandToActionIds give an empty string instead of throwing.
        /// </summary>
        private string GetActionIdFromCommandId(ATCommandId a_commandId)
        {
            var res = DashboardDefines.CommandToActionIds.TryGetValue(a_commandId, out var actionId);

            if (!res)
            {
                return string.Empty;
            }

            return actionId;
        }

        /// <summary>
        /// Reads the WPF main window, so it must run on the UI thread.
        /// </summary>
        private IntPtr GetMainWindowHandle()
        {
            return new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
        }

        /// <summary>
        /// Wraps the contact in a DashboardXPContactWrapper and adds the window handle and
        /// ATResourceServices' current culture, so each action gets an owner window and the user's
        /// resource culture.
        /// </summary>
        private DashboardContext CreateDashboardContext(XPContact a_contact, IntPtr a_windowHandle)
        {
            var dashboardCtx = new DashboardXPContactWrapper(a_contact);

            var cultureInfo = ATResourceServices.CurrentResourceCultureInfo;

            var ctx = new DashboardContext(a_windowHandle, dashboardCtx, cultureInfo);

            return ctx;
        }

        /// <summary>
        /// Lists every application id whose available actions include the given action id. For
        /// example, a map of A to [call, mail] and B to [mail] gives A and B for "mail", only A for
        /// "call", and an empty list for an unknown id. It has no catch, so factory exceptions
        /// propagate.
        /// </summary>
        public List<string> GetApplicatonIdsByActionId(string a_actionId)
        {
            var appIdToActionIds = this.m_factory.GetAvailableActions();

            var res = appIdToActionIds.Keys.Where(a_appId => appIdToActionIds[a_appId].Contains(a_actionId)).ToList();

            return res;
        }
    }
}
