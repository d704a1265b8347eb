/*
 * Compile-time constants for the plugin: the license module id for the entry point attribute, plus
 * identity values used to enrich log events and configure error reporting.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://crm4rest.elk.example";
        public const string ReleaseVersion = "10.12.21";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
