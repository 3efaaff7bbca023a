// Stand-in for the DaiLi back end: the command line (dotnet run --project stubs/Server [--urls URL] [--data FILE]).
using DaiLi.Server;

string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS")?.Split(';')[0] ?? ServerHost.DefaultUrl, dataFile = null;
for (int i = 0; i < args.Length; i++)
{
    var (name, value) = args[i].Contains('=') ? (args[i][..args[i].IndexOf('=')], args[i][(args[i].IndexOf('=') + 1)..])
        : (args[i], i + 1 < args.Length ? args[++i] : null);
    if (name == "--urls" && value != null) url = value.Split(';')[0];
    else if (name == "--data" && value != null) dataFile = value;
}
var app = ServerHost.Start(url, dataFile);
Console.WriteLine($"DaiLi server stand-in listening on {ServerHost.BoundUrl(app)} (data: {dataFile ?? "data.json"})");
app.WaitForShutdown();
