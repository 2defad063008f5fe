// Stands in for the results site: `TournamentResults PORT [DATA_FOLDER]` serves until it is stopped.
using TournamentResults;

var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
var data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
using var server = new ResultsServer(port, data);
Console.WriteLine($"Serving {data} on http://127.0.0.1:{port}/");
Thread.Sleep(Timeout.Infinite);
