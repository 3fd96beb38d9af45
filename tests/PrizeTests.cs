/*
 * Plays the prize flow end to end. Prizes are won through direct crane posts or a scripted play,
 * and then a Device script walks the get-prize screen, the collection pages and the
 * delivery-address form. Device.Shows splits the output at each show, so shows[n] is the n-th
 * screen dump in script order. After each run, the server's collection/list and
 * crane/get_send_info replies confirm what was stored. Ready, from the imported Steps, runs before
 * each script.
 */
using System;
using Xunit;
using static CraneGame.Tests.Steps;

namespace CraneGame.Tests
{
	/// <summary>Prizes won (issue 8): the get-prize screen, the collection and the delivery address.</summary>
	public class PrizeTests
	{
		/// <summary>Title, Start; a user with a prize lacking an address is sent to the collection ("配送先未決定の景品があります").</summary>
		const string ToCollection = "tap title_btn_start\nwait 3\ntap btn_one\nwait 3\n";
		/// <summary>
		/// Fills every field of the address form at once; a test can append further typing after it
		/// to override a field.
		/// </summary>
		internal const string Address = "type bg_name 山田太郎\ntype bg_pon 0312345678\ntype bg_zip 1000001\nselect dropdown_city 12\ntype bg_town 千代田区1-1\ntype bg_other 101号\n";

		/// <summary>Wins prizes through the server as a play would: count of 限定フィギュア on crane 2001, then one くまのぬいぐるみ 茶 on 3011.</summary>
		static void Won(Server server, string device, int count)
		{
			// Each call adds count + 1 prizes: count from crane 2001, then one from 3011, which
			// makes the 3011 prize the newest.
			server.Post("api/crane/play_start", device, ("crane_id", "2001"), ("prize_id", "4"));
			for (int i = 0; i < count; i++)
				server.Post("api/crane/prize_get", device, ("crane_id", "2001"), ("prize_id", "4"));
			server.Post("api/crane/play_end", device, ("crane_id", "2001"));
			server.Post("api/crane/play_start", device, ("crane_id", "3011"), ("prize_id", "1"));
			server.Post("api/crane/prize_get", device, ("crane_id", "3011"), ("prize_id", "1"));
			server.Post("api/crane/play_end", device, ("crane_id", "3011"));
		}

		/// <summary>The user's prize ids, newest first, as the collection lists them.</summary>
		static string[] UserPrizeIds(Server server, string device)
		{
			var list = server.Post("api/collection/list", device, ("last_id", "0"), ("count", "100"));
			// The pattern takes each digit-only user_prize_id that is directly followed by the
			// user_id key, so it depends on that field order in the reply; the matches keep the
			// reply's order.
			var found = System.Text.RegularExpressions.Regex.Matches(list, "\"user_prize_id\":\"(\\d+)\",\"user_id\"");
			var ids = new string[found.Count];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = found[i].Groups[1].Value;
			return ids;
		}

