/*
 * Turns incoming caller-number requests into resolved contacts by searching them through the
 * commander API channel, one job at a time under the control of a job list. Requests are copied
 * into Job objects by a map, and only numbers that contain at least one digit or '+' are queued.
 * Jobs loaded by GetPersistedJobs go through the same check. The job list hands each job to
 * SearchInCommander, which reports the end of the job back with In_JobFinished. The job list's
 * registry updates go to UpdateRegistry, and every component's log events are relayed through this
 * class's own events.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Component.contracts.ControlCTI.ResolveSender;
using CALBEREL.EBCPatterns.flow;
using CALBEREL.XPhone.Commander.Api;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
    internal class ResolveContact
        {
            private readonly JobList _jobList;
            private readonly Map<ResolveContactRequest, Job> _map;
            private readonly UpdateRegistry _updateRegistry;
            private readonly MapVdcContact2ResolvedContact _map_VdcRes_2_Contact;
            private readonly GetPersistedJobs _getPersistedJobs;
            /// <summary>
            /// Characters that make a caller number usable; a number with none of them is dropped
            /// without being queued.
            /// </summary>
            private readonly List<char> _validChars;
            /// <summary>
            /// Holds the job most recently handed out by the job list for searching.
            /// </summary>
            private Job _currentJob = null;
            private const string LogPrefix = "ControlCTI.XPhone.ResolveContact - ";

            public event Action<string> Out_Log_Error;
            public event Action<string> Out_Log_Debug;
            public event Action<ResolvedContact> Out_ResolvedContact;

            public ResolveContact()
            {
                try
                {
                    _validChars = new List<char>() { '+','0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

                    _jobList = new JobList();
                    // The lambdas read this class's events only when they fire, so handlers
                    // attached after construction still receive the relayed messages.
                    _jobList.Out_Log_Debug += x => Out_Log_Debug(x);
                    _jobList.Out_Log_Error += x => Out_Log_Error(x);

                    // Each request field shown here is copied onto a new Job; any other Job
                    // members keep whatever the Job constructor gives them.
                    _map = new Map<ResolveContactRequest, Job>(x => new Job
                    {
                        CallerName = x.CallerName,
                        CallerNumber = x.CallerNumber,
                        Date = x.Date,
                        DocPages = x.DocPages,
                        EntryId = x.EntryId,
                        Kind = x.Kind,
                        Period = x.Period,
                        PhoneSettings = x.PhoneSettings,
                        StoreId = x.StoreId,
                        Time = x.Time
                    });

                    _updateRegistry = new UpdateRegistry();
                    _updateRegistry.Out_Log_Error += x => Out_Log_Error(x);

                    _getPersistedJobs = new GetPersistedJobs();
                    _getPersistedJobs.Out_Log_Debug += x => Out_Log_Debug(x);
                    _getPersistedJobs.Out_Log_Error += x => Out_Log_Error(x);

                    _map_VdcRes_2_Contact = new MapVdcContact2ResolvedContact();
                    _map_VdcRes_2_Contact.Out_Log_Error += x => Out_Log_Error(x);

                    // True when at least one character is in _validChars, e.g. "+49 30 123"
                    // passes, while "anonymous" has none and fails.
                    Func<Job, bool> IsNumberNormalizable = x => x.CallerNumber.ToList().Where(_validChars.Contains).Count() > 0;

                    // A mapped job that fails the check is dropped here without any log message.
                    _map.Output += (job) =>
                    {
                        if (IsNumberNormalizable(job))
                        {
                            _jobList.In_Execute(job);
                        }
                    };

                    // The job list pushes its current jobs out so UpdateRegistry can replace the
                    // stored copy.
                    _jobList.Out_Update_Registry += x => _updateRegistry.In_Execute(x);

                    // The job list decides when a job runs; SearchInCommander reports the end of
                    // each job back with In_JobFinished, also when the search throws.
                    _jobList.Out_Execute_Job += (x) =>
                    {
                        _currentJob = x;
                        SearchInCommander(x);
                    };

                    // Persisted jobs pass the same filter as new requests before they are queued.
                    _getPersistedJobs.Out_Jobs += (jobs) =>
                    {
                        jobs.ToList().ForEach(job =>
                        {
                            if (IsNumberNormalizable(job))
                            {
                                _jobList.In_Execute(job);
                            }
                        });
                    };
                }
                catch (Exception e)
                {
                    // A failure here leaves any later wiring steps undone.
                    Out_Log_Error(String.Format("{0}.{1} {2}", LogPrefix, System.Reflection.MethodBase.GetCurrentMethod().Name, e));
                }
            } // ctor

            /// <summary>
            /// The value is fixed at ten seconds, so the positive branch is taken and a span is
            /// returned.
            /// </summary>
            private TimeSpan? GetAutoStart()
            {
                TimeSpan result = TimeSpan.FromSeconds(Convert.ToInt32(10));
                if (result > TimeSpan.Zero)
                { return result; }
                else
                { return null; }
            }

            /// <summary>
            /// Being async void, it returns to the job-list handler at the first await, and its
            /// exceptions cannot reach the caller, so the catch below must log them and release the
            /// job.
            /// </summary>
            private async void SearchInCommander(Job aResolveContactRequest)
            {
                bool jobFinished = false;
                try
                {
                    // The channel is disposed when this block exits, after the result has been
                    // handed on.
                    using (var commanderApiChannel = new CommanderApiChannel(GetAutoStart()))
                    {
                        Out_Log_Debug("SearchInCommander: Enter");
                        VDCSearchResponse res = null;

                        ATUri atUri = default(ATUri);
                        var ParsableCallerNumber = aResolveContactRequest.CallerNumber;

                        // The check is case-insensitive: "0301234" becomes "tel:0301234", while
                        // "TEL:0301234" is left as is.
                        if (ParsableCallerNumber.ToLower().StartsWith("tel:") == false)
                        { ParsableCallerNumber = "tel:" + ParsableCallerNumber; }

                        // If the number cannot be parsed as a URI, a full-text search runs on the
                        // prefixed string instead.
                        if (ATUri.TryParse(ParsableCallerNumber, out atUri))
                        {
                            // Stays null for schemes other than Tel, so SearchAsync then gets
                            // no field restrictions.
                            VDCRequest request_telflex = null;
                            // Asks for six named attributes, and picks search fields by the job's
                            // Kind: fax number fields for "Fax", call number fields for "Sms" or
                            // "Voice". The comparison is case-sensitive, and any other Kind leaves
                            // SearchFields empty.
                            if (atUri.SchemeKind == ATUri.UriKind.Tel)
                            {
                                request_telflex = new VDCRequest();
                                request_telflex.SearchFields = new List<string>();
                                request_telflex.SpecificFields = new List<string>();
                                request_telflex.SpecificFields.Add("givenName");
                                request_telflex.SpecificFields.Add("sn");
                                request_telflex.SpecificFields.Add("mail");
                                request_telflex.SpecificFields.Add("telephoneNumber");
                                request_telflex.SpecificFields.Add("company");
                                request_telflex.SpecificFields.Add("department");
                                request_telflex.RequestMode = VDCRequestMode.Specific;
                                if (aResolveContactRequest.Kind.Equals("Fax"))
                                    request_telflex.SearchFields.AddRange((VDCFields.FaxNumberFields.Select(x => x.Name)));
                                if (aResolveContactRequest.Kind.Equals("Sms") || aResolveContactRequest.Kind.Equals("Voice"))
                                    request_telflex.SearchFields.AddRange((VDCFields.CallNumberFields.Select(x => x.Name)));
                            }
                            res = await commanderApiChannel.SearchAsync(atUri, request_telflex).ContinueWithThreadPool();
                        }
                        else
                        {
                            res = await commanderApiChannel.SearchFulltextAsync(ParsableCallerNumber, null).ContinueWithThreadPool();
                        }

                        if (res == null)
                        {
                            Out_Log_Debug("Result=NULL");
                        }

                        Out_Log_Debug(String.Format("{0}Done", LogPrefix));
                        // The flag is set before In_JobFinished so that, if mapping or emitting
                        // the contact throws, the catch does not report the job as finished a
                        // second time.
                        jobFinished = true;
                        _jobList.In_JobFinished();
                        // A contact is emitted when the result is null or holds contacts; a
                        // non-null result with no contacts emits nothing.
                        if (res == null || res.Contacts.Any())
                        {
                            Out_ResolvedContact(_map_VdcRes_2_Contact.In_Execute(res, aResolveContactRequest));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Out_Log_Error(String.Format("{0}.{1} {2}", LogPrefix, System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
                    if (!jobFinished)
                    {
                        _jobList.In_JobFinished();
                    }
                }
            }

            /// <summary>
            /// Entry point for a new request: map, then normalizability check, then the job list.
            /// </summary>
            public void In_Execute(ResolveContactRequest a_request)
            {
                _map.Input(a_request);
            }

            /// <summary>
            /// The loaded jobs come back through _getPersistedJobs.Out_Jobs and are queued as set
            /// up in the constructor.
            /// </summary>
            public void In_Execute_persisted_Resolve_Jobs()
            {
                _getPersistedJobs.In_Execute();
            }

            public void In_CleanUp()
            {
                Out_Log_Debug(String.Format("{0}In_CleanUp", LogPrefix));
                _jobList.In_CleanUp();
            }
        }
}
