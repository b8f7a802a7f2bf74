/*
 * Runs ping and HTTP GET checks concurrently and turns their outcomes into raw results, per-type
 * summaries and a text report. RunChecksAsync starts one thread-pool task per target. Each task
 * calls TestPingConnectivity or TestHttpConnectivityAsync, and the HTTP path goes on through
 * ProcessHttpStatusCode. Every path adds an ATConnectivityCheckResult to the shared Results bag,
 * which is complete only once RunChecksAsync's tasks have all finished. GetResultAggregate
 * condenses that bag with special cases for proxy trouble, and GetResultString builds its report
 * from the aggregate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Net {
  /// <summary>
  /// A class to test internet connectivity.
  /// </summary>
  public sealed class ATInternetConnectivity
  {
    /// <summary>
    /// The check tasks add to this bag at the same time, hence a thread-safe collection; it has no
    /// order, so readers sort or group it.
    /// </summary>
    ConcurrentBag<ATConnectivityCheckResult> Results { get; } = new ConcurrentBag<ATConnectivityCheckResult>();

    /// <summary>
    /// Proxy for HTTP checks; null means each request keeps its own default proxy, and the 407 and
    /// aggregate branches test it to tell a missing proxy from a misconfigured one.
    /// </summary>
    WebProxy m_webProxy;

    /// <summary>
    /// Web gives "&lt;br&gt;" and three non-breaking spaces; Default and any other value give the
    /// platform newline and a tab.
    /// </summary>
    static (string newLine, string showTab) GetFormat(ATConnectivityStringFormat a_format) =>
      a_format switch {
        ATConnectivityStringFormat.Default => (Environment.NewLine, "\t"),
        ATConnectivityStringFormat.Web => ("<br>", "&nbsp;&nbsp;&nbsp;"),
        _ => (Environment.NewLine, "\t")
      };

    /// <summary>
    /// Default targets: two IPv4 pings, two HTTP GETs and two IPv6 pings, started in list order but
    /// finishing in any order.
    /// </summary>
    List<(string target, ATConnectivityCheckType type)> m_targets =
      new List<(string target, ATConnectivityCheckType type)>() { ("8.8.8.8", ATConnectivityCheckType.PingV4),
                                                                  ("8.8.4.4", ATConnectivityCheckType.PingV4),
                                                                  ("http://www.google.com", ATConnectivityCheckType.HttpGet),
                                                                  ("http://www.bing.com", ATConnectivityCheckType.HttpGet),
                                                                  ("2001:4860:4860::8888", ATConnectivityCheckType.PingV6),
                                                                  ("2001:4860:4860::8844", ATConnectivityCheckType.PingV6)
      };

    public ATInternetConnectivity(WebProxy a_proxy) => m_webProxy = a_proxy;

    /// <summary>
    /// Appends the given tests to the default targets, or replaces them when runPredefinedTests is
    /// false; duplicates are kept.
    /// </summary>
    public ATInternetConnectivity(WebProxy a_proxy,
                                  IEnumerable<(string target, ATConnectivityCheckType type)> a_tests,
                                  bool runPredefinedTests = true) : this(a_proxy)
    {

      if (!runPredefinedTests)
      {
        m_targets.Clear();
      }
      foreach (var item in a_tests)
      {
        m_targets.Add(item);
      }
    }

    /// <summary>
    /// Runs the predefined connectivity tests and returns the instance holding their results.
    /// </summary>
    public static async Task<ATInternetConnectivity> RunChecksAsync(WebProxy a_proxy = null,
                                                                    bool a_aggregateResults = true,
                                                                    IProgress<(int current, int total, ATConnectivityCheckResult sendResult)> a_progress = null)
    {

      // Uses the proxy-only constructor, so only the default targets run here.
      var instance = new ATInternetConnectivity(a_proxy);
      var tasks = new List<Task>();

      // Start requests
      for (int i = 0; i < instance.m_targets.Count; i++)
      {
        // Copies the loop index on each iteration so every lambda keeps its own position;
        // capturing i itself would let the tasks read its later values. count is 1-based, so the
        // third target reports 3.
        int count = i+1;
        var t = Task.Run(async () => {
          // Other check types, such as plain Ping, fall to default, record nothing and report no
          // progress.
          switch (instance.m_targets[count-1].type)
          {
            case ATConnectivityCheckType.PingV4:
            case ATConnectivityCheckType.PingV6:
              await instance.TestPingConnectivity(instance.m_targets[count - 1].target);                
              // Reports the target's position and the total, not how many checks have finished,
              // and attaches no result; since tasks finish in any order, (5, 6) may arrive before
              // (1, 6).
              a_progress?.Report((count, instance.m_targets.Count, null));
              break;

            case ATConnectivityCheckType.HttpGet:
              await instance.TestHttpConnectivityAsync(instance.m_targets[count - 1].target);
              a_progress?.Report((count, instance.m_targets.Count, null));
              break;
            default:
              break;
          }
        });
        tasks.Add(t);
      }

      // Waits for every check so the returned instance's Results is complete.
      await Task.WhenAll(tasks.ToArray());

      return instance;
    }

    async Task TestPingConnectivity(string a_target)
    {
      await Task.Run(async () => {
        // Starts as generic Ping so a target that fails to parse is still recorded, under that
        // type rather than PingV4 or PingV6.
        var checkType = ATConnectivityCheckType.Ping;
        bool decodedIp;
        IPAddress ip;

        decodedIp = IPAddress.TryParse(a_target, out ip);

        try {
          if (!decodedIp) {
            // An unparsable target throws here and lands in the catch below as a failed ping
            // result.
            throw new ArgumentException(ResX.Ids_Connectivity_InvalidIp(a_target) ?? "");
          }

          var pingSender = new Ping();
          PingReply reply;

          switch (ip.AddressFamily) {
            case System.Net.Sockets.AddressFamily.InterNetwork:
              checkType = ATConnectivityCheckType.PingV4;
              break;
            case System.Net.Sockets.AddressFamily.InterNetworkV6:
              checkType = ATConnectivityCheckType.PingV6;
              break;
            default:
              throw new ArgumentException(ResX.Ids_Connectivity_InvalidIp(a_target) ?? "");
          }

          reply = await pingSender.SendPingAsync(ip, 2000 /*milliseconds*/);

          if (reply.Status == IPStatus.Success) {
            Results.Add(new ATConnectivityCheckResult(true, checkType, ATConnectivityResultType.Success, ResX.Ids_Connectivity_PingSuccessful(a_target) ?? ""));
          }
          else {
            // Non-success statuses such as TimedOut become OtherFailure with the status name in
            // the message.
            Results.Add(new ATConnectivityCheckResult(false, checkType, ATConnectivityResultType.OtherFailure, ResX.Ids_Connectivity_PingFailed(a_target, reply.Status.ToString()) ?? ""));
          }
        }
        catch (Exception exc) {
          Results.Add(new ATConnectivityCheckResult(false, checkType, ATConnectivityResultType.OtherFailure, ResX.Ids_Connectivity_PingFailed(a_target, exc.Message) ?? ""));
        }
      });
    }

    async Task TestHttpConnectivityAsync(string a_target)
    {

      string host = a_target;

      // GetResponse blocks, so the request runs on a thread-pool task that this method awaits.
      var taskRequest = Task.Run(() => {

        WebRequest request = WebRequest.Create(host);

        // After 5000 ms the request fails with a WebException whose Response can be null.
        request.Timeout = 5000;
        WebResponse response = null;
        try {

          // Falls back to the request's own default proxy when none was configured.
          request.Proxy = m_webProxy ?? request.Proxy;
          response = request.GetResponse();

          ProcessHttpStatusCode(host, response, request.Proxy);
        }
        catch
          (WebException e) {
          // Certificate problems arrive as an AuthenticationException inside the WebException and
          // are recorded as CertificateFailure without a status code.
          if (e.InnerException is AuthenticationException) {
            Results.Add(new ATConnectivityCheckResult(false,
              ATConnectivityCheckType.HttpGet,
              ATConnectivityResultType.CertificateFailure,
              ResX.Ids_Connectivity_GET_RequestFailed(host) + ". " + ResX.Ids_Connectivity_CertificateFailure + ": " + e.InnerException.Message)
              );
          }
          else {
            // Error responses such as 404 or 407 still carry a response, so their status code goes
            // through the same classification; a null Response maps to 408 there.
            ProcessHttpStatusCode(host, e.Response, request.Proxy);
          }
        }
        catch
          (Exception exc) {
          Console.WriteLine(exc.Message);
          Results.Add(new ATConnectivityCheckResult(false,
            ATConnectivityCheckType.HttpGet,
            ATConnectivityResultType.OtherFailure,
            ResX.Ids_Connectivity_GET_RequestFailed(host) + ": " + exc.Message ));
        }
        finally {
          response?.Close();
        }
      });

      await taskRequest;
    }

    void ProcessHttpStatusCode(string a_host, WebResponse a_reply, IWebProxy a_webProxy)
    {
      try
      {
        // A null reply yields null through the null-conditional, which falls back to 408
        // RequestTimeout; a timed-out request therefore ends in the default branch as "Http Status
        // 408".
        int status = (int)(((HttpWebResponse)a_reply)?.StatusCode ?? HttpStatusCode.RequestTimeout);

        switch (status)
        {
          case 200: //HTTP 200 OK
            Results.Add(new ATConnectivityCheckResult(true, ATConnectivityCheckType.HttpGet, ATConnectivityResultType.Success,
              ResX.Ids_Connectivity_GET_RequestSuccessful(a_host) ?? ""));
            break;

          case 407: //HTTP 407 Proxy Authentication Required
            // Reported as a proxy requirement when no proxy is configured, otherwise as a proxy
            // configuration failure; both use ProxyAuthFailure, which GetResultAggregate puts
            // ahead of every other result.
            if (m_webProxy == null)
            {
              Results.Add(new ATConnectivityCheckResult(false, ATConnectivityCheckType.HttpGet, ATConnectivityResultType.ProxyAuthFailure,
                ResX.Ids_Connectivity_ProxyRequired ?? ""));
            }
            else
            {
              Results.Add(new ATConnectivityCheckResult(false, ATConnectivityCheckType.HttpGet, ATConnectivityResultType.ProxyAuthFailure,
                ResX.Ids_Connectivity_ProxyConfigFailure ?? ""));
            }

            break;
          default:
            // Any other status, for example 404, becomes OtherFailure with the numeric code
            // appended.
            Results.Add(new ATConnectivityCheckResult(false, ATConnectivityCheckType.HttpGet, ATConnectivityResultType.OtherFailure,
              $"{ResX.Ids_Connectivity_GET_RequestFailed(a_host)}: Http Status {status}."));
            break;
        }
      }
      catch (NullReferenceException exc)
      {
        Results.Add(new ATConnectivityCheckResult(false, ATConnectivityCheckType.HttpGet, 
          ATConnectivityResultType.NoResponse,
          ResX.Ids_Connectivity_GET_RequestFailed(a_host) + ": " + exc.Message));
      }
    }

    public IEnumerable<ATConnectivityCheckResult> GetResultRaw() =>
      Results.OrderBy(x => x.CheckedConnectivityType).AsEnumerable();

    public IEnumerable<ATConnectivityCheckResult> GetResultAggregate(ATConnectivityStringFormat a_format = ATConnectivityStringFormat.Default)
    {
      // Aggreate results on CheckType; default -> Success, first Failure
      var checks = new List<ATConnectivityCheckResult>();

      // special case is proxy authentication failure
      var fmt = GetFormat(a_format);

      // A proxy authentication failure outranks everything else: the first one found in the bag is
      // returned alone.
      if (Results.Any(x => x.ResultType == ATConnectivityResultType.ProxyAuthFailure))
      {
        var res = Results.First(x => x.ResultType == ATConnectivityResultType.ProxyAuthFailure);
        checks.Add(new ATConnectivityCheckResult(false, res.CheckedConnectivityType,
          ATConnectivityResultType.ProxyAuthFailure, res.Message));
        return checks;
      }

      // special case Http Get & NoResponse w/o proxy settings -> maybe cert related
      bool allGetNoResponse =
        Results.Where(x => x.CheckedConnectivityType == ATConnectivityCheckType.HttpGet).All(x => x.ResultType == ATConnectivityResultType.NoResponse);
      // All is true on an empty sequence, so this also holds when there are no HttpGet results.
      // The early return happens only with no certificate failure and a proxy set.
      if (allGetNoResponse)
      {
        bool anyCertError = Results.Any(x =>x.ResultType == ATConnectivityResultType.CertificateFailure);
        
        if (!anyCertError && m_webProxy != null)
        {
          checks.Add(new ATConnectivityCheckResult(false, ATConnectivityCheckType.HttpGet,
            ATConnectivityResultType.NoResponse, ResX.Ids_Connectivity_ProxyConfigFailure ?? ""));
          return checks;
        }
      }

      // Gives one result per check type: success if any check of that type succeeded, with a
      // different message when all did, and failure only when none did.
      checks.AddRange(Results.GroupBy(x => x.CheckedConnectivityType).Select(x => {

        if (x.All(y => y.Success))
        {
          return new ATConnectivityCheckResult(true, x.Key, ATConnectivityResultType.Success, ResX.Ids_Connectivity_AllTestsPassed(x.Key) ?? "");
        }
        else if (x.Any(y => y.Success))
        {
          return new ATConnectivityCheckResult(true, x.Key, ATConnectivityResultType.Success, ResX.Ids_Connectivity_TestPassed(x.Key) ?? "");
        }
        else
        {
          // Puts each failure message on its own indented line; with Default format and messages A
          // and B the text is "\t", newline, "\tA", newline, "\tB".
          return new ATConnectivityCheckResult(false, x.Key, ATConnectivityResultType.OtherFailure,
            ResX.Ids_Connectivity_AllTestsFailed(x.Key, x.Aggregate(fmt.showTab, (aggr, current) => $"{aggr}{fmt.newLine}{fmt.showTab}{current.Message}")) ?? "");
        }
      }).OrderBy(x => x.CheckedConnectivityType));
      return checks;
    }

    public string GetResultString(ATConnectivityStringFormat a_format = ATConnectivityStringFormat.Default, bool a_withHeader = true)
    {
      var fmt = GetFormat(a_format);
      var results = GetResultAggregate(a_format);

      string header = string.Empty;
      // All on an empty list is true, so with no results the positive summary is used.
      if (results.All(x => x.Success))
      {
        header = ResX.Ids_ConnectivityPositiveSummary;
      }
      else
      {
        header = ResX.Ids_Connectivity_ConnectivityFailureHeader;
      }

      // When everything passed, only the header is returned; otherwise each aggregate message
      // follows on its own line.
      var result = results.All(x => x.Success) ? header : header + fmt.newLine + string.Join(fmt.newLine, results.Select(x => x.Message));
      return result;
    }

    /// <summary>
    /// True for an empty bag, while GetResultAnyTestPassed below is false for one.
    /// </summary>
    public bool GetResultAllTestsPassed() => Results.All(x => x.Success);
    public bool GetResultAnyTestPassed() => Results.Any(x => x.Success);

    ConcurrentBag<(bool, string)> GetConcurrentBag() => new ConcurrentBag<(bool, string)>();
  }
}
