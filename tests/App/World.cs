/*
 * Sets up each test's environment by running the backend and the Maps API as separate dotnet
 * processes on ports found free at start, waiting until each answers HTTP, and then starting a
 * Phone whose settings point at them. _servers tracks the running processes, so StopBackend,
 * StartBackend and DisposeAsync can find and kill them. Restart reuses the current phone settings,
 * so the data folder carries over between starts. Each World gets a fresh data folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Host;

namespace MelteZo.Tests.App;

/// <summary>
/// What a test runs the app against: the backend and Google Maps stand-in servers on free ports of
/// this machine, and a phone (stubs/Host) pointed at them, with its own data folder.
/// </summary>
public sealed class World : IAsyncDisposable
{
    /// <summary>
    /// Running server processes. The list is also the lock object for writing their output.
    /// </summary>
    private readonly List<Process> _servers = new();

    public int BackendPort { get; } = FreePort();
    public int MapsPort { get; } = FreePort();
    public string BackendRoot => $"http://127.0.0.1:{BackendPort}";
    public StringWriter BackendConsole { get; } = new();
    public Phone Phone { get; private set; } = null!;

    public static async Task<World> Start(Action<PhoneSettings>? configure = null, params string[] backendOptions)
    {
        var world = new World();
        world.StartServer("VeltalixApi", world.BackendPort, backendOptions, world.BackendConsole);
        world.StartServer("GoogleMapsApi", world.MapsPort, [], null);
        // Both servers must answer before the phone starts, since the app reads the configuration
        // at start.
        await world.WaitUntilAnswering($"{world.BackendRoot}/configuration");
        await world.WaitUntilAnswering($"http://127.0.0.1:{world.MapsPort}/maps/api/place/details/json?place_id=x");

        var settings = world.PhoneSettings();
        configure?.Invoke(settings);
        // The configure callback runs before the phone starts, so it can change the permission,
        // the location or any other setting.
        world.Phone = await Phone.Start(settings);
        return world;
    }

    /// <summary>
    /// Stops the app as a phone restart would, keeping the device's data, and starts it again.
    /// </summary>
    public async Task Restart(Action<PhoneSettings>? configure = null)
    {
        // The same settings object, and so the same data folder, is reused; configure changes it
        // in place for this and later restarts.
        var settings = Phone.Settings;
        configure?.Invoke(settings);
        Phone = await Phone.Start(settings);
    }

    public PhoneSettings PhoneSettings() => new()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "meltezo-tests", Guid.NewGuid().ToString("N")),
        RemoteConfigurationUri = $"{BackendRoot}/configuration",
        WebPagesBaseUri = $"{BackendRoot}/web/",
        GoogleMapsApiRoot = $"http://127.0.0.1:{MapsPort}/maps/api"
    };

    /// <summary>
    /// Stops the backend, as a server that no longer answers; StartBackend starts it again on the
    /// same port, with the seed data.
    /// </summary>
    public async Task StopBackend()
    {
        // The backend is the process whose arguments include the backend port.
        var backend = _servers.First(s => s.StartInfo.ArgumentList.Contains(BackendPort.ToString()));
        // true kills the whole process tree.
        backend.Kill(true);
        // Waiting for exit makes sure the port no longer answers before the test continues.
        await backend.WaitForExitAsync();
        _servers.Remove(backend);
    }

    public async Task StartBackend(params string[] backendOptions)
    {
        StartServer("VeltalixApi", BackendPort, backendOptions, BackendConsole);
        await WaitUntilAnswering($"{BackendRoot}/configuration");
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var server in _servers)
        {
            server.Kill(true);
            await server.WaitForExitAsync();
        }
    }

    private void StartServer(string name, int port, string[] options, StringWriter? console)
    {
        // The built stub is located under the repository, using the same configuration folder name
        // as the test build.
        var dll = Path.Combine(RepositoryRoot, "stubs", name, "bin", Configuration, "net10.0", $"{name}.dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { dll, "--port", port.ToString() }.Concat(options))
            start.ArgumentList.Add(argument);
        var server = Process.Start(start)!;
        // Standard output lines go to the given writer, if any, under the lock.
        server.OutputDataReceived += (_, line) => { lock (_servers) console?.WriteLine(line.Data); };
        // Error output is read and discarded; both redirected streams are drained so the child
        // process does not block on a full pipe.
        server.ErrorDataReceived += (_, _) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        _servers.Add(server);
    }

    private async Task WaitUntilAnswering(string uri)
    {
        using var client = new HttpClient();
        for (var attempt = 0; attempt < 100; attempt++)
        {
            try
            {
                // Any HTTP response counts as answering, even an error status; only a failed
                // connection is retried.
                await client.GetAsync(uri);
                return;
            }
            catch (HttpRequestException)
            {
                // 100 tries with 100 ms pauses wait roughly 10 seconds, plus the request time,
                // before the timeout.
                await Task.Delay(100);
            }
        }
        throw new TimeoutException($"{uri} does not answer.");
    }

    private static int FreePort()
    {
        // Port 0 makes the system pick a free loopback port. It is read and released, and then
        // handed to a server.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The base directory's parent names the build configuration: for bin/Debug/net10.0/ the parent
    /// is Debug.
    /// </summary>
    private static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

    private static string RepositoryRoot
    {
        get
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            // Climbs from the test binaries folder until a folder holds the solution file.
            while (!File.Exists(Path.Combine(folder.FullName, "MelteZo.slnx")))
                folder = folder.Parent!;
            return folder.FullName;
        }
    }
}
