// Stand-in game server: the point shop (products, receipts, purchases, history).
using static Program;

public static class ShopApi
{
    /// <summary>Monthly purchase cap in yen by age_type (1 child, 2 teen, else none), as DialogContentPurchaseDob.</summary>
    static int Limit(User u) => u.AgeType switch { "1" => 5000, "2" => 20000, _ => 0 };

    static string Os(Ctx c) => c.Req.Headers.UserAgent.ToString() is var ua && (ua.Contains("iPhone") || ua.Contains("iPad") || ua.Contains("iOS"))
        ? "ios" : "googlePlay";

    /// <summary>Opens a pending receipt; refuses (err_cd 40) when the month's purchases would pass the age cap.</summary>
    static object Confirm(Ctx c, string os)
    {
        var u = c.U;
        var p = c.S.Seed.billing.FirstOrDefault(b => b["product_id"] == c["product_id"] && b["os_type"] == os);
        if (p == null)
            return new Refusal("41");
        int spent = u.Billing.Where(h => DateTime.Parse(h["create_date"]) is var t && t.Year == c.Now.Year && t.Month == c.Now.Month)
            .Sum(h => h.Int("price"));
        if (Limit(u) > 0 && spent + p.Int("price") > Limit(u))
            return new Refusal("40");
        var receipt = c.S.NewReceipt();
        u.Receipts[receipt] = p["product_id"];
        return new Dictionary<string, object> { ["product_id"] = p["product_id"], ["receipt_id"] = receipt };
    }

    /// <summary>Credits a pending receipt once (no store signature check); a receipt already credited answers again
    /// without crediting, so the client's retries are harmless.</summary>
    static object Purchase(Ctx c, string os)
    {
        var u = c.U;
        var receipt = c["receipt_id"];
        var h = u.Billing.FirstOrDefault(x => x["receipt_id"] == receipt);
        if (h == null)
        {
            if (!u.Receipts.TryGetValue(receipt, out var productId))
                return new Refusal("42");
            if (c["product_id"] != "" && c["product_id"] != productId)
                return new Refusal("43");
            var p = c.S.Seed.billing.First(b => b["product_id"] == productId);
            u.PtPaid += p.Int("amount_paid");
            u.PtFree += p.Int("amount_free");
            u.Receipts.Remove(receipt);
            h = new Rec
            {
                ["os_type"] = os, ["receipt_id"] = receipt, ["user_id"] = u.Id.ToString(), ["product_id"] = productId,
                ["amount"] = (p.Int("amount_paid") + p.Int("amount_free")).ToString(), ["price"] = p["price"],
                ["create_date"] = State.D(c.Now), ["_paid"] = p["amount_paid"], ["_free"] = p["amount_free"],
            };
            u.Billing.Add(h);
        }
        return new Dictionary<string, object> { ["price"] = h["price"], ["point_paid"] = h["_paid"], ["point_free"] = h["_free"] };
    }

    public static void Map(Dictionary<string, Api> api)
    {
        api["billing/index"] = c => new Dictionary<string, object>
        {
            ["m_billing"] = c.S.Seed.billing.Where(b => b["os_type"] == Os(c)).Select(b => b.Out()).ToList(),
        };
        api["billing/confirm_android"] = c => Confirm(c, "googlePlay");
        api["billing/confirm_ios"] = c => Confirm(c, "ios");
        api["billing/purchase_android"] = c => Purchase(c, "googlePlay");
        api["billing/purchase_ios"] = c => Purchase(c, "ios");
        // Newest first; last_id "0" starts at the newest, a receipt id continues after that receipt.
        api["billing/history"] = c =>
        {
            var list = Enumerable.Reverse(c.U.Billing).ToList();
            int i = list.FindIndex(h => h["receipt_id"] == c["last_id"]);
            int count = State.I(c["count"]);
            return new Dictionary<string, object>
            {
                ["h_user_billing"] = list.Skip(i + 1).Take(count > 0 ? count : 50).Select(h => h.Out()).ToList(),
            };
        };
    }
}
