using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FeatureTrack.AI.Ingestion;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace FeatureTrack.AI.Tests
{
    // Each test tracks through Wrapper and reads the items that arrive at the ingestion stand-in
    [Collection("WMI")]
    public class WrapperTests
    {
        private const string Key = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Shared by every test and never cleared, so each test must look for text that no other
        /// test sends.
        /// </summary>
        private static readonly ConcurrentQueue<string> Items = new ConcurrentQueue<string>();

        static WrapperTests()
        {
            // Binding to port 0 lets the OS pick a free port, and the probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new IngestionEndpoint(port, Items.Enqueue);
            Environment.SetEnvironmentVariable("APPLICATIONINSIGHTS_CONNECTION_STRING", "InstrumentationKey=" + Key + ";IngestionEndpoint=http://127.0.0.1:" + port + "/");
        }

        private static string Arrived(string text)
        {
            // Waits up to ten seconds for a match. Assert.Single then fails both on a timeout with
            // no match and when two items match.
            SpinWait.SpinUntil(() => Items.Any(item => item.Contains(text)), 10000);
            return Assert.Single(Items, item => item.Contains(text));
        }

        private static Wrapper NewWrapper(bool devMode = true)
        {
            // Dev mode is on by default here, so items go out without a Flush; only the test of
            // the other mode passes false.
            return new Wrapper(Key, "App", "2.0", new Dictionary<string, string>(), devMode);
        }

        [Fact]
        public void EventCarriesItsPropertiesMetricsAndTheContext()
        {
            HardWareIDsTests.WriteInstances("Win32_BIOS\tSerialNumber=S1", "Win32_VideoController\tName=GPU A");
            // The dev-mode argument is omitted, yet the event arrives without Flush, so the
            // parameter's default also sends at once.
            var wrapper = new Wrapper(Key, "App", "2.0", new Dictionary<string, string> { { "Plan", "Pro" }, { ".Seat", "3" } });

            wrapper.TrackEvent("Opened", new Dictionary<string, string> { { "Format", "xlsx" } }, new Dictionary<string, double> { { "Rows", 12 } });

            string item = Arrived("\"name\":\"Opened\"");
            Assert.Contains("\"baseType\":\"EventData\"", item);
            Assert.Contains("\"Format\":\"xlsx\"", item);
            Assert.Contains("\"Rows\":12", item);
            Assert.Contains("\"ai.application.ver\":\"App 2.0\"", item);
            Assert.Contains("\"ai.user.id\":\"" + UserInfo.HashedUserID() + "\"", item);
            Assert.Contains("\".OldUserId\":\"S1;\"", item);
            Assert.Contains("\".GPUModel(s)\":\"GPU A;\"", item);
            Assert.Contains("\".InternalUser\":\"False\"", item);
            // Global properties get a leading dot, so Plan arrives as .Plan, while .Seat, which
            // already has one, is not doubled.
            Assert.Contains("\".Plan\":\"Pro\"", item);
            Assert.Contains("\".Seat\":\"3\"", item);
            Assert.DoesNotContain("..Seat", item);
        }

        [Fact]
        public void DependencyExceptionPageViewAndTracesArriveAsTheirOwnTypes()
        {
            Wrapper wrapper = NewWrapper();

            wrapper.TrackDependency("Database", "SELECT 1", DateTimeOffset.Now, TimeSpan.FromSeconds(2), false);
            wrapper.TrackException(new InvalidOperationException("Broken"), new Dictionary<string, string> { { "Step", "save" } });
            wrapper.TrackPageView("StartPage");
            wrapper.TrackTrace("plain trace");
            wrapper.TrackTrace("severe trace", SeverityLevel.Error);
            wrapper.TrackTrace("trace with properties", new Dictionary<string, string> { { "Area", "io" } });
            wrapper.TrackTrace("severe trace with properties", SeverityLevel.Critical, new Dictionary<string, string> { { "Area", "ui" } });

            string dependency = Arrived("\"data\":\"SELECT 1\"");
            Assert.Contains("\"baseType\":\"RemoteDependencyData\"", dependency);
            Assert.Contains("\"name\":\"Database\"", dependency);
            Assert.Contains("\"duration\":\"00:00:02\"", dependency);
            Assert.Contains("\"success\":false", dependency);

            string exception = Arrived("\"message\":\"Broken\"");
            Assert.Contains("\"baseType\":\"ExceptionData\"", exception);
            Assert.Contains("\"typeName\":\"System.InvalidOperationException\"", exception);
            Assert.Contains("\"Step\":\"save\"", exception);

            Assert.Contains("\"baseType\":\"PageViewData\"", Arrived("\"name\":\"StartPage\""));
            Assert.Contains("\"baseType\":\"MessageData\"", Arrived("\"message\":\"plain trace\""));
            // The closing quote in the search text keeps severe trace from also matching severe
            // trace with properties, which Assert.Single would reject.
            Assert.Contains("\"severityLevel\":\"Error\"", Arrived("\"message\":\"severe trace\""));
            Assert.Contains("\"Area\":\"io\"", Arrived("\"message\":\"trace with properties\""));
            string both = Arrived("\"message\":\"severe trace with properties\"");
            Assert.Contains("\"severityLevel\":\"Critical\"", both);
            Assert.Contains("\"Area\":\"ui\"", both);
        }

        [Fact]
        public void FeatureTrackExceptionArrivesWithItsTypeNameAndStackText()
        {
            // Exception here resolves to a type of the enclosing FeatureTrack.AI namespace rather
            // than System.Exception, which has no two-string constructor. Its strings arrive as
            // typeName and stack.
            NewWrapper().TrackException(new Exception("ValueError", "Traceback: line 1 in foo"), new Dictionary<string, string> { { "Script", "foo.py" } });

            string item = Arrived("\"typeName\":\"ValueError\"");
            Assert.Contains("\"stack\":\"Traceback: line 1 in foo\"", item);
            Assert.Contains("\"Script\":\"foo.py\"", item);
        }

        [Fact]
        public void WithoutDevModeAnEventWaitsForFlush()
        {
            Wrapper wrapper = NewWrapper(false);

            wrapper.TrackEvent("Waiting");
            // The second gives an item sent too early time to show up, so its absence shows the
            // event was held back until Flush.
            Thread.Sleep(1000);
            Assert.DoesNotContain(Items, item => item.Contains("\"name\":\"Waiting\""));

            wrapper.Flush();
            Arrived("\"name\":\"Waiting\"");
        }
    }
}
