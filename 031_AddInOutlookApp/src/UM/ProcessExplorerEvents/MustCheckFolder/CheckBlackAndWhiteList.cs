/*
 * Decides whether a folder of a given type and name should be monitored, using semicolon-separated
 * folder lists read from the registry. In_Execute stores the type and name in fields that every
 * check reads, then runs the exclusion (black) list step. On a hit it raises
 * Out_CheckFolderRequired with false and stops; otherwise the inclusion (white) list step raises
 * the result. The steps report through callbacks that run before the calling method returns, so
 * local flags are final when the caller tests them. Each list is read from the current user hive
 * first and falls back to the local machine hive.
 */
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;
using System;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder
{
    class CheckBlackAndWhiteList
    {
        const string LogPrefix = "CheckBlackAndWhiteList -";

        public event Action<string> Out_Log_Debug;
        public event Action<bool> Out_CheckFolderRequired;

        /// <summary>
        /// Set by In_Execute before any check runs; the private checks read these fields instead of
        /// taking parameters, so they only hold meaningful values during an In_Execute call.
        /// </summary>
        private OlFolderTypes m_olFolderType;
        private string m_folderName;

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        public void In_Execute(OlFolderTypes a_folderType, string a_folderName)
        {
            m_olFolderType = a_folderType;
            m_folderName = a_folderName;

            var isCheckFinished = false;

            // The callback runs before Read_BlackList_Folders returns, so isCheckFinished already
            // holds its final value at the test below. When the folder was not excluded the
            // callback raises nothing and the white-list step decides.
            Read_BlackList_Folders((checkFinished, checkFolderRequired) =>
            {
                isCheckFinished = checkFinished;
                if (isCheckFinished)
                {
                    Out_CheckFolderRequired?.Invoke(checkFolderRequired);
                }
            });

            if (isCheckFinished)
            {
                return;
            }

            Read_WhiteList_Folders(checkFolderRequired =>
            {
                Out_CheckFolderRequired?.Invoke(checkFolderRequired);
            });
        }

        /// <summary>
        /// Starts from "not finished, check required" and flips both flags only when the matching
        /// exclusion check calls back; the callback is then invoked once with the final pair.
        /// Public and Mailbox share one check, and every other type uses the Other list.
        /// </summary>
        private void Read_BlackList_Folders(Action<bool, bool> out_checkFinished_2_CheckFolderRequired)
        {
            var checkFinished = false;
            var checkFolderRequired = true;

            if (m_olFolderType == OlFolderTypes.Public || m_olFolderType == OlFolderTypes.Mailbox)
            {
                Check_BlackList_Folders_Public_And_Mailbox(() =>
                {
                    checkFinished = true;
                    checkFolderRequired = false;
                });
            }
            else
            {
                Check_BlackList_Folders_Other(() =>
                {
                    checkFinished = true;
                    checkFolderRequired=false;
                });
            }

            out_checkFinished_2_CheckFolderRequired(checkFinished, checkFolderRequired);
        }

        private void Check_BlackList_Folders_Public_And_Mailbox(Action out_Contained_in_BlackList)
        {
            var publicFolders = Read_Folder(RegValues_BlackList_Folders.Public);
            var mailboxFolders = Read_Folder(RegValues_BlackList_Folders.Mailbox);

            if (string.IsNullOrEmpty(publicFolders) && string.IsNullOrEmpty(mailboxFolders))
            {
                return;
            }

            // A ";*;" entry, for example a registry value "*" read back as ";*;", excludes every
            // folder of that type whatever its name.
            if (m_olFolderType == OlFolderTypes.Public && publicFolders.Contains(";*;"))
            {
                Fire_Out_Log_Debug(LogPrefix + " Current public folder '" + m_folderName + "' not monitored due to exclusion list: '" + publicFolders + "'");

                out_Contained_in_BlackList();
                return;
            }
            if (m_olFolderType == OlFolderTypes.Mailbox && mailboxFolders.Contains(";*;"))
            {
                Fire_Out_Log_Debug(LogPrefix + " Current mailbox folder '" + m_folderName + "' not monitored due to exclusion list: '" + mailboxFolders + "'");

                out_Contained_in_BlackList();
                return;
            }

            // Wrapping the name in semicolons makes only whole entries match: with list
            // ";Inbox;Archive;" the name "inbox" matches ";inbox;" case-insensitively, while
            // "Arch" does not match.
            if (m_olFolderType == OlFolderTypes.Public &&
                publicFolders.IndexOf(";" + m_folderName + ";", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Fire_Out_Log_Debug(LogPrefix + " Current public folder '" + m_folderName + "' not monitored due to exclusion list: '" + publicFolders + "'");

                out_Contained_in_BlackList();
                return;
            }
            if (m_olFolderType == OlFolderTypes.Mailbox &&
                mailboxFolders.IndexOf(";" + m_folderName + ";", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Fire_Out_Log_Debug(LogPrefix + " Current mailbox folder '" + m_folderName + "' not monitored due to exclusion list: '" + mailboxFolders + "'");

                out_Contained_in_BlackList();
                return;
            }
        }

        private void Check_BlackList_Folders_Other(Action out_Finished)
        {
            var otherFolders = Read_Folder(RegValues_BlackList_Folders.Other);

            // Same wildcard and whole-entry rules as for public and mailbox folders, applied to
            // the Other list.
            if (otherFolders.Contains(";*;"))
            {
                Fire_Out_Log_Debug(LogPrefix + " Current other folder '" + m_folderName + "' not monitored due to exclusion list: '" + otherFolders + "'");
                out_Finished();
                return;
            }

            if (otherFolders.IndexOf(";" + m_folderName + ";", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Fire_Out_Log_Debug(LogPrefix + " Current other folder '" + m_folderName + "' not monitored due to exclusion list: '" + otherFolders + "'");

                out_Finished();
            }
        }

        /// <summary>
        /// Defaults to requiring the check and clears it only when the folder is missing from a
        /// non-empty inclusion list. Public folders use the public list; every other type, Other
        /// included, uses the mailbox list.
        /// </summary>
        private void Read_WhiteList_Folders(Action<bool> out_checkFolderRequired)
        {
            var checkFolderRequired = true;

            if (m_olFolderType == OlFolderTypes.Public)
            {
                Check_WhiteList_Folders_Public(() =>
                {
                    checkFolderRequired = false;
                });
            }
            else
            {
                Check_WhiteList_Folders_Mailbox(() =>
                {
                    checkFolderRequired = false;
                });
            }

            out_checkFolderRequired(checkFolderRequired);
        }

        private void Check_WhiteList_Folders_Public(Action out_not_contained_in_WhiteList)
        {
            var publicFolders = Read_Folder(RegValues_WhiteList_Folders.Public);

            // ";;" is what Read_Folder returns for an empty or absent value, so no inclusion list
            // lets every folder pass. With list ";Inbox;" a folder named "Sent Items" is not found
            // and is excluded.
            if (publicFolders != ";;" &&
                publicFolders.IndexOf(";" + m_folderName + ";", StringComparison.OrdinalIgnoreCase) < 0)
            {
                Fire_Out_Log_Debug(LogPrefix + "Current public folder '" + m_folderName + "' not monitored due to unclusion list");

                out_not_contained_in_WhiteList();
            }
        }

        private void Check_WhiteList_Folders_Mailbox(Action out_not_contained_in_WhiteList)
        {
            var mailboxFolders = Read_Folder(RegValues_WhiteList_Folders.Mailbox);

            if (mailboxFolders != ";;" &&
                mailboxFolders.IndexOf(";" + m_folderName + ";", StringComparison.OrdinalIgnoreCase) < 0)
            {
                Fire_Out_Log_Debug(LogPrefix + "Current mailbox folder '" + m_folderName + "' not monitored due to inclusion list");

                out_not_contained_in_WhiteList();
            }
        }

        /// <summary>
        /// Returns the value wrapped in semicolons so every entry, first and last included, is
        /// delimited on both sides: "Inbox;Archive" becomes ";Inbox;Archive;", and an absent value
        /// becomes ";;". Read errors are logged rather than thrown.
        /// </summary>
        private string Read_Folder(string a_folder)
        {
            var retVal = string.Empty;

            RegistryAccess.Try_GetValue<string>(
                Registry.CurrentUser,
                @"Software\CALBEREL\XPhone50\Outlook", a_folder,
                x => { retVal = x; },
                errMsg =>
                {
                    Fire_Out_Log_Debug(LogPrefix + " " + errMsg);
                });
            // The local machine value is read only when the current user value is empty or absent,
            // so a per-user setting overrides the machine-wide one.
            if (string.IsNullOrEmpty(retVal))
            {
                RegistryAccess.Try_GetValue<string>(
                    Registry.LocalMachine,
                    @"Software\CALBEREL\XPhone50\Outlook", a_folder,
                    x => { retVal = x; },
                    errMsg =>
                    {
                        Fire_Out_Log_Debug(LogPrefix + " " + errMsg);
                    });
            }
            return ";" + retVal + ";";
        }

        /// <summary>
        /// Registry value names of the exclusion lists, read under the same key as the inclusion
        /// lists.
        /// </summary>
        static private class RegValues_BlackList_Folders
        {
            public const string Public = "ExcludePublicFolders";
            public const string Mailbox = "ExcludeMailboxFolders";
            public const string Other = "ExcludeOtherFolders";
        }

        static private class RegValues_WhiteList_Folders
        {
            public const string Public = "IncludePublicFolders";
            public const string Mailbox = "IncludeMailboxFolders";
        }
    }
}
