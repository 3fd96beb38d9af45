/*
 * Drives the ranking, news, help and entry-code screens through Device scripts against a fresh
 * Server, and checks the same rules straight on the server API. Each scripted test first registers
 * the user with Register and builds scores or state with direct posts. It then runs one script and
 * slices the recorded output: After jumps to the first echo of a command, and Until cuts before
 * the next one, so each slice holds what that step printed. Count tallies labels in a slice. Api
 * and Err parse a reply body and read its err_cd, where "0" means accepted.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Ranking, news, help and contact, entry codes (issue 10).</summary>
	public class InfoTests
	{
		const string Start = "tap title_btn_start\nwait 3\n";

		/// <summary>Registers the device's user with the terms accepted and takes today's login bonus and presents
		/// on the server, so the top page opens no dialog.</summary>
		static void Register(Server server, string device, string name)
		{
			server.Post("api/user/regist", device, ("name", name));
			server.Post("api/tutorial/finish", device, ("scene_no", "100"));
			for (int i = 0; i < 3; i++)
			{
				server.Post("api/user/get_ng_word_list", device);
				server.Post("api/top", device);
				server.Post("api/top", device);
			}
		}

		/// <summary>
		/// Posts to the api/ path and returns the parsed root. GetProperty on a missing member
		/// throws KeyNotFoundException, so a reply without an expected field fails the test at
		/// once.
		/// </summary>
		static JsonElement Api(Server server, string device, string path, params (string, string)[] fields)
		{
			return JsonDocument.Parse(server.Post("api/" + path, device, fields)).RootElement;
		}

		static string Err(Server server, string device, string path, params (string, string)[] fields)
		{
			// err_cd comes back as a string, so callers compare with "0", "32" and so on rather
			// than with numbers.
			return Api(server, device, path, fields).GetProperty("err_cd").GetString();
		}

		/// <summary>One free play on crane 1001 that wins prize 5; returns the user prize id.</summary>
		static string Win(Server server, string device)
		{
			// play_start must be accepted, or Assert.Equal fails here before any prize is taken;
			// play_end with status 1 closes the play before the id is returned.
			Assert.Equal("0", Err(server, device, "crane/play_start", ("crane_id", "1001"), ("prize_id", "5"), ("play_count", "1")));
			var got = Api(server, device, "crane/prize_get", ("crane_id", "1001"), ("prize_id", "5"), ("prize_location", ""), ("point", "0"), ("ticket_id", "0"));
			server.Post("api/crane/play_end", device, ("crane_id", "1001"), ("status", "1"));
			// Reads the first entry of user_prize_list in the prize_get reply; two calls give two
			// ids, which the ranking test joins with a comma.
			return got.GetProperty("user_prize_list")[0].GetProperty("user_prize_id").GetString();
		}

		static string After(string output, string command)
		{
			// IndexOf finds the earliest echo, so a repeated command such as wait 1 matches its
			// first use; reaching a later use needs After applied to a slice that already starts
			// past the first.
			int i = output.IndexOf("> " + command);
			Assert.True(i >= 0, "no command " + command + " in:\n" + output);
			return output.Substring(i);
		}

		static string Until(string text, string command)
		{
			// The search starts at index 2 to skip the slice's own leading "> ", so a slice that
			// begins with the same command is not cut at position 0; when the command never comes,
			// the whole rest is kept.
			int i = text.IndexOf("> " + command, 2);
			return i < 0 ? text : text.Substring(0, i);
		}

		static int Count(string text, string part)
		{
			// Split yields one more piece than there are non-overlapping matches: "a|b|c" split on
			// "|" gives 3 pieces, so 2 matches.
			return text.Split(part).Length - 1;
		}

		[Fact]
		public void RankingShowsDailyWeeklyAndMonthly()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device.Id, "me");
				var ids = Win(server, device.Id) + "," + Win(server, device.Id);
				// Both prizes get one address in a single call, their ids joined by a comma.
				Assert.Equal("0", Err(server, device.Id, "crane/save_send_info", ("user_prize_id", ids), ("name", "me"), ("tel", "0312345678"),
					("zipcode", "1000001"), ("city", "東京"), ("town", "千代田"), ("other", "1-1"), ("email", "")));
				// As RankingTiesShareARank shows, a fresh server's daily list already holds
				// entries scoring 3, 1, 1 and 1. With this user's 2 and six rivals at 1, there are
				// 11 rows: 3, then 2, then nine 1s. That gives 10 rows on page one, 1 on page two,
				// and this user ranked 2.
				for (int i = 0; i < 6; i++)
				{
					Register(server, "rival" + i, "rival" + i);
					Win(server, "rival" + i);
				}
				var output = device.Run(Start + "tap btn_ranking\nwait 1\nshow\ntap btn_next\nwait 1\nshow\ntap btn_weekly\nshow\ntap btn_monthly\nshow");
				// The first wait 1 is the one after btn_ranking, since Start waits 3; the slice
				// ends where btn_next is tapped.
				var daily = Until(After(output, "wait 1"), "tap btn_next");
				Assert.Contains("btn_daily [Button] \"デイリー\" [disabled]", daily);
				// The daily period is today's date on the machine's local clock.
				Assert.Contains("lbl_ranking_time [Text] \"集計期間 : " + DateTime.Now.ToString("yyyy/MM/dd") + "\"", daily);
				Assert.Contains("lbl_your_rank [Text] \"2\"", daily);
				Assert.Equal(10, Count(daily, "lbl_rank [Text]"));
				// Removing \r lets the expected newline and indentation match, which checks that
				// the name sits right after rank 2 in the same row.
				Assert.Contains("lbl_rank [Text] \"2\"\n              lbl_user_name [Text] \"me\"", daily.Replace("\r", ""));
				Assert.Equal(1, Count(daily, "lbl_self [Text] \"あなた\""));
				Assert.Contains("lbl_prize_score [Text] \"獲得景品数 : 2個\"\n              img_self", daily.Replace("\r", ""));
				Assert.Contains("lbl_page [Text] \"1/2\"", daily);
				var second = Until(After(output, "tap btn_next"), "tap btn_weekly");
				Assert.Equal(1, Count(second, "lbl_rank [Text]"));
				Assert.Contains("lbl_page [Text] \"2/2\"", second);

				// The weekly and monthly periods are computed from the date at UTC+9.
				var now = DateTime.UtcNow.AddHours(9).Date;
				// Steps back to Monday: DayOfWeek counts Sunday as 0, so (0 + 6) % 7 = 6 moves a
				// Sunday back six days, while a Monday gives (1 + 6) % 7 = 0 and stays.
				var monday = now.AddDays(-(((int)now.DayOfWeek + 6) % 7));
				var weekly = Until(After(output, "tap btn_weekly"), "tap btn_monthly");
				Assert.Contains("btn_weekly [Button] \"ウィークリー\" [disabled]", weekly);
				Assert.Contains("lbl_ranking_time [Text] \"集計期間 : " + monday.ToString("yyyy/MM/dd") + " ~ " + monday.AddDays(6).ToString("yyyy/MM/dd") + "\"", weekly);
				Assert.Contains("lbl_your_rank [Text]", weekly);
				var first = new DateTime(now.Year, now.Month, 1);
				var monthly = After(output, "tap btn_monthly");
				Assert.Contains("btn_monthly [Button] \"マンスリー\" [disabled]", monthly);
				// AddMonths(1).AddDays(-1) lands on the month's last day whatever its length, so
				// for a 30-day month the period runs from day 1 to day 30.
				Assert.Contains("lbl_ranking_time [Text] \"集計期間 : " + first.ToString("yyyy/MM/dd") + " ~ " + first.AddMonths(1).AddDays(-1).ToString("yyyy/MM/dd") + "\"", monthly);
				Assert.Contains("lbl_self [Text] \"あなた\"", monthly);
			}
		}

		/// <summary>Ties share a rank, the next rank skips past them; a user with no prize has rank 0 (server).</summary>
		[Fact]
		public void RankingTiesShareARank()
		{
			using (var server = new Server())
			{
				Register(server, "two", "two");
				Win(server, "two");
				Win(server, "two");
				Register(server, "none", "none");
				// Asked by the user with no prize; ranking_type 3 returns the daily list together
				// with the caller's own ranks.
				var list = Api(server, "none", "ranking/list", ("ranking_type", "3"));
				var rows = list.GetProperty("daily").GetProperty("daily_list").EnumerateArray()
					.Select(r => (score: r.GetProperty("score").GetInt32(), rank: r.GetProperty("rank").GetInt32())).ToList();
				Assert.Equal(new[] { 3, 2, 1, 1, 1 }, rows.Select(r => r.score));
				// The three entries tied at score 1 all get rank 3, rather than ranks 3, 4 and 5.
				Assert.Equal(new[] { 1, 2, 3, 3, 3 }, rows.Select(r => r.rank));
				Assert.Equal(0, list.GetProperty("my_ranking_list").GetProperty("daily_my_rank").GetInt32());
				var mine = Api(server, "two", "ranking/list", ("ranking_type", "3")).GetProperty("my_ranking_list");
				Assert.Equal(2, mine.GetProperty("daily_my_rank").GetInt32());
				// A ranking type the server does not accept is refused with err_cd 82.
				Assert.Equal("82", Err(server, "two", "ranking/list", ("ranking_type", "9")));
			}
		}

		[Fact]
		public void NewsFiltersAndMarksRead()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device.Id, "reader");
				// Notices 1, 3 and 4 are marked read beforehand. The single NEW left on the board
				// is the event notice, which the later detail view clears.
				foreach (var id in new[] { "1", "3", "4" })
					Assert.Equal("0", Err(server, device.Id, "information/read", ("type", "1"), ("id", id)));
				var output = device.Run(Start + "show\ntap btn_news\nwait 1\nshow\nselect notification_category_dropdown 2\nshow\n"
					+ "tap btn_detail\nwait 1\nshow\ntap btn_prev\nwait 1\nshow\ntap btn_menu\ntap btn_top\nwait 1\nshow");
				// Until stops the top-page slice at the news tap, so the badge is checked before
				// anything is read.
				Assert.Contains("lbl_badge [Text] \"NEW\"", Until(After(output, "show"), "tap btn_news"));
				var board = Until(After(output, "tap btn_news"), "select");
				Assert.Contains("lbl_title [Text] \"サービス開始のお知らせ\"", board);
				Assert.Contains("lbl_title [Text] \"あなたへのお知らせ\"", board);
				Assert.Equal(4, Count(board, "btn_detail [Button]"));
				Assert.Equal(1, Count(board, "lbl_new [Text] \"NEW\""));
				// The board lists four notices, and the ended one is left out.
				Assert.DoesNotContain("終了したお知らせ", board);
				var events = Until(After(output, "select notification_category_dropdown 2"), "tap btn_detail");
				Assert.Contains("notification_category_dropdown [Dropdown] \"イベント\" (2)", events);
				Assert.Equal(1, Count(events, "btn_detail [Button]"));
				Assert.Contains("lbl_title [Text] \"ぬいぐるみイベント開催\"", events);
				// The detail view shows the notice body as HTML in a web view, under the notice
				// title.
				var opened = Until(After(output, "tap btn_detail"), "tap btn_prev");
				Assert.Contains("<div class=\"info\"><p>イベント台でチケットが使えます。</p></div>", opened);
				Assert.Contains("webview show", opened);
				Assert.Contains("notification_title [Text] \"ぬいぐるみイベント開催\"", opened);
				// Back on the list, all four items return and no NEW remains, so opening the
				// detail marked the notice read; the top-page badge goes with it.
				var back = Until(After(output, "tap btn_prev"), "tap btn_menu");
				Assert.Equal(4, Count(back, "btn_detail [Button]"));
				Assert.DoesNotContain("lbl_new [Text]", back);
				var top = After(output, "tap btn_top");
				Assert.Contains("btn_news [Button]", top);
				Assert.DoesNotContain("lbl_badge", top);
				// The second user has seven more notices of the first category, so the personal one is the eleventh: pages
				// count only the chosen category.
				using (var many = new Device(server))
				{
					Register(server, many.Id, "many");
					var paged = many.Run(Start + "tap btn_news\nwait 1\nselect notification_category_dropdown 4\nshow\n"
						+ "select notification_category_dropdown 1\nshow");
					var mine = Until(After(paged, "select notification_category_dropdown 4"), "select notification_category_dropdown 1");
					Assert.Equal(1, Count(mine, "btn_detail [Button]"));
					Assert.Contains("lbl_title [Text] \"あなたへのお知らせ\"", mine);
					var notices = After(paged, "select notification_category_dropdown 1");
					// Category 1 holds eight notices for this user, all on one page with no next
					// button; the personal notice in category 4 does not count toward these pages.
					Assert.Equal(8, Count(notices, "btn_detail [Button]"));
					Assert.Contains("lbl_page [Text] \"1/1\"", notices);
					Assert.DoesNotContain("btn_next [Button]", notices);
				}
			}
		}

		[Fact]
		public void HelpAnswersAndContactMail()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device.Id, "helpme");
				// Opens help and answers item 2, then reopens help, opens item 6 and taps the
				// contact button.
				var output = device.Run(Start + "tap btn_menu\ntap btn_help\nwait 1\nshow\ntap btn_menu_item#2\nshow\n"
					+ "tap btn_menu\ntap btn_help\nwait 1\ntap btn_menu_item#6\nshow\ntap btn_information");
				var list = Until(After(output, "tap btn_help"), "tap btn_menu_item#2");
				foreach (var title in new[] { "遊び方", "景品について", "規約", "お問い合わせ" })
					Assert.Contains("lbl_title [Text] \"" + title + "\"", list);
				Assert.Contains("btn_menu_item [Button] \"無料プレイ\"", list);
				Assert.Contains("btn_menu_item [Button] \"個人情報の取り扱い\"", list);
				var answer = Until(After(output, "tap btn_menu_item#2"), "tap btn_menu");
				Assert.Contains("lbl_title [Text] \"無料プレイ\"", answer);
				Assert.Contains("lbl_description [Text] \"無料台は1日に決まった回数だけ遊べます。\"", answer);
				Assert.Contains("content_information", After(output, "tap btn_menu_item#6"));
				// The user id is read from the server after the run, to match what the app wrote
				// into the mail body.
				var id = Api(server, device.Id, "top").GetProperty("t_user_status").GetProperty("user_id").GetString();
				var mail = After(output, "tap btn_information");
				// The subject and body are percent-escaped with Uri.EscapeDataString, so the
				// expected fragments are escaped the same way, newlines included.
				Assert.Contains("open url: mailto:support@crane-game.example?subject=" + Uri.EscapeDataString("お問い合わせ") + "&body=", mail);
				Assert.Contains(Uri.EscapeDataString("ユーザー名：helpme\n2.ユーザーID：" + id + "\n"), mail);
			}
		}

		[Fact]
		public void EntryCodesWrongLockedAndGranted()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device.Id, "coder");
				// One miss is a bad code, OK, then closing the error dialog. Four of these and a
				// fifth bad entry make five misses in a row on block 3.
				var miss = "type input_code BAD\ntap btn_ok\ntap btn_one\n";
				var output = device.Run(Start + "tap btn_menu\ntap btn_entrycode\nwait 1\nshow\n"
					+ "tap btn_code_block#2\ntype input_code WRONG\ntap btn_ok\nshow\ntap btn_one\ntype input_code TICKET3\ntap btn_ok\nwait 1\nshow\n"
					+ "tap btn_one\ntap btn_code_block#2\nshow\ntap btn_prev\nwait 1\n"
					+ "tap btn_code_block#1\ntype input_code OPEN200\ntap btn_ok\nshow\ntap btn_one\nshow\ntap btn_one\n"
					+ "tap btn_code_block#3\n" + miss + miss + miss + miss + "type input_code BAD\ntap btn_ok\nshow\ntap btn_one\n"
					+ "tap btn_prev\nwait 1\ntap btn_code_block#3\nshow");
				// The seed's ポイントプレゼント started an hour ago and 終了したキャンペーン ended an hour ago (Japan time).
				var list = Until(After(output, "wait 1"), "tap btn_code_block#2");
				// Three campaigns are listed, and the ended one is not.
				Assert.Equal(3, Count(list, "btn_code_block [Button]"));
				Assert.Contains("btn_code_block [Button] \"チケットプレゼント\"", list);
				Assert.DoesNotContain("終了したキャンペーン", list);
				var wrong = Until(After(output, "type input_code WRONG"), "tap btn_one");
				Assert.Contains("lbl_message [Text] \"『0とo』『1とl』など\\n入力間違いをチェックし、\\n再度入力してください\"", wrong);
				// TICKET3 grants three event tickets, and the event ticket count shown becomes 5.
				var granted = Until(After(output, "type input_code TICKET3"), "tap btn_one");
				Assert.Contains("lbl_text [Text] \"イベントチケット x 3 個\\nを獲得しました！\"", granted);
				Assert.Contains("lbl_event_value [Text] \"5\"", granted);
				// The first tap on block 2 comes before WRONG, so the slice is first moved past
				// TICKET3 to reach the second tap. A used code reopens read-only, with the input
				// and OK disabled.
				var readOnly = Until(After(After(output, "type input_code TICKET3"), "tap btn_code_block#2"), "tap btn_prev");
				Assert.Contains("input_code [InputField] \"TICKET3\" [disabled]", readOnly);
				Assert.Contains("btn_ok [Button] \"OK\" [disabled]", readOnly);
				// OPEN200 shows the success dialog and then the category-open confirmation, after
				// which the server reports category 200 open.
				var category = Until(After(output, "type input_code OPEN200"), "tap btn_code_block#3");
				Assert.Contains("lbl_title [Text] \"コード入力成功\"", category);
				Assert.Contains("lbl_title [Text] \"カテゴリ開放確認\"", category);
				Assert.True(Api(server, device.Id, "crane/check_category_open", ("crane_category_id", "200")).GetProperty("is_category_open").GetBoolean());
				var locked = After(output, "tap btn_code_block#3");
				// Each of the four misses logs err_cd:32; the fifth logs 31 and shows the lock
				// dialog.
				Assert.Equal(4, Count(locked, "err_cd:32"));
				Assert.Contains("err_cd:31", locked);
				Assert.Contains("lbl_title [Text] \"入力エラー\"\n        lbl_message [Text] \"連続で5回以上間違った", locked.Replace("\r", ""));
				// An earlier btn_prev comes before block 3, so the search runs inside locked to
				// find the one after the misses. Reopening the locked block shows the error and no
				// input field.
				var reopened = After(locked, "tap btn_prev");
				Assert.Contains("error_object\n          lbl_error [Text] \"連続で5回以上間違った", reopened.Replace("\r", ""));
				Assert.DoesNotContain("input_code [InputField]", reopened);
			}
		}

		/// <summary>Code errors (server): 32 wrong or outside the window, 31 on the fifth miss and for an hour after,
		/// 33 used by this user, 34 a single-use code another user spent; rewards granted as points or tickets.</summary>
		[Fact]
		public void CodeErrorBranches()
		{
			using (var server = new Server())
			{
				(string, string) Ev(string id) => ("code_event_id", id);
				// Four wrong codes on event 2 each give 32.
				for (int i = 0; i < 4; i++)
					Assert.Equal("32", Err(server, "a", "code/send_reward", Ev("2"), ("code", "NOPE")));
				// The fifth miss gives 31, and while the lock lasts even the valid TICKET3 is
				// refused with 31.
				Assert.Equal("31", Err(server, "a", "code/send_reward", Ev("2"), ("code", "NOPE")));
				Assert.Equal("31", Err(server, "a", "code/send_reward", Ev("2"), ("code", "TICKET3")));
				// code/index lists event 2 as locked for this user, and lists only events 1 to 3.
				// Event 4 is absent, and its code is refused with 32.
				var index = Api(server, "a", "code/index");
				Assert.Equal(new[] { "2" }, index.GetProperty("m_code_event_lock_list").EnumerateArray().Select(e => e.GetString()));
				Assert.Equal(new[] { "1", "2", "3" }, index.GetProperty("m_code_event").EnumerateArray().Select(e => e.GetProperty("code_event_id").GetString()));
				Assert.Equal("32", Err(server, "a", "code/send_reward", Ev("4"), ("code", "OLD2001")));

				int Points(string device) => int.Parse(Api(server, device, "user/get_setting_info").GetProperty("t_user_status").GetProperty("point").GetString());
				int before = Points("b");
				// resource_type 1 is a points reward: 500 points land on b.
				var reward = Api(server, "b", "code/send_reward", Ev("3"), ("code", "PT500A"));
				Assert.Equal("1", reward.GetProperty("m_code_event_reward")[0].GetProperty("resource_type").GetString());
				Assert.Equal(before + 500, Points("b"));
				// b already took this event's reward with PT500A, so PT500B gives 33. c gets 34
				// for PT500A, which b spent, yet may still use PT500B.
				Assert.Equal("33", Err(server, "b", "code/send_reward", Ev("3"), ("code", "PT500B")));
				Assert.Equal("34", Err(server, "c", "code/send_reward", Ev("3"), ("code", "PT500A")));
				Assert.Equal("0", Err(server, "c", "code/send_reward", Ev("3"), ("code", "PT500B")));

				// resource_type 2 is a ticket reward: b now holds 3 of ticket id 1, and redeeming
				// TICKET3 again gives 33.
				var ticket = Api(server, "b", "code/send_reward", Ev("2"), ("code", "TICKET3"));
				Assert.Equal("2", ticket.GetProperty("m_code_event_reward")[0].GetProperty("resource_type").GetString());
				var held = Api(server, "b", "top").GetProperty("t_user_ticket").EnumerateArray().First(t => t.GetProperty("ticket_id").GetString() == "1");
				Assert.Equal("3", held.GetProperty("amount").GetString());
				Assert.Equal("33", Err(server, "b", "code/send_reward", Ev("2"), ("code", "TICKET3")));
			}
		}
	}
}
