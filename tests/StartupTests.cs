/*
 * Drives a simulated device against a local test server through the start of the game. Most tests
 * build a Server and a Device, seed the server with Post calls, run a script of taps, waits and
 * screen dumps with Device.Run, and check the returned log. Calls under the _control paths set how
 * the server answers the next run; the api paths act as the game would. One test instead works on
 * a ResourceManager component directly, with no server.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using static CraneGame.Tests.Steps;

namespace CraneGame.Tests
{
	/// <summary>Start on the title screen, registration, the returning user, the asset bundles and the server status dialogs.</summary>
	public class StartupTests
	{
		[Fact]
		public void NewUserReachesRegistrationAndGetsRandomNames()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// The second tap must give a different name: the first name is found anywhere in
				// the log, the second in the text after a dump.
				var output = device.Run("tap title_btn_start\nwait 1\nshow\ntap reg_btn_random_nick\nshow\ntap reg_btn_random_nick\nshow");
				Assert.Contains("reg_btn_complete [Button]", After(output, "show"));
				Assert.Contains("reg_input_field [InputField] \"あかいくま\"", output);
				Assert.Contains("reg_input_field [InputField] \"あかいうさぎ\"", After(output, "show"));
			}
		}

		[Fact]
		public void RegisterRefusesInvalidNamesThenRegistersAndStartsTheGame()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// The script submits without typing, then with a refused name, dismissing each
				// error with btn_one, then with an accepted name; shows[0] to shows[3] are the two
				// errors, the confirmation and the completion dialog, in that order.
				var output = device.Run(
					"tap title_btn_start\nwait 3\ntap reg_btn_complete\nshow\ntap btn_one\n" +
					"type reg_input_field あほくま\ntap reg_btn_complete\nshow\ntap btn_one\n" +
					"type reg_input_field くまきち\ntap reg_btn_complete\nshow\ntap btn_positive\nshow\ntap btn_one\nwait 2");
				var shows = Device.Shows(output);
				Assert.Contains("\"無効なユーザー名です\\n\"", shows[0]);
				Assert.Contains("\"無効なユーザー名です\\n\"", shows[1]);
				Assert.Contains("lbl_nick_value [Text] \"くまきち\"", shows[2]);
				Assert.Contains("lbl_title [Text] \"登録完了！\"", shows[3]);
				Assert.DoesNotContain("couldn't be loaded", output);
				Assert.Contains("%E3%81%8F%E3%81%BE%E3%81%8D%E3%81%A1", server.Post("api/top", device.Id));
				// The name is sent escaped; the header shows it plain.
				var top = device.Run("tap title_btn_start\nwait 3\ntap btn_accept_term_cond\nwait 1\ntap btn_one\nshow");
				Assert.Contains("lbl_user_name [Text] \"くまきち\"", After(top, "show"));
			}
		}

		[Fact]
		public void ReturningUserGoesPastRegistration()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				server.Post("api/user/regist", device.Id, ("name", "くまきち"));
				var shown = After(device.Run("tap title_btn_start\nwait 2\nshow"), "show");
				Assert.DoesNotContain("content_register_main_new", shown);
				Assert.DoesNotContain("content_title_main", shown);
			}
		}

		[Fact]
		public void BundlesDownloadOnceThenComeFromTheCacheAndAWrongCrcAsksToRetry()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Downloaded bundles are kept as files in this folder, so counting its files tells
				// what the cache holds.
				var bundles = Path.Combine(device.Data, "cache", "bundles");
				// The hash list starts with a sound package that is not a bundle: it is passed over.
				server.Post("_control/bundle_extra", device.Id, ("name", "sound_notes.txt"));
				var first = device.Run("tap title_btn_start\nwait 1\nshow");
				Assert.Matches("bundle sound\\.\\d+: downloaded", first);
				Assert.Matches("bundle crane_default\\.\\d+: downloaded", first);
				Assert.Contains("reg_btn_complete [Button]", After(first, "show"));
				// Two files: the sound and crane_default bundles, with the extra hash-list entry
				// left out.
				Assert.Equal(2, Directory.GetFiles(bundles).Length);

				var second = device.Run("tap title_btn_start\nwait 1\nshow");
				Assert.DoesNotContain(": downloaded", second);
				Assert.Matches("bundle sound\\.\\d+: from cache", second);
				Assert.Contains("reg_btn_complete [Button]", After(second, "show"));

				// With the CRC now wrong and the cache cleared from settings, the download fails
				// its check, a retry dialog replaces registration, and no bundle file is left.
				server.Post("_control/bundle_crc", device.Id, ("wrong", "1"));
				var wrong = device.Run("tap title_btn_settings\ntap btn_cache_clear\ntap btn_positive\ntap title_btn_start\nwait 1\nshow");
				Assert.Contains("CRC Mismatch", wrong);
				Assert.Contains("btn_one [Button] \"リトライ\"", After(wrong, "show"));
				Assert.DoesNotContain("reg_btn_complete", wrong);
				Assert.False(Directory.Exists(bundles) && Directory.GetFiles(bundles).Length > 0);
			}
		}

		[Fact]
		public void ClearingBundlesUpToALevelKeepsTheHigherOnes()
		{
			// Only the bundle raised to level 5 survives clearBundle(1); the one left at its
			// starting level is dropped.
			var manager = new GameObject("resources").AddComponent<ResourceManager>();
			manager.SetLoadBundleData("low", null);
			manager.SetLoadBundleData("high", null);
			manager.getLoadBundleData("high").level = 5;
			manager.clearBundle(1);
			Assert.False(manager.HasBundleData("low"));
			Assert.True(manager.HasBundleData("high"));
		}

		[Fact]
		public void ServerStatusesShowTheirDialogs()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Each res_status set here is answered with its own dialog on the next start: 2
				// opens the store link, 3 quits, and 6 shows a notice and returns to the title.
				server.Post("_control/status", device.Id, ("res_status", "2"));
				var update = device.Run("tap title_btn_start\nshow\ntap btn_one");
				Assert.Contains("lbl_title [Text] \"アップデート\"", update);
				Assert.Contains("open url: market://details?id=com.example.cranegame", update);

				server.Post("_control/status", device.Id, ("res_status", "3"));
				var maintenance = device.Run("tap title_btn_start\nshow\ntap btn_one");
				Assert.Contains("lbl_title [Text] \"メンテナンス\"", maintenance);
				Assert.Contains("application quit", maintenance);

				server.Post("_control/status", device.Id, ("res_status", "6"));
				var limit = device.Run("tap title_btn_start\nshow\ntap btn_one\nshow");
				Assert.Contains("24時間以内に", limit);
				Assert.Contains("title_btn_start [Button]", After(limit, "show"));
				// Split gives one more piece than there are matches, so subtracting one counts the
				// badge clears: exactly two.
				Assert.Equal(2, limit.Split("icon badge cleared").Length - 1);

				server.Post("_control/status", device.Id, ("res_status", "503"), ("count", "1"));
				var network = device.Run("tap title_btn_start\nshow\ntap btn_positive\nwait 1\nshow");
				// Only the log from the first dump on is searched, so the title must come from the
				// dialog shown.
				Assert.Contains("lbl_title [Text] \"通信エラー\"", network.Substring(network.IndexOf("> show")));
				Assert.Contains("btn_positive [Button] \"リトライ\"", network);
				Assert.Contains("reg_btn_complete [Button]", After(network, "show"));
			}
		}
	}
}
