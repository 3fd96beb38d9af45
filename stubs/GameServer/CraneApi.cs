// Stand-in game server: categories, cranes, plays and prizes won.
using System.Globalization;
using static Program;

public static class CraneApi
{
    /// <summary>err_cd of a refused play_start. The client's PlayStartErrorCancelType is missing from src; 1-3 are
    /// FREE_MAX, ANYONE_PLAYING, SHORT_PRIZE_COUNT in that order. The others fall to the client's default exit.</summary>
    const string FreeMax = "1", AnyonePlaying = "2", ShortPrizeCount = "3", ShortPoint = "11", NoTicket = "12",
        NotPlayable = "13", NoCrane = "14", NotHolder = "15", NoSuchPrize = "16";

    public static FreePlay Free(User u, string crane, DateTime now)
    {
        var day = State.PlayDay(now);
        if (!u.Free.TryGetValue(crane, out var f))
            u.Free[crane] = f = new FreePlay { Day = day, Created = now };
        if (f.Day != day)
        {
            f.Day = day;
            f.Count = 0;
        }
        return f;
    }

    /// <summary>
    /// Checks a code of a code event for the user: err_cd 31 while locked (five wrong codes in a row lock the event
    /// for an hour; the fifth answers 31 already), 32 wrong or out of the event's window, 33 the user has already
    /// used this event, 34 a single-use code (type "2") another user has spent. Null on success.
    /// </summary>
    public static string Redeem(Ctx c, string eventId, string code)
    {
        var u = c.U;
        if (u.CodeLock.TryGetValue(eventId, out var until) && until > c.Now)
            return "31";
        var ev = c.S.Seed.code_events.FirstOrDefault(e => e["code_event_id"] == eventId);
        var m = c.S.Seed.codes.FirstOrDefault(x => x["code_event_id"] == eventId && x["delete_flag"] != "1" && x["code"] == code);
        if (m == null || ev == null || !State.InTerm(ev, "start_date", "end_date", c.Now))
        {
            int n = u.CodeFails.GetValueOrDefault(eventId) + 1;
            u.CodeFails[eventId] = n;
            if (n < 5)
                return "32";
            u.CodeFails[eventId] = 0;
            u.CodeLock[eventId] = c.Now.AddHours(1);
            return "31";
        }
        u.CodeFails[eventId] = 0;
        if (u.EventsUsed.Contains(eventId))
            return "33";
        if (m["type"] == "2" && c.S.SingleCodesUsed.TryGetValue(m["id"], out var who) && who != u.Id)
            return "34";
        u.EventsUsed.Add(eventId);
        if (m["type"] == "2")
            c.S.SingleCodesUsed[m["id"]] = u.Id;
        return null;
    }

