/*
 * Runs the crane-choosing flow end to end: Device.Run scripts go from the title into category
 * tabs, prize pages, option dropdowns, room lists and code dialogs, and each echoed transcript is
 * sliced between commands with Section and tallied with Count. Server.Post arranges other users,
 * plays, codes and forced errors before or during a run, and some tests read the server's answers
 * back. Two tests call the game's code in-process instead: one checks the crane-status rule on a
 * thread of its own that runs engine frames, the other fills the shared response cache and checks
 * stock counts and prize lists.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Issue 5: choosing a crane: categories, sub-categories, prize info, options, rooms, password categories.</summary>
	public class CategoryTests
	{
		// From the title to the category tabs, the day's login bonus dialog closed on the way.
		const string ToCategories = "tap title_btn_start\nwait 4\ntap btn_one\ntap btn_game\nwait 2\n";
		// The parent category "ぬいぐるみ" (300) is the first of the other categories.
		const string ToPlush = ToCategories + "tap _other_list/BannerTemplate(Clone)/btn_banner#1\nwait 1\n";
		// Its first child, "ぬいぐるみ S" (301), has options; Next opens them, Start the room list.
		const string ToRooms = ToPlush + "tap _category_list/BannerTemplate(Clone)/btn_banner#1\nwait 2\ntap btn_next\nwait 1\ntap btn_start\nwait 3\n";

		/// <summary>
		/// Gives the text after the first `from` up to the first `to` that follows it, or to the
		/// end when `to` is null or absent; a missing `from` fails the test and prints the whole
		/// output. E.g. Section("x&gt; show A&gt; tap B", "&gt; show", "&gt; tap") gives " A", and
		/// with `to` null " A&gt; tap B".
		/// </summary>
		static string Section(string output, string from, string to = null)
		{
			int i = output.IndexOf(from);
			Assert.True(i >= 0, "missing: " + from + "\n" + output);
			var rest = output.Substring(i + from.Length);
			int j = to == null ? -1 : rest.IndexOf(to);
			return j < 0 ? rest : rest.Substring(0, j);
		}

		/// <summary>
		/// Counts non-overlapping matches, each search going on past the whole match: Count("aaaa",
		/// "aa") is 2, and an empty text gives 0.
		/// </summary>
		static int Count(string text, string part)
		{
			int n = 0;
			for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
				n++;
			return n;
		}

		[Fact]
		public void CategoryTabsListWindowedCategoriesAndParentsOpenChildren()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				var output = device.Run(ToCategories + "show\ntap _other_list/BannerTemplate(Clone)/btn_banner#1\nwait 1\nshow\n"
					+ "tap _category_list/BannerTemplate(Clone)/btn_banner#3\nwait 2\ntap btn_next\nwait 3\nshow");
				// The first show follows ToCategories, and cutting at the next echoed tap keeps
				// only the tabs' dump.
				var tabs = Section(output, "> show", "> tap");
				Assert.Contains("lbl_tab1 [Text] \"カテゴリから選ぶ\"", tabs);
				Assert.Contains("lbl_tab2 [Text] \"すべての景品から選ぶ\"", tabs);
				// Free (100), event (200, 201) and other (300 with children, 400, 500); 600 has ended.
				Assert.Contains("lbl_point_num [Text] \"1\"", Section(tabs, "_free_play_list", "_event_title"));
				var events = Section(tabs, "_event_list", "_other_title");
				Assert.Equal(2, Count(events, "btn_banner [Button]"));
				var others = Section(tabs, "_other_list");
				Assert.Equal(3, Count(others, "btn_banner [Button]"));
				Assert.Contains("lbl_point_num [Text] \"6\"", others);
				Assert.Contains("lbl_point_num [Text] \"7\"", others);
				Assert.DoesNotContain("lbl_point_num [Text] \"8\"", tabs);

				// The slice between the two banner taps is the parent's page, whose four child
				// banners are counted.
				var children = Section(output, "> tap _other_list", "> tap _category_list");
				Assert.Contains("lbl_page_title [Text] \"ぬいぐるみ\"", children);
				Assert.Equal(4, Count(children, "btn_banner [Button]"));

				// The third child (303) is under maintenance: its room says so.
				var rooms = Section(output, "> tap btn_next");
				Assert.Contains("lbl_value [Text] \"1台\"", rooms);
				Assert.Contains("lbl_maintenance [Text] \"メンテナンス中\"", rooms);
			}
		}

		[Fact]
		public void PrizeInfoThenOptionsOrRooms()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				// A name followed by #1, #2 or #3 picks the first, second or third object so
				// named, as with the banners; the three selects move the first dropdown to option
				// 1, then the second and the third.
				var output = device.Run(ToPlush + "tap _category_list/BannerTemplate(Clone)/btn_banner#1\nwait 2\nshow\ntap btn_next\nwait 1\nshow\n"
					+ "select dropdown_option#1 1\nshow\nselect dropdown_option#2 1\nselect dropdown_option#3 1\nshow\ntap btn_start\nwait 3\nshow");
				var info = Section(output, "> show", "> tap btn_next");
				Assert.Contains("contents/prize_detail/301.html\"", info);
				Assert.Contains("btn_next [Button] \"オプション選択へ\"", info);
				var options = Section(output, "> tap btn_next", "> select");
				Assert.Contains("lbl_option_title [Text] \"種類\"", options);
				// The dump shows a dropdown's caption followed by its index, here the first option
				// at 0.
				Assert.Contains("dropdown_option [Dropdown] \"くま\" (0)", options);
				Assert.Contains("btn_start [Button]", options);
				// うさぎ in brown has no stock; in white and size M it has.
				var none = Section(output, "> select dropdown_option#1 1", "> select");
				Assert.Contains("btn_noitem [Button]", none);
				Assert.DoesNotContain("btn_start", none);
				// By here all three dropdowns sit on option 1, and the slice stops at the start
				// tap.
				var some = Section(output, "> select dropdown_option#3 1", "> tap btn_start");
				Assert.Contains("btn_start [Button]", some);
				Assert.DoesNotContain("btn_noitem", some);
				var rooms = Section(output, "> tap btn_start");
				Assert.Contains("lbl_value [Text] \"1台\"", rooms);
				Assert.Contains("lbl_page_title [Text] \"台選択\"", rooms);

				// Without options (500): the prize page leads to the rooms; out of stock (304): no Next.
				output = device.Run(ToCategories + "tap _other_list/BannerTemplate(Clone)/btn_banner#3\nwait 2\nshow\ntap btn_next\nwait 3\nshow");
				// Each Run starts again at the title, as every script here begins with the start
				// button; the third of the other banners is category 500.
				info = Section(output, "> show", "> tap btn_next");
				Assert.Contains("contents/prize_detail/500.html\"", info);
				Assert.Contains("btn_next [Button] \"台選択へ\"", info);
				Assert.Contains("lbl_value [Text] \"1台\"", Section(output, "> tap btn_next"));
				output = device.Run(ToPlush + "tap _category_list/BannerTemplate(Clone)/btn_banner#4\nwait 2\nshow");
				// This run has a single category tap, so the slice from it is that child's prize
				// page.
				info = Section(output, "> tap _category_list");
				Assert.Contains("btn_noitem [Button] \"在庫がありません\"", info);
				Assert.DoesNotContain("btn_next", info);

				// A prize page that cannot be fetched says so and gives the menu button back.
				server.Post("_control/status", device.Id, ("res_status", "500"), ("count", "1"), ("path", "prize_detail/500.html"));
				// The answer arranged above makes this run's fetch of prize page 500 fail once,
				// with status 500.
				output = device.Run(ToCategories + "tap _other_list/BannerTemplate(Clone)/btn_banner#3\nwait 2\nshow\ntap btn_one\nwait 2\nshow");
				Assert.Contains("lbl_title [Text] \"通信エラー\"", Section(output, "> show", "> tap btn_one"));
				// LastIndexOf is needed because ToCategories already taps btn_one on the way in;
				// the last tap is the one that closes the error dialog.
				info = output.Substring(output.LastIndexOf("> tap btn_one"));
				// The newline right after the label means no marker such as [disabled] follows, so
				// the menu button is usable again.
				Assert.Contains("btn_menu [Button] \"メニュー\"\n", info);
			}
		}

		[Fact]
		public void RoomListPagesFiltersAndStartsAFreeRoom()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				// Another player is on the public crane N-01 (3011).
				server.Post("api/user/regist", "other", ("name", "other"));
				server.Post("api/crane/play_start", "other", ("crane_id", "3011"), ("prize_id", "1"));
				// A tap on the room under maintenance (the second) starts nothing and leaves paging and filters working.
				var output = device.Run(ToRooms + "show\ntap btn_select#2\nwait 1\ntap content_footer_pager/btn_next\nwait 1\nshow\ntap btn_filter_play\nshow\ntap btn_filter_observe\nshow\n"
					+ "tap btn_filter_all\ntap btn_select#3\nwait 6\nshow");
				var first = Section(output, "> show", "> tap content_footer_pager/btn_next");
				// Twelve cranes show nine to a page, so page 1 of 2 holds 9 and page 2 the
				// remaining 12 - 9 = 3.
				Assert.Contains("lbl_value [Text] \"12台\"", first);
				Assert.Equal(9, Count(first, "btn_select [Button]"));
				Assert.Contains("lbl_page [Text] \"1/2\"", first);
				Assert.Contains("lbl_maintenance [Text] \"メンテナンス中\"", first);
				var second = Section(output, "> tap content_footer_pager/btn_next", "> tap btn_filter_play");
				Assert.Equal(3, Count(second, "btn_select [Button]"));
				Assert.Contains("lbl_page [Text] \"2/2\"", second);
				// Of 12: one under maintenance, one being played (peeping allowed), ten free.
				Assert.Contains("lbl_value [Text] \"10台\"", Section(output, "> tap btn_filter_play", "> tap btn_filter_observe"));
				var peeping = Section(output, "> tap btn_filter_observe", "> tap btn_filter_all");
				Assert.Contains("lbl_value [Text] \"1台\"", peeping);
				Assert.Contains("btn_select [Button] \"台番号 N-01\"", peeping);
				// btn_filter_all brings back the full list before btn_select#3, so the third room,
				// N-05, is the one started.
				var game = Section(output, "> tap btn_select#3");
				Assert.Contains("content_game_header", game);
				Assert.Contains("lbl_machine_number [Text] \"台番号　N-05\"", game);
			}
		}

		[Fact]
		public void PrivateCraneTakenMeanwhileRefuses()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				server.Post("api/user/regist", "other", ("name", "other"));
				// The list is loaded with N-05 (3101) free; then another player takes it before the tap.
				var run = Task.Run(() => device.Run(ToRooms + "wait 12\ntap btn_select#3\nwait 1\nshow\ntap btn_one\nwait 1\ntap btn_filter_play\nshow"));
				// The script runs on a pool task so this thread can post to the server meanwhile;
				// its waits before the tap add up to 25, 6 in ToCategories, 1 in ToPlush, 6 in
				// ToRooms and 12 more, the same as this sleep in seconds.
				Thread.Sleep(TimeSpan.FromSeconds(25));
				server.Post("api/crane/play_start", "other", ("crane_id", "3101"), ("prize_id", "1"));
				var output = run.Result;
				var after = Section(output, "> tap btn_select#3", "> tap btn_one");
				Assert.Contains("既にほかのプレイヤーがプレイ中です", after);
				Assert.DoesNotContain("content_game_header", after);
				// The refusal leaves the filters working: of 12, one under maintenance and N-05 taken.
				Assert.Contains("lbl_value [Text] \"10台\"", Section(output, "> tap btn_filter_play"));
			}
		}

		[Fact]
		public void PasswordCategoryCodes()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			using (var other = new Device(server))
			{
				TopTests.Register(server, device);
				const string ToEvent = ToCategories + "tap _event_list/BannerTemplate(Clone)/btn_banner#1\nwait 1\n";
				// One more wrong try: confirm the code typed earlier, then close the error dialog.
				const string Miss = "tap btn_positive\ntap btn_one\n";
				// The first confirm plus three Miss make four wrong tries, each answered with
				// err_cd:32, and the closing confirm is the fifth.
				var output = device.Run(ToEvent + "show\ntype bg_password WRONG\nshow\ntap btn_positive\nshow\ntap btn_one\n" + Miss + Miss + Miss + "tap btn_positive\nshow");
				var empty = Section(output, "> show", "> type");
				Assert.Contains("lbl_title [Text] \"コード入力\"", empty);
				Assert.Contains("btn_positive [Button] \"はい\" [disabled]", empty);
				Assert.DoesNotContain("btn_positive [Button] \"はい\" [disabled]", Section(output, "> type", "> tap"));
				// Four wrong codes say so; the fifth locks the event.
				Assert.Equal(4, Count(output, "err_cd:32"));
				// The first miss's message also carries the hint about characters that look alike.
				Assert.Contains("『0とo』『1とl』など", Section(output, "> tap btn_positive", "> tap btn_one"));
				var locked = output.Substring(output.LastIndexOf("> tap btn_positive"));
				Assert.Contains("err_cd:31", locked);
				Assert.Contains("連続で5回以上間違った", locked);

				// A second device, registered on its own and not the one that just got locked out,
				// enters the right code for the same event.
				TopTests.Register(server, other);
				output = other.Run(ToEvent + "type bg_password OPEN200\ntap btn_positive\nshow\ntap btn_one\nwait 2\nshow");
				Assert.Contains("lbl_message [Text] \"開放しました\"", Section(output, "> tap btn_positive", "> tap btn_one"));
				Assert.Contains("contents/prize_detail/200.html\"", Section(output, "> tap btn_one"));
				// It stays open: the next start goes straight to the prize page.
				output = other.Run(ToEvent + "wait 1\nshow");
				var again = Section(output, "> show");
				Assert.DoesNotContain("コード入力", again);
				Assert.Contains("contents/prize_detail/200.html\"", again);
			}
		}

		[Fact]
		public void UnfinishedPlayResumesOrEnds()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				// The server already holds an unfinished play of crane 3012 with prize 3 for this
				// user before the title is left.
				server.Post("api/crane/play_start", device.Id, ("crane_id", "3012"), ("prize_id", "3"));
				var output = device.Run("tap title_btn_start\nwait 4\nshow\ntap btn_negative\nwait 2\nshow");
				Assert.Contains("プレイ中の台があります", Section(output, "> show", "> tap btn_negative"));
				Assert.Contains("content_top", Section(output, "> tap btn_negative"));
				// Declining also ends the play on the server: the user has no play crane left and
				// the crane's player id is "0".
				Assert.Contains("\"play_crane_data\":null", server.Post("api/crane/index", device.Id));
				Assert.Contains("\"player_user_id\":\"0\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "3012")));

				// A second unfinished play is set up, and this time the positive answer resumes it
				// into the game on N-02.
				server.Post("api/crane/play_start", device.Id, ("crane_id", "3012"), ("prize_id", "3"));
				output = device.Run("tap title_btn_start\nwait 4\ntap btn_positive\nwait 6\nshow");
				var game = Section(output, "> tap btn_positive");
				Assert.Contains("content_game_header", game);
				Assert.Contains("lbl_machine_number [Text] \"台番号　N-02\"", game);
			}
		}

		// ---- rules ----

		static MCrane Crane(long id, string peep, string max, bool playing, string maintenance = "0")
		{
			// Each crane built here is in category 1 with a maintenance window that surrounds the
			// present, so the maintenance flag passed is what tells the cranes apart on
			// maintenance.
			return new MCrane
			{
				crane_id = id.ToString(), crane_category_id = "1", peep_flag = peep, room_user_max = max, playing = playing,
				maintenance_flag = maintenance, maintenance_start_date = "2000-01-01 00:00:00", maintenance_end_date = "2099-12-31 23:59:59",
			};
		}

		[Fact]
		public void CraneStatusRule()
		{
			// The engine's own thread: the plugin stand-ins do their per-frame work only from a thread outside the pool.
			// The other players of the crane's room are in the rooms of the server's Photon stand-in.
			Exception failure = null;
			using (var server = new Server())
			{
				Environment.SetEnvironmentVariable("CRANE_SERVER_URL", server.Url);
				var thread = new Thread(() =>
				{
					try { CraneStatusRuleOnEngineThread(); }
					catch (Exception e) { failure = e; }
				});
				thread.Start();
				// Join waits for the whole rule check; an uncaught exception on a plain thread
				// would end the process, so it is caught into failure instead.
				thread.Join();
			}
			// Capture(...).Throw() rethrows on the test thread with the engine thread's stack
			// trace kept.
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		static void CraneStatusRuleOnEngineThread()
		{
			// Another in-process test may have left this process's Photon stand-in in a room, where no room list comes.
			PhotonNetwork.Disconnect();
			TimeEx.Init(DateTime.Now);
			// A throwaway scenes folder holds one scene, rooms, whose single line names
			// SelectRoomNetworkManager; loading it and running one frame brings the manager up,
			// after which the folder is deleted.
			var scenes = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cranegame-rooms-" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(scenes);
			System.IO.File.WriteAllText(System.IO.Path.Combine(scenes, "rooms.scene"), "rooms: SelectRoomNetworkManager\n");
			EngineHost.ScenesRoot = scenes;
			EngineHost.LoadFirstScene("rooms");
			EngineHost.RunFrame();
			System.IO.Directory.Delete(scenes, true);
			var manager = SelectRoomNetworkManager.instance;
			var status = (Func<MCrane, SelectRoomNetworkManager.CraneStatus>)manager.GetCraneStatus;
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Loading, status(null));
			// Maintenance wins even for a played crane that allows peeping.
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Maintenance, status(Crane(901, "1", "2", true, "1")));
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.PlayOK, status(Crane(902, "1", "2", false)));
			// A played crane with peeping off is Full at once, with no room list needed.
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Full, status(Crane(903, "0", "0", true)));
			var watched = Crane(904, "1", "2", true);
			// A played public crane needs the lobby's room list.
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Loading, status(watched));
			// Two players in room crane-904, with room_user_max 2, leave the crane watchable once
			// the list comes; the third added below turns it Full.
			var owner = PhotonStandIn.AddRemotePlayer("crane-904", "owner", new ExitGames.Client.Photon.Hashtable());
			var watcher = PhotonStandIn.AddRemotePlayer("crane-904", "watcher", new ExitGames.Client.Photon.Hashtable());
			bool listed = false;
			// TryUpdatePhotonRoomList answers through callbacks; frames of 0.05 run until the
			// success one sets listed, at most 30 of them, 1.5 in all.
			manager.TryUpdatePhotonRoomList(() => listed = true, cause => { });
			for (int i = 0; i < 30 && !listed; i++)
				EngineHost.RunFor(0.05f);
			Assert.True(listed);
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Peeping, status(watched));
			var second = PhotonStandIn.AddRemotePlayer("crane-904", "watcher2", new ExitGames.Client.Photon.Hashtable());
			// No new request is made: running frames alone lets the third player reach the status.
			EngineHost.RunFor(0.3f);
			Assert.Equal(SelectRoomNetworkManager.CraneStatus.Full, status(watched));
			// The remote players are removed so room crane-904 does not stay behind for other
			// in-process tests.
			foreach (var p in new[] { owner, watcher, second })
				PhotonStandIn.RemoveRemotePlayer(p);
		}

		[Fact]
		public void StockByOptionCountsMatchingPrizesOfShownCranes()
		{
			// The shared response cache is filled straight from the test, with no server or device
			// involved.
			var db = ApiResponseDB.instance;
			MCrane shown = Crane(801, "0", "0", false), hidden = Crane(802, "0", "0", false);
			shown.crane_category_id = hidden.crane_category_id = "80";
			shown.disp_flag = "1";
			hidden.disp_flag = "0";
			// Every prize has option 1 on values 1, 3, 4 and 5; only option_value2 tells them
			// apart.
			Func<string, string, string, MCranePrize> prize = (crane, id, v2) => new MCranePrize
			{
				crane_id = crane, prize_id = id, option_value1 = "1", option_value2 = v2, option_value3 = "1", option_value4 = "1", option_value5 = "1",
			};
			Func<string, string, string, CraneStockCount> stock = (crane, id, n) => new CraneStockCount { category_id = "80", crane_id = crane, prize_id = id, stock_cnt = n };
			db.UpdateCache("m_crane", new[] { shown, hidden });
			db.UpdateCache("m_crane_prize", new[] { prize("801", "1", "1"), prize("801", "2", "2"), prize("802", "3", "1") });
			db.UpdateCache("stock_cnt_list", new[] { stock("801", "1", "2"), stock("801", "2", "0"), stock("802", "3", "5") });
			// 7 is prize 1's stock 2 plus prize 3's stock 5, both with option_value2 1; prize 2
			// has value 2 and is left out.
			Assert.Equal(7, db.GetPrizeCountByOption(80, new[] { 1, 1, 1, 1, 1 }));
			// Value 2 in the second slot matches prize 2 alone, whose stock is 0.
			Assert.Equal(0, db.GetPrizeCountByOption(80, new[] { 1, 2, 1, 1, 1 }));
			Assert.Equal(0, db.GetPrizeCountByOption(80, new[] { 2, 1, 1, 1, 1 }));
			// Without hidden prizes only the shown crane's; with them, all of the category's.
			Assert.Equal(new[] { "1", "2" }, Array.ConvertAll(db.GetPrizeCraneDatasAtCategory(80, false), p => p.prize_id));
			// Counting the hidden crane's prize 3 as well makes 3.
			Assert.Equal(3, db.GetPrizeCraneDatasAtCategory(80, true).Length);
			// The crane lookup keeps to the same rule.
			Assert.Equal(2, db.GetPrizeCraneDatasAtCrane(801).Length);
			// The hidden crane's prize comes back only when the second argument is true.
			Assert.Empty(db.GetPrizeCraneDatasAtCrane(802));
			Assert.Single(db.GetPrizeCraneDatasAtCrane(802, true));
		}

		[Fact]
		public void CodeErrorBranches()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				TopTests.Register(server, device);
				// 201 opens with a single-use code of event 3. PT500A is spent by another user: 34 for a user new to the
				// event, 33 for one who has used the event (with PT500B) already.
				server.Post("api/user/regist", "other", ("name", "other"));
				server.Post("api/code/send_reward", "other", ("code_event_id", "3"), ("code", "PT500A"));
				server.Post("api/code/send_reward", device.Id, ("code_event_id", "3"), ("code", "PT500B"));
				// Both runs type the already spent PT500A at the second event banner, 201.
				const string Try = ToCategories + "tap _event_list/BannerTemplate(Clone)/btn_banner#2\nwait 1\ntype bg_password PT500A\ntap btn_positive\nshow";
				var output = device.Run(Try);
				Assert.Contains("err_cd:33", output);
				Assert.Contains("そのコードはすでに使用済みです", Section(output, "> tap btn_positive"));
				// A new device, registered but never having used event 3, gets 34 for the same
				// code with the same message.
				using (var fresh = new Device(server))
				{
					TopTests.Register(server, fresh);
					output = fresh.Run(Try);
					Assert.Contains("err_cd:34", output);
					Assert.Contains("そのコードはすでに使用済みです", Section(output, "> tap btn_positive"));
				}
			}
		}
	}
}
