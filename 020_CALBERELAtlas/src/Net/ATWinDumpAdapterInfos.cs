/*
 * Finds Wireshark's dumpcap.exe, runs it with "-D", and turns each line of its output into an
 * ATWinDumpAdapter kept in m_adapterlist. TryReload must run first: it resolves the executable
 * path, first in the given folder and then in the registry, chooses the regex, and fills the list
 * through TryGetDumpcapAdapter. The list and m_workingPattern are instance state shared by these
 * steps. After a load, TryGetDefaultLoopbackAdapter and TryGetDefaultStandardAdapter return the
 * first matching entry; before one, they report NotLoadedError.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace CALBEREL.Atlas.Net {
    public class ATWinDumpAdapterInfos {

        /// <summary>
        /// Null means "not loaded", which is what AdapterInfoLoaded tests; a successful run that
        /// parsed no lines leaves an empty list instead, so the lookups then fail with "No ...
        /// adapter found" rather than NotLoadedError.
        /// </summary>
        private List<ATWinDumpAdapter> m_adapterlist;
        /// <summary>
        /// Set by TryReload before parsing; a replacement pattern needs the groups "index", "name",
        /// "description" and "loopback", and a line whose "index" group is missing or not numeric
        /// is skipped.
        /// </summary>
        private Regex m_workingPattern;

        private const string NotLoadedError = "Adapter infos aren't loaded! Use 'TryReload'!";
        private const string NoLoopbackAdapter = "No loopback adapter found!";
        private const string NoStandardAdapter = "No standard adapter found!";
        private const string NoDumpcapFound = "'dumpcap.exe' was not found! Is the current Wireshark installed?";

        private const string DefaultDumpcapPath = @"C:\Program Files\Wireshark\";
        private const string WiresharkProgName = "wireshark";
        private const string DumpcapExe = "dumpcap.exe";

        CALBEREL.Atlas.Log.IATLog Log;

        /// <summary>
        /// Hands out the internal list itself, typed read-only, and null before a successful load.
        /// </summary>
        public IReadOnlyList<ATWinDumpAdapter> AdapterList {
            get {
                return m_adapterlist;
            }
        }

        public bool AdapterInfoLoaded {
            get {
                return m_adapterlist != null;
            }
        }

        /// <summary>
        /// "dumpcap -D" liefert für eine Schnittstelle (Zeile) eine Beschreibung in der folgenden Art:
        /// <para>1. \Device\NPF_Loopback (*) UX Network Dispatcher Virtual Miniport Driver</para>
        /// <para>2. \Device\NPF_{5DED40E8-D965-4F53-B928-AA9C2C32EF8D} (Intel(R) I210 Gigabit Network Connection Driver)</para>
        /// <para>Index => der Laufindex (immer eindeutig</para>
        /// <para>Name => "Loopback" oder "{5DED40E8-D965-4F53-B928-AA9C2C32EF8D}"</para>
        /// <para>Description => Adapterbezeichnung (theoretisch NULL, aber nur beim LoopBack-0-Adapter zu sehen, dann aber immer 1. Adapter)</para>
        /// <para>Loopback => TRUE|FALSE oder <code><see langword="null"/></code></para>
        /// </summary>
        private Regex m_adapterLineDefaultPattern = new Regex(@"^(?<index>[0-9]+)[.]\s+\\Device\\(?<name>NPF_(?<loopback>Loop[bB]ack)|\S+)(?:|\s*[(][*][)]\s*(?<description>.+(?<loopback>Loop[bB]ack)\sDriver|.+)|\s*[(](?<description>.+(?<loopback>Loop[bB]ack)\sDriver|.+)[)])$", RegexOptions.Compiled);

        /// <summary>
        /// Only sets up logging; nothing is loaded until TryReload is called.
        /// </summary>
        public ATWinDumpAdapterInfos(CALBEREL.Atlas.Log.IATLog a_log = null) {
            Log = CALBEREL.Atlas.Log.ATLogVerifier.Verify(a_log);
        }

        /// <summary>
        /// Erneut Adapterinformationen holen.
        /// </summary>
        /// <param name="a_errorMsg">
        /// Hier steht das Fehlermeldung, falls das erneute Laden nicht funktioniert hat.
        /// </param>
        public bool TryReload(out string a_errorMsg, Regex a_alternativePattern = null, string a_dumpcapPath = DefaultDumpcapPath) {
            a_errorMsg = "";
            m_workingPattern = null;
            Log.TRACE(() => $"Args {"a_alternativePattern"}:{a_alternativePattern};  {"a_dumpcapPath"}:{a_dumpcapPath}");
            try {
                // A whitespace-only path is replaced here, because VerifyAndGetDumpcapPath only
                // replaces null or empty.
                string dumpcapPath = (string.IsNullOrWhiteSpace(a_dumpcapPath)) ? DefaultDumpcapPath : a_dumpcapPath;
                try {
                    // On this early return m_adapterlist is not touched, so a list from an earlier
                    // successful load stays available.
                    dumpcapPath = VerifyAndGetDumpcapPath(dumpcapPath);
                } catch(Exception ex) {
                    a_errorMsg = ex.Message;
                    Log.ERROR(() => ex);
                    return false;
                }

                // A null alternative falls back to the default dumpcap line pattern.
                m_workingPattern = a_alternativePattern ?? m_adapterLineDefaultPattern;
                Log.TRACE(() => $"{"m_workingPattern"}:{m_workingPattern};  {"dumpcapPath"}:{dumpcapPath}");

                // Writes m_adapterlist directly through the out parameter; a failed run sets it to
                // null, so AdapterInfoLoaded turns false.
                return TryGetDumpcapAdapter(dumpcapPath, out m_adapterlist, out a_errorMsg);
            } catch (Exception ex) {
                Log.ERROR(() => ex);
                // Any other exception also discards the list, keeping "loaded" and "successful" in
                // step.
                m_adapterlist = null;
                a_errorMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        ///  Liefert den "einfachsten" lokalen LoopBack-Adapter.
        ///  (Der erste, der in der Liste steht.)
        /// </summary>
        public bool TryGetDefaultLoopbackAdapter(out ATWinDumpAdapter a_adapter, out string a_errorMsg) {
            a_adapter = null;
            a_errorMsg = "";
            if(!AdapterInfoLoaded) {
                a_errorMsg = NotLoadedError;
                return false;
            }

            try {
                // Scans in the order of AdapterList and returns the first entry flagged as
                // loopback.
                foreach(ATWinDumpAdapter adapter in m_adapterlist) {
                    if(adapter.IsLoopback) {
                        a_adapter = adapter;
                        return true;
                    }
                }
                // Reached when the list is empty or holds no loopback entry.
                Log.WARNING(() => NoLoopbackAdapter);
                a_errorMsg = NoLoopbackAdapter;
            } catch (Exception ex) {
                Log.ERROR(() => ex);
                a_errorMsg = ex.Message;
            }
            return false;
        }

        /// <summary>
        ///  Liefert den "einfachsten" lokalen StandardAdapter.
        ///  (Der erste, der in der Liste steht.)
        /// </summary>
        public bool TryGetDefaultStandardAdapter(out ATWinDumpAdapter a_adapter, out string a_errorMsg) {
            a_adapter = null;
            a_errorMsg = "";
            if(!AdapterInfoLoaded) {
                a_errorMsg = NotLoadedError;
                return false;
            }

            try {
                foreach(ATWinDumpAdapter adapter in m_adapterlist) {
                    // Any entry not flagged as loopback counts as a standard adapter.
                    if(!adapter.IsLoopback) {
                        a_adapter = adapter;
                        return true;
                    }
                }
                Log.WARNING(() => NoStandardAdapter);
                a_errorMsg = NoStandardAdapter;
            } catch (Exception ex) {
                Log.ERROR(() => ex);
                a_errorMsg = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Verifiziert den Path zu "dumpcap.exe"
        /// (falls wirklich ein Path angegeben, dann immer "dumpcap.exe" adden
        /// falls im angegebenen Ordner (mit OHNE dumpcap.exe) nichts gefunden wird, dann
        /// wird aus der Registry die Pathangabe ermittelt)
        /// </summary>
        private string VerifyAndGetDumpcapPath(string path) {
            // The path is treated as a folder; a path naming dumpcap.exe itself fails
            // Directory.Exists and falls through to the registry lookup.
            string dumpcapPath = string.IsNullOrEmpty(path) ? DefaultDumpcapPath : path;
            if (Directory.Exists(dumpcapPath)) {
                dumpcapPath = Path.Combine(dumpcapPath, DumpcapExe);
                if (File.Exists(dumpcapPath)) {
                    return dumpcapPath;
                }
            }
            try {
                dumpcapPath = null;
                string progkey;
                // Looks in the 32-bit App Paths view for the first subkey whose lower-cased name
                // starts with "wireshark" and reads its "Path" value as the folder.
                using (var appPaths = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\App Paths\")) {
                    // A missing App Paths key, no matching subkey or a missing "Path" value each
                    // raise an exception that the catch below converts.
                    progkey = appPaths.GetSubKeyNames().FirstOrDefault(x => x.ToLower().StartsWith(WiresharkProgName));
                    using (var tmpRGkey = appPaths.OpenSubKey(progkey)) {
                        dumpcapPath = tmpRGkey.GetValue(@"Path").ToString();
                    }

                    // An empty value, a missing folder or a missing dumpcap.exe each throw so that
                    // all failures take the same catch path.
                    if (string.IsNullOrEmpty(dumpcapPath)) {
                        throw new Exception();
                    }

                    if (!Directory.Exists(dumpcapPath)) {
                        throw new Exception();
                    }

                    dumpcapPath = Path.Combine(dumpcapPath, DumpcapExe);
                    if (!File.Exists(dumpcapPath)) {
                        throw new Exception();
                    }
                }
            } catch (Exception) {
                dumpcapPath = null;
                // Every failure reaches the caller as NoDumpcapFound, which TryReload passes on as
                // its error message.
                throw new ApplicationException(NoDumpcapFound);
            }
            return dumpcapPath;
        }

        /// <summary>
        /// Aufruf "dumpcap.exe -D" und Parsing aller Adapterinformationen.
        /// </summary>
        private bool TryGetDumpcapAdapter(string a_dumpcapPath, out List<ATWinDumpAdapter> a_adapter, out string a_error) {
            a_error = "";
            bool retVal = false;
            // Starts as an empty list, which is what a successful run with no matched lines
            // returns.
            a_adapter = new List<ATWinDumpAdapter>();
            Process dumpcap = null;
            try {
                dumpcap = new Process();

                //Aufruf: dumpcap.exe -D
                {
                    dumpcap.StartInfo.FileName = a_dumpcapPath;
                    dumpcap.StartInfo.Arguments = "-D";
                    // Shell execution must be off for stdout and stderr redirection to work.
                    dumpcap.StartInfo.UseShellExecute = false;
                    dumpcap.StartInfo.CreateNoWindow = true; //N.B.: Dies verhindert das Anzeigen einer Konsole
                    dumpcap.StartInfo.RedirectStandardOutput = true;
                    dumpcap.StartInfo.RedirectStandardError = true;
                    dumpcap.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    dumpcap.Start();
                    Log.TRACE(() => "Call => "+dumpcap.StartInfo.FileName+" "+dumpcap.StartInfo.Arguments);
                }

                // Keyed by dumpcap's index; if an index repeats, only the first line with it is
                // kept.
                Dictionary<int, ATWinDumpAdapter> adapterCollection = new Dictionary<int, ATWinDumpAdapter>();
                while (!dumpcap.StandardOutput.EndOfStream) {
                    //Gefundener Interface-Name, zB "1. \Device\NPF_Loopback (*) UX Network Dispatcher Virtual Miniport Driver" 
                    string line = dumpcap.StandardOutput.ReadLine();
                    if (!string.IsNullOrEmpty(line)) {
                        Log.TRACE(() => "Line => "+line);
                        // Example: "1. \Device\NPF_Loopback (*) UX Network Dispatcher Virtual
                        // Miniport Driver" gives index 1, name "NPF_Loopback", loopback "Loopback"
                        // and the text after "(*)" as description; a line in the form "2.
                        // \Device\NPF_{...} (text)" gives the text inside the parentheses as
                        // description and no loopback capture.
                        var match = m_workingPattern.Match(line);
                        if (match.Success) {
                            bool isLoopback = false;
                            string name = "empty", description = "";
                            // An index that can't be parsed becomes -1, and that line is dropped
                            // below.
                            if (!int.TryParse(match.Groups["index"].ToString(), out int dindex)) {
                                dindex = -1;
                            }
                            if(!string.IsNullOrWhiteSpace(match.Groups["name"]?.ToString())) {
                                name = match.Groups["name"].ToString();
                            }
                            if (!string.IsNullOrWhiteSpace(match.Groups["description"]?.ToString())) {
                                description = match.Groups["description"].ToString();
                            }
                            if (!string.IsNullOrWhiteSpace(match.Groups["loopback"]?.ToString())) {
                                // The comparison is case-insensitive, so the pattern's "Loopback"
                                // and "LoopBack" both set the flag.
                                isLoopback = match.Groups["loopback"].ToString().ToLower() == "loopback";
                            }

                            if (dindex != -1 && !adapterCollection.ContainsKey(dindex)) {
                                var wdai = new ATWinDumpAdapter(dindex, name, description, isLoopback);
                                Log.TRACE(() => "ATWinDumpAdapter => "+wdai.ToString());
                                adapterCollection.Add(dindex, wdai);
                            }
                        } else {
                            // A line that doesn't match is only logged; parsing continues with the
                            // next line.
                            Log.ERROR(() => "Could not match '" +line+"' with patter '"+m_workingPattern.ToString()+"'");
                        }
                    }
                }
                // Stderr is read after stdout is exhausted, and its text is returned even on
                // success, so TryReload can return true with a non-empty message.
                a_error = dumpcap.StandardError.ReadToEnd();
                // Waits at most five seconds for exit, then releases the Process object either
                // way.
                dumpcap.WaitForExit(5000);
                dumpcap.Close();

                // With zero parsed adapters the empty list from the start is kept rather than
                // null.
                if (adapterCollection.Count > 0) {
                    a_adapter = adapterCollection.Values.ToList();
                }

                retVal = true;
            } catch (Exception ex) {
                Log.ERROR(() => ex);
                // Keeps any stderr text already read and appends the exception message on a new
                // line.
                if (string.IsNullOrEmpty(a_error)) {
                    a_error = ex.Message;
                } else {
                    a_error = $"{a_error}\r\n{ex.Message}";
                }
                if (dumpcap != null) {
                    dumpcap.Close();
                }
            }
            // Only a failed run returns null, which TryReload stores as "not loaded".
            if (!retVal) {
                a_adapter = null;
            }
            return retVal;
        }

    }
}
