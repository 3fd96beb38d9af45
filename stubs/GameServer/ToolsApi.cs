// Stand-in game server: developer-tool file lists, downloads and uploads (/ghb), and the debug page.
using System.Net;
using System.Text;

public static class ToolsApi
{
    static IEnumerable<string> Under(State s, string dir) => s.Files.Keys.Where(k => k.StartsWith(dir)).OrderBy(k => k, StringComparer.Ordinal);

    /// <summary>An HTML listing with one &lt;h3&gt; per path (relative to /ghb/), as the simulator parses it.</summary>
    static IResult Listing(State s, string dir)
    {
        lock (s.Lock)
            return Results.Content("<html><body>\n" + string.Concat(Under(s, dir).Select(k => $"<h3>{k}</h3>\n")) + "</body></html>\n",
                "text/html; charset=utf-8");
    }

    public static void Map(WebApplication app, State s)
    {
        // TitleUI reads this list line by line and keeps the lines holding "setting/".
        app.MapGet("/ghb/get_setting_file_list.php", () =>
        {
            lock (s.Lock)
                return Results.Text(string.Concat(Under(s, "setting/").Select(k => k + "\n")));
        });
        app.MapGet("/ghb/get_simulation_files.php", () => Listing(s, "simulator/"));
        app.MapGet("/ghb/get_simulation_result_files.php", () => Listing(s, "simulation_results/"));
        app.MapPost("/ghb/upload_file.php", async (HttpRequest req) =>
        {
            var f = await Program.Form(req);
            var path = f.GetValueOrDefault("upload_path") ?? "";
            byte[] body;
            try
            {
                body = Convert.FromBase64String(f.GetValueOrDefault("upload_file") ?? "");
            }
            catch (FormatException)
            {
                return Results.BadRequest("bad upload_file");
            }
            if (path == "" || path.StartsWith("/") || path.Contains(".."))
                return Results.BadRequest("bad upload_path");
            lock (s.Lock)
                s.Files[path] = body;
            Console.WriteLine($"upload: {path} ({body.Length} bytes)");
            return Results.Text("uploaded " + path);
        });
        app.MapGet("/ghb/{**path}", (string path) =>
        {
            lock (s.Lock)
                return s.Files.TryGetValue(path, out var b) ? Results.Bytes(b, "text/plain; charset=utf-8") : Results.NotFound();
        });
        app.MapGet("/debug/index", () =>
        {
            var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>debug</title></head><body>\n<h1>debug</h1>\n");
            lock (s.Lock)
            {
                sb.Append($"<p>server time {State.D(State.Now)}, {s.Users.Count} users, {s.UserPrizes.Count} prizes won</p>\n<ul>\n");
                foreach (var cr in s.Seed.cranes)
                    sb.Append($"<li>crane {cr["crane_id"]} (type {cr["crane_type"]}): player {s.Holders.GetValueOrDefault(cr["crane_id"])}, stock "
                        + string.Join(" ", s.Slots(cr["crane_id"]).Select(sl => sl["prize_id"] + ":" + sl["_stock"])) + "</li>\n");
                sb.Append("</ul>\n<ul>\n");
                foreach (var k in s.Files.Keys.OrderBy(k => k, StringComparer.Ordinal))
                    sb.Append($"<li><a href=\"/ghb/{WebUtility.HtmlEncode(k)}\">{WebUtility.HtmlEncode(k)}</a></li>\n");
            }
            return Results.Content(sb.Append("</ul>\n</body></html>\n").ToString(), "text/html; charset=utf-8");
        });
    }
}
