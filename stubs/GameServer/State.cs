// Stand-in game server: the in-memory state, seeded from seed.json.
using System.Globalization;
using System.Text.Json;

/// <summary>A record of string fields as the client classes name them; keys starting with '_' are server-only.</summary>
public class Rec : Dictionary<string, string>
{
    public Rec() { }
    public Rec(IDictionary<string, string> d) : base(d) { }
    public new string this[string k] { get => TryGetValue(k, out var v) ? v : null; set => base[k] = value; }
    public int Int(string k) => int.TryParse(this[k], out var v) ? v : 0;
    public Dictionary<string, object> Out()
    {
        var d = new Dictionary<string, object>();
        foreach (var kv in this)
            if (!kv.Key.StartsWith("_"))
                d[kv.Key] = kv.Value;
        return d;
    }
}

public class Seed
{
    public int new_user_point;
    public List<Rec> users, cities, tickets, login_bonus, presents, banners, top_images, tips, info_types, infos,
        help, help_categories, categories, cranes, crane_assets, prizes, crane_prizes, code_events, codes, code_rewards,
        billing, won_prizes;
    public List<string> ng_words, random_names;
    public Dictionary<string, string> tool_files;
}

public class FreePlay
{
    public int Count;
    public DateTime Day, Last, Created;
}

public class User
{
    public int Id;
    public string Display, Name = "", NickName = "", Tutorial = "0", CityId, Birthday, AgeType = "", Email = "",
        MailMaga = "1", PushEvent = "1", TokenDate, Password, PushToken, AppVersion, PlayCrane, PlayPrize, PlayScene;
    public int PtPaid, PtFree, RandomCursor;
    public DateTime Created, LastLoginDay;
    public Dictionary<int, int> Tickets = new();
    public HashSet<string> Opened = new(), EventsUsed = new(), PresentsGot = new(), InfoRead = new();
    public List<string> Watch = new();
    public Dictionary<string, FreePlay> Free = new();
    public Dictionary<string, int> CodeFails = new();
    public Dictionary<string, DateTime> CodeLock = new();
    public List<Rec> PendingBonus = new(), PendingPresents = new(), Billing = new();
    public Dictionary<string, string> Receipts = new();
    public Rec Address = new() { ["name"] = "", ["tel"] = "", ["zipcode"] = "", ["city"] = "", ["town"] = "", ["other"] = "" };

    public int Point => PtPaid + PtFree;

    public Dictionary<string, object> Status() => new()
    {
        ["user_id"] = Id.ToString(), ["display_user_id"] = Display, ["nick_name"] = NickName, ["name"] = Name,
        ["tutorial_scene"] = Tutorial, ["point"] = Point.ToString(), ["city_id"] = CityId, ["birthday"] = Birthday,
        ["age_type"] = AgeType, ["email"] = Email, ["option_mail_maga"] = MailMaga, ["option_push_event"] = PushEvent,
        ["token_id_update_last_date"] = TokenDate,
    };

    /// <summary>The fields another player may see (ranking rows).</summary>
    public Dictionary<string, object> Public() => new()
    {
        ["user_id"] = Id.ToString(), ["display_user_id"] = Display, ["nick_name"] = NickName, ["name"] = Name,
    };
}

public class State
{
    public readonly object Lock = new();
    public Seed Seed;
    public Dictionary<int, User> Users = new();
    public Dictionary<string, int> Devices = new();
    public HashSet<string> MovedDevices = new();
    public Dictionary<string, int> Holders = new();
    public Dictionary<string, string> Locations = new();
    public List<Rec> UserPrizes = new();
    public Dictionary<string, int> SingleCodesUsed = new();
    public Dictionary<string, byte[]> Files = new();
    public Random Lottery = new(12345);
    public int ForcedStatus, ForcedCount;
    public string ForcedPath;
    public bool WrongCrc;
    public string ExtraPackage;
    int nextUserId = 1001, nextPrizeId = 1, nextReceipt = 1;

    /// <summary>The status forced on a request for this path (0 for none; with a forced path, only that path gets it), counted down when a count was given.</summary>
    public int Forced(string path)
    {
        int forced = ForcedPath == null || ForcedPath == path ? ForcedStatus : 0;
        if (forced != 0 && ForcedCount > 0 && --ForcedCount == 0)
            ForcedStatus = 0;
        return forced;
    }

