/*
 * Drives the plugin's EntryPoint the way the POS would and checks what reaches the POS log and
 * Sentry. The constructor sends the console, where the stub ConsoleLog writes, into a StringWriter
 * and sets host details in PluginContext.Operations. Each test then creates and disposes an
 * EntryPoint and asserts on the captured text or on recorded Sentry events.
 */
namespace Plugin.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Resto.Front.Api;
    using Sentry;
    using Serilog;
    using Xunit;

    /// <summary>
    /// One class, so the tests that share Log.Logger, SentrySdk and PluginContext run one at a time.
    /// </summary>
    public class EntryPointTests
    {
        private const string StartLine = "WARN Start project:\"iiko-sailplay\", version:\"10.12.21\", env:\"dev\"\n";
        /// <summary>
        /// The "\n" line ends in the expected strings match StringWriter output only where
        /// Environment.NewLine is "\n".
        /// </summary>
        private readonly StringWriter posLog = new StringWriter();
        /// <summary>
        /// A fresh Guid per test, so the DepartmentId tag check can only pass if the tag came from
        /// this host.
        /// </summary>
        private readonly Guid departmentId = Guid.NewGuid();

        public EntryPointTests()
        {
            // Console.SetOut is process-wide, so Serilog output that the plugin routes to the POS
            // log lands here too.
            Console.SetOut(posLog);
            // HostTerminalsGroup stays null, and StartAndStop still expects no ERROR line.
            PluginContext.Operations = new Operations
            {
                HostTerminal = new Terminal { Name = "Front 1" },
                HostRestaurant = new Restaurant { DepartmentId = departmentId, Name = "Cafe" }
            };
        }

        [Fact]
        public void StartAndStop()
        {
            new EntryPoint().Dispose();

            var log = posLog.ToString();
            Assert.Contains(StartLine, log);
            // Pins the shutdown order: SailPlay stop, its subscription released, view session shut
            // down, then the plugin.
            Assert.EndsWith("INFO SailPlay stopped.\nINFO SailPlay subscription released.\nINFO View session shut down.\nINFO Plugin stopped.\n", log);
            Assert.DoesNotContain("ERROR", log);
        }

        [Fact]
        public void LogEventsReachThePosLogAtTheirLevel()
        {
            using (new EntryPoint())
            {
                // Error and Fatal both come out as ERROR, Warning as WARN and Information as INFO.
                // With an exception, the stub appends its ToString(), which starts with the type
                // name and message.
                Log.Error(new InvalidOperationException("card rejected"), "Payment failed");
                Log.Error("Order lost");
                Log.Information("Order opened");
                Log.Warning("Slow answer");
                Log.Fatal("Out of memory");
                Log.Fatal(new InvalidOperationException("disk full"), "Crashed");
            }

            var log = posLog.ToString();
            Assert.Contains("ERROR Payment failed System.InvalidOperationException: card rejected", log);
            // One contiguous string checks both the order and that no other line falls between
            // these entries.
            Assert.Contains("ERROR Order lost\nINFO Order opened\nWARN Slow answer\nERROR Out of memory\n", log);
            Assert.Contains("ERROR Crashed System.InvalidOperationException: disk full", log);
        }

        [Fact]
        public void WarningsBecomeSentryEventsWithHostTagsAndBreadcrumbs()
        {
            var events = new List<SentryEvent>();
            using (new EntryPoint())
            {
                // The processor sees each event Sentry would send and returns it unchanged, so
                // sending goes on.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(sentryEvent =>
                {
                    events.Add(sentryEvent);
                    return sentryEvent;
                }));
                Log.Information("Guest card read");
                // Information gives no event, only the breadcrumb checked below; Warning must give
                // one.
                Assert.Empty(events);
                Log.Warning("Bonus not applied");
            }

            var e = Assert.Single(events);
            Assert.Equal(
                ("Bonus not applied", SentryLevel.Warning, Consts.ReleaseVersion, Consts.ReleaseType),
                (e.Message.Message, e.Level, e.Release, e.Environment));
            // Tags come from the terminal and restaurant set in the constructor.
            Assert.Equal(
                ("Front 1", "Cafe", departmentId.ToString()),
                (e.Tags["TerminalName"], e.Tags["RestaurantName"], e.Tags["DepartmentId"]));
            Assert.Contains(e.Breadcrumbs, breadcrumb => breadcrumb.Message == "Guest card read");
        }

        [Fact]
        public void StartCopesWithMissingHostDetailsAndLogsItsFailure()
        {
            // Getters on an empty Operations return null; startup must still log the start line
            // without an ERROR.
            PluginContext.Operations = new Operations();
            new EntryPoint().Dispose();
            Assert.Contains(StartLine, posLog.ToString());
            Assert.DoesNotContain("ERROR", posLog.ToString());

            // Calls on a null Operations throw NullReferenceException, whose message the test
            // expects in the log rather than thrown.
            PluginContext.Operations = null;
            new EntryPoint().Dispose();
            Assert.Contains("ERROR Object reference not set", posLog.ToString());
        }

        [Fact]
        public void StopReleasesEverySubscriptionWhenOneThrows()
        {
            var plugin = new EntryPoint();
            // Reads the private field by name, so renaming it breaks this test.
            var subscriptions = (Stack<IDisposable>)typeof(EntryPoint)
                .GetField("subscriptions", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(plugin);
            // The stack pops "Disconnected" first, then "Terminal gone", then SailPlay's own
            // subscription. Only the second is expected in the log, and the last must still be
            // released.
            subscriptions.Push(new FailingSubscription(new InvalidOperationException("Terminal gone")));
            subscriptions.Push(new FailingSubscription(new InvalidComObjectException("Disconnected")));

            plugin.Dispose();

            var log = posLog.ToString();
            Assert.Contains("ERROR Terminal gone", log);
            Assert.DoesNotContain("Disconnected", log);
            Assert.EndsWith("INFO SailPlay subscription released.\nINFO View session shut down.\nINFO Plugin stopped.\n", log);
        }

        private sealed class FailingSubscription(Exception exception) : IDisposable
        {
            public void Dispose() => throw exception;
        }
    }
}
