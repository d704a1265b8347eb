// Stand-in for the Awesome.Iiko.ViewSession library: it logs the session's start and end.
namespace Awesome.Iiko.ViewSession
{
    using Serilog;

    public static class ViewSession
    {
        public static void Initialize() => Log.Information("View session started.");

        public static void Shutdown() => Log.Information("View session shut down.");
    }
}