    static object List(Ctx c, bool withOptions)
    {
        var s = c.S;
        var cranes = s.Seed.cranes.Where(cr => cr["crane_category_id"] == c["crane_category_id"] && cr["disp_flag"] == "1").ToList();
        // A category under maintenance puts every crane in it under maintenance (the client shows maintenance per crane).
        var cat = s.Category(c["crane_category_id"]);
        bool down = cat != null && State.Maintenance(cat, c.Now);
        var slots = cranes.SelectMany(cr => s.Slots(cr["crane_id"])).Select(sl => (sl, o: s.PrizeOut(sl))).ToList();
        if (withOptions)
        {
            for (int n = 1; n <= 5; n++)
                if (c.F.TryGetValue("option_value_" + n, out var v))
                    slots = slots.Where(x => (string)x.o["option_value" + n] == v).ToList();
            cranes = cranes.Where(cr => slots.Any(x => x.sl["crane_id"] == cr["crane_id"])).ToList();
        }
        var playing = cranes.Where(cr => s.Holders.ContainsKey(cr["crane_id"])).Select(cr => long.Parse(cr["crane_id"])).ToList();
        if (c["only_playing_crane_list"] == "1")
            return new Dictionary<string, object> { ["playing_crane_list"] = playing };
        var res = new Dictionary<string, object>
        {
            ["m_crane"] = cranes.Select(cr =>
            {
                var o = cr.Out();
                if (down)
                    foreach (var k in new[] { "maintenance_flag", "maintenance_start_date", "maintenance_end_date" })
                        o[k] = cat[k];
                return o;
            }).ToList(),
            ["m_crane_1_prize"] = slots.Select(x => x.o).ToList(),
            ["playing_crane_list"] = playing,
        };
        var stock = slots.Select(x => new Dictionary<string, object>
        {
            ["crane_id"] = x.sl["crane_id"], ["prize_id"] = x.sl["prize_id"], ["stock_cnt"] = x.sl.Int("_stock").ToString(),
        }).ToList();
        var types = cranes.Select(cr => cr["crane_type"]).ToHashSet();
        if (types.Contains("1"))
            res["crane_1_stock_cnt_list"] = stock;
        else if (types.Contains("3"))
            res["crane_3_stock_cnt_list"] = stock;
        else
            res["crane_2_display_list"] = cranes.Select(cr => cr["crane_id"]).ToList();
        return res;
    }

