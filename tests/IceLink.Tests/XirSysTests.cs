/*
 * Tests the two XirSys ICE server clients against a local HTTP listener. The listener answers with
 * canned JSON bodies in turn and records each request's method, path, query and Authorization
 * header. The tests check the request shape, the parsing of ICE servers and the error message for
 * a failing status.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VALMEBEX.IceLink;
using Xunit;

namespace IceLink.Tests
{
    public class XirSysTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so each test gets
        /// its own listener, which Dispose closes.
        /// </summary>
        private readonly HttpListener m_listener = new HttpListener();

        public void Dispose()
        {
            m_listener.Close();
        }

        /// <summary>
        /// Answers each request with the next body and records "METHOD path?query Authorization".
        /// </summary>
        private string StartServer(List<string> requests, params string[] bodies)
        {
            // Binding port 0 lets the system pick a free port, which is released again so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            m_listener.Start();
            // The loop serves exactly one request per body, in order, then ends; a further request
            // gets no answer and Wait times out.
            Task.Run(() =>
            {
                foreach (var body in bodies)
                {
                    var context = m_listener.GetContext();
                    // The list is written on the server thread and read by the test thread, hence
                    // the lock.
                    lock (requests)
                    {
                        requests.Add($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {context.Request.Headers["Authorization"]}");
                    }
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return $"http://127.0.0.1:{port}";
        }

        private static T Wait<T>(Future<T> future)
        {
            var done = new ManualResetEventSlim();
            // Success and failure both set the event, so Wait always returns; a failure is then
            // rethrown as the future's exception.
            future.Then(r => done.Set(), x => done.Set());
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no answer");
            if (future.State == FutureState.Failure)
            {
                throw future.Exception;
            }
            return future.Result;
        }

        [Fact]
        public void V3_ParsesIceServersFromLocalAnswer_AndRejectsErrorStatus()
        {
            var requests = new List<string>();
            var baseUrl = StartServer(requests,
                "{\"v\":{\"iceServers\":[{\"url\":\"stun:stun.local:3478\"},{\"url\":\"turn:turn.local:3478\",\"username\":\"u1\",\"credential\":\"c1\"},{\"url\":\"turn:half.local\",\"username\":\"u2\"}]},\"s\":\"ok\"}",
                "{\"v\":\"Unauthorized\",\"s\":\"error\"}");
            // The endpoint path followed by the application name forms the PUT path /_turn/app.
            var client = new VALMEBEX.IceLink.XirSys.V3.Client("ident", "secret", "app") { Endpoint = baseUrl + "/_turn/" };

            var servers = Wait(client.GetIceServers());

            // V3 sends the credentials as HTTP Basic authentication, the base64 of "ident:secret".
            Assert.Equal("PUT /_turn/app Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ident:secret")), requests[0]);
            Assert.Equal(3, servers.Length);
            Assert.Equal("stun:stun.local:3478", servers[0].Url);
            Assert.Null(servers[0].Username);
            Assert.Equal("u1", servers[1].Username);
            Assert.Equal("c1", servers[1].Password);
            // a partial credential pair is dropped
            Assert.Equal("turn:half.local", servers[2].Url);
            Assert.Null(servers[2].Username);

            var ex = Assert.Throws<Exception>(() => Wait(client.GetIceServers()));
            // A status "s" of "error" produces "XirSys: error" followed by the text in "v".
            Assert.Equal("XirSys: error Unauthorized", ex.Message);
        }

        [Fact]
        public void V2_SendsCredentialsInQuery_AndParsesIceServers()
        {
            var requests = new List<string>();
            var baseUrl = StartServer(requests,
                "{\"s\":200,\"d\":{\"iceServers\":[{\"url\":\"turn:turn.local\",\"username\":\"u\",\"credential\":\"c\"}]}}",
                "{\"s\":401,\"e\":\"bad ident\"}");
            // The ident contains "&" to check that it is escaped in the query.
            var client = new VALMEBEX.IceLink.XirSys.V2.Client("id&x", "secret", "example.org") { Endpoint = baseUrl + "/ice" };

            var servers = Wait(client.GetIceServers());

            // V2 puts ident, secret and domain into the query, escaping "&" as %26, and adds
            // default application and room and secure=1. It sends no Authorization header, so the
            // recorded line ends in a space.
            Assert.Equal("GET /ice?ident=id%26x&secret=secret&domain=example.org&application=default&room=default&secure=1 ", requests[0]);
            Assert.Single(servers);
            Assert.Equal("c", servers[0].Password);
            // A numeric error status with an "e" text gives "XirSys: " followed by the status and
            // that text.
            Assert.Equal("XirSys: 401 bad ident", Assert.Throws<Exception>(() => Wait(client.GetIceServers())).Message);
        }
    }
}
