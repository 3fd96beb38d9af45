// Stand-in game server: start-up, registration, profile, device change and crane watch list.
using System.Net;
using static Program;

public static class UserApi
{
    public static Dictionary<string, object> Img(Ctx c, Rec r, string key)
    {
        var d = r.Out();
        d[key] = c.Url(r[key]);
        return d;
    }

    /// <summary>
    /// A login (the client's start-up call): the first of a day grants the login bonuses, and a login without
    /// bonuses grants every present not yet received, once. Both wait in the user's ledger until the next top
    /// answer reports them.
    /// </summary>
    static void Login(Ctx c)
    {
        var u = c.U;
        var day = State.PlayDay(c.Now);
        if (u.LastLoginDay != day)
        {
            u.LastLoginDay = day;
            foreach (var b in c.S.Seed.login_bonus.Where(b => State.InTerm(b, "start_date", "end_date", c.Now)))
            {
                State.Grant(u, b["resource_type"], b["resource_id"], b.Int("amount"));
                u.PendingBonus.Add(b);
            }
        }
        // The top page shows either the login bonuses or the presents of one answer, so presents wait for a
        // login that grants no bonus.
        if (u.PendingBonus.Count > 0)
            return;
        foreach (var p in c.S.Seed.presents.Where(p => !u.PresentsGot.Contains(p["id"])))
        {
            State.Grant(u, p["resource_type"], p["resource_id"], p.Int("amount"));
            u.PresentsGot.Add(p["id"]);
            u.PendingPresents.Add(p);
        }
    }

