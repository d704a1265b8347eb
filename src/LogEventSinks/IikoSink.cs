/*
 * Forwards Serilog events to the iiko host log. Each message is rendered with the stored format
 * provider and mapped by level: Error and Fatal go to Error, Information goes to Info, and every
 * other level goes to Warn.
 */
namespace Plugin.LogEventSinks
{
    using System;
    using Resto.Front.Api;
    using Serilog.Core;
    using Serilog.Events;

    public class IikoSink : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage(_formatProvider);
            // Only Error and Fatal events pass their exception on; an exception attached to an event
            // at another level is not forwarded.
            if (logEvent.Level >= LogEventLevel.Error && logEvent.Exception != null)
            {
                PluginContext.Log.Error(message, logEvent.Exception);
            }
            else if (logEvent.Level >= LogEventLevel.Error)
            {
                PluginContext.Log.Error(message);
            }
            else if (logEvent.Level == LogEventLevel.Information)
            {
                PluginContext.Log.Info(message);
            }
            else
            {
                PluginContext.Log.Warn(message);
            }
        }
    }
}