    public static void Map(Dictionary<string, Api> api)
    {
        api["crane/index"] = c => new Dictionary<string, object>
        {
            ["m_crane_category"] = c.S.Seed.categories.Select(r => r.Out()).ToList(),
            ["empty_address_flag"] = c.S.UserPrizes.Any(p => p["user_id"] == c.U.Id.ToString() && p["send_flag"] == "0" && p["zipcode"] == ""),
            ["play_crane_data"] = c.U.PlayCrane == null ? null
                : new Dictionary<string, object> { ["crane_id"] = c.U.PlayCrane, ["prize_id"] = c.U.PlayPrize },
            ["t_user_free_crane_play"] = c.U.Free.Where(f => f.Value.Day == State.PlayDay(c.Now) && f.Value.Count > 0)
                .Select(f => new Dictionary<string, object>
                {
                    ["id"] = (c.U.Id * 10000 + State.I(f.Key)).ToString(), ["crane_id"] = f.Key, ["user_id"] = c.U.Id.ToString(),
                    ["play_count"] = f.Value.Count.ToString(), ["last_play_date"] = State.D(f.Value.Last),
                    ["create_date"] = State.D(f.Value.Created), ["update_date"] = State.D(f.Value.Last),
                }).ToList(),
        };
        api["crane/list_by_categoryid"] = c => List(c, false);
        api["crane/crane_1_list"] = c => List(c, true);
        api["crane/check_category_open"] = c =>
        {
            var cat = c.S.Category(c["crane_category_id"]);
            bool open = cat != null && (cat["code_event_id"] is null or "" or "0" || c.U.Opened.Contains(cat["crane_category_id"]));
            return new Dictionary<string, object> { ["is_category_open"] = open };
        };
        api["crane/save_category_open"] = c =>
        {
            var cat = c.S.Category(c["crane_category_id"]);
            if (cat == null)
                return new Refusal("32");
            if (cat["code_event_id"] is not (null or "" or "0"))
            {
                var err = Redeem(c, cat["code_event_id"], c["code"]);
                if (err != null)
                    return new Refusal(err);
            }
            c.U.Opened.Add(cat["crane_category_id"]);
            return new Dictionary<string, object> { ["t_user_crane_category"] = new Dictionary<string, object>() };
        };
        api["crane/get_detail"] = c =>
        {
            var cr = c.S.Crane(c["crane_id"]);
            if (cr == null)
                return new Refusal(NoCrane);
            var slots = c.S.Slots(cr["crane_id"]).ToList();
            var asset = c.S.Seed.crane_assets.FirstOrDefault(a => a["crane_asset_id"] == cr["crane_asset_id"]) ?? c.S.Seed.crane_assets[0];
            var res = new Dictionary<string, object> { ["m_crane"] = cr.Out(), ["m_crane_assets"] = UserApi.Img(c, asset, "background") };
            if (slots.Count == 0)
                return res;
            if (cr["crane_type"] == "1")
            {
                var slot = slots.FirstOrDefault(sl => cr["crane_id"] == c.U.PlayCrane && sl["prize_id"] == c.U.PlayPrize)
                    ?? slots.FirstOrDefault(sl => sl.Int("_stock") > 0) ?? slots[0];
                res["m_crane_1"] = c.S.PrizeOut(slot);
            }
            else if (cr["crane_type"] == "2")
                res["m_crane_2"] = c.S.PrizeOut(slots[0]);
            else
                res["m_crane_3_prize"] = slots.Select(c.S.PrizeOut).ToList();
            return res;
        };
        api["crane/get_player"] = c => new Dictionary<string, object>
        {
            ["player_user_id"] = c.S.Holders.GetValueOrDefault(c["crane_id"]).ToString(),
        };
        api["crane/get_prize_location"] = c => new Dictionary<string, object>
        {
            ["prize_location"] = c.S.Locations.GetValueOrDefault(c["crane_id"]) ?? "",
        };
        api["crane/save_prize_location"] = c =>
        {
            if (c.S.Crane(c["crane_id"]) == null)
                return new Refusal(NoCrane);
            c.S.Locations[c["crane_id"]] = c["prize_location"];
            return Ok();
        };
        // Charges one try the way the client chose it: a ticket when the crane has no free plays and takes a
        // ticket the user holds; else a free play when the price is 0; else points (free points first).
        api["crane/play_start"] = c =>
        {
            var u = c.U;
            var id = c["crane_id"];
            var cr = c.S.Crane(id);
            if (cr == null)
                return new Refusal(NoCrane);
            if (State.Maintenance(cr, c.Now) || State.Maintenance(c.S.Category(cr["crane_category_id"]), c.Now)
                || !State.InTerm(cr, "play_start_date", "play_end_date", c.Now))
                return new Refusal(NotPlayable);
            if (c.S.Holders.TryGetValue(id, out var holder) && holder != u.Id)
                return new Refusal(AnyonePlaying);
            var slots = c.S.Slots(id).ToList();
            bool stocked = cr["crane_type"] == "1"
                ? slots.Any(sl => sl["prize_id"] == c["prize_id"] && sl.Int("_stock") > 0)
                : slots.Any(sl => sl.Int("_stock") > 0);
            if (!stocked)
                return new Refusal(ShortPrizeCount);
            int price = cr.Int("point"), freeMax = cr.Int("free_play_max"), ticket = cr.Int("ticket_id");
            if (freeMax <= 0 && ticket != 0 && u.Tickets.GetValueOrDefault(ticket) > 0)
                u.Tickets[ticket]--;
            else if (price == 0)
            {
                if (ticket != 0)
                    return new Refusal(NoTicket);
                var free = Free(u, id, c.Now);
                if (free.Count >= freeMax)
                    return new Refusal(FreeMax);
                free.Count++;
                free.Last = c.Now;
            }
            else
            {
                if (u.Point < price)
                    return new Refusal(ShortPoint);
                int fromFree = Math.Min(u.PtFree, price);
                u.PtFree -= fromFree;
                u.PtPaid -= price - fromFree;
            }
            if (u.PlayCrane != null && u.PlayCrane != id && c.S.Holders.GetValueOrDefault(u.PlayCrane) == u.Id)
                c.S.Holders.Remove(u.PlayCrane);
            c.S.Holders[id] = u.Id;
            u.PlayCrane = id;
            u.PlayPrize = c["prize_id"];
            return new Dictionary<string, object> { ["user_ticket_list"] = c.S.UserTickets(u).ToList() };
        };
        // One user prize per id posted. A type 2 crane draws its prize by bonus_lottery_rate among the prizes in
        // stock (the client posts "0" there); types 1 and 3 take the posted prize from the crane.
        api["crane/prize_get"] = c =>
        {
            var id = c["crane_id"];
            var cr = c.S.Crane(id);
            if (cr == null)
                return new Refusal(NoCrane);
            if (c.S.Holders.GetValueOrDefault(id) != c.U.Id)
                return new Refusal(NotHolder);
            var all = c.S.Slots(id).ToList();
            var won = new List<Rec>();
            foreach (var pid in c["prize_id"].Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                Rec slot;
                if (cr["crane_type"] == "2")
                {
                    var pool = all.Where(sl => sl.Int("_stock") > 0).ToList();
                    double total = pool.Sum(sl => State.Fl(sl["bonus_lottery_rate"])), r = c.S.Lottery.NextDouble() * total;
                    slot = pool.FirstOrDefault(sl => (r -= State.Fl(sl["bonus_lottery_rate"])) < 0) ?? pool.LastOrDefault();
                }
                else
                    slot = all.FirstOrDefault(sl => sl["prize_id"] == pid && sl.Int("_stock") > 0) ?? all.FirstOrDefault(sl => sl["prize_id"] == pid);
                if (slot == null)
                    return new Refusal(NoSuchPrize);
                won.Add(slot);
            }
            if (won.Count == 0)
                return new Refusal(NoSuchPrize);
            var list = won.Select(slot =>
            {
                slot["_stock"] = Math.Max(0, slot.Int("_stock") - 1).ToString();
                var up = c.S.AddUserPrize(c.U, slot, c.Now);
                return new Dictionary<string, object> { ["prize_id"] = up["prize_id"], ["user_prize_id"] = up["user_prize_id"] };
            }).ToList();
            if (c.F.ContainsKey("prize_location"))
                c.S.Locations[id] = c["prize_location"];
            var res = new Dictionary<string, object> { ["user_prize_list"] = list };
            if (cr["crane_type"] == "2")
                res["crane_2_prize"] = c.S.PrizeOut(won[0]);
            return res;
        };
        api["crane/play_end"] = c =>
        {
            var id = c["crane_id"];
            if (c.S.Holders.GetValueOrDefault(id) == c.U.Id)
                c.S.Holders.Remove(id);
            if (c.U.PlayCrane == id)
                c.U.PlayCrane = c.U.PlayPrize = null;
            return Ok();
        };
        api["crane/save_play_scene"] = c =>
        {
            c.U.PlayScene = c["play_scene"];
            return Ok();
        };
        api["crane/new_get_prize"] = c =>
        {
            var from = DateTime.TryParse(c["start_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var a) ? a : DateTime.MinValue;
            var to = DateTime.TryParse(c["end_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var b) ? b : DateTime.MaxValue;
            var names = c.S.UserPrizes.Where(p => DateTime.Parse(p["create_date"]) is var t && t >= from && t <= to)
                .OrderByDescending(p => p.Int("user_prize_id")).Select(p => c.S.Users[p.Int("user_id")].Name).Distinct().ToList();
            return new Dictionary<string, object> { ["nick_name_list"] = names };
        };
        api["crane/get_bonus_rate_info"] = c => new Dictionary<string, object>
        {
            ["bonus_rate_info"] = c.S.Seed.cranes.Where(cr => cr["crane_type"] == "2").SelectMany(cr => c.S.Slots(cr["crane_id"]))
                .GroupBy(sl => sl["prize_id"]).Select(g => new Dictionary<string, object>
                {
                    ["prize_id"] = g.Key, ["name"] = c.S.Prize(g.Key)["name"], ["thumnail"] = c.S.Prize(g.Key)["thumnail"],
                    ["rate"] = State.Fl(g.First()["bonus_lottery_rate"]), ["stock_cnt"] = g.Sum(sl => sl.Int("_stock")).ToString(),
                }).ToList(),
        };
    }
}
