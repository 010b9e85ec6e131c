using Resto.Front.Api;

// Does the host's part: loads the plugin and unloads it. What it prints is the host log.
var host = new ConsoleHost(args[0], args[1], args[2]);
PluginContext.Log = host;
PluginContext.Operations = host;
new Plugin.EntryPoint().Dispose();
