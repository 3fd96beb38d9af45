/*
 * Each test starts a fresh server and one or more devices, and prepares users by posting straight
 * to the server through Steps.Ready and Holding. It then drives the player with a scripted run of
 * taps, waits, presses, collisions and `show` snapshots. Assertions read the printed UI through
 * Device.Shows, which indexes snapshots in the order they were typed. They also use Steps.After,
 * which starts at the last occurrence of a command, and direct server queries. The Resume script
 * only works when the user already holds an open play, so it is always preceded by Holding.
 */
using System;
using Xunit;
using static CraneGame.Tests.Steps;

namespace CraneGame.Tests
{
	/// <summary>The crane game as its owner (issue 6): start dialog, claw steps, win or miss, continue, time up, refusals, tutorial.</summary>
	public class CraneGameTests
	{
		/// <summary>Title, Start, then "再開する" on the open play the user holds: the game scene loads on that crane.</summary>
		const string Resume = "tap title_btn_start\nwait 3\ntap btn_positive\nwait 5\n";
		/// <summary>Top, category ぬいぐるみ, sub-category ぬいぐるみ S, prize info, options, then its room list (N-01, 100 Pt, first).</summary>
		const string ToRooms = "tap title_btn_start\nwait 3\ntap btn_game\nwait 2\ntap _other_list/BannerTemplate(Clone)/btn_banner#1\nwait 2\n" +
			"tap btn_banner#1\nwait 2\ntap btn_next\nwait 2\ntap btn_start\nwait 3\n";
		/// <summary>Side, forward and catch held one second each; the claw then closes, returns and drops.</summary>
		internal const string Play = "press btn_ctr_side\nwait 1\nrelease btn_ctr_side\npress btn_ctr_foward\nwait 1\nrelease btn_ctr_foward\nwait 1\n" +
			"press btn_ctr_catch\nwait 1\nrelease btn_ctr_catch\n";

		/// <summary>A ready user who holds an open play on the crane, charged as the server charges each start.</summary>
		static void Holding(Server server, Device device, string crane, string prize, int starts = 1)
		{
			// Ready registers the user and marks the tutorial finished before any start. Each loop
			// pass is a separate play_start, so starts of 2 on crane 2002 make the resume dialog
			// show チケット不足. One start on that crane shows a ticket count of 1 instead.
			Ready(server, device.Id);
			for (int i = 0; i < starts; i++)
				server.Post("api/crane/play_start", device.Id, ("crane_id", crane), ("prize_id", prize));
		}

