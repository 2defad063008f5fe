// Stands in for the results site (https://www.tournament-results.example/), which can't be reached here:
// serves the files under its data folder by path on 127.0.0.1, and 404 for others.
using System.Net;

namespace TournamentResults;

public sealed class ResultsServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly string data;

    public ResultsServer(int port, string dataFolder)
    {
        data = dataFolder;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Serve();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var file = Path.Combine(data, Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).TrimStart('/'));
            if (File.Exists(file))
            {
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(await File.ReadAllBytesAsync(file));
            }
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
