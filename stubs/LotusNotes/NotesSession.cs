// Stand-in for the Lotus Notes client's session (ProgID Notes.NotesSession; host automation object, not
// served). What the real client reads from the user's ID, notes.ini, mail file and address book is held in
// static data here: UserName, Environment, MailDatabase and Directory; IniFile names a notes.ini to keep the
// environment in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Notes
{
    [ComVisible(true)]
    [ProgId("Notes.NotesSession")]
    public class NotesSession
    {
        /// <summary>The user's canonical name, e.g. CN=Jane Doe/O=Org.</summary>
        public static string UserName { get; set; } = "CN=" + System.Environment.UserName;

        /// <summary>notes.ini variables; names without a leading '$' are stored as written.</summary>
        public static Dictionary<string, string> Environment { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static NotesDatabase MailDatabase { get; set; } = new NotesDatabase(string.Empty, "mail.nsf");

        /// <summary>Address book: person name (any of its forms) to internet mail address.</summary>
        public static Dictionary<string, string> Directory { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string CommonUserName => new NotesName(UserName).Common;

        public string username => UserName;

        public NotesDbDirectory GetDbDirectory(string a_server) => new NotesDbDirectory();

        public NotesDirectory GetDirectory(string a_server) => new NotesDirectory();

        public NotesName CreateName(object a_name) => new NotesName(Convert.ToString(a_name));

        public NotesDateTime CreateDateTime(string a_dateTime) => new NotesDateTime(DateTime.Parse(a_dateTime, CultureInfo.CurrentCulture));

        /// <summary>
        /// The notes.ini file the environment is kept in ("[Notes]", then Name=Value lines), as the client keeps it; null:
        /// Environment alone.
        /// </summary>
        public static string IniFile { get; set; }

        /// <summary>a_system true reads the variable as written, false with a leading '$'.</summary>
        public string GetEnvironmentString(string a_name, bool a_system)
        {
            ReadIniFile();
            return Environment.TryGetValue(a_system ? a_name : "$" + a_name, out string value) ? value : string.Empty;
        }

        public void SetEnvironmentVar(string a_name, object a_value, bool a_system)
        {
            ReadIniFile();
            string name = a_system ? a_name : "$" + a_name, value = Convert.ToString(a_value, CultureInfo.InvariantCulture);
            Environment[name] = value;
            if (IniFile == null)
                return;
            var lines = File.Exists(IniFile) ? File.ReadAllLines(IniFile).ToList() : new List<string> { "[Notes]" };
            int index = lines.FindIndex(l => l.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                lines.Add(name + "=" + value);
            else
                lines[index] = name + "=" + value;
            File.WriteAllLines(IniFile, lines);
        }

        private static void ReadIniFile()
        {
            if (IniFile == null || !File.Exists(IniFile))
                return;
            foreach (string line in File.ReadAllLines(IniFile).Where(l => l.Contains("=")))
                Environment[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }
    }

    /// <summary>A hierarchical name: "CN=Jane Doe/OU=Sales/O=Org", "Jane Doe/Sales/Org" or "Jane Doe".</summary>
    public class NotesName
    {
        private readonly string[] m_parts;

        internal NotesName(string a_name)
        {
            m_parts = (a_name ?? string.Empty).Split('/').Select(p => p.Contains("=") ? p.Substring(p.IndexOf('=') + 1) : p).ToArray();
        }

        public string Common => m_parts[0];

        public string Abbreviated => string.Join("/", m_parts);

        public string Canonical => m_parts.Length == 1
            ? m_parts[0]
            : string.Join("/", m_parts.Select((p, i) => (i == 0 ? "CN=" : i == m_parts.Length - 1 ? "O=" : "OU=") + p));
    }

    public class NotesDirectory
    {
        /// <summary>Null when the name is not in the directory; else the mail info, index 7 the internet address.</summary>
        public object[] GetMailInfo(string a_name, bool a_getServerInfo, bool a_errorOnMultipleMatches)
        {
            if (string.IsNullOrEmpty(a_name) || !NotesSession.Directory.TryGetValue(a_name, out string address))
                return null;
            var info = Enumerable.Repeat((object)string.Empty, 8).ToArray();
            info[0] = a_name;
            info[7] = address;
            return info;
        }
    }

    public class NotesDateTimeAdjuster
    {
        internal DateTime Value;

        /// <summary>A COM client may call adjustday as a property get: InvokeMember("adjustday", GetProperty, ..., { days }).</summary>
        [IndexerName("adjustday")]
        public object this[int a_days]
        {
            get
            {
                Value = Value.AddDays(a_days);
                return null;
            }
        }
    }

    public class NotesDateTime : NotesDateTimeAdjuster
    {
        internal NotesDateTime(DateTime a_value)
        {
            Value = a_value;
        }

        public DateTime lslocaltime => Value;

        public void adjustday(int a_days) => Value = Value.AddDays(a_days);
    }
}
