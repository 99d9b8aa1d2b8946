/*
 * Runs the ping, HTTP and TCP-port watch tasks end to end against loopback targets, then checks
 * the CSV monitor records and log lines they leave. Each test writes its task's INI file through
 * TestEnv, adds nodes to an EndpointOwner, takes a Mark and runs Watch once. It then reads back
 * the rows of its monitor class. Row picks one node's record by its node field. AssertSuccess and
 * AssertFailure read counts, times and message from the end of the record, since the number of
 * endpoint fields differs per watcher.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lorrevia.com.Bridge.Common;
using lorrevia.com.UCS.Common;
using lorrevia.com.UCS.Monitor;
using lorrevia.com.UCS.Watch;
using Xunit;

namespace UCSWatch.Tests
{
    /// <summary>
    /// Ping, HTTP and TCP-port tasks run through their WTC classes against 127.0.0.1 only.
    /// </summary>
    public class EndpointTests
    {
        /// <summary>
        /// One check, no retry and a 15 second timeout, shared by the HTTP and TCP-port tests, so a
        /// reachable node reports a success count of 1.
        /// </summary>
        private static readonly string[] s_OneCheck = { "[Enable]", "True", "[CheckCount]", "1", "[RetryCount]", "0", "[TimeoutMilliSeconds]", "15000" };

        // Record fields: class, watcher type, time, owner ID, owner code, node, display, endpoint value(s), counts, min, max, average, message.
        private static string[] Row(string[] inRows, string inNodeID)
        {
            // Each record is parsed as CSV, and only those whose field at index 5 (the node)
            // equals the given ID are kept.
            string[][] rows = inRows.Select(row => new CSV(row).Items).Where(items => items[5] == inNodeID).ToArray();
            // Exactly one record per node is required; on failure the message prints every record
            // so the test output shows what was written.
            Assert.True(rows.Length == 1, inNodeID + ": " + rows.Length + " records in\n" + string.Join("\n", inRows));
            return rows[0];
        }

        private static void AssertFailure(string[] inRow, string inMessageStart)
        {
            int n = inRow.Length;
            // The five fields before the message are success count, failure count, min, max and
            // average. A failure must read 0, 1, -1, -1, -1. Counting from the end keeps this
            // valid for one endpoint field (ping, HTTP) or two (TCP host and port).
            Assert.Equal(new[] { "0", "1", "-1", "-1", "-1" }, inRow.Skip(n - 6).Take(5).ToArray());
            Assert.StartsWith(inMessageStart, inRow[n - 1]);
        }

        private static void AssertSuccess(string[] inRow, string inSuccessCount, string inMessagePart)
        {
            int n = inRow.Length;
            // A failure record's -1 times still parse, but then fail the ordering check two lines
            // down.
            long min = long.Parse(inRow[n - 4]), max = long.Parse(inRow[n - 3]), average = long.Parse(inRow[n - 2]);
            // The success count must match the expected value, and the failure count must be 0.
            Assert.Equal(new[] { inSuccessCount, "0" }, new[] { inRow[n - 6], inRow[n - 5] });
            // Times must satisfy 0 <= min <= average <= max; the whole record is printed if they
            // do not.
            Assert.True(0 <= min && min <= average && average <= max, string.Join(",", inRow));
            Assert.Contains(inMessagePart, inRow[n - 1]);
        }

        [Fact]
        public void Ping_RecordsRepliesForLoopback_AndDNSFailureForUnknownName()
        {
            // Two checks per node and no retries, so the loopback node should report 2 successes.
            TestEnv.WriteINI("UCSPingWatch.ini", "[Enable]", "True", "[CheckCount]", "2", "[RetryCount]", "0", "[TimeoutMilliSeconds]", "2000");
            EndpointOwner owner = new EndpointOwner("OWNERID", "OWN");
            owner.AddAddress("P1", "Loopback", "127.0.0.1", false, DNSRecoveryTypeCode.None, CheckMethod.CheckFQDNTypeCode.None, HttpAutoRedirectTypeCode.Follow, 5, null);
            // Names under the reserved .invalid top-level domain do not resolve, which gives a DNS
            // failure record for P2.
            owner.AddAddress("P2", "Nowhere", "no-such-host.invalid", false, DNSRecoveryTypeCode.None, CheckMethod.CheckFQDNTypeCode.None, HttpAutoRedirectTypeCode.Follow, 5, null);
            Mark mark = new Mark();

            // TestEnv.Task takes the task code, the DLL type number and the interval in seconds,
            // as the InstallTask test in SettingsTests shows for the interval.
            new WTCPing(TestEnv.SRV(), TestEnv.Task("UCSPingWatch", 10, 300), new INIPingWatch(), owner, TestEnv.Service, "OWN").Watch();

            string[] rows = mark.Rows("MNTPing");
            string[] loopback = Row(rows, "P1");
            // Skips index 2, the time. It then compares class, watcher type, owner ID, owner code,
            // node, display and address.
            Assert.Equal(new[] { "MNTPing", "Ping", "OWNERID", "OWN", "P1", "Loopback", "127.0.0.1" }, loopback.Take(2).Concat(loopback.Skip(3).Take(5)));
            AssertSuccess(loopback, "2", "Reply from 127.0.0.1");
            AssertFailure(Row(rows, "P2"), "DNS Resolve Error : no-such-host.invalid");
            // The DNS failure is also logged under the owner code in the name#code | value layout
            // that UCSResource.GetMessage builds.
            Assert.Contains("\tOWN\tDNSRecovery#1000 | no-such-host.invalid | ", mark.Log());
        }

        [Fact]
        public void Http_CountsOnly200_FollowsRedirectsWithinLimits_AndRejectsBadTargets()
        {
            TestEnv.WriteINI("UCSHttpWatch.ini", s_OneCheck);
            // FreePort hands back a loopback port that was free a moment ago, and the HttpListener
            // then claims it.
            int port = FreePort();
            string url = "http://127.0.0.1:" + port + "/";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // A background thread cannot keep the test process alive if Serve stays blocked in
                // GetContext.
                Thread server = new Thread(() => Serve(listener)) { IsBackground = true };
                server.Start();

                EndpointOwner owner = new EndpointOwner("OWNERID", "OWN");
                // Every HTTP node uses the same owner, a display name of node plus " display", and
                // DNS recovery off. Only the target, redirect mode, redirect maximum and FQDN
                // check type vary.
                Action<string, string, HttpAutoRedirectTypeCode, int, CheckMethod.CheckFQDNTypeCode> add = (node, target, redirect, maximum, fqdnType) =>
                    owner.AddAddress(node, node + " display", target, true, DNSRecoveryTypeCode.None, fqdnType, redirect, maximum, null);
                // What each path returns is decided by Serve: /ok gives 200, /missing gives 404.
                // The /redir paths give 302 to /ok, /loop gives 302 to itself, and /bad gives 302
                // to an ftp URL.
                add("OK", url + "ok", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.None);
                add("NF", url + "missing", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.None);
                add("FW", url + "redir", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.None);
                add("AF", url + "redir2", HttpAutoRedirectTypeCode.AutoFollow, 5, CheckMethod.CheckFQDNTypeCode.None);
                add("NO", url + "redir3", HttpAutoRedirectTypeCode.None, 5, CheckMethod.CheckFQDNTypeCode.None);
                add("MX", url + "loop", HttpAutoRedirectTypeCode.Follow, 2, CheckMethod.CheckFQDNTypeCode.None);
                add("BL", url + "bad", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.None);
                // Same 200 URL as OK but with the ForPRINEZO FQDN check. The asserts expect an
                // invalid-IP-address failure and log code 2420.
                add("PR", url + "ok", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.ForPRINEZO);
                // A non-HTTP target; it fails with the same InvalidScheme message as a redirect to
                // ftp.
                add("IU", "ftp://127.0.0.1/", HttpAutoRedirectTypeCode.Follow, 5, CheckMethod.CheckFQDNTypeCode.None);
                Mark mark = new Mark();

                new WTCHttp(TestEnv.SRV(), TestEnv.Task("UCSHttpWatch", 11, 300), new INIHttpWatch(), owner, TestEnv.Service, "OWN").Watch();

                string[] rows = mark.Rows("MNTHttp");
                string log = mark.Log();
                string[] ok = Row(rows, "OK");
                Assert.Equal(new[] { "MNTHttp", "HttpCheck", "OWNERID", "OWN", "OK", "OK display", url + "ok" }, ok.Take(2).Concat(ok.Skip(3).Take(5)));
                AssertSuccess(ok, "1", url + "ok : 200");
                // A non-200 answer gives a message starting with the two characters backslash and
                // n. The URL and status code follow later in the message.
                AssertFailure(Row(rows, "NF"), "\\n");
                Assert.Contains(url + "missing : 404", Row(rows, "NF").Last());
                AssertSuccess(Row(rows, "FW"), "1", " : 200");
                // A redirect the watcher follows itself is logged as UCSHttpWatch code 2400, with
                // the source URL and the target URL.
                Assert.Contains("UCSHttpWatch#2400 | " + url + "redir | " + url + "ok", log);
                AssertSuccess(Row(rows, "AF"), "1", " : 200");
                // With AutoFollow, no 2400 line appears for redir2, yet the node still records one
                // success.
                Assert.DoesNotContain("#2400 | " + url + "redir2", log);
                // With redirect mode None, the 302 itself is the answer and counts as a failure.
                AssertFailure(Row(rows, "NO"), "\\n");
                Assert.Contains(url + "redir3 : 302", Row(rows, "NO").Last());
                AssertFailure(Row(rows, "MX"), "Redirect Maximum Error");
                // With a maximum of 2, /loop is logged as followed exactly twice. Code 2410 then
                // reports the limit with the source and target URL.
                Assert.Equal(2, log.Split('\n').Count(line => line.Contains("UCSHttpWatch#2400 | " + url + "loop | ")));
                Assert.Contains("UCSHttpWatch#2410 | " + url + "loop | " + url + "loop", log);
                AssertFailure(Row(rows, "BL"), "Invalid URL :InvalidScheme");
                Assert.Contains("UCSHttpWatch#2430 | " + url + "bad | ftp://127.0.0.1/", log);
                AssertFailure(Row(rows, "PR"), "An invalid IP Address was returned from Redirect");
                Assert.Contains("UCSHttpWatch#2420 | " + url + "ok", log);
                AssertFailure(Row(rows, "IU"), "Invalid URL :InvalidScheme");
                // No node in this run may log code 9997.
                Assert.DoesNotContain("#9997", log);
                // Stopping ends IsListening and makes Serve's blocked GetContext throw, so the
                // server thread returns.
                listener.Stop();
            }
        }

        [Fact]
        public void TCPPort_RecordsOKForListeningPort_AndNGForClosedOne()
        {
            TestEnv.WriteINI("UCSTCPPortWatch.ini", s_OneCheck);
            // This port is taken and released before the listener below starts, so nothing listens
            // on it when T2 is checked.
            int closedPort = FreePort();
            // Port 0 lets the OS choose. The listener stays started without ever accepting, which
            // is enough for a TCP connect to succeed.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int openPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                EndpointOwner owner = new EndpointOwner("OWNERID", "OWN");
                owner.AddAddress("T1", "Open", new TCPPortInfo("localhost", openPort), DNSRecoveryTypeCode.None, CheckMethod.CheckFQDNTypeCode.None);
                owner.AddAddress("T2", "Closed", new TCPPortInfo("127.0.0.1", closedPort), DNSRecoveryTypeCode.None, CheckMethod.CheckFQDNTypeCode.None);
                Mark mark = new Mark();

                new WTCTCPPort(TestEnv.SRV(), TestEnv.Task("UCSTCPPortWatch", 12, 300), new INITCPPortWatch(), owner, TestEnv.Service, "OWN").Watch();

                string[] rows = mark.Rows("MNTTCPPort");
                string[] open = Row(rows, "T1");
                // A TCP record has two endpoint fields, host and port, so six fields are compared
                // from index 3 where HTTP compares five.
                Assert.Equal(new[] { "MNTTCPPort", "UCSTCPPortWatch", "OWNERID", "OWN", "T1", "Open", "localhost", openPort.ToString() }, open.Take(2).Concat(open.Skip(3).Take(6)));
                AssertSuccess(open, "1", "127.0.0.1:" + openPort + " : Connected");
                string[] closed = Row(rows, "T2");
                // Index 8 is the port field, written for the closed node too.
                Assert.Equal(closedPort.ToString(), closed[8]);
                // A refused connection gives a failure record whose message starts with
                // backslash-n and later names the address and port.
                AssertFailure(closed, "\\n");
                Assert.Contains("127.0.0.1:" + closedPort + " : ", closed.Last());
            }
            finally
            {
                // Runs even when an assertion throws, so the listening port is always released.
                listener.Stop();
            }
        }

        /// <summary>
        /// Binds port 0 so the OS assigns a free loopback port, reads the number, then releases the
        /// port for the caller to bind.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Serve(HttpListener inListener)
        {
            while (inListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives. It throws once the listener is stopped or
                    // disposed, and the catch ends the thread.
                    context = inListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                HttpListenerResponse response = context.Response;
                // Any path beginning with /redir (redir, redir2, redir3) points to /ok. /loop
                // points to itself and /bad to an ftp URL; every other path gets no location.
                string location = path.StartsWith("/redir") ? "/ok" : path == "/loop" ? "/loop" : path == "/bad" ? "ftp://127.0.0.1/" : null;
                // A location means 302; otherwise /ok gives 200 and anything else 404. Close sends
                // the response with no body.
                response.StatusCode = location != null ? 302 : path == "/ok" ? 200 : 404;
                if (location != null)
                {
                    response.RedirectLocation = location;
                }
                response.Close();
            }
        }
    }
}
