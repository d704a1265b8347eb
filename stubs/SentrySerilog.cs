// Replacement for the Sentry.Serilog package: a Serilog sink over the Sentry SDK.
namespace Sentry.Serilog
{
    using global::Serilog.Events;

    /// <summary>
    /// Both levels default to Verbose in this stub, so unless they are set every log event becomes
    /// a Sentry event; Sentry.Serilog defaults them to Information and Error.
    /// </summary>
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }

        public LogEventLevel MinimumEventLevel { get; set; }
    }
}

namespace Serilog
{
    using System;
    using Sentry;
    using Sentry.Serilog;
    using Serilog.Configuration;
    using Serilog.Core;
    using Serilog.Events;

    public static class SentrySinkExtensions
    {
        /// <summary>
        /// Disposing the sink disposes the Sentry SDK, which flushes pending events.
        /// </summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions(options);
            return loggerConfiguration.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options, IDisposable sdk)
        {
            _options = options;
            _sdk = sdk;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            // LogEventLevel counts from Verbose = 0, SentryLevel from Debug = 0 and BreadcrumbLevel
            // from Debug = -1.
            var level = Math.Max((int)logEvent.Level - 1, 0);
            if (logEvent.Level >= _options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = (SentryLevel)level
                });
            }
            else if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)(level - 1));
            }
        }

        public void Dispose() => _sdk.Dispose();
    }
}
