using System;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>The crane game as its owner (issue 6): start dialog, claw steps, win or miss, continue, time up, refusals, tutorial.</summary>
	public class CraneGameTests
	{
		/// <summary>Title, Start, then "再開する" on the open play the user holds: the game scene loads on that crane.</summary>
		const string Resume = "tap title_btn_start\nwait 3\ntap btn_positive\nwait 5\n";
		/// <summary>Side, forward and catch held one second each; the claw then closes, returns and drops.</summary>
		const string Play = "press btn_ctr_side\nwait 1\nrelease btn_ctr_side\npress btn_ctr_foward\nwait 1\nrelease btn_ctr_foward\nwait 1\n" +
			"press btn_ctr_catch\nwait 1\nrelease btn_ctr_catch\n";

		static string After(string output, string command)
		{
			int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
			Assert.True(at >= 0, "no command " + command);
			return output.Substring(at);
		}

		/// <summary>A registered user who has logged in once and holds an open play on the crane (charged as the server charges).</summary>
		static void Holding(Server server, Device device, string crane, string prize, int starts = 1)
		{
			server.Post("api/user/regist", device.Id, ("name", "tester"));
			// The first login of a day grants the login bonus; the presents (two event tickets) come with the next one.
			server.Post("api/user/get_ng_word_list", device.Id);
			server.Post("api/top", device.Id);
			server.Post("api/user/get_ng_word_list", device.Id);
			for (int i = 0; i < starts; i++)
				server.Post("api/crane/play_start", device.Id, ("crane_id", crane), ("prize_id", prize));
		}

		[Fact]
		public void PlayAPointCraneMissContinueAndEnd()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Holding(server, device, "2001", "4");
				var output = device.Run(Resume + "show\ntap btn_positive\nwait 1\nshow\npress btn_ctr_side\nwait 1\nrelease btn_ctr_side\nshow\n" +
					"press btn_ctr_foward\nwait 1\nrelease btn_ctr_foward\nwait 1\nshow\npress btn_ctr_catch\nwait 1\nrelease btn_ctr_catch\nwait 9\nshow\n" +
					"tap btn_negative\nwait 1\ntap btn_negative\nwait 3");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_message [Text] \"100Pt使用してプレイしますか？\"", shows[0]);
				Assert.Contains("lbl_userpoint [Text] \"500\"", shows[0]);
				Assert.Contains("lbl_userpoint [Text] \"400\"", shows[1]);
				Assert.Contains("btn_ctr_side [Button] \"横\"\n", shows[1]);
				Assert.Contains("btn_ctr_foward [Button] \"奥\"\n", shows[2]);
				Assert.Contains("btn_ctr_side [Button] \"横\" [disabled]", shows[2]);
				Assert.Contains("btn_ctr_catch [Button] \"キャッチ\"\n", shows[3]);
				Assert.Contains("OnResult(Failure, 0)", output);
				Assert.Contains("残り景品数:1", output);
				Assert.Contains("lbl_title [Text] \"連続プレイ確認\"", shows[4]);
				Assert.Contains("lbl_ticket_point_use [Text] \"100Pt消費してプレイしますか?\"", shows[4]);
				Assert.Contains("\"prize_location\":\"A", server.Post("api/crane/get_prize_location", device.Id, ("crane_id", "2001")));
				Assert.Contains("\"player_user_id\":\"0\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "2001")));
				Assert.Contains("\"point\":\"400\"", server.Post("api/top", device.Id));
			}
		}

		[Fact]
		public void WinAPrizeRecordsItOnTheServer()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Holding(server, device, "2001", "4");
				var output = device.Run(Resume + "tap btn_positive\nwait 1\n" + Play + "wait 3\ncollide prize_c0001_kokeshi(Clone) prize_hole\nshow\nwait 8");
				Assert.Contains("lbl_prizecount [Text] \"1\"", Device.Shows(output)[0]);
				Assert.Contains("OnResult(GotAllPrize, 1)", output);
				Assert.Contains("残り景品数:0", output);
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
				var output = device.Run(Resume + "tap btn_positive\nwait 2\nshow\nwait 33\nshow\ntap btn_negative\nwait 1");
				var shows = Device.Shows(output);
				Assert.Contains("lbl_time_value [Text] \"00:2", shows[0]);
				Assert.Contains("OnResult(FailureByTimeUp, 0)", output);
				Assert.Contains("lbl_title [Text] \"連続プレイ確認\"", shows[1]);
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
					Holding(server, poor, "3012", "3", 3);
					var output = poor.Run(Resume + "show");
					Assert.Contains("lbl_title [Text] \"Pt残高不足\"", output);
					Assert.Contains("lbl_message [Text] \"Pt購入画面に移動しますか？\"", output);
				}
				using (var noTicket = new Device(server))
				{
					Holding(server, noTicket, "2002", "4", 2);
					var output = noTicket.Run(Resume + "show");
					Assert.Contains("lbl_title [Text] \"チケット不足\"", output);
				}
				using (var freeUsed = new Device(server))
				{
					Holding(server, freeUsed, "1002", "5");
					var output = freeUsed.Run(Resume + "show");
					Assert.Contains("lbl_message [Text] \"無料プレイ回数上限に達しました\\n回数は4時にリセットされます\"", output);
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
					// A type 3 crane counts the prizes still in stock on the server after a win and offers to go on.
					Holding(server, multi, "3021", "6");
					var output = multi.Run(Resume + "show\ntap btn_positive\nwait 1\n" + Play + "wait 3\ncollide prize_can04(Clone)#2 prize_hole\nwait 6\nshow");
					Assert.Contains("lbl_message [Text] \"300Pt使用してプレイしますか？\"", output);
					Assert.Contains("OnResult(GotPrize, 1)", output);
					Assert.Contains("残り景品数:3", output);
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
				var output = device.Run("tap title_btn_start\nwait 1\ntype reg_input_field くまきち\ntap reg_btn_complete\ntap btn_positive\ntap btn_one\nwait 6\nshow\n" +
					"tap btn_overlay\ntap btn_start\nshow\npress btn_ctr_side\nrelease btn_ctr_side\nshow\ndrag swipe_panel 100 20\ntap btn_endScroll\nshow\n" +
					"press btn_ctr_foward\nrelease btn_ctr_foward\nwait 1\nshow\npress btn_ctr_catch\nwait 2\nrelease btn_ctr_catch\nwait 8\nshow\n" +
					"tap btn_retry\npress btn_ctr_side\nrelease btn_ctr_side\ndrag swipe_panel 100 20\ntap btn_endScroll\npress btn_ctr_foward\nrelease btn_ctr_foward\nwait 1\n" +
					"press btn_ctr_catch\nwait 2\nrelease btn_ctr_catch\nwait 3\ncollide prize_c0001_kokeshi(Clone) prize_hole\nwait 5\nshow\ntap btn_next\nwait 3\nshow");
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
				Assert.DoesNotContain("at MainGame", output);
			}
		}
	}
}
