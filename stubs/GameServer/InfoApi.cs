// Stand-in game server: news, help, ranking, entry codes and the contents files (pages and placeholder images).
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Text;
using static Program;

public static class InfoApi
{
    /// <summary>News inside their window; category 4 is personal (seed field _user_id, empty = everyone).</summary>
    public static IEnumerable<Rec> Visible(Ctx c) => c.S.Seed.infos.Where(i => i["delete_flag"] != "1"
        && State.InTerm(i, "start_date", "end_date", c.Now) && (i["_user_id"] is null or "" || i["_user_id"] == c.U.Id.ToString()));

    static Dictionary<string, object> InfoOut(Ctx c, Rec i)
    {
        var d = i.Out();
        d["read_flag"] = c.U.InfoRead.Contains(i["id"]) ? 1 : 0;
        return d;
    }

    /// <summary>Prizes won per user in the period (from inclusive, to exclusive), highest first.</summary>
    static List<(User u, int score)> Scores(State s, DateTime from, DateTime to) => s.UserPrizes
        .Where(p => DateTime.Parse(p["create_date"]) is var t && t >= from && t < to)
        .GroupBy(p => p.Int("user_id")).Select(g => (s.Users[g.Key], g.Count())).OrderByDescending(x => x.Item2).ToList();

