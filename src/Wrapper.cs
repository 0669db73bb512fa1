using System;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using System.Globalization;

namespace FeatureTrack.AI
{
    // Sets the Tls version and configures the telemetry
    public class Wrapper
    {
        private readonly TelemetryConfiguration _config;
        private readonly TelemetryClient _client;

        /// <summary>
        /// Runs several WMI queries and reads the screens before returning, so construction may be
        /// slow. session_info must not be null.
        /// </summary>
        public Wrapper(string key, string application, string version, IDictionary<string, string> session_info, bool devMode = true)
        {
            // Add support for Tls1.1 and Tls1.2.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // Actual setup
            _config = TelemetryConfiguration.CreateDefault();
            _config.InstrumentationKey = key;
            // Developer mode is forced on whenever a debugger is attached, whatever devMode says.
            _config.TelemetryChannel = new PersistenceChannel()
            {
                DeveloperMode = Debugger.IsAttached || devMode
            };
            _client = new TelemetryClient(_config);

            // Store hardware IDs, username, etc. for invalid reports. This will make it easier to corroborate with the production team
            _client.Context.Component.Version = application + " " + version;
            // User and session IDs are set once here. Every item sent through this instance shares
            // them, and a new Wrapper starts a new session.
            _client.Context.User.Id = UserInfo.HashedUserID();
            _client.Context.Session.Id = Guid.NewGuid().ToString();
            _client.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
            // Holds the raw BIOS serial text in its "value;" form, unhashed.
            _client.Context.Properties[".OldUserId"] = HardWareIDs.GetBIOSSerialNumber();
            // Holds "True" or "False" from bool.ToString.
            _client.Context.Properties[".InternalUser"] = UserInfo.IsNordenoUser().ToString();
            _client.Context.Properties[".Language"] = CultureInfo.CurrentUICulture.EnglishName;
            _client.Context.Properties[".ProcessorModel(s)"] = HardWareIDs.GetProcessorModels();
            _client.Context.Properties[".GPUModel(s)"] = HardWareIDs.GetGPUModels();
            _client.Context.Properties[".GPUDriver(s)"] = HardWareIDs.GetGPUDrivers();
            _client.Context.Properties[".GPUActive"] = HardWareIDs.GetGPUActive();
            _client.Context.Properties[".DisplayResolution(s)"] = HardWareIDs.GetDisplayResolutions();

            // Caller keys get a leading '.' like the built-in ones, so "Build" becomes ".Build". A
            // caller key equal to a built-in one, such as "GPUActive", overwrites that value.
            foreach (var session in session_info)
            {
                string key_name = session.Key;
                if (!key_name.StartsWith("."))
                {
                    key_name = "." + key_name;
                }

                _client.Context.Properties[key_name] = session.Value;
            }
        }

        // Track info about an event, its properties and optional metrics.
        public void TrackEvent(string name, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            if (_client == null)
                return;

            _client.TrackEvent(name, properties, metrics);
        }

        // Track a dependency, such as how long requests took
        public void TrackDependency(string dependencyName, string commandName, DateTimeOffset startTime, TimeSpan duration, bool success)
        {
            if (_client == null)
                return;

            _client.TrackDependency(dependencyName, commandName, startTime, duration, success);
        }

        // Track an exception or error.
        public void TrackException(System.Exception exception, IDictionary<string, string> properties = null)
        {
            if (_client == null)
                return;

            // Send the type name and stack text that a FeatureTrack.AI.Exception carries, not its own type and frames
            var custom = exception as Exception;
            // Sent as a single details entry with outer id -1, so inner exceptions of a custom
            // exception are not reported. Metrics are always empty and null properties become an
            // empty map.
            if (custom != null)
                _client.TrackException(new ExceptionTelemetry(
                    new[] { new ExceptionDetailsInfo(0, -1, custom.Type, custom.Message, true, custom.StackTrace, new Microsoft.ApplicationInsights.DataContracts.StackFrame[0]) },
                    null, null, properties ?? new Dictionary<string, string>(), new Dictionary<string, double>()));
            else
                _client.TrackException(exception, properties, null);
        }

        public void TrackPageView(string name)
        {
            if (_client == null)
                return;

            _client.TrackPageView(name);
        }

        // Track a error message with certain severity and custom properties.
        public void TrackTrace(string message)
        {
            if (_client == null)
                return;

            _client.TrackTrace(message);
        }

        public void TrackTrace(string message, SeverityLevel severityLevel)
        {
            if (_client == null)
                return;

            _client.TrackTrace(message, severityLevel);
        }

        public void TrackTrace(string message, IDictionary<string, string> properties)
        {
            if (_client == null)
                return;

            _client.TrackTrace(message, properties);
        }

        public void TrackTrace(string message, SeverityLevel severityLevel, IDictionary<string, string> properties)
        {
            if (_client == null)
                return;

            _client.TrackTrace(message, severityLevel, properties);
        }

        // Tell Application Insights to upload now instead of waiting.
        // This function does not wait until the upload is complete.
        public void Flush()
        {
            if (_client == null)
                return;

            _client.Flush();
        }
    }
}