		[Fact]
		public void LeavingAfterAWinShowsThePrizeThenTheCollection()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				server.Post("api/crane/play_start", device.Id, ("crane_id", "2001"), ("prize_id", "4"));
				// The script steers and drops the claw, then reports the prize hitting the hole,
				// waits for the result and shows it; btn_next and btn_negative then leave toward
				// the collection.
				var output = device.Run("tap title_btn_start\nwait 3\ntap btn_positive\nwait 5\ntap btn_positive\nwait 1\n" +
					"press btn_ctr_side\nwait 1\nrelease btn_ctr_side\npress btn_ctr_foward\nwait 1\nrelease btn_ctr_foward\nwait 1\n" +
					"press btn_ctr_catch\nwait 1\nrelease btn_ctr_catch\nwait 3\ncollide prize_c0001_kokeshi(Clone) prize_hole\nwait 10\nshow\n" +
					"tap btn_next\nwait 2\ntap btn_negative\nwait 1\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("content_get_prize\n        lbl_get_prize [Text] \"景品ゲット！\"", shows[0]);
				// The get-prize screen is up with no loading ring left, and its music cue bgm_009
				// was played.
				Assert.DoesNotContain("img_load_ring", shows[0]);
				Assert.Contains("sound: bgm_009", output);
				Assert.Contains("content_select_collection", shows[1]);
				Assert.Contains("lbl_count [Text] \"未発送景品数: 1\"", shows[1]);
				Assert.Contains("btn_menu_item [Button] \"限定フィギュア\"", shows[1]);
				Assert.Contains("lbl_delivery [Text] \"未発送\"", shows[1]);
			}
		}

		[Fact]
		public void CollectionListsFiveAPageAndTheUnsentCount()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				// Five wins on crane 2001 plus one on 3011 make six unsent prizes: five rows on
				// page 1 and one on page 2.
				Won(server, device.Id, 5);
				var output = device.Run(ToCollection + "show\ntap btn_next\nwait 2\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_count [Text] \"未発送景品数: 6\"", shows[0]);
				Assert.Equal(5, shows[0].Split("CollectionTemplate(Clone)").Length - 1);
				Assert.Contains("btn_menu_item [Button] \"くまのぬいぐるみ 茶\"", shows[0]);
				// The win date is printed in Japan time, UTC+9.
				Assert.Contains("lbl_get_time_p [Text] \"獲得日 " + DateTime.UtcNow.AddHours(9).ToString("yyyy年MM月dd日"), shows[0]);
				Assert.Contains("lbl_page [Text] \"1/2\"", shows[0]);
				Assert.Equal(1, shows[1].Split("CollectionTemplate(Clone)").Length - 1);
				Assert.Contains("lbl_page [Text] \"2/2\"", shows[1]);
				Assert.Contains("btn_back [Button]", shows[1]);
			}
		}

		[Fact]
		public void DeliveryAddressPrefilledFromTheProfileIsSavedThenLocked()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				// The profile's address is saved first; only the city value is percent-escaped in
				// this post.
				server.Post("api/user/update_setting", device.Id, ("nick_name", "tester"), ("name", "山田花子"), ("tel", "09012345678"),
					("zipcode", "1500001"), ("city", Uri.EscapeDataString("東京")), ("town", "渋谷区1-2-3"), ("other", "202号"), ("email", ""));
				Won(server, device.Id, 1);
				// Opens the newest prize, edits and cancels, submits and confirms, closes the done
				// dialog, then reopens the same prize.
				var output = device.Run(ToCollection + "tap btn_menu_item#1\nwait 3\nshow\ntap btn_edit\nwait 1\nshow\n" +
					"tap btn_negative\nwait 1\ntap btn_submit_destination\nwait 1\nshow\ntap btn_positive\nwait 2\nshow\ntap btn_one\nwait 3\nshow\n" +
					"tap btn_menu_item#1\nwait 3\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_name [Text] \"山田花子\"", shows[0]);
				Assert.Contains("lbl_other [Text] \"202号\"", shows[0]);
				Assert.Contains("btn_submit_destination [Button] \"お届け先登録\"", shows[0]);
				Assert.Contains("bg_name [InputField] \"山田花子\"", shows[1]);
				Assert.Contains("bg_pon [InputField] \"09012345678\"", shows[1]);
				// The city list arrives after the dialog opens in this run; the saved prefecture is still chosen.
				Assert.Contains("dropdown_city [Dropdown] \"東京\"", shows[1]);
				Assert.Contains("lbl_title [Text] \"配送先情報確認\"", shows[2]);
				Assert.Contains("lbl_town [Text] \"渋谷区1-2-3\"", shows[2]);
				Assert.Contains("lbl_title [Text] \"お届け先登録完了\"", shows[3]);
				// Of the two prizes, only the one just addressed has left the unsent count.
				Assert.Contains("lbl_count [Text] \"未発送景品数: 1\"", shows[4]);
				Assert.Equal(1, shows[4].Split("lbl_delivery [Text] \"未発送\"").Length - 1);
				Assert.Contains("lbl_coution [Text] \"獲得景品をこちらの住所にお届けします\"", shows[5]);
				// Reopened, the saved address is read-only: there is no edit or submit button,
				// only the back button.
				Assert.DoesNotContain("btn_edit", shows[5]);
				Assert.DoesNotContain("btn_submit_destination", shows[5]);
				Assert.Contains("btn_cancel_destination [Button] \"戻る\"", shows[5]);
				// Index 0 is the newest prize, the first item in the collection; its saved send
				// info keeps the profile's postcode and send_flag 1.
				var saved = UserPrizeIds(server, device.Id)[0];
				Assert.Contains("\"zipcode\":\"1500001\"", server.Post("api/crane/get_send_info", device.Id, ("user_prize_id", saved)));
				Assert.Contains("\"send_flag\":\"1\"", server.Post("api/crane/get_send_info", device.Id, ("user_prize_id", saved)));
			}
		}

		[Fact]
		public void SendAllGivesEveryUnsentPrizeOneAddress()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				Won(server, device.Id, 2);
				// Sends all three prizes to one address typed from Address, confirms, and returns
				// to the collection.
				var output = device.Run(ToCollection + "tap btn_send\nwait 3\nshow\ntap btn_submit_destination\nwait 2\n" + Address +
					"tap btn_positive\nwait 1\nshow\ntap btn_submit_destination\nwait 1\ntap btn_positive\nwait 2\ntap btn_one\nwait 3\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("content_get_all_prize_input_form", shows[0]);
				Assert.Contains("lbl_coution [Text] \"<color=red>景品お届け先が未登録です</color>\"", shows[0]);
				Assert.Contains("btn_submit_destination [Button] \"宛先を入力する\"", shows[0]);
				Assert.Contains("lbl_city [Text] \"東京\"", shows[1]);
				Assert.Contains("btn_submit_destination [Button] \"お届け先登録\"", shows[1]);
				Assert.Contains("lbl_count [Text] \"未発送景品数: 0\"", shows[2]);
				// With no prize unsent, the send-all button is disabled and no row shows the
				// unsent label.
				Assert.Contains("btn_send [Button] \"まとめて配送先登録\" [disabled]", shows[2]);
				Assert.DoesNotContain("未発送\"", shows[2]);
				var ids = UserPrizeIds(server, device.Id);
				// Two wins on 2001 plus one on 3011 make three ids, and each now carries the typed
				// name.
				Assert.Equal(3, ids.Length);
				foreach (var id in ids)
					Assert.Contains("\"name\":\"山田太郎\"", server.Post("api/crane/get_send_info", device.Id, ("user_prize_id", id)));
				// The profile had no address, so the delivery address became the profile's too.
				Assert.Contains("\"zipcode\":\"1000001\"", server.Post("api/user/get_setting_info", device.Id));
			}
		}

		[Fact]
		public void AddressFormFieldRulesAndUnsentCount()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				Won(server, device.Id, 1);
				// The first help request for the personal-info page is refused; closing its error lets the button open the page.
				server.Post("_control/status", device.Id, ("res_status", "1"), ("count", "1"), ("path", "help/list"));
				var output = device.Run(ToCollection + "show\ntap btn_menu_item#2\nwait 3\ntap btn_submit_destination\nwait 2\nshow\n" +
					"tap btn_personal_info\nwait 1\nshow\ntap btn_one\ntap btn_personal_info\nwait 1\nshow\ntap btn_one\n" + Address +
					"type bg_pon 031234567\nshow\ntype bg_pon 031234567890\nshow\ntype bg_zip 100000\nshow\ntype bg_zip 10000012\nshow\n" +
					"type bg_town \"\"\nshow\ntype bg_town 千代田区1-1\ntap btn_positive\nwait 1\ntap btn_submit_destination\nwait 1\ntap btn_positive\nwait 2\n" +
					"tap btn_one\nwait 3\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_count [Text] \"未発送景品数: 2\"", shows[0]);
				// On the form as first opened, the はい button is disabled.
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", shows[1]);
				Assert.Contains("lbl_title [Text] \"通信エラー\"", shows[2]);
				Assert.Contains("lbl_title [Text] \"個人情報の取り扱い\"", shows[3]);
				// A phone number of 9 digits is refused; one of 12 is cut to 11.
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", shows[4]);
				Assert.Contains("bg_pon [InputField] \"03123456789\"", shows[5]);
				// The newline right after the label means no [disabled] marker follows.
				Assert.Contains("btn_positive [Button] \"はい\"\n", shows[5]);
				// A postcode of 6 digits is refused; one of 8 is cut to 7.
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", shows[6]);
				Assert.Contains("bg_zip [InputField] \"1000001\"", shows[7]);
				Assert.Contains("btn_positive [Button] \"はい\"\n", shows[7]);
				// Emptying the town field disables the button again.
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", shows[8]);
				// Only the addressed prize has left the unsent count, so 2 becomes 1.
				Assert.Contains("lbl_count [Text] \"未発送景品数: 1\"", shows[9]);
				Assert.Equal(1, shows[9].Split("lbl_delivery [Text] \"未発送\"").Length - 1);
			}
		}
	}
}
