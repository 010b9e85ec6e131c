// Stand-in for Resto.Front.Api, the host's API, with only what the plugin calls, and for the
// host's side: ConsoleHost writes the host log to the console and serves a terminal and a restaurant.
using System;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        Terminal GetHostTerminal();

        Restaurant GetHostRestaurant();
    }

    public sealed class Terminal
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string Name { get; set; }

        public string DepartmentCode { get; set; }
    }

    public static class PluginContext
    {
        public static ILog Log { get; set; }

        public static IOperationService Operations { get; set; }
    }

    public sealed class ConsoleHost : ILog, IOperationService
    {
        private readonly Terminal terminal;
        private readonly Restaurant restaurant;

        public ConsoleHost(string terminalName, string restaurantName, string departmentCode)
        {
            terminal = new Terminal { Id = Guid.NewGuid(), Name = terminalName };
            restaurant = new Restaurant { Name = restaurantName, DepartmentCode = departmentCode };
        }

        public void Info(string message) => Console.WriteLine("INFO " + message);

        public void Warn(string message) => Console.WriteLine("WARN " + message);

        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception?.Message);

        public Terminal GetHostTerminal() => terminal;

        public Restaurant GetHostRestaurant() => restaurant;
    }
}

namespace Resto.Front.Api.Attributes
{
    // A mark only: the licence is the host's own check.
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
