// Stand-in game server: host, routing and test control; answers the client's form posts from in-memory state.
using System.Globalization;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

public class Ctx
{
    public State S;
    public User U;
    public string Device;
    public Dictionary<string, string> F;
    public HttpRequest Req;
    public DateTime Now;
    public string this[string k] => F.TryGetValue(k, out var v) ? v ?? "" : "";
    /// <summary>An absolute URL for a contents-relative path (server data keeps relative paths).</summary>
    public string Url(string rel) => string.IsNullOrEmpty(rel) || rel.Contains("://") ? rel : $"{Req.Scheme}://{Req.Host}/contents/{rel}";
}

/// <summary>A handler's refusal: res_status 1 with this err_cd.</summary>
public record Refusal(string Code);

public delegate object Api(Ctx c);

public static class Program
{
    public static readonly JsonSerializerOptions Json = new()
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters = { new FloatConverter() },
    };

    public static Dictionary<string, object> Ok() => new();

    public static void Main(string[] args)
    {
        var state = State.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var rest = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--force-status" && i + 1 < args.Length)
                state.ForcedStatus = State.I(args[++i]);
            else
                rest.Add(args[i]);
        }
        var builder = WebApplication.CreateBuilder(rest.ToArray());
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var apis = new Dictionary<string, Api>();
        UserApi.Map(apis);
        CraneApi.Map(apis);
        PrizeApi.Map(apis);
        ShopApi.Map(apis);
        InfoApi.Map(apis);

        app.MapGet("/", () => "ok");
        app.MapPost("/_control/status", async (HttpRequest req) =>
        {
            var f = await Form(req);
            lock (state.Lock)
            {
                state.ForcedStatus = State.I(f.GetValueOrDefault("res_status"));
                // With count=N the status is answered N times, then the server answers normally again.
                state.ForcedCount = State.I(f.GetValueOrDefault("count"));
                // With path=P (an api path such as help/list, or a contents path) only requests for P get it.
                state.ForcedPath = f.GetValueOrDefault("path");
            }
            return "ok";
        });
        // Sets the date of a device's last token update (form: device, date), so a test can age it past a day.
        app.MapPost("/_control/token_date", async (HttpRequest req) =>
        {
            var f = await Form(req);
            lock (state.Lock)
                state.UserForDevice(f.GetValueOrDefault("device") ?? "", State.Now).TokenDate = f.GetValueOrDefault("date");
            return "ok";
        });
        app.MapMethods("/api/{**path}", new[] { "GET", "POST" }, async (HttpContext http, string path) =>
        {
            var f = await Form(http.Request);
            string json;
            lock (state.Lock)
            {
                int forced = state.Forced(path);
                // A forced status of 100 or more is an HTTP error: the client sees a network failure.
                if (forced >= 100)
                    return Results.StatusCode(forced);
                json = Dispatch(state, apis, path, f, http.Request, forced);
            }
            return json == null ? Results.NotFound() : Results.Content(json, "application/json; charset=utf-8");
        });
        app.MapGet("/contents/{**path}", (HttpRequest req, string path) =>
        {
            lock (state.Lock)
            {
                int forced = state.ForcedPath == null ? 0 : state.Forced(path);
                return forced >= 100 ? Results.StatusCode(forced) : InfoApi.Contents(state, path);
            }
        });
        AssetApi.Map(app, state);
        ToolsApi.Map(app, state);
        PhotonApi.Map(app);
        app.Run();
    }

    /// <summary>Reads query and body as url-encoded form fields, whatever the Content-Type.</summary>
    public static async Task<Dictionary<string, string>> Form(HttpRequest req)
    {
        var d = new Dictionary<string, string>();
        foreach (var q in req.Query)
            d[q.Key] = q.Value.ToString();
        var body = await new StreamReader(req.Body).ReadToEndAsync();
        foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            d[WebUtility.UrlDecode(i < 0 ? pair : pair[..i])] = i < 0 ? "" : WebUtility.UrlDecode(pair[(i + 1)..]);
        }
        return d;
    }

    static string Dispatch(State s, Dictionary<string, Api> apis, string path, Dictionary<string, string> f, HttpRequest req, int forced)
    {
        if (!apis.TryGetValue(path, out var api))
            return null;
        var now = State.Now;
        // request_time is the UTC instant; the client adds the nine hours to Japan time itself.
        var res = new Dictionary<string, object> { ["res_status"] = 0, ["err_cd"] = "0", ["request_time"] = State.D(now.AddHours(-9)) };
        string device = req.Headers["X-Device-Id"].ToString();
        if (string.IsNullOrEmpty(device))
            device = "default";
        if (forced != 0 || s.MovedDevices.Contains(device))
        {
            res["res_status"] = forced != 0 ? forced : 7;
            Console.WriteLine($"api {path} device {device}: res_status {res["res_status"]}");
            return JsonSerializer.Serialize(res, Json);
        }
        var c = new Ctx { S = s, U = s.UserForDevice(device, now), Device = device, F = f, Req = req, Now = now };
        if (req.Headers.TryGetValue("X-Push-Token", out var token) && token.ToString() != "")
            c.U.PushToken = token.ToString();
        if (req.Headers.TryGetValue("X-App-Version", out var version))
            c.U.AppVersion = version.ToString();
        var r = api(c);
        if (r is Refusal x)
        {
            res["res_status"] = 1;
            res["err_cd"] = x.Code;
        }
        res["t_user_status"] = c.U.Status();
        if (r is Dictionary<string, object> fields)
            foreach (var kv in fields)
                res[kv.Key] = kv.Value;
        Console.WriteLine($"api {path} user {c.U.Id}: res_status {res["res_status"]} err_cd {res["err_cd"]}");
        return JsonSerializer.Serialize(res, Json);
    }
}

/// <summary>Floats always carry a decimal point, so LitJson reads them as doubles.</summary>
public class FloatConverter : JsonConverter<float>
{
    public override float Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.GetSingle();
    public override void Write(Utf8JsonWriter w, float v, JsonSerializerOptions o) =>
        w.WriteRawValue(v.ToString("0.0#####", CultureInfo.InvariantCulture));
}