    static (DateTime from, DateTime to) Period(string name, DateTime now) => name switch
    {
        "monthly" => (new DateTime(now.Year, now.Month, 1), new DateTime(now.Year, now.Month, 1).AddMonths(1)),
        "weekly" => (now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)), now.Date.AddDays(7 - (((int)now.DayOfWeek + 6) % 7))),
        "daily" => (now.Date, now.Date.AddDays(1)),
        _ => (now.Date.AddHours(now.Hour), now.Date.AddHours(now.Hour + 1)),
    };

    /// <summary>Ties share a rank: one more than the number of higher scores; 0 when the user has no score.</summary>
    static int Rank(List<(User u, int score)> list, User u) =>
        list.FirstOrDefault(x => x.u == u) is var me && me.u == null ? 0 : 1 + list.Count(x => x.score > me.score);

    public static void Map(Dictionary<string, Api> api)
    {
        api["information/list"] = c => new Dictionary<string, object>
        {
            ["info_list"] = Visible(c).Where(i => i["category_id"] != "4").Select(i => InfoOut(c, i)).ToList(),
            ["my_info_list"] = Visible(c).Where(i => i["category_id"] == "4").Select(i => InfoOut(c, i)).ToList(),
            ["m_infomation_type"] = c.S.Seed.info_types.Select(t => t.Out()).ToList(),
        };
        api["information/read"] = c =>
        {
            if (!Visible(c).Any(i => i["id"] == c["id"]))
                return new Refusal("81");
            c.U.InfoRead.Add(c["id"]);
            return Ok();
        };
        api["help/list"] = c => new Dictionary<string, object>
        {
            ["m_help_list"] = c.S.Seed.help.Select(h => h.Out()).ToList(),
            ["m_help_category_list"] = c.S.Seed.help_categories.Select(h => h.Out()).ToList(),
        };
        api["ranking/list"] = c =>
        {
            var name = c["ranking_type"] switch { "1" => "monthly", "2" => "weekly", "3" => "daily", "4" => "hourly", _ => null };
            if (name == null)
                return new Refusal("82");
            var (from, to) = Period(name, c.Now);
            var list = Scores(c.S, from, to);
            var my = new Dictionary<string, object>();
            foreach (var p in new[] { "monthly", "weekly", "daily", "hourly" })
            {
                var (f, t) = Period(p, c.Now);
                my[p + "_my_rank"] = Rank(Scores(c.S, f, t), c.U);
            }
            return new Dictionary<string, object>
            {
                [name] = new Dictionary<string, object>
                {
                    [name + "_list"] = list.Take(100).Select(x => new Dictionary<string, object>
                    {
                        ["score"] = x.score, ["user"] = x.u.Public(), ["rank"] = Rank(list, x.u),
                    }).ToList(),
                    ["from"] = from.ToString("yyyy/MM/dd"),
                    ["to"] = to.AddSeconds(-1).ToString("yyyy/MM/dd"),
                },
                ["my_ranking_list"] = my,
            };
        };
        // The codes themselves stay on the server (m_code is empty; the client does not read it).
        api["code/index"] = c =>
        {
            var events = c.S.Seed.code_events.Where(e => State.InTerm(e, "start_date", "end_date", c.Now)).ToList();
            return new Dictionary<string, object>
            {
                ["m_code_event"] = events.Select(e => e.Out()).ToList(),
                ["m_code"] = new List<object>(),
                ["m_code_event_reward"] = c.S.Seed.code_rewards.Where(r => events.Any(e => e["code_event_id"] == r["code_event_id"]))
                    .Select(r => r.Out()).ToList(),
                ["m_code_event_lock_list"] = c.U.CodeLock.Where(l => l.Value > c.Now).Select(l => l.Key).ToList(),
            };
        };
        // Rewards: resource_type "0" opens the event's category; "1" points and "2" tickets (resource_id = ticket_id),
        // numbered as login bonuses and presents, since the client shows each reward in the same item dialog.
        api["code/send_reward"] = c =>
        {
            var id = c["code_event_id"];
            var err = CraneApi.Redeem(c, id, c["code"]);
            if (err != null)
                return new Refusal(err);
            var ev = c.S.Seed.code_events.First(e => e["code_event_id"] == id);
            var rewards = c.S.Seed.code_rewards.Where(r => r["code_event_id"] == id).ToList();
            foreach (var r in rewards)
            {
                if (r["resource_type"] == "0")
                    c.U.Opened.Add(ev["crane_category_id"]);
                else
                    State.Grant(c.U, r["resource_type"], r["resource_id"], r.Int("amount"));
            }
            return new Dictionary<string, object> { ["m_code_event_reward"] = rewards.Select(r => r.Out()).ToList() };
        };
    }

    // ---- contents files ----
    static byte[] png;

    /// <summary>A small grey PNG, built once: the placeholder for every image path.</summary>
    static byte[] Png()
    {
        const int w = 4, h = 4;
        var raw = new byte[h * (1 + w * 3)];
        for (int i = 0; i < raw.Length; i++)
            raw[i] = i % (1 + w * 3) == 0 ? (byte)0 : (byte)200;
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            zs.Write(raw);
        var header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, w);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
        header[8] = 8;
        header[9] = 2;
        var o = new MemoryStream();
        o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(o, "IHDR", header);
        Chunk(o, "IDAT", z.ToArray());
        Chunk(o, "IEND", Array.Empty<byte>());
        return o.ToArray();
    }

    static void Chunk(Stream o, string type, byte[] data)
    {
        var b = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
        o.Write(b);
        var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        o.Write(td);
        uint crc = 0xFFFFFFFF;
        foreach (var x in td)
        {
            crc ^= x;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        BinaryPrimitives.WriteUInt32BigEndian(b, ~crc);
        o.Write(b);
    }

    static string E(string s) => WebUtility.HtmlEncode(s ?? "");

    public static IResult Contents(State s, string path)
    {
        const string html = "text/html; charset=utf-8";
        if (path == "information/template.html")
            return Results.Content("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><link rel=\"stylesheet\" href=\"{domain}css/info.css\"></head>\n"
                + "<body><div class=\"info\">{template_body}</div></body></html>\n", html);
        if (path.StartsWith("prize_detail/") && path.EndsWith(".html"))
        {
            var cat = s.Category(path["prize_detail/".Length..^".html".Length]);
            if (cat == null)
                return Results.NotFound();
            var prizes = s.Seed.cranes.Where(cr => cr["crane_category_id"] == cat["crane_category_id"])
                .SelectMany(cr => s.Slots(cr["crane_id"])).Select(sl => s.Prize(sl["prize_id"])).Distinct();
            var sb = new StringBuilder($"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{E(cat["name"])}</title></head><body>\n<h1>{E(cat["name"])}</h1>\n<ul>\n");
            foreach (var p in prizes)
                sb.Append($"<li>{E(p["name"])} ({E(p["amount"])}円): {E(p["description"])}</li>\n");
            return Results.Content(sb.Append("</ul>\n</body></html>\n").ToString(), html);
        }
        if ((path.StartsWith("assets/img/") || path.StartsWith("prize_texture/")) && path.EndsWith(".png"))
            return Results.Bytes(png ??= Png(), "image/png");
        return Results.NotFound();
    }
}
