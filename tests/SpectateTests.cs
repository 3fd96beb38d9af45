using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static CraneGame.Tests.Steps;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace CraneGame.Tests
{
	/// <summary>In the game scene (issue 7): watching another user's play, crane notifications and stamps.</summary>
	public class SpectateTests
	{
		const string Resume = "tap title_btn_start\nwait 3\ntap btn_positive\nwait 5\n";
		/// <summary>Top, category ぬいぐるみ, sub-category ぬいぐるみ S, prize info, options, then its room list (N-01 first).</summary>
		const string ToRooms = "tap title_btn_start\nwait 3\ntap btn_game\nwait 2\ntap _other_list/BannerTemplate(Clone)/btn_banner#1\nwait 2\n" +
			"tap btn_banner#1\nwait 2\ntap btn_next\nwait 2\ntap btn_start\nwait 3\n";

		/// <summary>A registered user past the terms whose login bonus and presents have been shown; returns the user id.</summary>
		static string Ready(Server server, string device)
		{
			server.Post("api/user/regist", device, ("name", "tester"));
			server.Post("api/tutorial/finish", device, ("scene_no", "100"));
			server.Post("api/user/get_ng_word_list", device);
			server.Post("api/top", device);
			server.Post("api/user/get_ng_word_list", device);
			return Regex.Match(server.Post("api/top", device), "\"user_id\":\"(\\d+)\"").Groups[1].Value;
		}

		static string PushList(Server server, string device)
		{
			return Regex.Match(server.Post("api/user/get_crane_push_list", device), "\"crane_push_list\":\\[[^\\]]*\\]").Value;
		}

		[Fact]
		public void WatchAnotherUsersPlayThenTakeTheCrane()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			using (var other = new Device(server))
			{
				Ready(server, other.Id);
				server.Post("api/crane/play_start", other.Id, ("crane_id", "3011"), ("prize_id", "1"));
				string me = Ready(server, device.Id);
				// The other user, in a player of its own, resumes its play once this one watches, sends a stamp, plays and
				// ends; the watcher shows what that player sent, and is offered the crane once it has gone.
				var owner = Task.Run(() => other.Run("wait 36\n" + Resume + "tap btn_positive\nwait 2\ndrag stump_2 0 468\nwait 10\nshow\n" + CraneGameTests.Play +
					"wait 9\ntap btn_negative\nwait 1\ntap btn_negative\nwait 4"));
				var output = device.Run(ToRooms + "tap btn_filter_observe\nwait 1\nshow\ntap btn_select\nwait 6\nshow\ntap btn_positive\nwait 3\nshow\n" +
					"wait 12\ndrag stump_1 120 468\nwait 6\nshow\nwait 35\nshow\ntap btn_positive\nwait 1\nshow\ntap btn_positive\nwait 2");
				// Each player's stamp panel holds the other's stamp, and the owner counts the watcher in its room.
				var played = After(owner.Result, "show");
				Assert.Contains("lbl_text [Text] \"ナイス！\"", played);
				Assert.Contains("lbl_peeping_count [Text] \"のぞき見中 1/5\"", played);
				var shows = Device.Shows(output);
				// The room list's "のぞき見OK" filter keeps only the cranes in the Peeping state.
				Assert.Contains("lbl_value [Text] \"1台\"", shows[0]);
				Assert.Contains("btn_select [Button] \"台番号 N-01\"", shows[0]);
				shows = shows[1..];
				Assert.Contains("lbl_message [Text] \"プレイが開始されました。\\nのぞき見をしますか？\"", shows[0]);
				Assert.Contains("lbl_peeping_count [Text] \"のぞき見中 1/5\"", shows[1]);
				Assert.Contains("lbl_peeping_info [Text] \"台番号N-01はプレイ中です\"", shows[1]);
				Assert.Contains("lbl_peeping_back [Text] \"のぞき見中\"", shows[1]);
				Assert.Contains("lbl_text [Text] \"おしい！\"", shows[2]);
				Assert.Contains("lbl_message [Text] \"台が空きました。プレイしますか？\"", shows[3]);
				Assert.Contains("lbl_message [Text] \"100Pt使用してプレイしますか？\"", shows[4]);
				Assert.Contains("\"player_user_id\":\"" + me + "\"", server.Post("api/crane/get_player", device.Id, ("crane_id", "3011")));
			}
		}

		[Fact]
		public void CraneNotificationSwitch()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				server.Post("api/crane/play_start", device.Id, ("crane_id", "2001"), ("prize_id", "4"));
				server.Post("api/user/save_crane_push", device.Id, ("crane_id", "1001"));
				server.Post("api/user/save_crane_push", device.Id, ("crane_id", "1002"));

				var on = device.Run(Resume + "tap btn_positive\nwait 1\ntap swt_peeping\nwait 1\nshow");
				Assert.Contains("swt_peeping\n          lbl_push [Text] \"空いたら通知\"\n          on [Text] \"ON\"", After(on, "show"));
				Assert.Equal("\"crane_push_list\":[\"1001\",\"1002\",\"2001\"]", PushList(server, device.Id));

				var off = device.Run(Resume + "show\ntap btn_positive\nwait 1\ntap swt_peeping\nwait 1\nshow");
				Assert.Contains("on [Text] \"ON\"", Device.Shows(off)[0]);
				Assert.Contains("off [Text] \"OFF\"", Device.Shows(off)[1]);
				Assert.Equal("\"crane_push_list\":[\"1001\",\"1002\"]", PushList(server, device.Id));

				server.Post("api/user/save_crane_push", device.Id, ("crane_id", "3011"));
				var fourth = device.Run(Resume + "tap btn_positive\nwait 1\ntap swt_peeping\nwait 1\nshow\ntap btn_one\nshow");
				Assert.Contains("lbl_message [Text] \"通知登録は3台までです\"", Device.Shows(fourth)[0]);
				Assert.Contains("off [Text] \"OFF\"", Device.Shows(fourth)[1]);
				Assert.Equal("\"crane_push_list\":[\"1001\",\"1002\",\"3011\"]", PushList(server, device.Id));
			}
		}

		[Fact]
		public void DraggedStampShowsOnTheStampPanel()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Ready(server, device.Id);
				server.Post("api/crane/play_start", device.Id, ("crane_id", "3011"), ("prize_id", "1"));
				// Released over the machine the stamp is sent to the room; released over nothing it is not.
				var output = device.Run(Resume + "tap btn_positive\nwait 2\ndrag stump_2 0 468\ndrag stump_1 120 1000\nshow");
				var shown = After(output, "show");
				var panel = shown.Substring(shown.IndexOf("StumpPanel"), shown.IndexOf("ContentsManager") - shown.IndexOf("StumpPanel"));
				Assert.Contains("StumpTemplate(Clone)\n      lbl_text [Text] \"おしい！\"", panel);
				Assert.DoesNotContain("ナイス！", panel);
			}
		}

		[Fact]
		public void PushListLimitAndPeepingCap()
		{
			using (var server = new Server())
			{
				Ready(server, "push-list");
				foreach (var crane in new[] { "1001", "1002", "3011" })
					Assert.Contains("\"res_status\":0", server.Post("api/user/save_crane_push", "push-list", ("crane_id", crane)));
				Assert.Contains("\"err_cd\":\"72\"", server.Post("api/user/save_crane_push", "push-list", ("crane_id", "3011")));
				Assert.Contains("\"err_cd\":\"71\"", server.Post("api/user/save_crane_push", "push-list", ("crane_id", "2001")));
				server.Post("api/user/cancel_crane_push", "push-list", ("crane_id", "1002"));
				Assert.Contains("\"res_status\":0", server.Post("api/user/save_crane_push", "push-list", ("crane_id", "2001")));

				// The watcher count includes this player: room_user_max 2 lets two in, a third watcher is sent away. The engine
				// runs in this process on a thread of its own, as the plugin stand-ins expect of the engine's thread; the other
				// players are in the rooms of the server's Photon stand-in.
				Environment.SetEnvironmentVariable("CRANE_SERVER_URL", server.Url);
				MainGameManager.ExitReason? reason = null, full = null;
				bool fitted = false;
				Exception failure = null;
				var engine = new System.Threading.Thread(() =>
				{
					try
					{
						var net = new GameObject("network", typeof(PhotonView), typeof(MainGameNetworkManager)).GetComponent<MainGameNetworkManager>();
						PhotonStandIn.AddRemotePlayer("crane-9001", "1", new Hashtable { { "userID", 1 }, { "isActiveOwner", true } });
						PhotonStandIn.AddRemotePlayer("crane-9001", "2", new Hashtable { { "userID", 2 }, { "isPeepingUser", true } });
						net.StartPeepingCoroutine(3, 1, 9001, 2, r => reason = r, () => { });
						EngineHost.RunFor(1f);
						fitted = reason == null && PhotonNetwork.inRoom;
						PhotonStandIn.AddRemotePlayer("crane-9002", "4", new Hashtable { { "userID", 4 }, { "isPeepingUser", true } });
						PhotonStandIn.AddRemotePlayer("crane-9002", "5", new Hashtable { { "userID", 5 }, { "isPeepingUser", true } });
						PhotonNetwork.LeaveRoom();
						for (int i = 0; i < 10; i++) EngineHost.RunFrame();
						net.StartPeepingCoroutine(3, 1, 9002, 2, r => full = r, () => { });
						for (int i = 0; i < 60 && full == null; i++) EngineHost.RunFor(0.05f);
					}
					catch (Exception e)
					{
						failure = e;
					}
				});
				engine.Start();
				engine.Join();
				Assert.Null(failure);
				Assert.True(fitted);
				Assert.Equal(MainGameManager.ExitReason.PeepingMaxReached, full);
			}
		}
	}
}
