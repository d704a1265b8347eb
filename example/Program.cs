namespace Example
{
    using System;
    using Resto.Front.Api;

    /// <summary>
    /// Does the POS's part: sets the host from the command line, creates the plugin, and disposes it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PluginContext.Operations = new Operations
            {
                HostTerminal = args.Length > 0 ? new Terminal { Id = Guid.NewGuid(), Name = args[0] } : null,
                HostTerminalsGroup = args.Length > 1 ? new TerminalsGroup { Id = Guid.NewGuid(), Name = args[1] } : null,
                HostRestaurant = args.Length > 2 ? new Restaurant { DepartmentId = Guid.NewGuid(), Name = args[2] } : null
            };
            using (new Plugin.EntryPoint())
            {
                Console.ReadLine();
            }
        }
    }
}
