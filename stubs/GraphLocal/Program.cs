// Stand-in for Microsoft Graph, the sign-in and Teams presence (see GraphStandIn.cs), as a program:
//   GraphLocal.exe <port> <data.json>                                   serves until stdin closes or a line is entered
//   XPHONE_LOGIN_URL=http://127.0.0.1:<port>/ GraphLocal.exe signin <clientId> <tenant> <user> <scope...>
//                                       signs the user in at a running stand-in and stores the token in the parts' token cache
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GraphLocal
{
    public static class Program
    {
        public static int Main(string[] a_args)
        {
            if (a_args.Length >= 5 && a_args[0] == "signin")
            {
                Console.WriteLine("Signed in: " + SignIn.Run(a_args[1], a_args[2], a_args[3], a_args.Skip(4).ToArray()));
                return 0;
            }
            if (a_args.Length != 2)
            {
                Console.Error.WriteLine("GraphLocal.exe <port> <data.json> | signin <clientId> <tenant> <user> <scope...>");
                return 1;
            }
            using (var standIn = new GraphStandIn(int.Parse(a_args[0]), JObject.Parse(File.ReadAllText(a_args[1]))))
            {
                standIn.Trace = Console.Out;
                Console.WriteLine("Graph stand-in at " + standIn.BaseUrl + "v1.0");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
