// Stand-in for Sentry.Serilog, which no registry serves: a Serilog sink handing on to the Sentry SDK.
using System;
using Sentry;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }

        public LogEventLevel MinimumEventLevel { get; set; }
    }

    internal sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions options;
        private readonly IDisposable sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            this.options = options;
            sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            // Serilog's Verbose and Debug both become Debug; above them, Sentry's levels sit one
            // lower and its breadcrumb levels one lower still.
            var level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1);
            if (logEvent.Level >= options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception) { Message = logEvent.RenderMessage(), Level = level });
            }
            else if (logEvent.Level >= options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(logEvent.RenderMessage(), level: (BreadcrumbLevel)((int)level - 1));
            }
        }

        public void Dispose()
        {
            sdk.Dispose();
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration writeTo, Action<Sentry.Serilog.SentrySerilogOptions> configure)
        {
            var options = new Sentry.Serilog.SentrySerilogOptions();
            configure(options);
            return writeTo.Sink(new Sentry.Serilog.SentrySink(options));
        }
    }
}
