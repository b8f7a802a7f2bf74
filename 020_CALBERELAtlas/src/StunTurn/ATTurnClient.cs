/*
 * Queries TURN or ICE servers and turns every outcome, failures included, into an
 * ATStunTurnMessage rather than an exception. There are two paths. In the HTTP path the caller
 * supplies an HttpClient, a request factory and a converter from the response body text to a
 * result; SendTurnServerRequestAsync checks them, sends the request, reads and logs the response,
 * converts it and disposes it. In the provider path a "turn:" or "turns:" URL is built from host
 * and port and passed to a provider object that is loaded by reflection from a library file next
 * to the executing assembly. Errors are logged as warnings and returned as the result's error
 * message.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Net;

namespace CALBEREL.Atlas.StunTurn
{
    public static class ATTurnClient
    {
        #region Constant Members

        const string NetworkLibraryName = @"AtlasNetworkLibrary.dll";

        #endregion

        #region Static Methods

        /// <summary>
        /// The returned task is the one from SendTurnServerRequestAsync, which already turns
        /// missing inputs, send failures and converter exceptions into error results.
        /// </summary>
        public static Task<ATStunTurnMessage> QueryTurnResultAsync(HttpClient a_client,
                                                                   Func<HttpRequestMessage> a_fnRequestMessageProvider,
                                                                   Func<string, ATStunTurnMessage> a_fnConvertResponse,
                                                                   IATLog a_logger = null)
        {
            var log = ATLogVerifier.Verify(a_logger);
            string errmsg = null;
            try
            {
                return SendTurnServerRequestAsync(a_client,
                                                  a_fnRequestMessageProvider,
                                                  a_fnConvertResponse,
                                                  log);
            }
            catch (Exception e)
            {
                errmsg = e.Message;
                log.WARNING(e);
            }

            // Carries the caught exception's message, so Success is false.
            return Task.FromResult(new ATStunTurnMessage(errmsg));
        }

        /// <summary>
        /// Example: host "relay.local", port 3478, secure true gives "turns:relay.local:3478". A
        /// null or empty hostname yields a completed error result before any provider is loaded.
        /// </summary>
        public static Task<ATStunTurnMessage> QueryTurnResultAsync(string a_hostname,
                                                                   int a_port,
                                                                   bool a_secureUrl,
                                                                   string a_username,
                                                                   string a_password,
                                                                   IATLog a_logger = null)
        {
            var log = ATLogVerifier.Verify(a_logger);

            string turnUrl = CreateTurnUrl(a_hostname,
                                           a_port,
                                           a_secureUrl);

            if (string.IsNullOrEmpty(turnUrl))
                return Task.FromResult(new ATStunTurnMessage("Err: invalid argument(hostname)."));

            return QueryTurnResultAsync(turnUrl,
                                        a_username,
                                        a_password,
                                        log);
        }

        /// <summary>
        /// Argument and provider failures return already completed tasks. GetIceServers is a
        /// blocking call, so it runs on the thread pool through Task.Run, and any exception it
        /// throws becomes an error result with the exception's message.
        /// </summary>
        public static Task<ATStunTurnMessage> QueryTurnResultAsync(string a_url, string a_username, string a_password, IATLog a_logger = null)
        {
            var log = ATLogVerifier.Verify(a_logger);
            string errmsg = null;

            if (string.IsNullOrEmpty(a_url))
                return Task.FromResult(new ATStunTurnMessage("Err: invalid argument(url)."));

            // A fresh provider is created on every call, which loads the library through
            // reflection each time.
            var turnProvider = CreateTurnProvider(log);
            if (turnProvider == null)
                return Task.FromResult(new ATStunTurnMessage("Err: Unable to create turn provider."));

            return Task.Run(() =>
            {
                try
                {
                    var result = turnProvider.GetIceServers(a_url, a_username, a_password);
                    return result;
                }
                catch (Exception e)
                {
                    errmsg = e.Message;
                    log.WARNING(e);
                }

                return new ATStunTurnMessage(errmsg);
            });
        }

        /// <summary>
        /// Returns null when the provider cannot be loaded.
        /// </summary>
        public static string GetTestString()
        {
            var turnProvider = CreateTurnProvider(null);
            if (turnProvider == null)
                return null;

            return turnProvider.GetTestString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Any failure, whether a missing library, a missing type or a wrong interface, gives null,
        /// so callers only need a null check.
        /// </summary>
        private static IATTurnProvider CreateTurnProvider(IATLog a_logger)
        {
            try
            {
                if (CreateNetworkLibraryClass("CALBEREL.Atlas.Lib.Net.TurnServerTest", out IATTurnProvider provider, a_logger))
                {
                    return provider;
                }
            }
            catch {}

            return null;
        }

        /// <summary>
        /// The ATTurnResult converter is accepted where a Func returning ATStunTurnMessage is
        /// expected because Func is covariant in its result type. Task.Run unwraps the inner task,
        /// so the caller awaits the final result.
        /// </summary>
        static Task<ATStunTurnMessage> GetTurnResultAsync(HttpClient a_client,
                                                          Func<HttpRequestMessage> a_fnRequestMessageProvider,
                                                          Func<string, ATTurnResult> a_fnConvertResponse,
                                                          IATLog a_logger)
        {
            var log = ATLogVerifier.Verify(a_logger);

            return Task.Run(() =>
            {
                return SendTurnServerRequestAsync(a_client,
                                                  a_fnRequestMessageProvider,
                                                  a_fnConvertResponse,
                                                  log);
            });
        }

        /// <summary>
        /// The client, request factory and converter are checked in that order. The first missing
        /// one yields an error result and a trace entry, and no request is sent.
        /// </summary>
        async static Task<ATStunTurnMessage> SendTurnServerRequestAsync(HttpClient a_client,
                                                                Func<HttpRequestMessage> a_fnRequestMessageProvider,
                                                                Func<string, ATStunTurnMessage> a_fnConvertResponse,
                                                                IATLog a_logger)
        {
            string errmsg;
            var log = ATLogVerifier.Verify(a_logger);

            var client = a_client;
            if (client == null)
            {
                errmsg = "No HttpClient provided.";
                log.TRACE(() => $"StunTurn: {errmsg}");
                return new ATStunTurnMessage(errmsg);
            }

            var fnCreateRequestMessage = a_fnRequestMessageProvider;
            if (fnCreateRequestMessage == null)
            {
                errmsg = "No HttpRequestMessage provided";
                log.TRACE(() => $"StunTurn: {errmsg}");
                return new ATStunTurnMessage(errmsg);
            }

            var convertResponseMessage = a_fnConvertResponse;
            if (convertResponseMessage == null)
            {
                errmsg = "No HttpReponseMessage converter provided.";
                log.TRACE(() => $"StunTurn: {errmsg}");
                return new ATStunTurnMessage(errmsg);
            }

            errmsg = null;
            // Declared outside the try so the finally block can dispose it whatever path is taken.
            HttpResponseMessage responseMessage = null;
            try
            {
                var request = fnCreateRequestMessage();
                if (request == null)
                    return new ATStunTurnMessage("HttpRequestMessage == null");

                // ResponseContentRead makes the send complete only after the whole body is
                // buffered. ConfigureAwait(false) keeps the continuation off any captured
                // synchronization context.
                var taskResponse = client.SendAsync(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);

                string json = null;
                responseMessage = await taskResponse;

                // get string content
                var stream = responseMessage.Content as StreamContent;
                // When the content is not a StreamContent, json stays null and the converter is
                // called with null.
                if (stream != null)
                {
                    var content = await stream.ReadAsStringAsync();
                    json = content;
                }

                // log basic and extended information
                if (isError(responseMessage))
                    log.WARNING(() => $"{toString(request)}{toString(responseMessage, json)}");
                else log.TRACE($"{toString(request)}{toString(responseMessage, json)}");

                // The converter runs inside the try, so its exceptions also become an error
                // result. The response is disposed only after the converter returns, but the
                // converter sees only the string.
                return convertResponseMessage(json);
            }
            catch (Exception e)
            {
                errmsg = e.Message;
                log.WARNING(e);
            }
            finally
            {
                // Runs after the return value has been computed, and DisposeSafe swallows its own
                // exceptions so disposal cannot replace that result.
                DisposeSafe(ref responseMessage);
            }

            return new ATStunTurnMessage(errmsg);
        }

        /// <summary>
        /// Loads the library from the directory of the executing assembly, resolves the type by its
        /// full name and creates it with its parameterless constructor. It returns true only when
        /// the instance is a T. An unknown class name makes GetType return null, so CreateInstance
        /// throws; that exception is logged and gives false.
        /// </summary>
        static bool CreateNetworkLibraryClass<T>(string a_className, out T a_instance, IATLog a_logger)
        {
            var log = ATLogVerifier.Verify(a_logger);

            a_instance = default(T);
            if (string.IsNullOrEmpty(a_className))
                return false;

            try
            {
                Assembly assembly = null;

                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                assembly = Assembly.LoadFrom(Path.Combine(path, NetworkLibraryName));
                var type = assembly.GetType(a_className);
                var a_object = Activator.CreateInstance(type);

                if (a_object is T)
                {
                    a_instance = (T)a_object;
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                log.WARNING(e);
            }

            return false;
        }

        /// <summary>
        /// Builds "protocol:host:port"; the port is inserted as given.
        /// </summary>
        static string CreateTurnUrl(string a_hostname, int a_port, bool a_useSecure)
        {
            if (string.IsNullOrEmpty(a_hostname))
                return null;

            string protocol = "turn";
            if (a_useSecure)
                protocol = "turns";

            return $"{protocol}:{a_hostname}:{a_port}";
        }
        /// <summary>
        /// Clears the caller's variable after disposal, and ignores any exception so the calling
        /// finally block cannot throw.
        /// </summary>
        static void DisposeSafe(ref HttpResponseMessage response)
        {
            try
            {
                response.SafeDispose();
                response = null;
            }
            catch { }
        }

        /// <summary>
        /// Writes Method and RequestUri between two "&lt;HttpRequest&gt;" marker lines. Both values
        /// go through the object overload of addLine.
        /// </summary>
        static string toString(HttpRequestMessage a_request)
        {
            if (a_request == null)
                return $"HttpRequest == null";

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("<HttpRequest>");
            addLine(sb, nameof(a_request.Method), a_request.Method);
            addLine(sb, nameof(a_request.RequestUri), a_request.RequestUri);
            sb.AppendLine("<HttpRequest>");

            return sb.ToString();
        }

        /// <summary>
        /// Writes only the first value of each header and skips headers with an empty name or an
        /// empty first value. A null or empty header collection yields just the two marker lines.
        /// </summary>
        static string toString(HttpRequestHeaders a_headers)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("<HttpRequestHeaders>");

            if (a_headers == null)
            {
                sb.AppendLine("<HttpRequestHeaders>");
                return sb.ToString();
            }

            if (a_headers.Count() < 1)
            {
                sb.AppendLine("<HttpRequestHeaders>");
                return sb.ToString();
            }

            foreach (var pair in a_headers)
            {
                var key = pair.Key;
                var value = pair.Value;

                if (string.IsNullOrEmpty(key))
                    continue;

                if (value == null)
                    continue;
                if (value.Count() < 1)
                    continue;

                string strValue = value.First();
                if (string.IsNullOrEmpty(strValue))
                    continue;

                addLine(sb, key, strValue);
            }

            sb.AppendLine("<HttpRequestHeaders>");

            return sb.ToString();
        }

        /// <summary>
        /// Without content it shows only status and reason. Otherwise the body is cut to its first
        /// 100 characters; for example, a 250-character body shows characters 0 to 99.
        /// </summary>
        static string toString(HttpResponseMessage a_response, string a_jsonContent = null)
        {
            if (a_response == null)
                return $"HttpResponse == null";

            if (a_jsonContent == null)
                return $"HttpResponse({a_response.StatusCode.ToString()},{a_response.ReasonPhrase ?? ""}).";

            string content = a_jsonContent.Length < 100 ? a_jsonContent : a_jsonContent.Substring(0, 100);
            return $"HttpResponse({a_response.StatusCode.ToString()},{a_response.ReasonPhrase ?? ""} - content({content}).";
        }

        /// <summary>
        /// A null builder or an empty key writes nothing and returns false; a null value is written
        /// as empty parentheses.
        /// </summary>
        static bool addLine(StringBuilder sb, string a_key, string a_value)
        {
            if (sb == null)
                return false;

            if (string.IsNullOrEmpty(a_key))
                return false;

            sb.AppendLine($"{a_key}({a_value??""})");
            return true;
        }

        /// <summary>
        /// A ToString that throws is treated like a null value, so logging cannot fail because of a
        /// bad value.
        /// </summary>
        static bool addLine(StringBuilder sb, string a_key, object a_value)
        {
            string strValue = null;
            if (a_value == null)
                return addLine(sb, a_key, strValue);

            try
            {
                strValue = a_value.ToString();
            }
            catch
            {
                strValue = null;
            }

            return addLine(sb, a_key, strValue);
        }

        /// <summary>
        /// A null response counts as an error. So does every status other than 200, 201 and 202;
        /// 204 NoContent, for example, is logged as a warning.
        /// </summary>
        static bool isError(HttpResponseMessage a_response)
        {
            if (a_response == null)
                return true;

            var status = a_response.StatusCode;

            if ((status == System.Net.HttpStatusCode.OK) ||
                (status == System.Net.HttpStatusCode.Created) ||
                (status == System.Net.HttpStatusCode.Accepted))
                return false;
            return true;
        }

        #endregion
    }
}
