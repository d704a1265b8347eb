// Stand-in for the POS's plugin API: what the plugin calls, and what the host (the example or a
// test) sets in the POS's place.
namespace Resto.Front.Api
{
    using System;

    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static ConsoleLog Log { get; } = new ConsoleLog();

        public static Operations Operations { get; set; }
    }

    public class ConsoleLog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception);
    }

    public class Operations
    {
        public Terminal HostTerminal { get; set; }

        public TerminalsGroup HostTerminalsGroup { get; set; }

        public Restaurant HostRestaurant { get; set; }

        public Terminal GetHostTerminal() => HostTerminal;

        public TerminalsGroup GetHostTerminalsGroup() => HostTerminalsGroup;

        public Restaurant GetHostRestaurant() => HostRestaurant;
    }

    public class Terminal
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public class TerminalsGroup
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public class Restaurant
    {
        public string Name { get; set; }

        public string DepartmentCode { get; set; }

        public string CompanyName { get; set; }

        public Guid DepartmentId { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    using System;

    /// <summary>
    /// The POS checks the licence for this module before it creates the plugin.
    /// </summary>
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
