/*
 * Exercises the core runtime pieces: operation logging with its event cache and exception
 * behaviours, enum serialisation through SerialisableEnum names, the ThreadManager work queue, the
 * CSV writer, and running an external process. Each test builds what it needs itself. It then
 * checks the visible outcome: cached event text, serialised strings, output order, written bytes
 * or the thrown exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Operations;
using Evtalor.ThirdParty.ClassLibraries.Csv;
using Serilog.Events;
using Xunit;

namespace Evtalor.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Minimal operation, used both as a root built by the factory and as a child given a
        /// parent.
        /// </summary>
        internal sealed class TestOperation : OperationBase
        {
            private TestOperation(string className, string methodName) : base(className, methodName) { }

            internal TestOperation(string className, string methodName, OperationBase parent) : base(className, methodName, parent) { }

            /// <summary>
            /// Leads each message's prefix, followed by class and method: the class "CoreTests" and
            /// method "Run" give this namespace then ".CoreTests.Run:", as the first cached event
            /// shows.
            /// </summary>
            protected override string NamespaceName => "Evtalor.Tests";
        }

        private sealed class TestLegacyOperation : LegacyOperationBase
        {
            internal TestLegacyOperation(string methodName) : base(methodName) { }
        }

        public enum Colour
        {
            /// <summary>
            /// The first name is the one written. A second name, as on DarkBlue, is an alternative:
            /// it is written only when Serialise is passed true, and it is accepted when reading.
            /// </summary>
            [SerialisableEnum("red")] Red,
            [SerialisableEnum("dark-blue", "navy")] DarkBlue,
        }

        [Flags]
        public enum Access
        {
            [SerialisableEnum("none")] None = 0,
            [SerialisableEnum("read")] Read = 1,
            [SerialisableEnum("write")] Write = 2,
        }

        [Fact]
        public void Operation_caches_its_events_and_handles_exceptions_by_behaviour()
        {
            // WithOwnCache makes the operation keep its events for GetCachedEvents. The child,
            // built with this operation as parent, logs into the same cache, which gives four
            // events in all.
            using (var operation = OperationFactory.Default.Build<TestOperation>("CoreTests", "Run").WithOwnCache())
            {
                operation.Information("Processing {Count} items", 2);
                using (var child = new TestOperation("Child", "Step", operation))
                {
                    child.Warning("Child warning");
                }

                var ex = new InvalidOperationException("boom");
                // ReportSummary logs the error with the exception's message appended and no
                // exception attached, and does not throw. Rethrow logs with the exception attached
                // and throws the same instance.
                operation.HandleException(ex, "Step failed", HandleExceptionBehaviour.ReportSummary);
                var thrown = Assert.Throws<InvalidOperationException>(() => operation.HandleException(ex, "Fatal", HandleExceptionBehaviour.Rethrow));
                Assert.Same(ex, thrown);

                var events = operation.GetCachedEvents();
                // Order of events: information, the child's warning, the summary error, then the
                // rethrow error.
                Assert.Equal(4, events.Count);
                Assert.Contains("Evtalor.Tests.CoreTests.Run: Processing 2 items", events[0].Message);
                Assert.Equal(LogEventLevel.Warning, events[1].Level);
                Assert.Contains("Evtalor.Tests.Child.Step: [WRN] Child warning", events[1].Message);
                Assert.Contains("[ERR] Step failed: boom", events[2].Message);
                Assert.Null(events[2].Exception);
                Assert.Same(ex, events[3].Exception);
            }
        }

        [Fact]
        public void Cancellation_is_not_rethrown_when_the_behaviour_says_so()
        {
            using (var operation = OperationFactory.Default.Build<TestOperation>("CoreTests", "Cancel"))
            {
                // DoNotRethrowCancellation keeps OperationCanceledException from being thrown
                // despite the Throw flag; other types, such as TimeoutException, are still thrown.
                operation.HandleException(new OperationCanceledException(), "Cancelled",
                    HandleExceptionBehaviour.Report | HandleExceptionBehaviour.Throw | HandleExceptionBehaviour.DoNotRethrowCancellation);
                Assert.Throws<TimeoutException>(() => operation.HandleException(new TimeoutException(), "Timed out",
                    HandleExceptionBehaviour.Report | HandleExceptionBehaviour.Throw | HandleExceptionBehaviour.DoNotRethrowCancellation));
            }
        }

        [Fact]
        public void Enum_is_written_and_read_back_through_its_serialisable_names()
        {
            Assert.Equal("dark-blue", Colour.DarkBlue.Serialise());
            Assert.Equal("navy", Colour.DarkBlue.Serialise(true));
            Assert.Equal(Colour.DarkBlue, "dark-blue".Deserialise<Colour>());
            Assert.Equal(Colour.DarkBlue, "navy".Deserialise(Colour.Red));
            // An unknown name falls back to the default passed in, without an exception.
            Assert.Equal(Colour.Red, "green".Deserialise(Colour.Red));
            Assert.Equal(Colour.DarkBlue, "DARK-BLUE".DeserialiseCaseInsensitive(Colour.Red));
        }

        [Fact]
        public void Flags_enum_combination_is_written_and_read_back()
        {
            var text = (Access.Read | Access.Write).Serialise();
            // Flag names are joined with " | ", and the same text parses back to the combination.
            Assert.Equal("read | write", text);
            Assert.Equal(Access.Read | Access.Write, text.Deserialise<Access>());
        }

        [Fact]
        public void Thread_manager_keeps_handler_exceptions_as_output_and_starts_nothing_after_cancel()
        {
            using (var block = new AuditedBlock(new TestLegacyOperation("CoreTests.Threads")))
            {
                // Five items are queued before Start; an exception from the handler becomes an
                // output entry instead of stopping the run.
                var manager = new ThreadManager(block);
                for (int i = 1; i <= 5; i++)
                    manager.AddToInputQueue(i);

                manager.Start((m, input) =>
                {
                    if ((int)input == 2) throw new InvalidOperationException("bad item");
                    // Cancelling while item 3 is handled still lets that item return, but items 4
                    // and 5 are never started. The output therefore holds three entries: 1, the
                    // exception, and 3.
                    if ((int)input == 3) m.Cancel();
                    return input;
                }, 1, "process the items");
                manager.WaitToComplete();

                var output = manager.GetOutputList();
                Assert.True(manager.Cancelled);
                Assert.Equal(3, output.Count);
                Assert.Equal(1, output[0]);
                Assert.IsType<InvalidOperationException>(output[1]);
                Assert.Equal(3, output[2]);
            }
        }

        [Fact]
        public void Csv_quotes_a_field_that_needs_it()
        {
            using (var memory = new MemoryStream())
            {
                // NewLine set to "\n" and a UTF-8 encoding without a byte order mark make the
                // written bytes match the expected string exactly.
                var stream = new StreamWriter(memory, new UTF8Encoding(false)) { NewLine = "\n" };
                using (var writer = new CsvWriter(stream))
                {
                    writer.AddField("name", "Name");
                    writer.AddField("note", "Note");
                    writer.StartRecord();
                    writer["name"] = "Ann";
                    // A field with a comma and quotes is wrapped in quotes, with each inner quote
                    // doubled; the header row uses the display names given to AddField.
                    writer["note"] = "He said \"hi\", then left";
                    writer.FinishRecord();
                }
                stream.Flush();

                Assert.Equal("Name,Note\nAnn,\"He said \"\"hi\"\", then left\"\n", Encoding.UTF8.GetString(memory.ToArray()));
            }
        }

        [Fact]
        public async Task External_process_with_much_error_output_runs_to_completion()
        {
            // Writes 100000 bytes to standard error and exits with 3, which is more output than a
            // typical pipe buffer holds unless it is drained while waiting.
            var startInfo = new FileInfo("/bin/sh").BuildStartInfo("-c \"yes failed | head -c 100000 >&2; exit 3\"");
            var run = Task.Run(() => Assert.Throws<ApplicationException>(() => startInfo.RunProcessToCompletion()));

            // WhenAny returns the run task only if it ends within 30 seconds, so a hang fails the
            // test instead of blocking it.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))));
            // The non-zero exit code becomes an ApplicationException whose message begins with the
            // error output.
            Assert.StartsWith("The external process failed to complete: failed\n", (await run).Message);
        }
    }
}
