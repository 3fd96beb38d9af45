// Stand-in game server: the Photon server that the players' Photon stand-in (stubs/Plugins/Photon.cs) shares: rooms, their
// properties and players, the room list and RPCs. Values come and go as the client encoded them; each answer brings the
// caller's waiting events and the room list.
using System.Text.Json;

public static class PhotonApi
{
    class Client
    {
        public string Id = "", User = "";
        public int Actor;
        public Room Room;
        public Dictionary<string, string> Props = new();
        public List<object> Events = new();
        public DateTime Seen;
    }

    class Room
    {
        public string Name = "";
        public int Max, Master, NextActor = 1;
        public bool Open, Visible;
        public string[] LobbyKeys = [];
        public Dictionary<string, string> Props = new();
        public List<Client> Players = new();
    }

    /// <summary>A client not heard from for this long has gone, as Photon's disconnect timeout drops it.</summary>
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    static readonly Dictionary<string, Client> clients = new();
    static readonly Dictionary<string, Room> rooms = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/photon/{op}", async (HttpRequest req, string op) =>
        {
            var f = await Program.Form(req);
            string F(string k) => f.GetValueOrDefault(k) ?? "";
            lock (clients)
            {
                var now = DateTime.Now;
                // Stale clients are removed only when some request arrives, so a departed player
                // stays in its room until then; Photon's server times out silent peers on its own.
                foreach (var gone in clients.Values.Where(c => now - c.Seen > Timeout).ToList())
                {
                    Leave(gone);
                    clients.Remove(gone.Id);
                }
                if (!clients.TryGetValue(F("client"), out var me))
                    clients[F("client")] = me = new Client { Id = F("client") };
                me.Seen = now;
                var res = new Dictionary<string, object>();
                var r = me.Room;
                switch (op)
                {
                    case "join":
                        rooms.TryGetValue(F("room"), out r);
                        var (code, message) = r == null && F("create") != "1" ? (32758, "Game does not exist")
                            : r != null && F("join") != "1" ? (32766, "A game with the specified id already exist.")
                            : r != null && !r.Open ? (32764, "Game closed")
                            : r != null && r.Max > 0 && r.Players.Count >= r.Max ? (32765, "Game full") : (0, null);
                        if (message != null)
                        {
                            res["code"] = code;
                            res["message"] = message;
                            break;
                        }
                        Leave(me);
                        res["created"] = r == null;
                        if (r == null)
                        {
                            rooms[F("room")] = r = new Room { Name = F("room"), Max = State.I(F("max")), Open = F("open") == "1", Visible = F("visible") == "1",
                                LobbyKeys = F("lobby").Split(',', StringSplitOptions.RemoveEmptyEntries) };
                            Merge(r.Props, Props(F("props")));
                        }
                        me.User = F("user");
                        me.Props = new();
                        Merge(me.Props, Props(F("me")));
                        me.Actor = r.NextActor++;
                        me.Room = r;
                        me.Events.Clear();
                        Tell(r, me, new { kind = "join", room = r.Name, actor = me.Actor, user = me.User, props = new Dictionary<string, string>(me.Props) });
                        r.Players.Add(me);
                        if (r.Players.Count == 1)
                            r.Master = me.Actor;
                        res["actor"] = me.Actor;
                        res["master"] = r.Master;
                        res["max"] = r.Max;
                        res["open"] = r.Open;
                        res["visible"] = r.Visible;
                        res["props"] = r.Props;
                        res["players"] = r.Players.Select(p => new { actor = p.Actor, user = p.User, props = p.Props }).ToArray();
                        break;
                    case "leave":
                        Leave(me);
                        break;
                    case "set":
                        // actor 0 names the room, "me" the caller.
                        var who = F("actor") == "me" ? me : r?.Players.FirstOrDefault(p => p.Actor.ToString() == F("actor"));
                        if (r == null || (who == null && F("actor") != "0"))
                            break;
                        // Properties are merged here without any condition, while Photon's
                        // SetProperties can also take expected values and rejects the change when
                        // they don't match.
                        Merge(who == null ? r.Props : who.Props, Props(F("props")));
                        Tell(r, me, new { kind = "props", room = r.Name, actor = who?.Actor ?? 0, props = Props(F("props")) });
                        break;
                    case "rpc":
                        if (r == null)
                            break;
                        var rpc = new { kind = "rpc", room = r.Name, actor = me.Actor, view = State.I(F("view")), method = F("method"), args = JsonSerializer.Deserialize<string[]>(F("args")) };
                        // The RPC goes only to the players in the room now and is not cached,
                        // unlike Photon, whose event cache can replay buffered RPCs to players who
                        // join later.
                        foreach (var p in r.Players.Where(p => p != me && (F("to") != "master" || p.Actor == r.Master)))
                            p.Events.Add(rpc);
                        break;
                }
                res["events"] = me.Events.ToArray();
                me.Events.Clear();
                // Every answer carries the room list, whether or not the caller is in a room;
                // Photon sends room list updates only to clients in a lobby, not to those inside a
                // room.
                res["rooms"] = rooms.Values.Where(x => x.Visible).Select(x => new
                {
                    name = x.Name, count = x.Players.Count, max = x.Max, open = x.Open,
                    props = x.LobbyKeys.Where(x.Props.ContainsKey).ToDictionary(k => k, k => x.Props[k]),
                }).ToArray();
                return Results.Text(JsonSerializer.Serialize(res), "application/json");
            }
        });
    }

    /// <summary>Takes the client out of its room; the room goes when empty, else the others are told (with the master, which may change).</summary>
    static void Leave(Client c)
    {
        var r = c.Room;
        if (r == null)
            return;
        c.Room = null;
        r.Players.Remove(c);
        if (r.Master == c.Actor)
            r.Master = r.Players.Count > 0 ? r.Players.Min(p => p.Actor) : 0;
        if (r.Players.Count == 0)
            rooms.Remove(r.Name);
        Tell(r, c, new { kind = "leave", room = r.Name, actor = c.Actor, master = r.Master });
    }

    static void Tell(Room r, Client from, object e)
    {
        foreach (var p in r.Players.Where(p => p != from))
            p.Events.Add(e);
    }

    static Dictionary<string, string> Props(string json) => json == "" ? new() : JsonSerializer.Deserialize<Dictionary<string, string>>(json);

    /// <summary>A value "n" (null) removes its key, as Photon's property merge does.</summary>
    static void Merge(Dictionary<string, string> target, Dictionary<string, string> values)
    {
        foreach (var kv in values)
            if (kv.Value == "n")
                target.Remove(kv.Key);
            else
                target[kv.Key] = kv.Value;
    }
}
