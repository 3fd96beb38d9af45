/*
 * Drives the game through scripted taps, waits and shows against a local server and one or more
 * devices, then checks the printed screen dumps, and also checks the WAV reader and sound
 * preloading directly. Each device test opens a Server and its Device objects in using blocks,
 * registers a user with server.Post, and runs a script built from the step constants with
 * Device.Run, which returns the run's text output. Assertions cut that text at echoed "> step"
 * markers, or split it per snapshot with Device.Shows. Wav builds the byte arrays used by the last
 * two tests, and the last test loads a one-scene engine from a temporary folder that is deleted in
 * its finally block.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Device change, the user settings, the title options, the recording settings and capture, and sound.</summary>
	public class SettingsTests
	{
		// A registered user's way from the title to the top page (terms on the first start, then the login bonus).
		const string ToTop = "tap title_btn_start\nwait 1\ntap btn_accept_term_cond\nwait 1\ntap btn_one\n";
		// From the top page into the first free crane; a free play moving the arm; the catch and its end.
		const string ToGame = "tap btn_game\ntap _free_play_list/BannerTemplate(Clone)/btn_banner\ntap btn_next\ntap btn_start\ntap btn_select#1\nwait 3\n";
		/// <summary>
		/// Side, then forward, each pressed and then released in that order; btn_positive comes
		/// right after btn_start.
		/// </summary>
		const string Play = "tap btn_start\ntap btn_positive\npress btn_ctr_side\nrelease btn_ctr_side\npress btn_ctr_foward\nrelease btn_ctr_foward\n";
		/// <summary>
		/// The trailing wait gives the catch time to end before any step that follows Catch.
		/// </summary>
		const string Catch = "press btn_ctr_catch\nrelease btn_ctr_catch\nwait 8\n";

		[Fact]
		public void DeviceChangeMovesTheAccount()
		{
			// Both devices share one server, so the account registered for old can be taken over
			// by young.
			using (var server = new Server())
			using (var old = new Device(server))
			using (var young = new Device(server))
			{
				// Names are sent escaped, as the registration screen sends them.
				server.Post("api/user/regist", old.Id, ("name", Uri.EscapeDataString("たろう")));
				var issued = old.Run(ToTop + "tap btn_menu\ntap btn_change\ntap _FormBtn_Reissue\nshow");
				Assert.Contains("lbl_confirm_title_name [Text] \"たろう\"", issued);
				// Group 1 holds the password shown on the confirm screen; it is compared below
				// rather than used as a fixed value.
				var password = Regex.Match(issued, "lbl_confirm_title_password \\[Text\\] \"(\\w+)\"").Groups[1].Value;
				// A "-" here would mean the password label was never filled.
				Assert.NotEqual("-", password);
				// A fresh run without reissuing must show the same password, so the issued
				// password is kept.
				Assert.Contains("lbl_confirm_title_password [Text] \"" + password + "\"", old.Run(ToTop + "tap btn_menu\ntap btn_change\nshow"));

				// A wrong password is tried first and its dialog is dismissed with btn_one; the
				// issued password is tried next, and after the restart the contact mail is opened.
				var moved = young.Run("tap title_btn_settings\ntap btn_password\ntype input_name たろう\ntype input_password wrong\n"
					+ "tap _FormBtn_Regist\ntap btn_positive\nwait 1\nshow\ntap btn_one\ntype input_password " + password + "\n"
					+ "tap _FormBtn_Regist\ntap btn_positive\nwait 1\nshow\ntap btn_one\nwait 3\ntap title_btn_settings\ntap btn_contact\nwait 1\ntap btn_information");
				// Both titles must appear in one output: the first comes from the wrong attempt
				// and the second from the right one.
				Assert.Contains("lbl_title [Text] \"引継ぎ失敗\"", moved);
				Assert.Contains("lbl_title [Text] \"引継ぎ成功\"", moved);
				// After the restart the session is the moved account: the contact mail carries its name and id.
				Assert.Matches("open url: mailto:.*%EF%BC%9A" + Uri.EscapeDataString("たろう") + "%0A2.*%EF%BC%9A1001%0A", moved);
				// The old device, started again, is now refused at the title.
				Assert.Contains("lbl_message [Text] \"この端末は既に機種変更されています\"", old.Run("tap title_btn_start\nwait 2\nshow"));
			}
		}

		[Fact]
		public void TitleOptionsOpenContactCacheClearAndPassword()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// A bundle file under the device's data cache gives the cache clear something to
				// delete.
				var bundles = Path.Combine(device.Data, "cache", "bundles");
				Directory.CreateDirectory(bundles);
				File.WriteAllText(Path.Combine(bundles, "sound.1"), "x");
				var output = device.Run("tap title_btn_settings\ntap btn_contact\nshow\ntap btn_information\ntap btn_prev\n"
					+ "tap title_btn_settings\ntap btn_cache_clear\nshow\ntap btn_positive\nshow\n"
					+ "tap title_btn_settings\ntap btn_password\nshow");
				// IndexOf returns -1 when a step is missing, and Substring then throws, so a
				// missing step fails the test here.
				var contact = output.Substring(output.IndexOf("> show"));
				Assert.Contains("lbl_page_title [Text] \"お問い合わせ\"", contact);
				Assert.Contains("btn_information [Button]", contact);
				// Before any server answer the mail opens with what is known.
				Assert.Contains("open url: mailto:support@crane-game.example", contact);
				var clear = output.Substring(output.IndexOf("> tap btn_cache_clear"));
				Assert.Contains("lbl_message [Text] \"ダウンロードデータを初期化します。\\n本当によろしいですか？\"", clear);
				// After confirming, the title's start button is shown again.
				Assert.Contains("title_btn_start [Button]", clear.Substring(clear.IndexOf("> tap btn_positive")));
				Assert.False(Directory.Exists(bundles));
				var password = output.Substring(output.IndexOf("> tap btn_password"));
				Assert.Contains("lbl_page_title [Text] \"機種変更\"", password);
				Assert.Contains("_FormBtn_Regist [Button]", password);
			}
		}

		[Fact]
		public void RecordSwitchesAreKept()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				server.Post("api/user/regist", device.Id, ("name", "jiro"));
				// The show comes before the toggles, so it prints the defaults; the toggles then
				// flip both switches before the upload screen is opened.
				var first = device.Run(ToTop + "tap btn_menu\ntap btn_capture\nshow\ntoggle toggle_record\ntoggle toggle_mike\ntap btn_upload_movie\nwait 1");
				Assert.Contains("toggle_record [Toggle] on", first);
				Assert.Contains("toggle_mike [Toggle] off", first);
				Assert.Contains("StopBGM", first);
				var second = device.Run(ToTop + "tap btn_menu\ntap btn_capture\nshow");
				// The second run sees the flipped values, so both switches were stored and the
				// recording flag reads off.
				Assert.Contains("IsRecordEnabled: False", second);
				Assert.Contains("toggle_record [Toggle] off", second);
				Assert.Contains("toggle_mike [Toggle] on", second);
			}
		}

		[Fact]
		public void UserSettingsAreSavedAndKept()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				server.Post("api/user/regist", device.Id, ("name", "saburo"));
				// The first save with "bad!" must be refused; btn_one dismisses the refusal, and
				// then the valid settings are entered, including the address steps from
				// PrizeTests, and saved.
				var saved = device.Run(ToTop + "tap btn_menu\ntap btn_setting\ntype input_nick bad!\ntap btn_save\nshow\ntap btn_one\n"
					+ "type input_nick hanako\ntap swt_age_adult\ntype input_email h@example.com\ntoggle toggle_mail_maga\ntoggle toggle_push_event\n"
					+ "tap btn_address\n" + PrizeTests.Address + "tap btn_positive\ntap btn_save\nwait 1");
				Assert.Contains("lbl_message [Text] \"無効なユーザー名です\\n\"", saved);
				// The address dialog finds the saved prefecture when the city list comes and when it is already held;
				// saving only a new e-mail sends the address escaped once, as the first save did.
				var kept = device.Run(ToTop + "tap btn_menu\ntap btn_setting\nshow\ntap btn_address\nshow\ntap btn_negative\n"
					+ "tap btn_address\nshow\ntap btn_negative\ntype input_email i@example.com\ntap btn_save\nwait 1");
				// Index 0 is the settings screen, and indexes 1 and 2 are the two openings of the
				// address dialog.
				var shows = Device.Shows(kept);
				Assert.Contains("dropdown_city [Dropdown] \"東京\" (12)", shows[1]);
				Assert.Contains("dropdown_city [Dropdown] \"東京\" (12)", shows[2]);
				// The stored settings are read from the server directly, not from the screen.
				var stored = server.Post("api/user/get_setting_info", device.Id);
				Assert.Contains("\"email\":\"i@example.com\"", stored);
				// The stored name equals a single escape, so escaping it twice would not match.
				Assert.Contains("\"name\":\"" + Uri.EscapeDataString("山田太郎") + "\",\"tel\"", stored);
				Assert.Contains("\"city\":\"" + Uri.EscapeDataString("東京") + "\"", stored);
				Assert.Contains("lbl_user_name [Text] \"hanako\"", shows[0]);
				Assert.Matches("swt_age_adult\\s+_on ", shows[0]);
				Assert.Contains("lbl_address [Text] \"山田太郎 0312345678 1000001", shows[0]);
				Assert.Contains("input_email [InputField] \"h@example.com\"", shows[0]);
				// Each toggle starts on, so one toggle in the first run leaves it off.
				Assert.Contains("toggle_mail_maga [Toggle] off", shows[0]);
				Assert.Contains("toggle_push_event [Toggle] off", shows[0]);
			}
		}

		[Fact]
		public void RecordedPlayIsOfferedForPostingOnLeaving()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				server.Post("api/user/regist", device.Id, ("name", "jiro"));
				var output = device.Run(ToTop + ToGame + Play + Catch + "tap btn_negative\nwait 2\nshow\ntap btn_positive\nwait 2\n"
					+ "tap btn_menu\ntap btn_capture\ntap btn_upload_movie\nwait 1");
				// The recording start message is proof that play was captured.
				Assert.Contains("録画を開始しました", output);
				// Back from the game, the capture controller that stayed still answers the top page's capture screen, once.
				Assert.Single(Regex.Matches(Steps.After(output, "tap btn_upload_movie"), "StopBGM"));
				var left = output.Substring(output.IndexOf("録画を停止しました"));
				Assert.Contains("lbl_title [Text] \"確認\"", left);
				Assert.Contains("btn_positive [Button] \"はい\"", left);
				// The posting lines must follow the confirm tap, not come before it.
				var posted = left.Substring(left.IndexOf("> tap btn_positive"));
				Assert.Contains("openrec: posting video1 50%", posted);
				Assert.Contains("openrec: posted video1", posted);
			}
		}

		[Fact]
		public void ScreensPlayTheirSoundsAndMuteIsKept()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				server.Post("api/user/regist", device.Id, ("name", "saburo"));
				// The btn_sound tap at the end leaves sound muted for the second run.
				var first = device.Run(ToTop + ToGame + "tap btn_sound");
				Assert.Contains("sound: bgm_008", first);
				// Tapped while the last tap's se_001 still plays, the SE is played once that one ends.
				Assert.Matches("> tap btn_game\nPlaySE 1\n([^>][^\n]*\n)*?PlaySE.name se_001\nsound: se_001", first.Replace("\r", ""));
				Assert.Contains("bgmIndex=10\nsound: bgm_010", first.Replace("\r", ""));
				// Muted, the crane's BGM is started and paused at once: not heard until unmuted.
				var second = device.Run(ToTop + ToGame + "tap btn_sound\n" + Play + Catch + "tap btn_positive\n"
					+ "collide prize_hole prize_c0001_kokeshi(Clone)\npress btn_ctr_side\nrelease btn_ctr_side\npress btn_ctr_foward\nrelease btn_ctr_foward\n" + Catch).Replace("\r", "");
				// The game part begins where the crane's BGM is set.
				var game = second.Substring(second.IndexOf("bgm =bgm_010"));
				// Up to the unmuting tap, no BGM may be heard, which proves the mute from the
				// first run was kept.
				Assert.DoesNotContain("sound: bgm", game.Substring(0, game.IndexOf("> tap btn_sound")));
				Assert.Contains("> tap btn_sound\nPlaySE 1\nPlaySE.name se_001\nsound: se_001\nsound: bgm_010", game);
				Assert.Contains("sound: voice_002", game);
				Assert.Contains("sound: voice_003\nSet all prizes IsKinematic to False\nOnResult(Failure, 0)", game);
				// The collide step drops the prize into the hole, which counts one prize.
				Assert.Contains("> collide prize_hole prize_c0001_kokeshi(Clone)\nprizeId : 5\nGetCount : 1\nsound: voice_001", game);
				Assert.Contains("OnResult(GotAllPrize, 1)", game);
			}
		}

		/// <summary>A RIFF WAV file of PCM samples, all zero.</summary>
		static byte[] Wav(int channels, int rate, int bits, int frames)
		{
			// The data size in bytes, multiplied before dividing so that 8-bit sizes stay whole:
			// 11025 frames × 2 channels × 16 bits / 8 gives 44100.
			int size = frames * channels * bits / 8;
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			// The RIFF size counts everything after this field: 4 bytes for "WAVE", 24 for the fmt
			// chunk and 8 for the data header, plus the data.
			w.Write(36 + size);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			// The fmt chunk length is 16, followed by format code 1 for PCM.
			w.Write(16);
			w.Write((short)1);
			w.Write((short)channels);
			w.Write(rate);
			// The byte rate: 22050 × 2 × 16 / 8 gives 88200.
			w.Write(rate * channels * bits / 8);
			// The block size: 2 channels × 2 bytes gives 4.
			w.Write((short)(channels * bits / 8));
			w.Write((short)bits);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(size);
			// BinaryWriter writes little-endian, as WAV requires.
			w.Write(new byte[size]);
			return m.ToArray();
		}

		[Fact]
		public void WavHeaderIsRead()
		{
			var stereo = new WavManager.WavFile(Wav(2, 22050, 16, 11025));
			Assert.Equal(1, stereo.formatId);
			Assert.Equal(2, stereo.channel);
			Assert.Equal(22050, stereo.samplingRate);
			Assert.Equal(88200, stereo.dataSpeed);
			Assert.Equal(4, stereo.blockSize);
			Assert.Equal(16, stereo.bitRate);
			// sampleDataSize counts samples, not bytes: 44100 bytes / 2 bytes per sample gives
			// 22050, while the 8-bit mono case keeps 2000.
			Assert.Equal(22050, stereo.sampleDataSize);
			var mono = new WavManager.WavFile(Wav(1, 8000, 8, 2000));
			Assert.Equal(1, mono.channel);
			Assert.Equal(8, mono.bitRate);
			Assert.Equal(2000, mono.sampleDataSize);
			// 2000 frames / 8000 Hz gives 0.25 s, checked to 3 decimals.
			Assert.Equal(0.25f, mono.ToAudioClip("beep").length, 3);
		}

		[Fact]
		public void WavGivenToPreloadBecomesAClipAndARepeatedSEWaits()
		{
			// A unique folder keeps parallel or repeated runs apart.
			var scenes = Path.Combine(Path.GetTempPath(), "cranegame-wav-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(scenes);
			try
			{
				// The scene declares one SoundManager with two BGM sources, one SE source and one
				// voice source.
				File.WriteAllText(Path.Combine(scenes, "sound.scene"), "SoundManager: SoundManager\n  ._BGMSource = [null, null]\n  ._SESource = [null]\n  ._VoiceSource = [null]\n");
				EngineHost.ResourcesRoot = Path.Combine(Repo.Root, "src", "Resources");
				EngineHost.ScenesRoot = scenes;
				EngineHost.LoadFirstScene("sound");
				// One frame is run before any sound call is made.
				EngineHost.RunFrame();
				// 66150 frames / 44100 Hz gives the 1.5 s checked below.
				Sound.Play.PreloadSoundFileWav("jingle", Wav(2, 44100, 16, 66150));
				var clip = Sound.SoundManager.instance._preloader.GetPreloadClip("jingle");
				Assert.Equal("jingle", clip.name);
				Assert.Equal(2, clip.channels);
				Assert.Equal(1.5f, clip.length, 3);
				// Ogg data that fails to decode ends its conversion: no clip, and its temp file is gone.
				var sm = Sound.SoundManager.instance;
				sm.PreloadSoundFileOgg("broken", Encoding.ASCII.GetBytes("not ogg"));
				// Half a second of engine time lets the failed conversion finish.
				EngineHost.RunFor(0.5f);
				Assert.Null(sm._preloader.GetPreloadClip("broken"));
				Assert.Empty(Directory.GetFiles(Application.temporaryCachePath, "_tmp_broken_*"));
				// The same SE again while it plays is counted to play later, not dropped.
				sm.PlaySE(1);
				sm.PlaySE(1);
				// While the first SE plays, the second call adds no second playing entry but
				// raises the stack count for SE 1 to 1.
				Assert.Single(sm._playngSE);
				Assert.Equal(1, sm._stackSE[1]);
			}
			finally
			{
				// The folder is deleted recursively even when an assertion fails.
				Directory.Delete(scenes, true);
			}
		}
	}
}
