/*
 * Entry point of a plugin for the host front application. The constructor first configures a
 * Serilog logger that writes both to Sentry and to the host's log sink, then starts ViewSession
 * and logs a startup event. Dispose reverses this: it releases the stacked subscriptions, shuts
 * ViewSession down, and flushes the logger last. Errors during startup and shutdown go to the
 * host's own plugin log and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Sentry;
using Serilog;
using Serilog.Events;
using Plugin.Extension;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// List of disposable items we need to release when plugin stops. 
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        /// <summary>
        /// Entry point class constructor. 
        /// </summary>
        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            try
            {
                // тут можно выполнить какой-то код при загрузке плагина. 
                InitializeComponents();
                ViewSession.Initialize();
                
                // Logged at Warning because Sentry only turns Warning and higher into events, so
                // this line reaches Sentry as an event and not just as a breadcrumb.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", "iiko-obmeno-premium", "0.1", "dev");
            }
            catch (Exception ex)
            {
                // Uses the host log, not Serilog, because the failure may have happened before the
                // Serilog logger was configured.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
        }
        
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", "iiko-obmeno-premium")
                .Enrich.WithProperty("SourceName", "plugin")
                .Enrich.WithProperty("ReleaseVersion", "0.1")
                .Enrich.WithProperty("ReleaseType", "dev")
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = "https://public-key@sentry.braleria.example/0";
                    options.SendDefaultPii = true;
                    options.StackTraceMode = StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    options.Environment = "dev";
                    options.Release = "0.1";
                    // Information-level entries are kept only as breadcrumbs, up to 100, and are
                    // attached to the next Warning-or-higher event sent to Sentry.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", "iiko-obmeno-premium");
                    options.DefaultTags.Add("SourceName", "plugin");
                    options.DefaultTags.Add("ReleaseVersion", "0.1");
                    options.DefaultTags.Add("ReleaseType", "dev");
                    // Adds the host terminal and restaurant identity as tags, so events can be
                    // told apart per site.
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        /// Method executed when plugin is disposing.
        /// </summary>
        public void Dispose()
        {
            // A stack pops in reverse push order, so the latest subscription is released first.
            while (subscriptions.Any())
            {
                // Each disposal has its own try, so one failure does not stop the rest.
                // InvalidComObjectException is ignored silently, and other errors are logged
                // before the loop moves on.
                try
                {
                    // Unsubscribe from all services 
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                }
                catch (Exception ex)
                {
                    PluginContext.Log.Error(ex.Message, ex);
                }
            }
            
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            // Runs last so that events logged during the shutdown steps above are still flushed to
            // Sentry.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