    /// <summary>The server's clock: Japan time, in which its dates, seeds and day boundaries are kept.</summary>
    public static DateTime Now => DateTime.UtcNow.AddHours(9);
    public static string D(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    public static int I(string s) => int.TryParse(s, out var v) ? v : 0;
    public static float Fl(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0f;
    /// <summary>The day a daily counter belongs to: days turn at 04:00, as the client's free-play dialog says.</summary>
    public static DateTime PlayDay(DateTime t) => t.AddHours(-4).Date;

    public static bool InTerm(Rec r, string start, string end, DateTime now)
    {
        var s = DateTime.TryParse(r[start], CultureInfo.InvariantCulture, DateTimeStyles.None, out var a) ? a : DateTime.MinValue;
        var e = DateTime.TryParse(r[end], CultureInfo.InvariantCulture, DateTimeStyles.None, out var b) ? b : DateTime.MaxValue;
        return s <= now && now <= e;
    }

    public static State Load(string path)
    {
        var s = new State();
        s.Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
        var now = Now;
        // Seed windows written as "now+2h" or "now-2h" are that many hours from the server's start.
        foreach (var r in s.Seed.categories.Concat(s.Seed.cranes).Concat(s.Seed.code_events))
            foreach (var k in r.Keys.ToList())
                if (r[k].StartsWith("now"))
                    r[k] = D(now.AddHours(int.Parse(r[k][3..^1])));
        foreach (var r in s.Seed.users)
        {
            var u = new User
            {
                Id = r.Int("user_id"), Name = Uri.EscapeDataString(r["name"]), NickName = Uri.EscapeDataString(r["name"]),
                Tutorial = "99", PtFree = r.Int("point"), Created = now, CityId = r["city_id"],
            };
            u.Display = (10000000 + u.Id).ToString();
            s.Users[u.Id] = u;
        }
        foreach (var w in s.Seed.won_prizes)
        {
            var slot = s.Seed.crane_prizes.First(p => p["crane_id"] == w["crane_id"] && p["prize_id"] == w["prize_id"]);
            s.AddUserPrize(s.Users[w.Int("user_id")], slot, now.AddDays(-w.Int("days_ago")).AddMinutes(-1));
        }
        foreach (var f in s.Seed.tool_files)
            s.Files[f.Key] = System.Text.Encoding.UTF8.GetBytes(f.Value);
        return s;
    }

    public User UserForDevice(string device, DateTime now)
    {
        if (Devices.TryGetValue(device, out var id))
            return Users[id];
        var u = new User { Id = nextUserId++, PtFree = Seed.new_user_point, Created = now };
        u.Display = (10000000 + u.Id).ToString();
        Users[u.Id] = u;
        Devices[device] = u.Id;
        return u;
    }

    public string NewReceipt() => (900000 + nextReceipt++).ToString();

    // ---- masters ----
    public Rec Category(string id) => Seed.categories.FirstOrDefault(c => c["crane_category_id"] == id);
    public Rec Crane(string id) => Seed.cranes.FirstOrDefault(c => c["crane_id"] == id);
    public Rec Prize(string id) => Seed.prizes.FirstOrDefault(p => p["prize_id"] == id);
    public IEnumerable<Rec> Slots(string craneId) => Seed.crane_prizes.Where(p => p["crane_id"] == craneId);

    public static bool Maintenance(Rec crane, DateTime now) =>
        crane["maintenance_flag"] == "1" && InTerm(crane, "maintenance_start_date", "maintenance_end_date", now);

    /// <summary>
    /// An MCranePrize: the prize master merged with one crane slot. option_valueN is the 1-based place of the
    /// slot's label among the distinct labels of its category (0 when unlabelled): the client's dropdowns list
    /// labels in that order and start every selection at 1.
    /// </summary>
    public Dictionary<string, object> PrizeOut(Rec slot)
    {
        var d = Prize(slot["prize_id"]).Out();
        foreach (var kv in slot.Out())
            d[kv.Key] = kv.Value;
        var crane = Crane(slot["crane_id"]);
        var catSlots = Seed.cranes.Where(c => c["crane_category_id"] == crane["crane_category_id"])
            .SelectMany(c => Slots(c["crane_id"])).Select(p => Prize(p["prize_id"])).ToList();
        for (int n = 1; n <= 5; n++)
        {
            var label = (string)d["option_label" + n];
            var labels = catSlots.Select(p => p["option_label" + n]).Where(l => !string.IsNullOrEmpty(l)).Distinct().ToList();
            d["option_value" + n] = string.IsNullOrEmpty(label) ? "0" : (labels.IndexOf(label) + 1).ToString();
        }
        d["in_stock_flag"] = slot.Int("_stock") > 0 ? "1" : "0";
        return d;
    }

    public Rec AddUserPrize(User u, Rec slot, DateTime now)
    {
        var r = new Rec
        {
            ["user_prize_id"] = (nextPrizeId++).ToString(), ["user_id"] = u.Id.ToString(), ["crane_id"] = slot["crane_id"],
            ["prize_id"] = slot["prize_id"], ["crane_type"] = Crane(slot["crane_id"])["crane_type"], ["name"] = "", ["tel"] = "",
            ["zipcode"] = "", ["city"] = "", ["town"] = "", ["other"] = "", ["send_flag"] = "0", ["send_date"] = null,
            ["create_date"] = D(now), ["update_date"] = D(now),
        };
        UserPrizes.Add(r);
        return r;
    }

    public IEnumerable<Dictionary<string, object>> UserTickets(User u) => u.Tickets.Where(t => t.Value > 0).Select(t =>
        new Dictionary<string, object>
        {
            ["id"] = (u.Id * 1000 + t.Key).ToString(), ["user_id"] = u.Id.ToString(), ["ticket_id"] = t.Key.ToString(),
            ["amount"] = t.Value.ToString(),
        });

    /// <summary>Grants a resource: type "1" points (free), "2" a ticket (resource_id = ticket_id).</summary>
    public static void Grant(User u, string type, string resourceId, int amount)
    {
        if (type == "1")
            u.PtFree += amount;
        else if (type == "2")
            u.Tickets[I(resourceId)] = u.Tickets.GetValueOrDefault(I(resourceId)) + amount;
    }
}
