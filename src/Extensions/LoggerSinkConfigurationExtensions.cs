/*
 * Adds a fluent WriteTo.IikoSink() step to Serilog configuration, passing an optional format
 * provider through to message rendering.
 */
namespace Plugin.Extensions
{
    using System;
    using LogEventSinks;
    using Serilog;
    using Serilog.Configuration;

    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration, IFormatProvider formatProvider = null)
        {
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
