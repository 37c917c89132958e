/*
 * Integration tests that drive the runtime support library against real system services and check
 * its results through a second, independent path. Registry wrappers are cross-checked with
 * Microsoft.Win32.Registry. The DNS client queries a small UDP server hosted in the test. The
 * framed TCP helper talks to a ClientConnectionManagerBase subclass that echoes each message.
 * Logging settings from arguments, registry and environment are turned into Serilog minimum
 * levels, and the event log helpers run against a temporary store. Each test creates uniquely
 * named keys, variables or directories and removes or restores them in a finally block, because
 * registry and environment are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Exceptions;
using Microsoft.Win32;
using Serilog.Events;
using Xunit;
using RuntimeDns = Evtalor.RuntimeSupport.Dns;

namespace Evtalor.Tests
{
    public class RuntimeSupportTests
    {
        /// <summary>
        /// Builds a fresh key path under Software\Evtalor.Tests from a GUID in "N" form (32 hex
        /// digits, no dashes), so tests never reuse or collide on a key.
        /// </summary>
        private static string NewKeyName() => @"Software\Evtalor.Tests\" + Guid.NewGuid().ToString("N");

        private static void DeleteKey(RegistryHive hive, string name)
        {
            // Splits at the last backslash into parent path and leaf name, e.g.
            // Software\Evtalor.Tests\abc gives parent Software\Evtalor.Tests and leaf abc.
            int split = name.LastIndexOf('\\');
            // OpenKey returns null for a key that does not exist, as the first test asserts, and
            // the null-conditional call below turns cleanup of a never-created key into a no-op.
            using (var parent = RegistryKeyEx.OpenKey(hive, name.Substring(0, split), true))
            {
                // The second argument is the recursive flag, as in the named recursive: true call
                // in the first test, so child keys left by a failed test are removed too.
                parent?.DeleteSubKey(name.Substring(split + 1), true);
            }
        }

        [Fact]
        public void RegistryKeyEx_values_sub_keys_and_deletes_are_seen_by_Microsoft_Win32_Registry()
        {
            string root = NewKeyName();
            try
            {
                using (var key = RegistryKeyEx.CreateKey(RegistryHive.CurrentUser, root + @"\Child\Grandchild"))
                {
                    // Non-ASCII and XML-special characters check that string values round-trip
                    // unchanged between the wrapper and the managed registry API.
                    key.SetValue("Name", "Wörld <&>");
                    key.SetValue("Count", 42);
                    // 5000000000 exceeds the Int32 range, so it is stored as a 64-bit value; the
                    // managed check below expects RegistryValueKind.QWord.
                    key.SetValue("Big", 5000000000L);
                    key.SetValue("Data", new byte[] { 1, 2, 3 });
                }

                using (var key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, root + @"\Child\Grandchild", true))
                {
                    // Reads with lowercase "name" although the value was written as "Name", so the
                    // lookup is expected to ignore case.
                    Assert.Equal("Wörld <&>", key.GetValue<string>("name", null));
                    Assert.Equal(42, key.GetValue("Count", 0));
                    Assert.Equal(5000000000L, key.GetValue("Big", 0L));
                    Assert.Equal(new byte[] { 1, 2, 3 }, key.GetValue<byte[]>("Data", null));
                    // Sorted before comparing because only the set of names is asserted, not the
                    // order the wrapper enumerates them in.
                    Assert.Equal(new[] { "Big", "Count", "Data", "Name" }, key.EnumerateValues().Select(v => v.Name).OrderBy(n => n));
                    key.DeleteValue("Count");
                    // After DeleteValue the extended getter is expected to return null rather than
                    // throw.
                    Assert.Null(key.GetValueEx("Count"));
                }

                // The managed API must see the same data and the deletion, proving the wrapper
                // writes the real registry rather than a private copy.
                using (var managed = Registry.CurrentUser.OpenSubKey(root + @"\Child\Grandchild"))
                {
                    Assert.Equal("Wörld <&>", managed.GetValue("Name"));
                    Assert.Equal(RegistryValueKind.QWord, managed.GetValueKind("Big"));
                    Assert.Null(managed.GetValue("Count"));
                }

                // The reverse direction: a key written by Microsoft.Win32.Registry must be
                // readable through the wrapper.
                using (var managed = Registry.CurrentUser.CreateSubKey(root + @"\FromMono"))
                {
                    managed.SetValue("Text", "written by Mono");
                }

                using (var key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, root, true))
                {
                    Assert.Equal("written by Mono", key.OpenSubKey("FromMono").GetValue("Text"));
                    // A non-recursive delete of a key that still has children must throw; only the
                    // recursive call on the next line removes it.
                    Assert.Throws<RegistryKeyNotEmptyException>(() => key.DeleteSubKey("Child"));
                    key.DeleteSubKey("Child", recursive: true);
                    // Only the managed-created key remains, and the wrapper is expected to report
                    // its name in lowercase.
                    Assert.Equal(new[] { "frommono" }, key.EnumerateSubKeys());
                }

                Assert.Null(RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, root + @"\Child"));
            }
            finally
            {
                DeleteKey(RegistryHive.CurrentUser, root);
            }
        }

        [Fact]
        public void RegistryKeyEx_32_bit_view_of_HKLM_software_is_the_Wow6432Node_key()
        {
            // The 32-bit and 64-bit views only differ for a 64-bit process, so the test first
            // insists on one.
            Assert.True(Environment.Is64BitProcess);
            string name = "Evtalor.Tests." + Guid.NewGuid().ToString("N");
            try
            {
                // The same relative path is written once through each view with a different value,
                // so a read can tell which physical key it reached.
                using (var key = RegistryKeyEx.CreateKey(OpenRegistryKeyOption.Use32BitView, RegistryHive.LocalMachine, @"SOFTWARE\" + name))
                {
                    key.SetValue("View", "32-bit");
                }

                using (var key = RegistryKeyEx.CreateKey(OpenRegistryKeyOption.Use64BitView, RegistryHive.LocalMachine, @"SOFTWARE\" + name))
                {
                    key.SetValue("View", "64-bit");
                }

                using (var key = RegistryKeyEx.OpenKey(OpenRegistryKeyOption.Use32BitView, RegistryHive.LocalMachine, @"SOFTWARE\" + name))
                {
                    Assert.Equal("32-bit", key.GetValue("View"));
                }

                // For a 64-bit process, Windows redirects the 32-bit view of HKLM\SOFTWARE to the
                // WOW6432Node subkey, so the value written through the 32-bit view must appear
                // there.
                using (var managed = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\" + name))
                {
                    Assert.Equal("32-bit", managed.GetValue("View"));
                }

                using (var managed = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + name))
                {
                    Assert.Equal("64-bit", managed.GetValue("View"));
                }
            }
            finally
            {
                // Both physical keys are deleted because each view created its own copy.
                DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\" + name);
                DeleteKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\" + name);
            }
        }

        /// <summary>A DNS server on 127.0.0.1 answering MX, SRV and TXT questions for one domain.</summary>
        private sealed class TestDnsServer : IDisposable
        {
            /// <summary>
            /// Binding to port 0 lets the OS pick a free loopback port; EndPoint reports the port
            /// actually assigned.
            /// </summary>
            private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            private readonly Thread _thread;

            internal TestDnsServer()
            {
                // A background thread does not keep the test process alive if Dispose is never
                // reached.
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            internal IPEndPoint EndPoint => (IPEndPoint)_udp.Client.LocalEndPoint;

            private void Serve()
            {
                try
                {
                    // Serves one datagram at a time until Dispose closes the socket, which makes
                    // Receive throw SocketException or ObjectDisposedException; both end the loop
                    // quietly.
                    while (true)
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        byte[] query = _udp.Receive(ref remote);
                        byte[] reply = Answer(query);
                        _udp.Send(reply, reply.Length, remote);
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            /// <summary>
            /// Parses just enough of the query to answer: the question name starts after the
            /// 12-byte header and is a run of length-prefixed labels ended by a zero byte.
            /// </summary>
            private static byte[] Answer(byte[] query)
            {
                int end = 12;
                while (query[end] != 0) end += query[end] + 1;
                // The two bytes after the terminating zero are the question type (15 MX, 33 SRV,
                // 16 TXT); any other type gets a reply with no answers.
                int type = (query[end + 1] << 8) | query[end + 2];
                // Skips the zero byte, the two type bytes and the two class bytes, so end marks
                // the end of the question section.
                end += 5;

                var answers = new List<byte[]>();
                if (type == 15)
                {
                    // MX data is a 16-bit preference then the exchange name; preferences 10 and 20
                    // are what the test reads back after sorting.
                    answers.Add(Record(15, Concat(U16(10), Name("mail1.example.test"))));
                    answers.Add(Record(15, Concat(U16(20), Name("mail2.example.test"))));
                }
                else if (type == 33)
                {
                    // SRV data is priority 0, weight 5, port 443 and the target name, in that
                    // order.
                    answers.Add(Record(33, Concat(U16(0), U16(5), U16(443), Name("autodiscover.example.test"))));
                }
                else if (type == 16)
                {
                    byte[] text = Encoding.ASCII.GetBytes("v=spf1 include:spf.protection.outlook.com -all");
                    // A TXT string is one length byte then the text, so this text must stay under
                    // 256 bytes.
                    answers.Add(Record(16, Concat(new[] { (byte)text.Length }, text)));
                }

                // The reply reuses the query's header and question, which keeps the transaction ID
                // so the client can match it to its request.
                var reply = new List<byte>(query.Take(end));
                // Sets the header flags to a standard response with recursion desired and
                // available and no error.
                reply[2] = 0x81;
                reply[3] = 0x80;
                reply[6] = 0;
                // Answer count is written only to its low byte, which holds because at most two
                // answers are ever built.
                reply[7] = (byte)answers.Count;
                // Question count is left as copied; authority and additional counts are zeroed
                // because none are sent.
                reply[8] = reply[9] = reply[10] = reply[11] = 0;
                answers.ForEach(reply.AddRange);
                return reply.ToArray();
            }

            private static byte[] Record(int type, byte[] data) =>
                Concat(new byte[] { 0xC0, 12 }, U16(type), U16(1), new byte[] { 0, 0, 1, 0 }, U16(data.Length), data);

            private static byte[] U16(int value) => new[] { (byte)(value >> 8), (byte)value };

            private static byte[] Name(string name) =>
                name.Split('.').SelectMany(label => new[] { (byte)label.Length }.Concat(Encoding.ASCII.GetBytes(label))).Concat(new byte[] { 0 }).ToArray();

            private static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

            public void Dispose() => _udp.Close();
        }

        [Fact]
        public void Dns_client_looks_up_MX_SRV_and_TXT_records_at_the_configured_server()
        {
            using (var server = new TestDnsServer())
            {
                // With caching disabled every lookup goes to the test server's endpoint.
                var client = new RuntimeDns.DnsClient(new RuntimeDns.DnsClientOptions().WithoutCache().WithServers(server.EndPoint));

                var mx = client.LookupMxRecords("example.test", sort: true, removeTrailingFullStops: true);
                Assert.Equal(new[] { "mail1.example.test", "mail2.example.test" }, mx.Select(r => r.Exchange));
                Assert.Equal(new ushort[] { 10, 20 }, mx.Select(r => r.Preference));

                var srv = client.LookupSrvRecords("_autodiscover._tcp.example.test");
                Assert.Equal(443, srv.Single().Port);
                // StartsWith allows a trailing full stop on the target, which this call does not
                // ask to remove.
                Assert.StartsWith("autodiscover.example.test", srv.Single().NameTarget);

                var txt = client.LookupTxtRecords("example.test");
                Assert.Equal("v=spf1 include:spf.protection.outlook.com -all", txt.Single().Text);
            }
        }

        private sealed class ReplyingServer : ClientConnectionManagerBase
        {
            /// <summary>
            /// Listens only on loopback at the given port.
            /// </summary>
            internal void Start(int port) => StartListening(IPAddress.Loopback, port);

            internal void Stop()
            {
                // The listener is stopped before clients are dropped, so no new connection can
                // arrive during the disconnect.
                StopListening();
                DisconnectAllClients(true);
            }

            protected override ClientHandlerBase BuildClientHandler(TcpClient client) => new ReplyingHandler(this, client);
        }

        private sealed class ReplyingHandler : ClientHandlerBase
        {
            internal ReplyingHandler(ClientConnectionManagerBase manager, TcpClient client) : base(manager, client)
            {
            }

            protected override bool HandleReceivedMessage(NetworkStreamHandler handler, string data, OperationBase parentOperation)
            {
                // Echoes the received text wrapped in a Reply element, so each reply shows exactly
                // which request produced it.
                handler.SendMessage("<Reply>" + data + "</Reply>", parentOperation);
                return true;
            }
        }

        [Fact]
        public void CommsHelper_exchanges_a_framed_request_and_reply_with_a_client_connection_manager()
        {
            // Reserves a free port by letting a throwaway listener bind port 0, then releases it
            // for the server under test.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new ReplyingServer();
            server.Start(port);
            try
            {
                // The reply carries no block markers, so the helper is expected to add framing on
                // send and strip it on receive; non-ASCII text checks the encoding both ways.
                string reply = CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, TimeSpan.FromSeconds(10), "<Request>Status ünïcode</Request>");
                Assert.Equal("<Reply><Request>Status ünïcode</Request></Reply>", reply);

                // Two framed requests sent in one write get one reply each.
                const string Start = "##!! DATA BLOCK START !!##", End = "##!! DATA BLOCK END !!##";
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 10000;
                    // The raw client frames requests itself with the same markers, encoded as
                    // UTF-16 (Encoding.Unicode), and sends two blocks in one write.
                    byte[] requests = Encoding.Unicode.GetBytes(Start + "<A />" + End + Start + "<B />" + End);
                    stream.Write(requests, 0, requests.Length);

                    string expected = Start + "<Reply><A /></Reply>" + End + Start + "<Reply><B /></Reply>" + End;
                    var received = new MemoryStream();
                    var buffer = new byte[4096];
                    // Reads until the byte count of the expected text arrives or the server closes
                    // the stream, since the two replies may come in any number of chunks.
                    while (received.Length < Encoding.Unicode.GetByteCount(expected))
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read == 0)
                            break;
                        received.Write(buffer, 0, read);
                    }

                    Assert.Equal(expected, Encoding.Unicode.GetString(received.ToArray()));
                }
            }
            finally
            {
                server.Stop();
            }

            // Once the server has stopped, connecting to the same port must surface as
            // TcpServerUnavailableException.
            Assert.Throws<TcpServerUnavailableException>(() =>
                CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, TimeSpan.FromSeconds(2), "<Request />"));
        }

        private static LogEventLevel MinimumLevel(ILoggingConfiguration configuration)
        {
            using (var logger = Serilog.LoggerConfigurationExtensions.SetMinimumLevelFrom(new Serilog.LoggerConfiguration(), configuration).CreateLogger())
            {
                // Returns the lowest of Verbose, Debug and Information that the built logger
                // accepts; a configuration above Information would make First throw.
                return new[] { LogEventLevel.Verbose, LogEventLevel.Debug, LogEventLevel.Information }.First(logger.IsEnabled);
            }
        }

        [Fact]
        public void Logging_configuration_from_command_line_registry_and_environment_gives_Serilog_levels()
        {
            // "/verbose" alone maps to Debug, while "/RawData" through
            // ExtendedLoggingConfiguration maps to Verbose.
            var fromArguments = new LoggingConfiguration(new[] { "/verbose", "/LogFile=service.log" });
            Assert.Equal("service.log", fromArguments.LogFileName);
            Assert.Equal(LogEventLevel.Debug, MinimumLevel(fromArguments));
            Assert.Equal(LogEventLevel.Verbose, MinimumLevel(ExtendedLoggingConfiguration.Build(new[] { "/RawData" })));

            string keyName = NewKeyName();
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(keyName))
                {
                    key.SetValue("Registry Logging", "yes");
                    key.SetValue("Log File", "registry.log");
                }

                var fromRegistry = new LoggingConfiguration(new string[0]);
                // useLocalMachine: false reads the settings from HKCU under the test's own key.
                fromRegistry.UpdateFromRegistry(keyName, useLocalMachine: false);
                Assert.Equal("registry.log", fromRegistry.LogFileName);
                // A "yes" string for Registry Logging is expected to enable raw data logging,
                // which also lowers the minimum level to Verbose.
                Assert.Equal(true, fromRegistry.RawDataLogging);
                Assert.Equal(LogEventLevel.Verbose, MinimumLevel(fromRegistry));
            }
            finally
            {
                DeleteKey(RegistryHive.CurrentUser, keyName);
            }

            // Environment variables are process-wide, so they are cleared in finally to keep them
            // out of other tests.
            Environment.SetEnvironmentVariable("LOG_FILE", "environment.log");
            Environment.SetEnvironmentVariable("VERBOSE_LOGGING", "true");
            try
            {
                var fromEnvironment = new WebAppSettings().LoggingConfiguration;
                Assert.Equal("environment.log", fromEnvironment.LogFileName);
                Assert.Equal(LogEventLevel.Debug, MinimumLevel(fromEnvironment));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOG_FILE", null);
                Environment.SetEnvironmentVariable("VERBOSE_LOGGING", null);
            }
        }

        [Fact]
        public void Event_log_helpers_create_list_and_delete_a_source_in_Monos_local_event_log()
        {
            string store = Path.Combine(Path.GetTempPath(), "evtalor-eventlog-" + Guid.NewGuid().ToString("N"));
            // The previous value is kept so finally can restore it exactly, including null when it
            // was unset.
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // A "local:" path keeps this test's event log in a temporary directory rather than the
            // machine's log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                string source = "EvtalorTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.Equal(CreateEventSourceResult.Success, EventLogUtilities.CreateEventSource(source, EventLogUtilities.EVTALOR_LOG_NAME));
                // Creating the same source twice must report SourceAlreadyExists instead of
                // failing.
                Assert.Equal(CreateEventSourceResult.SourceAlreadyExists, EventLogUtilities.CreateEventSource(source, EventLogUtilities.EVTALOR_LOG_NAME));

                EventLog.WriteEntry(source, "Deployment cycle completed", EventLogEntryType.Information);
                var entries = EventLogUtilities.GetSourceEntries(source);
                Assert.Equal("Deployment cycle completed", entries.Single().Message);
                // Releases the returned entries once the message has been checked.
                EventLogUtilities.DisposeEventLogEntriesCollection(entries);

                Assert.Equal(DeleteEventSourceResult.Success, EventLogUtilities.DeleteEventSource(source));
                // A second delete must report SourceDoesNotExist, and the log itself is removed
                // only after its source is gone.
                Assert.Equal(DeleteEventSourceResult.SourceDoesNotExist, EventLogUtilities.DeleteEventSource(source));
                Assert.Equal(DeleteEvtalorLogResult.Success, EventLogUtilities.DeleteEvtalorLog());
                Assert.Null(EventLogUtilities.FindEvtalorLog());
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
                if (Directory.Exists(store))
                {
                    Directory.Delete(store, true);
                }
            }
        }
    }
}