		[Fact]
		public void PlayAPointCraneMissContinueAndEnd()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				// The snapshots fall in this order: 0 is the start confirmation, 1 follows
				// confirming, 2 follows the side move, 3 follows the forward move, 4 is the
				// continue dialog after the catch and a 9 second settle, and 5 is the room list
				// after both dialogs are declined.
				var output = device.Run(ToRooms + "tap btn_select#1\nwait 6\ntap btn_start\nshow\ntap btn_positive\nwait 1\nshow\n" +
					"press btn_ctr_side\nwait 1\nrelease btn_ctr_side\nshow\npress btn_ctr_foward\nwait 1\nrelease btn_ctr_foward\nwait 1\nshow\n" +
					"press btn_ctr_catch\nwait 1\nrelease btn_ctr_catch\nwait 9\nshow\ntap btn_negative\nwait 1\ntap btn_negative\nwait 4\nshow");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_message [Text] \"100Pt使用してプレイしますか？\"", shows[0]);
				// The user holds 600 Pt before confirming and 500 after, so the 100 Pt price is
				// taken when the start is confirmed.
				Assert.Contains("lbl_userpoint [Text] \"600\"", shows[0]);
				Assert.Contains("lbl_userpoint [Text] \"500\"", shows[1]);
				Assert.Contains("btn_ctr_side [Button] \"横\"\n", shows[1]);
				Assert.Contains("lbl_time_value [Text] \"00:", shows[1]);
				Assert.Contains("btn_ctr_foward [Button] \"奥\"\n", shows[2]);
				// After the side move its button is disabled and only forward is offered.
				Assert.Contains("btn_ctr_side [Button] \"横\" [disabled]", shows[2]);
				Assert.Contains("btn_ctr_catch [Button] \"キャッチ\"\n", shows[3]);
				Assert.Contains("OnResult(Failure, 0)", output);
				Assert.Contains("残り景品数:1", output);
				Assert.Contains("lbl_title [Text] \"連続プレイ確認\"", shows[4]);
				Assert.Contains("lbl_ticket_point_use [Text] \"100Pt消費してプレイしますか?\"", shows[4]);
				Assert.Contains("content_select_room", shows[5]);
				// Afterwards the server still reports the prize in place and no player on crane
				// 3011. The balance stays at 500, so declining the continue charged nothing more.
				Assert.Contains("\"prize_location\":\"A", server.Post("api/crane/get_prize_location", device.Id, ("crane_id", "3011")));
				Assert.Contains("\"player_user_id\":\"0\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "3011")));
				Assert.Contains("\"point\":\"500\"", server.Post("api/top", device.Id));
			}
		}

		[Fact]
		public void WinAPrizeRecordsItOnTheServer()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Holding leaves an open play on crane 2001, so the Resume script's 再開する button
				// takes the device straight into that game.
				Holding(server, device, "2001", "4");
				// The collide step stands for the prize falling into the hole 3 seconds after the
				// catch is released.
				var output = device.Run(Resume + "tap btn_positive\nwait 1\n" + Play + "wait 3\ncollide prize_c0001_kokeshi(Clone) prize_hole\nshow\nwait 8");
				Assert.Contains("lbl_prizecount [Text] \"1\"", Device.Shows(output)[0]);
				// The (?s) regex requires this order in the log: scene start, then the crane
				// bundle from cache, then the prize bundle downloaded.
				Assert.Matches("(?s)SceneInitial.*bundle crane_default\\.\\d+: from cache.*bundle prize_test_prizes\\.\\d+: downloaded", output);
				Assert.Contains("OnResult(GotAllPrize, 1)", output);
				Assert.Contains("残り景品数:0", output);
				// With GotAllPrize and no prizes left, no continue dialog is offered.
				Assert.DoesNotContain("連続プレイ確認", output);
				var collection = server.Post("api/collection/list", device.Id, ("last_id", "0"), ("count", "10"));
				Assert.Contains("\"crane_id\":\"2001\",\"prize_id\":\"4\"", collection);
				Assert.Contains("\"player_user_id\":\"0\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "2001")));
			}
		}

		[Fact]
		public void TimeUpEndsThePlay()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Holding(server, device, "2001", "4");
				// The first snapshot comes 2 seconds into play, with the timer still in the 00:2x
				// range. The second comes after a further 33 seconds, by which time the continue
				// dialog has appeared.
				var output = device.Run(Resume + "tap btn_positive\nwait 2\nshow\nwait 33\nshow\ntap btn_negative\nwait 1");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_time_value [Text] \"00:2", shows[0]);
				Assert.Contains("OnResult(FailureByTimeUp, 0)", output);
				Assert.Contains("lbl_title [Text] \"連続プレイ確認\"", shows[1]);
				// The output after declining the continue must carry status:2.
				Assert.Contains("status:2", After(output, "tap btn_negative"));
				Assert.Contains("\"player_user_id\":\"0\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "2001")));
			}
		}

		[Fact]
		public void RefusalsOfTheStart()
		{
			using (var server = new Server())
			{
				using (var poor = new Device(server))
				{
					// Three starts on crane 3012 and a play_end bring the balance below the 100 Pt
					// that N-01 (crane 3011) asks.
					Ready(server, poor.Id);
					for (int i = 0; i < 3; i++)
						server.Post("api/crane/play_start", poor.Id, ("crane_id", "3012"), ("prize_id", "3"));
					server.Post("api/crane/play_end", poor.Id, ("crane_id", "3012"));
					// Snapshot 0 is the balance-short dialog from the start tap. Snapshot 1
					// follows confirming it and shows the point shop.
					var output = poor.Run(ToRooms + "tap btn_select#1\nwait 6\ntap btn_start\nshow\ntap btn_positive\nwait 5\nshow");
					Assert.Contains("lbl_title [Text] \"Pt残高不足\"", Device.Shows(output)[0]);
					Assert.Contains("lbl_message [Text] \"Pt購入画面に移動しますか？\"", Device.Shows(output)[0]);
					Assert.Contains("content_point_shop", Device.Shows(output)[1]);
				}
				using (var noTicket = new Device(server))
				{
					Holding(server, noTicket, "2002", "4", 2);
					var output = noTicket.Run(Resume + "show");
					Assert.Contains("lbl_title [Text] \"チケット不足\"", output);
				}
				using (var freeUsed = new Device(server))
				{
					// One start on crane 1002 uses its free play, so resuming reports the free
					// play limit. Compare crane 1001 in StartDialogCurrencyAndRemainingCount,
					// which still offers free play after one start.
					Holding(server, freeUsed, "1002", "5");
					var output = freeUsed.Run(Resume + "show");
					Assert.Contains("lbl_message [Text] \"無料プレイ回数上限に達しました\\n回数は4時にリセットされます\"", output);
				}
				using (var late = new Device(server))
				{
					// Another user takes the crane while this one stands before it; its start is refused and watching offered.
					Ready(server, late.Id);
					Ready(server, "other-player");
					// The 38 second sleep is set against the run's own waits. These are 2 for
					// boot, 14 in ToRooms, 6 before the first show and 15 after it: 37 seconds
					// before tap btn_start, plus program start time.
					var other = System.Threading.Tasks.Task.Run(() =>
					{
						System.Threading.Thread.Sleep(38000);
						server.Post("api/crane/play_start", "other-player", ("crane_id", "3011"), ("prize_id", "1"));
					});
					var output = late.Run(ToRooms + "tap btn_select#1\nwait 6\nshow\nwait 15\ntap btn_start\ntap btn_positive\nwait 2\nshow");
					// Waiting here means the other start has finished before the server is
					// disposed with the using block.
					other.Wait();
					Assert.Contains("lbl_peeping_info [Text] \"台番号N-01はプレイ可能です\"", Device.Shows(output)[0]);
					Assert.Contains("lbl_message [Text] \"他のユーザーが既にプレイしています\\nのぞき見をしますか？\"", Device.Shows(output)[1]);
					// The balance is still 600, so the refused start was not charged.
					Assert.Contains("\"point\":\"600\"", server.Post("api/top", late.Id));
				}
			}
		}

		[Fact]
		public void StartDialogCurrencyAndRemainingCount()
		{
			using (var server = new Server())
			{
				using (var ticket = new Device(server))
				{
					Holding(server, ticket, "2002", "4");
					var output = ticket.Run(Resume + "show");
					Assert.Contains("lbl_title [Text] \"チケット使用確認\"", output);
					Assert.Contains("所持数：1枚", output);
				}
				using (var free = new Device(server))
				{
					Holding(server, free, "1001", "5");
					var output = free.Run(Resume + "show");
					Assert.Contains("lbl_title [Text] \"無料プレイ可能\"", output);
				}
				using (var multi = new Device(server))
				{
					// A type 3 crane counts the prizes still in stock on the server after a win and offers to go on
					// to a user with the points for it.
					Holding(server, multi, "3021", "6");
					server.Post("api/code/send_reward", multi.Id, ("code_event_id", "3"), ("code", "PT500A"));
					// Snapshot 0 here is the 300 Pt start dialog. The win is followed by a 6
					// second wait before the last show.
					var output = multi.Run(Resume + "show\ntap btn_positive\nwait 1\n" + Play + "wait 3\ncollide prize_can04(Clone)#2 prize_hole\nwait 6\nshow");
					Assert.Contains("lbl_message [Text] \"300Pt使用してプレイしますか？\"", output);
					Assert.Contains("OnResult(GotPrize, 1)", output);
					Assert.Contains("残り景品数:3", output);
					// Steps.After searches from the last "> show", so only the final snapshot is
					// checked for the continue dialog and its counter.
					Assert.Contains("lbl_title [Text] \"連続プレイ確認\"", After(output, "show"));
					Assert.Contains("lbl_counter [Text]", After(output, "show"));
				}
			}
		}

		[Fact]
		public void NewUserPlaysTheTutorial()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// No Ready here: the device registers through the title with the typed name, which
				// then appears in the welcome text. The first catch has no collide and misses.
				// btn_retry repeats the steps, and the second catch is followed by a collide, so
				// it wins.
				var output = device.Run("tap title_btn_start\nwait 1\ntype reg_input_field くまきち\ntap reg_btn_complete\ntap btn_positive\ntap btn_one\nwait 6\nshow\n" +
					"tap btn_overlay\ntap btn_start\nshow\npress btn_ctr_side\nrelease btn_ctr_side\nshow\ndrag swipe_panel 100 20\ntap btn_endScroll\nshow\n" +
					"press btn_ctr_foward\nrelease btn_ctr_foward\nwait 1\nshow\npress btn_ctr_catch\nwait 2\nrelease btn_ctr_catch\nwait 8\nshow\n" +
					"tap btn_retry\npress btn_ctr_side\nrelease btn_ctr_side\ndrag swipe_panel 100 20\ntap btn_endScroll\npress btn_ctr_foward\nrelease btn_ctr_foward\nwait 1\n" +
					"press btn_ctr_catch\nwait 2\nrelease btn_ctr_catch\nwait 3\ncollide prize_c0001_kokeshi(Clone) prize_hole\nwait 5\nshow\ntap btn_next\nwait 3\nshow");
				// Snapshots 0 to 4 are the welcome and the four step prompts. Snapshot 5 is the
				// miss with its retry button, snapshot 6 is the win, and snapshot 7 is the screen
				// after btn_next.
				var shows = Device.Shows(output);
				Assert.Contains("くまきちさん、ようこそ！", shows[0]);
				Assert.Contains("まずはクレーンを横に移動してみよう！", shows[1]);
				Assert.Contains("景品の見やすい角度を探してみよう！", shows[2]);
				Assert.Contains("クレーンを奥に移動してみよう！", shows[3]);
				Assert.Contains("狙った景品を掴みとろう！", shows[4]);
				Assert.Contains("lbl_talk [Text] \"残念！\\n\"", shows[5]);
				Assert.Contains("btn_retry [Button]", shows[5]);
				Assert.Contains("lbl_talk [Text] \"やった！おめでとう！\\n\"", shows[6]);
				Assert.Contains("content_tutorial_password", shows[7]);
				// No line of the output may contain a stack frame from MainGame.
				Assert.DoesNotContain("at MainGame", output);
			}
		}
	}
}
