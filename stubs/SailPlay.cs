// Stand-in for the SailPlay integration library: it logs each call and adds one subscription, so a
// run shows how the plugin drives it.
namespace SailPlay
{
    using System;
    using System.Collections.Generic;
    using Serilog;

    public static class PluginContext
    {
        public static void Initialize() => Log.Information("SailPlay context initialized.");
    }

    public static class Main
    {
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information("SailPlay run: {ProjectName} {ReleaseType} {ReleaseVersion}", projectName, releaseType, releaseVersion);
            subscriptions.Push(new Subscription());
        }

        public static void Stop() => Log.Information("SailPlay stopped.");

        private sealed class Subscription : IDisposable
        {
            public void Dispose() => Log.Information("SailPlay subscription released.");
        }
    }
}
