/*
 * Supplies toolbar commands for two kinds of context: contacts get one shared generic dashboard
 * command, and plain strings get open-URL and e-mail commands. The command ids supported for each
 * context type come from DashboardDefines.ProviderCommands, and AddCommand attaches the matching
 * static ATCommand to the toolbar. For the dashboard command, the command id is stored in the
 * entry's data container. The static callbacks read it back and forward execution, validity and
 * application text to MasterViewModel.Instance.Dashboard. The string commands start a process on a
 * worker thread and discard any exception.
 */
namespace CALBEREL.XPhone.ViewModel.Dashboard
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Atlas.Model;
    using Model;

    #endregion

    public class DashboardCommandProvider: IXPCommandProvider<XPContact>, IXPCommandProvider<string>
    {
        /// <summary>
        /// This key is shared by AddCommand, which writes the command id into the data container,
        /// and by GetCommandId, which reads it back.
        /// </summary>
        private static class CmdDataKey
        {
            public const string CommandId = "CommandId";
        }
        
        /// <summary>
        /// One command instance serves every dashboard toolbar entry. What it runs, shows and
        /// allows depends only on the command id and journal entry held in each entry's data.
        /// </summary>
        private static readonly ATCommand<XPContact> s_genericDashboardCommand = new ATCommand<XPContact>(ATCommandId.GenericDashboardCommand, GenericExecute, GenericCanExecute, null, null, GetGenericApplicationText, null, null);
        private static readonly ATCommand<string> s_openUrlCommand = new ATCommand<string>(ATCommandId.OpenUrl, ExecuteOpenUrlCommand);
        private static readonly ATCommand<string> s_eMailCommand = new ATCommand<string>(ATCommandId.Email, ExecutEmailCommand);
        

        private static string GetGenericApplicationText(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            var cmdId = GetCommandId(a_atCommandData);

            return MasterViewModel.Instance.Dashboard.GetApplicationText(cmdId, a_xpContact);
        }

        private static bool GenericCanExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            var cmdId = GetCommandId(a_atCommandData);

            return MasterViewModel.Instance.Dashboard.CanExecute(cmdId, a_xpContact);
        }

        private static Task GenericExecute(XPContact a_xpContact, IATCommandData a_atCommandData)
        {
            var cmdId = GetCommandId(a_atCommandData);

            var journalEntry = GetJournalEntry(a_atCommandData);

            return MasterViewModel.Instance.Dashboard.Execute(cmdId, a_xpContact, journalEntry);
        }

        /// <summary>
        /// The command id is whatever the data container delivers through the out parameter for
        /// CmdDataKey.CommandId.
        /// </summary>
        private static ATCommandId GetCommandId(IATCommandData a_atCommandData)
        {
            a_atCommandData.GetCommandData<ATCommandId>(CmdDataKey.CommandId, out var commandId);

            return commandId;
        }

        /// <summary>
        /// Reads the entry stored under "JournalEntry"; it becomes the call part of the JSON sent
        /// when the command executes.
        /// </summary>
        private static XPJournalEntry GetJournalEntry(IATCommandData a_atCommandData)
        {
            a_atCommandData.GetCommandData<XPJournalEntry>("JournalEntry", out var journalEntry);

            return journalEntry;
        }


        /// <summary>
        /// Returns null, not an empty list, for context types that have no entry in
        /// DashboardDefines.ProviderCommands.
        /// </summary>
        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            var res = DashboardDefines.ProviderCommands.TryGetValue(a_contextType, out var cmds);

            if (!res)
            {
                return null;
            }

            return cmds;
        }

        /// <summary>
        /// Only GenericDashboardCommand is added for contacts. The lambda writes the command id
        /// into the entry's container, so the static callbacks, which receive only the contact and
        /// the data, can recover it.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            if (a_commandId != ATCommandId.GenericDashboardCommand)
            {
                return;
            }

            a_toolbar.AddCommand
                (
                    s_genericDashboardCommand,
                    a_context,
                    null,
                    (a_contact, a_container) =>
                    {
                        a_container.SetValue(CmdDataKey.CommandId, a_commandId);
                    }
                );
        }



        /// <summary>
        /// Ids other than OpenUrl and Email are ignored for string contexts.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, string a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.OpenUrl:
                    this.AddOpenUrlCommand(a_context, a_toolbar);
                    break;
                case ATCommandId.Email:
                    this.AddEMailCommand(a_context, a_toolbar);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// A null or empty string adds no command; the e-mail variant below follows the same rule.
        /// </summary>
        private void AddOpenUrlCommand(string a_context, IXPCommandToolbar a_toolbar)
        {
            if (string.IsNullOrEmpty(a_context))
            {
                return;
            }

            a_toolbar.AddCommand
                (
                    s_openUrlCommand,
                    a_context
                );
        }

        private void AddEMailCommand(string a_context, IXPCommandToolbar a_toolbar)
        {
            if (string.IsNullOrEmpty(a_context))
            {
                return;
            }

            a_toolbar.AddCommand
                (
                    s_eMailCommand,
                    a_context
                );
        }

        private static Task ExecuteOpenUrlCommand(string a_context, IATCommandData a_iatCommandData)
        {
            return Task.Run(() =>
            {
                try
                {
                    var url = a_context;

                    if (!url.Contains("://"))
                    {
                        url = $"http://{url}";
                    }

                    if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
                        (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        return;
                    }

                    Process.Start(uri.AbsoluteUri);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Prefixes the raw text with "mailto:" and starts it without further checks; exceptions
        /// are swallowed.
        /// </summary>
        private static Task ExecutEmailCommand(string a_context, IATCommandData a_iatCommandData)
        {
            return Task.Run(() =>
            {
                try
                {
                    Process.Start($"mailto:{a_context}");
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
