/*
 * Turns one text message into a list of search results through a chain of event-driven stages
 * wired in the constructor. In_Execute resets the shared result list and the expected count, then
 * the splitter yields recipient blocks. Each block is parsed into an id-to-value map, and four
 * builders derive the contact, sender, cover page and other fields from that same map. Their
 * outputs meet in a Join, whose outputs are collected, and the list is published once its size
 * equals the number of blocks.
 */
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.EBCPatterns.flow;
using System;
using System.Collections.Generic;
using System.Linq;
  
namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    internal class Parse_COPYDATASTRUCT
    {
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<IEnumerable<ActionDlgSearchResult>> Out_SearchResults;

        private const string LogPrefix = "Parse_COPYDATASTRUCT - ";
        /// <summary>
        /// Collects Join outputs for the current call. The field is replaced, not cleared, on each
        /// In_Execute, so a list already published is left intact.
        /// </summary>
        private List<ActionDlgSearchResult> _result;
        /// <summary>
        /// Number of recipient blocks expected for the current call; the list is published when the
        /// collected results reach it.
        /// </summary>
        private int _count;

        private readonly Split2RecipientLines _split2RecipientLines;
        private readonly String2Lines _string2Lines;
        private readonly CreateContact _createContact;
        private readonly CreateCoverPage _createCoverPage;
        private readonly CreateOtherFields _createOtherFields;
        private readonly CreateSender _createSender;
        private readonly Join<Contact, Sender, CoverPage, OtherFields, string, 
            ActionDlgSearchResult> _join;

        public Parse_COPYDATASTRUCT()
        {
            _split2RecipientLines = new Split2RecipientLines();
            _string2Lines = new String2Lines();
            _createContact = new CreateContact();
            _createCoverPage = new CreateCoverPage();
            _createOtherFields = new CreateOtherFields();
            _createSender = new CreateSender();
            _join = new Join<Contact, Sender, CoverPage, OtherFields, 
                string, ActionDlgSearchResult>();

            _split2RecipientLines.Out_Log_Error += x => Out_Log_Error(x);
            _split2RecipientLines.Out_Lines += lines =>
            {
                _count = lines.Count();
                // With no recipient blocks no Join output can arrive, so an empty list is
                // published right away.
                if (_count == 0)
                {
                    Out_SearchResults(new List<ActionDlgSearchResult>());
                    return;
                }

                lines.ToList().ForEach(line =>
                {
                    _string2Lines.In_Execute(line.ToString());
                });
            };
            _string2Lines.Out_Log_Debug += x => Out_Log_Debug(x);
            _string2Lines.Out_Log_Error += x => Out_Log_Error(x);
            _string2Lines.Out_Lines += x =>
            {
                _createContact.In_Execute(x);
                _createCoverPage.In_Execute(x);
                _createOtherFields.In_Execute(x);
                _createSender.In_Execute(x);
            };
            _createContact.Out_Contact += x => _join.Input1(x);
            _createSender.Out_Sender += x => _join.Input2(x);
            _createCoverPage.Out_CoverPage += x => _join.Input3(x);
            _createOtherFields.Out_Fields += x => _join.Input4(x);
            // Out_Fields has two handlers, which run in subscription order: the fields go to the
            // fourth Join input, then an empty string fills the fifth.
            _createOtherFields.Out_Fields += x => _join.Input5("");
            _join.Output += x =>
            {
                _result.Add(x);
                Out_Log_Debug($"{LogPrefix}Join.Output - Vorname: '{x.Contact.XPDB_Vorname}', Name: '{x.Contact.XPDB_Name}', SelSms: '{x.OtherFields.XPSEL_SMS}', _result.Count: '{_result.Count}' " +
                    $"_count: '{_count}'");
                // Example: two recipient blocks set _count to 2, and the list is published on the
                // second Join output, not before.
                if (_count == _result.Count)
                {
                    Out_Log_Debug($"{LogPrefix}Invoke Out_SearchResult");
                    Out_SearchResults(_result);
                }
                    
            };
        }

        public void In_Execute(string a_data)
        {
            _count = 0;
            _result = new List<ActionDlgSearchResult>();
            _split2RecipientLines.In_Execute(a_data);
        }
    }
}
