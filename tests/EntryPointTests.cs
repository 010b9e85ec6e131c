/*
 * Runs the plugin's load, log and unload cycle against ConsoleHost, with the console redirected
 * into a StringWriter so the host log can be read back line by line. One test checks that log and
 * the single Sentry event with its host tags. The other unsets the operation service to check that
 * a startup failure is logged and unloading still finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Plugin;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

public class EntryPointTests
{
    private readonly StringWriter hostLog = new StringWriter();
    private readonly ConsoleHost host = new ConsoleHost("Bar 1", "Main hall", "D7");

    public EntryPointTests()
    {
        // ConsoleHost writes with Console.WriteLine, so this redirect, done before any EntryPoint
        // exists, captures every host-log line of the test.
        Console.SetOut(hostLog);
        PluginContext.Log = host;
        PluginContext.Operations = host;
    }

    private string[] Lines() => hostLog.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

    [Fact]
    public void LoadLogUnload()
    {
        var events = new List<SentryEvent>();
        var plugin = new EntryPoint();
        // Returning null drops each event after it is recorded, so the test sees the events
        // without sending them.
        SentrySdk.ConfigureScope(s => s.AddEventProcessor(e => { events.Add(e); return null; }));
        Log.Information("Order {Number} opened", 7);
        Log.Error(new InvalidOperationException("printer offline"), "Order {Number} failed", 7);
        plugin.Dispose();

        Assert.Equal(new[]
        {
            "INFO View session started",
            "WARN Start project:\"iiko-obmeno-premium\", version:\"0.1\", env:\"dev\"",
            "INFO Order 7 opened",
            "ERROR Order 7 failed printer offline",
            "INFO View session stopped",
            "INFO Plugin stopped.",
        }, Lines());
        var error = Assert.Single(events);
        Assert.Equal("Order 7 failed", error.Message.Message);
        Assert.Equal(host.GetHostTerminal().Id.ToString(), error.Tags["TerminalId"]);
        Assert.Equal("Bar 1", error.Tags["TerminalName"]);
        Assert.Equal("Main hall", error.Tags["RestaurantName"]);
        Assert.Equal("D7", error.Tags["DepartmentCode"]);
    }

    [Fact]
    public void StartupFailureIsLoggedAndPluginStillUnloads()
    {
        PluginContext.Operations = null;
        var plugin = new EntryPoint();
        plugin.Dispose();

        Assert.StartsWith("ERROR ", Lines()[0]);
        Assert.Equal("INFO Plugin stopped.", Lines()[^1]);
    }
}
