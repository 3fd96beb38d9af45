// Stand-in game server: the user's prizes (collection) and their delivery addresses.
using static Program;

public static class PrizeApi
{
    static readonly string[] AddressKeys = { "name", "tel", "zipcode", "city", "town", "other" };

    static Rec Mine(Ctx c, string userPrizeId) =>
        c.S.UserPrizes.FirstOrDefault(p => p["user_id"] == c.U.Id.ToString() && p["user_prize_id"] == userPrizeId);

    public static void Map(Dictionary<string, Api> api)
    {
        // Newest first; last_id "0" starts at the newest, another id continues below it. Each user prize comes
        // with exactly one prize record in the array of its crane type, as the client pairs them one to one.
        api["collection/list"] = c =>
        {
            var s = c.S;
            int last = State.I(c["last_id"]), count = State.I(c["count"]);
            var page = s.UserPrizes.Where(p => p["user_id"] == c.U.Id.ToString() && (last == 0 || p.Int("user_prize_id") < last))
                .OrderByDescending(p => p.Int("user_prize_id")).Take(count > 0 ? count : 100).ToList();
            var prizes = page.Select(p => (type: p["crane_type"],
                o: s.PrizeOut(s.Slots(p["crane_id"]).First(sl => sl["prize_id"] == p["prize_id"])))).ToList();
            return new Dictionary<string, object>
            {
                ["m_crane_1_prize"] = prizes.Where(x => x.type == "1").Select(x => x.o).ToList(),
                ["m_crane_2_prize"] = prizes.Where(x => x.type == "2").Select(x => x.o).ToList(),
                ["m_crane_3_prize"] = prizes.Where(x => x.type == "3").Select(x => x.o).ToList(),
                ["t_user_prize_list"] = page.Select(p => new Dictionary<string, object>
                {
                    ["user_prize_id"] = p["user_prize_id"], ["user_id"] = p["user_id"], ["crane_id"] = p["crane_id"],
                    ["prize_id"] = p["prize_id"], ["crane_type"] = p["crane_type"], ["name"] = p["name"], ["tel"] = p["tel"],
                    ["zipcode"] = p["zipcode"], ["address"] = p["city"] + p["town"] + p["other"], ["send_flag"] = p["send_flag"],
                    ["send_date"] = p["send_date"], ["create_date"] = p["create_date"], ["update_date"] = p["update_date"],
                }).ToList(),
            };
        };
        api["crane/get_send_info"] = c =>
        {
            var p = Mine(c, c["user_prize_id"]);
            return p == null ? new Refusal("51") : new Dictionary<string, object> { ["t_user_prize"] = p.Out() };
        };
        // A prize whose address is given counts as sent (send_flag "1"): the collection counts and "send all" takes only
        // the prizes still at "0".
        api["crane/save_send_info"] = c =>
        {
            var list = c["user_prize_id"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => Mine(c, id)).ToList();
            if (list.Count == 0 || list.Any(p => p == null))
                return new Refusal("51");
            if (AddressKeys.Any(k => c[k].Trim() == ""))
                return new Refusal("52");
            foreach (var p in list)
            {
                foreach (var k in AddressKeys)
                    p[k] = c[k];
                p["send_flag"] = "1";
                p["send_date"] = p["update_date"] = State.D(c.Now);
            }
            return Ok();
        };
    }
}
