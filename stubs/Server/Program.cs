// Stands in for the game's web service: the console entry point. Starts the service on the port given
// as the first argument (default: the port of ForgeBuildSettings.json's Domain) and runs until killed.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;

namespace WebService;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : DefaultPort();
        var server = new GameServer { Log = Console.WriteLine };
        server.Start(port);
        Console.WriteLine("Web service stand-in listening on " + server.Url + "/");

        var done = new ManualResetEventSlim();
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
        using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.Set(); });
        done.Wait();
        server.Stop();
        return 0;
    }

    /// <summary>The port of "Domain" in Resources/Dynamic/ForgeBuildSettings.json,
    /// looked for upwards from the program's and the current directory; 8787 when not found.</summary>
    static int DefaultPort()
    {
        foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                var file = Path.Combine(dir.FullName, "Resources", "Dynamic", "ForgeBuildSettings.json");
                if (!File.Exists(file)) continue;
                var domain = (string)JsonNode.Parse(File.ReadAllText(file))?["Domain"] ?? "";
                int colon = domain.LastIndexOf(':');
                if (colon >= 0 && int.TryParse(domain.Substring(colon + 1), out var port)) return port;
            }
        return 8787;
    }
}
