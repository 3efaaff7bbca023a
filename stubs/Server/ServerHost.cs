// Stand-in for the DaiLi back end: the web host, request routing, and what the console shows (captcha and SMS codes).
using System.Collections.Concurrent;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace DaiLi.Server;

/// <summary>One API request: the ModelBase JSON the app posted, the agent its token names, and the server's own base URL.</summary>
public class Req
{
    public JsonNode Root;
    public JsonNode Data;
    public string Token;
    public Agent User;
    public string Base;     // e.g. http://127.0.0.1:5080/

    public static JsonNode Get(JsonNode node, string name)
    {
        if (node is not JsonObject o) return null;
        foreach (var kv in o)
            if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
        return null;
    }

    public static string AsString(JsonNode n)
    {
        if (n is not JsonValue v) return null;
        return v.GetValueKind() switch
        {
            JsonValueKind.String => v.GetValue<string>(),
            JsonValueKind.Number => v.ToJsonString(),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => null,
        };
    }

    /// <summary>A field of Data (case-insensitive), as text; Data itself when name is null.</summary>
    public string Str(string name = null) => AsString(name == null ? Data : Get(Data, name))?.Trim();

    public int? Int(string name = null)
    {
        var s = Str(name);
        return int.TryParse(s, out var i) ? i : null;
    }

    public decimal? Dec(string name)
    {
        var s = Str(name);
        return decimal.TryParse(s, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;
    }

    /// <summary>A field the app sends URL-encoded (WebUtility.UrlEncode), decoded.</summary>
    public string Decoded(string name)
    {
        var s = Str(name);
        return s == null ? null : System.Net.WebUtility.UrlDecode(s).Trim();
    }

    /// <summary>A seeded relative picture path ("images/x.png") as a URL on this server.</summary>
    public string Url(string path) => string.IsNullOrEmpty(path) || path.Contains("://") ? path ?? "" : Base + path;
}

public static class ServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080/";

    static readonly ConcurrentDictionary<string, string> lastSms = new();
    static volatile string lastCaptchaAny;

    /// <summary>The code of the last captcha issued for any device.</summary>
    public static string LastCaptcha() => lastCaptchaAny;
    /// <summary>The last SMS code sent to a phone number (what the person reads on the phone).</summary>
    public static string LastSms(string phone) => phone != null && lastSms.TryGetValue(phone, out var c) ? c : null;

    internal static void ShowCaptcha(string identify, string code)
    {
        lastCaptchaAny = code;
        Console.WriteLine($"[server] 图片验证码 (identify {identify}): {code}");
    }

    internal static void ShowSms(string phone, string code)
    {
        lastSms[phone] = code;
        Console.WriteLine($"[server] 短信验证码 -> {phone}: {code}");
    }

    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>Starts the server on <paramref name="url"/> (port 0 picks a free port; see <see cref="BoundUrl"/>), seeded from
    /// <paramref name="dataFile"/> or the data.json beside the assembly. Returns the started app; StopAsync/DisposeAsync ends it.</summary>
    public static WebApplication Start(string url, string dataFile = null)
    {
        var state = State.Load(dataFile);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        app.Urls.Add(url ?? DefaultUrl);
        var routes = new Routes(state);

        app.MapGet("/", () => Results.Text("DaiLi back-end stand-in"));
        app.MapGet("/download/{file}", (string file) => routes.Download(file));
        app.MapGet("/images/{name}", (string name) => routes.Image(name));
        app.MapPost("/{**path}", async (HttpContext ctx, string path) =>
        {
            var name = Resolve(routes, path);
            if (name == null) return Results.NotFound();
            if (name == "UploadImage") return Results.Json(await routes.Upload(ctx, BaseOf(ctx)), Json);
            JsonNode root = null;
            try
            {
                using var reader = new StreamReader(ctx.Request.Body);
                var body = await reader.ReadToEndAsync();
                root = string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
            }
            catch (JsonException) { }
            object reply;
            if (root is not JsonObject) reply = Routes.Fail("请求数据格式错误");
            else
            {
                var req = new Req
                {
                    Root = root,
                    Data = Req.Get(root, "Data"),
                    Token = Req.AsString(Req.Get(root, "Token")) ?? ctx.Request.Headers["Token"].FirstOrDefault()
                            ?? ctx.Request.Headers.Authorization.FirstOrDefault()?.Replace("Bearer ", ""),
                    Base = BaseOf(ctx),
                };
                lock (state.Lock) reply = routes.Handle(name, req);
            }
            return Results.Json(reply, Json);
        });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>The address the started app listens on, e.g. http://127.0.0.1:54321/.</summary>
    public static string BoundUrl(WebApplication app)
    {
        var a = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return a.EndsWith("/") ? a : a + "/";
    }

    static string BaseOf(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}/";

    /// <summary>The handler for a path: its last segment, by name ("api/User/Login" -> Login); the image server's
    /// "UploadImage/Index.aspx" under any prefix.</summary>
    static string Resolve(Routes routes, string path)
    {
        var segments = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length == 0) return null;
        if (segments.Length >= 2 && segments[^2].Equals("UploadImage", StringComparison.OrdinalIgnoreCase)
            && segments[^1].Equals("Index.aspx", StringComparison.OrdinalIgnoreCase)) return "UploadImage";
        return routes.Find(segments[^1]);
    }
}