    public static void Map(Dictionary<string, Api> api)
    {
        api["top"] = c =>
        {
            var u = c.U;
            var bonus = u.PendingBonus.Select(r => r.Out()).ToList();
            var presents = u.PendingPresents.Select(r => r.Out()).ToList();
            u.PendingBonus.Clear();
            u.PendingPresents.Clear();
            return new Dictionary<string, object>
            {
                ["m_ticket"] = c.S.Seed.tickets.Select(t => Img(c, t, "img_url")).ToList(),
                ["received_login_bonus"] = bonus,
                ["received_present_list"] = presents,
                ["t_user_ticket"] = c.S.UserTickets(u).ToList(),
                ["m_top_banner"] = c.S.Seed.banners.Where(b => State.InTerm(b, "disp_start_date", "disp_end_date", c.Now))
                    .OrderBy(b => b.Int("order")).Select(b => Img(c, b, "img_url")).ToList(),
                ["m_top_img"] = c.S.Seed.top_images.Where(b => State.InTerm(b, "disp_start_date", "disp_end_date", c.Now))
                    .Select(b => Img(c, b, "img_url")).ToList(),
                ["new_infomation"] = InfoApi.Visible(c).Count(i => !u.InfoRead.Contains(i["id"])),
                ["m_tips"] = c.S.Seed.tips.Select(t => Img(c, t, "img_url")).ToList(),
            };
        };
        api["user/get_ng_word_list"] = c =>
        {
            Login(c);
            return new Dictionary<string, object>
            {
                ["m_ng_word_list"] = c.S.Seed.ng_words.Select((w, i) => new Dictionary<string, object> { ["id"] = (i + 1).ToString(), ["ng_word"] = w }).ToList(),
            };
        };
        // The client goes from registration straight into the tutorial and never sends tutorial/finish, so the
        // registered user gets 99 (past the tutorial range 1-98) and the next start goes to the top page.
        api["user/regist"] = c =>
        {
            var plain = WebUtility.UrlDecode(c["name"]).Trim();
            if (plain == "")
                return new Refusal("21");
            if (c.S.Seed.ng_words.Any(w => plain.Contains(w, StringComparison.OrdinalIgnoreCase)))
                return new Refusal("22");
            c.U.Name = c.U.NickName = c["name"];
            if (c.F.ContainsKey("city_id"))
                c.U.CityId = c["city_id"];
            if (c.F.ContainsKey("birthday"))
                c.U.Birthday = c["birthday"];
            c.U.Tutorial = "99";
            return Ok();
        };
        api["user/get_random_name"] = c =>
        {
            var names = c.S.Seed.random_names;
            int n = Math.Clamp(State.I(c["count"]) == 0 ? 50 : State.I(c["count"]), 1, names.Count);
            var list = Enumerable.Range(0, n).Select(i => (c.U.RandomCursor + i) % names.Count)
                .Select(k => new Dictionary<string, object> { ["id"] = (k + 1).ToString(), ["name"] = Uri.EscapeDataString(names[k]) }).ToList();
            c.U.RandomCursor = (c.U.RandomCursor + n) % names.Count;
            return new Dictionary<string, object> { ["random_name_list"] = list };
        };
        api["user/get_city_list"] = c => new Dictionary<string, object> { ["m_city"] = c.S.Seed.cities.Select(r => r.Out()).ToList() };
        api["user/update_token_id"] = c =>
        {
            c.U.TokenDate = State.D(c.Now);
            return Ok();
        };
        api["user/get_setting_info"] = c =>
        {
            var a = c.U.Address.Out();
            a["address_id"] = c.U.Id.ToString();
            a["user_id"] = c.U.Id.ToString();
            return new Dictionary<string, object> { ["t_user_address"] = a };
        };
        api["user/update_setting"] = c =>
        {
            var u = c.U;
            u.Name = u.NickName = c["nick_name"];
            if (c["age_type"] != "")
                u.AgeType = c["age_type"];
            foreach (var k in new[] { "name", "tel", "zipcode", "city", "town", "other" })
                u.Address[k] = c[k];
            u.Email = c["email"];
            u.MailMaga = c["option_mail_maga"] == "0" ? "0" : "1";
            u.PushEvent = c["option_push_event"] == "0" ? "0" : "1";
            return Ok();
        };
        api["user/update_age_type"] = c =>
        {
            if (c["age_type"] is not ("1" or "2" or "3"))
                return new Refusal("24");
            c.U.AgeType = c["age_type"];
            return Ok();
        };
        api["user/create_password"] = c =>
        {
            const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
            c.U.Password = new string(Enumerable.Range(0, 8).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            return new Dictionary<string, object> { ["password"] = c.U.Password };
        };
        // Binds the calling device to the account whose name and issued password match; that account's old
        // devices answer res_status 7 from then on, and the password is spent.
        api["user/change_device"] = c =>
        {
            var name = WebUtility.UrlDecode(c["name"]);
            var target = c.S.Users.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x.Password) && x.Password == c["password"]
                && WebUtility.UrlDecode(x.Name) == name);
            if (target == null || target == c.U)
                return new Refusal("61");
            foreach (var d in c.S.Devices.Where(kv => kv.Value == target.Id).Select(kv => kv.Key).ToList())
            {
                c.S.Devices.Remove(d);
                c.S.MovedDevices.Add(d);
            }
            c.S.Devices[c.Device] = target.Id;
            target.Password = null;
            c.U = target;
            return Ok();
        };
        api["user/get_crane_push_list"] = c => new Dictionary<string, object> { ["crane_push_list"] = c.U.Watch.ToList() };
        api["user/save_crane_push"] = c =>
        {
            if (c.S.Crane(c["crane_id"]) == null)
                return new Refusal("73");
            if (c.U.Watch.Contains(c["crane_id"]))
                return new Refusal("72");
            if (c.U.Watch.Count >= 3)
                return new Refusal("71");
            c.U.Watch.Add(c["crane_id"]);
            return Ok();
        };
        api["user/cancel_crane_push"] = c =>
        {
            c.U.Watch.Remove(c["crane_id"]);
            return Ok();
        };
        api["user/send_push"] = c =>
        {
            var watchers = c.S.Users.Values.Where(x => x != c.U && x.Watch.Contains(c["crane_id"])).ToList();
            Console.WriteLine($"push: crane {c["crane_id"]} is free, {watchers.Count} watcher(s) notified");
            return Ok();
        };
        api["tutorial/finish"] = c =>
        {
            if (int.TryParse(c["scene_no"], out var n))
                c.U.Tutorial = n.ToString();
            return Ok();
        };
    }
}
