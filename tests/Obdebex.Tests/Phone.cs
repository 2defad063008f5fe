using System.Net;
using System.Net.Sockets;
using Obdebex;
using TournamentResults;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obdebex.Tests;

// The app on the console device, against the stand-in server on a free port, serving a copy of its data.
public sealed class Phone : IDisposable
{
    /// <summary>
    /// Each Phone gets its own temporary copy of the data, so a test may rewrite or add files there
    /// without touching other tests or the build output.
    /// </summary>
    public readonly string Data = Directory.CreateTempSubdirectory().FullName;
    public readonly App App;
    readonly ConsoleDevice device;
    readonly ResultsServer server;

    public Phone()
    {
        var source = Path.Combine(AppContext.BaseDirectory, "data");
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(Data, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        // Port 0 lets the OS pick a free port. The listener is stopped at once so that
        // ResultsServer can bind the same port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server = new ResultsServer(port, Data);
        // The variable is process-wide, which is why the assembly turns off parallel tests. It is
        // set before the App is made.
        Environment.SetEnvironmentVariable("OBDEBEX_URL", $"http://127.0.0.1:{port}/");
        App = new App();
        device = new ConsoleDevice(App);
    }

    public string[] Screen => device.Screen.Split(Environment.NewLine);

    // Does the actions in turn and returns the screen after the last.
    public string[] Do(params string[] actions)
    {
        foreach (var action in actions)
            device.Do(action);
        return Screen;
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(Data, true);
    }
}
