/*
 * Drives the Wrapper once through each kind of telemetry it tracks (an event with a property and a
 * metric, a warning trace, a caught exception, a dependency call and a page view), then flushes
 * them.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.DataContracts;

namespace FeatureTrack.AI.Example
{
    // A caller of the library: sets up the telemetry, tracks one of each kind and uploads it
    public class Program
    {
        public static void Main()
        {
            // The dictionary holds properties added to every item, and the last argument turns dev
            // mode off.
            var telemetry = new Wrapper("00000000-0000-0000-0000-000000000000", "Example", "1.0", new Dictionary<string, string> { { "License", "Trial" } }, false);

            telemetry.TrackEvent("ProjectOpened", new Dictionary<string, string> { { "Format", "xlsx" } }, new Dictionary<string, double> { { "Rows", 1200 } });
            telemetry.TrackTrace("Cache is almost full", SeverityLevel.Warning);
            try
            {
                throw new InvalidOperationException("No project is open");
            }
            catch (System.Exception exception)
            {
                telemetry.TrackException(exception);
            }
            telemetry.TrackDependency("Database", "SELECT * FROM Projects", DateTimeOffset.Now, TimeSpan.FromMilliseconds(42), true);
            telemetry.TrackPageView("Start");
            // With dev mode off, items are not sent as they are tracked (see WrapperTests), so
            // this call uploads them before Main returns.
            telemetry.Flush();
        }
    }
}
