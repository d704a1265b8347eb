/*
 * Plugin entry point that the host creates and disposes. The constructor configures the global
 * Serilog logger, initializes the plugin context and view session, and then starts the SailPlay
 * main logic, passing it the shared subscription stack. Dispose works in reverse order: it stops
 * the main logic, empties that stack, shuts down the view session and flushes the logger. A
 * failure at any step is written to the host log instead of being thrown.
 */
namespace Plugin{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Awesome.Iiko.ViewSession;
    using Extensions;
    using Resto.Front.Api;
    using Resto.Front.Api.Attributes;
    using Serilog;

    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Filled during startup and emptied by Dispose. As a stack, it releases the last
        /// registered subscription first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // Any startup exception is caught here, so the constructor never throws to the host,
            // but the remaining steps after the failing one are skipped.
            try
            {
                // Runs first because Serilog's default static logger discards events, so log calls
                // made by the later steps would otherwise be lost.
                InitializeComponents();
                ViewSession.Initialize();
                SailPlay.Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
                // Logged at Warning because the Sentry sink turns only Warning and above into
                // events; at Information this line would become just a breadcrumb.
                Serilog.Log.Warning(
                    "Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType
                );
            }
            catch (Exception e)
            {
                // Uses the host log directly, since the failure may have happened before the
                // Serilog logger existed.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
              .Enrich.WithProperty("ProjectName", Consts.ProjectName)
              .Enrich.WithProperty("SourceName", Consts.SourceName)
              .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
              .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
              // Sentry must be initialized prior to other sinks to get eventId
              .WriteTo
              .Sentry(
                    options =>
                    {
                        options.Dsn = Consts.SentryDsn;
                        options.SendDefaultPii = true;
                        options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                        options.MaxBreadcrumbs = 200;
                        options.Environment = Consts.ReleaseType;
                        options.Release = Consts.ReleaseVersion;
                        // Information-level entries are kept as breadcrumbs, up to 200 of them,
                        // and are attached to the next Warning-or-higher event sent to Sentry.
                        options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                        options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
                        AddIikoTags(options);
                    }
             ).WriteTo.IikoSink().CreateLogger();
        }

        /// <summary>
        /// Adds host identifiers as default tags on every Sentry event. If the host returns no
        /// terminal, group or restaurant, the null-conditional access makes that tag value null.
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            // If terminal is null, the whole chain, including ToString, evaluates to null.
            options.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal?.Name);

            var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
            options.DefaultTags.Add("TerminalsGroupId", terminalsGroup?.Id.ToString());
            options.DefaultTags.Add("TerminalsGroupName", terminalsGroup?.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant?.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            options.DefaultTags.Add("CompanyName", restaurant?.CompanyName);

            //DepartmentId потрібен для фільтрації даних по різних клієнтах
            options.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        /// <summary>
        /// Stops the main logic first, so nothing keeps running while the subscriptions it was
        /// given are torn down.
        /// </summary>
        public void Dispose()
        {
            try
            {
                SailPlay.Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
                //ignore this specific exception
                //This automation object has been disconnected from its clients. It cannot provide requested services.
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each subscription is disposed in its own try, so one failing Dispose does not
            // prevent the remaining ones from being released.
            while (subscriptions.Any())
            {
                var subscription = subscriptions.Pop();
                try
                {
                    subscription.Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                    //ignore this specific exception
                    //This automation object has been disconnected from its clients. It cannot provide requested services.
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes last so that events logged during shutdown are still delivered. After this
            // call, Serilog.Log reverts to a silent logger, which is why the final message goes to
            // the host log.
            Serilog.Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
