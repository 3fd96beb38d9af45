using System;
using System.Text.Json;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Point shop (issue 9): the pack list and terms, the age check, buying through the store stand-in,
	/// the monthly limit and the purchase history.</summary>
	public class ShopTests
	{
		const string Start = "tap title_btn_start\nwait 3\n";

		/// <summary>Registers the device's user with the terms accepted and takes today's login bonus and presents
		/// on the server, so the top page opens no dialog over the shop.</summary>
		static void Register(Server server, Device device)
		{
			server.Post("api/user/regist", device.Id, ("name", "shopper"));
			server.Post("api/tutorial/finish", device.Id, ("scene_no", "100"));
			for (int i = 0; i < 3; i++)
			{
				server.Post("api/user/get_ng_word_list", device.Id);
				server.Post("api/top", device.Id);
				server.Post("api/top", device.Id);
			}
		}

		static JsonElement Api(Server server, string device, string path, params (string, string)[] fields)
		{
			return JsonDocument.Parse(server.Post("api/" + path, device, fields)).RootElement;
		}

		static int Points(Server server, string device)
		{
			return int.Parse(Api(server, device, "user/get_setting_info").GetProperty("t_user_status").GetProperty("point").GetString());
		}

		/// <summary>A purchase straight on the server (confirm, then purchase): the err_cd of the first refusal, or "0".</summary>
		static string Buy(Server server, string device, string product)
		{
			// confirm_android either refuses with its own err_cd or returns a receipt_id, which
			// purchase_android needs together with the same product id.
			var confirm = Api(server, device, "billing/confirm_android", ("product_id", product));
			if (confirm.GetProperty("res_status").GetInt32() != 0)
				return confirm.GetProperty("err_cd").GetString();
			var receipt = confirm.GetProperty("receipt_id").GetString();
			var purchase = Api(server, device, "billing/purchase_android", ("receipt_id", receipt), ("product_id", product));
			return purchase.GetProperty("err_cd").GetString();
		}

		static string After(string output, string command)
		{
			// Finds the first echo only; a repeated command needs After applied again to a later
			// slice.
			int i = output.IndexOf("> " + command);
			Assert.True(i >= 0, "no command " + command + " in:\n" + output);
			return output.Substring(i);
		}

		[Fact]
		public void ShopListsPacksAndTerms()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				var output = device.Run(Start + "tap btn_shop\nshow\ntap btn_agreement\nshow");
				var shop = After(output, "tap btn_shop");
				Assert.Contains("lbl_item_pt_value [Text] \"100\"", shop);
				Assert.Contains("lbl_item_pt_value [Text] \"520\"", shop);
				// The 520 Pt pack shows its 20 Pt bonus and its 600 yen price.
				Assert.Contains("lbl_description [Text] \"おまけ 20 Pt\"", shop);
				Assert.Contains("btn_submit [Button] \"価格:600円\"", shop);
				Assert.Contains("lbl_item_pt_value [Text] \"6000\"", shop);
				Assert.Contains("btn_submit [Button] \"価格:5800円\"", shop);
				Assert.Contains("btn_history [Button] \"購入履歴\"", shop);
				var terms = After(output, "tap btn_agreement");
				Assert.Contains("lbl_terms [Text] \"第1条  本規約の適用範囲", terms);
				// The terms view replaces the pack list, so no buy button remains.
				Assert.DoesNotContain("btn_submit", terms);
			}
		}

		[Fact]
		public void FirstTapAsksTheAgeOnce()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				var output = device.Run(Start + "tap btn_shop\ntap btn_submit#2\nshow\ntap swt_age_child\nshow\n"
					+ "tap btn_positive\nshow\ntap btn_one\ntap btn_submit#2\nshow");
				var asked = After(output, "tap btn_submit#2");
				Assert.Contains("lbl_title [Text] \"年齢確認\"", asked);
				// はい stays disabled until an age is picked; after swt_age_child the label ends at
				// the newline with no [disabled] marker.
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", asked);
				Assert.Contains("lbl_age_child [Text] \"15歳以下\"", asked);
				Assert.Contains("lbl_age_adult [Text] \"20歳以上\"", asked);
				Assert.Contains("btn_positive [Button] \"はい\"\n", After(asked, "tap swt_age_child").Replace("\r", ""));
				var notice = After(output, "tap btn_positive");
				Assert.Contains("未成年の方が有料ポイントを購入する場合", notice);
				// The child choice is stored on the server as age_type 1.
				Assert.Equal("1", Api(server, device.Id, "user/get_setting_info").GetProperty("t_user_status").GetProperty("age_type").GetString());
				// notice starts after the age confirmation, so this finds the second tap on pack
				// 2. With the age known, the buy confirmation opens directly.
				var again = After(notice, "tap btn_submit#2");
				Assert.DoesNotContain("年齢確認", again);
				Assert.Contains("lbl_message [Text] \"520 Ptを 600 円で購入しますか？\"", again);
			}
		}

		[Fact]
		public void StoreCancelKeepsThePoints()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				int before = Points(server, device.Id);
				var output = device.Run(Start + "tap btn_shop\ntap btn_submit#2\ntap swt_age_adult\ntap btn_positive\n"
					+ "tap btn_submit#2\ntap btn_positive\nwait 1\nshow");
				var result = After(output, "wait 1");
				Assert.Contains("lbl_title [Text] \"購入キャンセル\"", result);
				Assert.Contains("lbl_user_point_value [Text] \"" + before + "\"", result);
				Assert.Equal(before, Points(server, device.Id));
				Assert.Equal(0, Api(server, device.Id, "billing/history", ("last_id", "0"), ("count", "50")).GetProperty("h_user_billing").GetArrayLength());
			}
		}

		/// <summary>The store stand-in completes the purchase only because this test asks it to (through the
		/// test-only host tests/PurchaseHost).</summary>
		[Fact]
		public void CompletedPurchaseCreditsThePoints()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				int before = Points(server, device.Id);
				const string signed = "{\"orderId\":\"GPA.0001\",\"packageName\":\"com.example.cranegame\",\"productId\":\"pt_500\",\"purchaseTime\":1700000000000,\"purchaseState\":0}";
				var output = device.RunWithPaidPurchase(signed, "signature-0001", Start + "tap btn_shop\ntap btn_submit#2\ntap swt_age_adult\ntap btn_positive\n"
					+ "tap btn_submit#2\ntap btn_positive\nwait 1\nshow\ntap btn_one\ntap btn_history\nshow");
				Assert.Contains("lbl_message [Text] \"【520 Pt】を購入しました！\"", After(output, "wait 1"));
				var history = After(output, "tap btn_history");
				// The balance rises by 520, both on screen and on the server.
				Assert.Contains("lbl_user_point_value [Text] \"" + (before + 520) + "\"", history);
				Assert.Contains("lbl_info_text [Text] \"520pt 600円\"", history);
				Assert.Equal(before + 520, Points(server, device.Id));
			}
		}

		[Fact]
		public void MinorPastTheLimitCannotBuy()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				int before = Points(server, device.Id);
				// As a child, pack 4 is refused with the age-limit dialog rather than a cancel,
				// and no points move.
				var output = device.Run(Start + "tap btn_shop\ntap btn_submit#4\ntap swt_age_child\ntap btn_positive\ntap btn_one\n"
					+ "tap btn_submit#4\ntap btn_positive\nwait 1\nshow");
				var result = After(output, "wait 1");
				Assert.Contains("lbl_title [Text] \"課金年齢制限\"", result);
				Assert.Contains("月額課金額の上限に達しているため購入が出来ませんでした。", result);
				Assert.DoesNotContain("購入キャンセル", result);
				Assert.Equal(before, Points(server, device.Id));
			}
		}

		[Fact]
		public void HistoryShowsTenRowsAPage()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				// Eleven pt_100 buys and then one pt_500 make twelve rows: ten on page 1 with the
				// newest, 520pt, first, and two on page 2.
				for (int i = 0; i < 11; i++)
					Assert.Equal("0", Buy(server, device.Id, "pt_100"));
				Assert.Equal("0", Buy(server, device.Id, "pt_500"));
				var output = device.Run(Start + "tap btn_shop\ntap btn_history\nshow\ntap btn_next\nwait 1\nshow");
				var first = After(output, "tap btn_history");
				// Cuts the slice before the next-page tap, so only page 1 is counted.
				first = first.Substring(0, first.IndexOf("> tap btn_next"));
				var rows = first.Split("lbl_info_text [Text] ");
				// Split leaves one piece before the first row, so 11 pieces mean 10 rows, and
				// rows[1] is the top row.
				Assert.Equal(11, rows.Length);
				Assert.StartsWith("\"520pt 600円\"", rows[1]);
				Assert.StartsWith("\"100pt 120円\"", rows[10]);
				Assert.Contains("lbl_page [Text] \"1/2\"", first);
				var second = After(output, "tap btn_next");
				// Three pieces mean two 100pt rows.
				Assert.Equal(3, second.Split("lbl_info_text [Text] \"100pt 120円\"").Length);
				Assert.DoesNotContain("520pt", second);
				Assert.Contains("lbl_page [Text] \"2/2\"", second);
			}
		}

		/// <summary>Monthly cap by age type (server): 1 child 5,000 yen, 2 teen 20,000, 3 adult none; unknown packs refused.</summary>
		[Fact]
		public void MonthlyLimitFollowsTheAgeType()
		{
			using (var server = new Server())
			{
				Api(server, "child", "user/update_age_type", ("age_type", "1"));
				// Under the child's 5,000 yen cap, four pt_1000 buys fit and a fifth is refused
				// with 40. One pt_100 at 120 yen still fits after them, but a second does not.
				for (int i = 0; i < 4; i++)
					Assert.Equal("0", Buy(server, "child", "pt_1000"));
				Assert.Equal("40", Buy(server, "child", "pt_1000"));
				Assert.Equal("0", Buy(server, "child", "pt_100"));
				Assert.Equal("40", Buy(server, "child", "pt_100"));

				Api(server, "teen", "user/update_age_type", ("age_type", "2"));
				// A teen takes three pt_5000 buys; the fourth is refused with 40, yet a pt_1000
				// still fits.
				for (int i = 0; i < 3; i++)
					Assert.Equal("0", Buy(server, "teen", "pt_5000"));
				Assert.Equal("40", Buy(server, "teen", "pt_5000"));
				Assert.Equal("0", Buy(server, "teen", "pt_1000"));

				Api(server, "adult", "user/update_age_type", ("age_type", "3"));
				// An adult has no cap, so five pt_5000 buys all succeed; an unknown product id is
				// refused with 41.
				for (int i = 0; i < 5; i++)
					Assert.Equal("0", Buy(server, "adult", "pt_5000"));
				Assert.Equal("41", Buy(server, "adult", "no_such_pack"));
			}
		}
	}
}
