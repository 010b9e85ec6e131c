// Stand-in for the Awesome.Iiko.ViewSession view helper, which no registry serves.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            Log.Information("View session started");
        }

        public static void Shutdown()
        {
            Log.Information("View session stopped");
        }
    }
}
