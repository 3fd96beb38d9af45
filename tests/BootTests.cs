/*
 * Runs command scripts on a Device against a test Server and checks the echoed transcript: the
 * title screen's sound, version, blank user ID and buttons after start, an error line for a tap on
 * an unknown name, and the settings dialog opening and closing back to the title.
 */
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Start of the program: InitScene to the title screen, and the title option dialog.</summary>
	public class BootTests
	{
		[Fact]
		public void StartShowsTheTitleScreen()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				var output = device.Run("show\ntap no_such_button\nshow");
				Assert.Contains("PushNotificationManager.OnGetDeviceToken : token-" + device.Id, output);
				Assert.Contains("sound: bgm_008", output);
				Assert.Contains("title_txt_version [Text] \"ver.1.0.4\"", output);
				Assert.Contains("title_txt_userid [Text] \"ユーザーID : ---\"", output);
				Assert.Contains("title_btn_start [Button]", output);
				Assert.Contains("title_btn_settings [Button]", output);
				Assert.Contains("error: no object named no_such_button", output);
				Assert.EndsWith("> quit", output.TrimEnd());
			}
		}

		[Fact]
		public void TitleOptionsOpenAndClose()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				var output = device.Run("tap title_btn_settings\nshow\ntap btn_close\nshow");
				// Both slices begin after the settings tap, so the buttons are read from the
				// dialog's dump, and closed begins at the close tap, where btn_password must be
				// gone.
				var opened = output.Substring(output.IndexOf("> show"));
				var closed = opened.Substring(opened.IndexOf("> tap btn_close"));
				Assert.Contains("lbl_title [Text] \"設定\"", opened);
				foreach (var button in new[] { "btn_password", "btn_contact", "btn_cache_clear", "btn_close" })
				{
					Assert.Contains(button + " [Button]", opened);
				}
				Assert.DoesNotContain("btn_password", closed);
				Assert.Contains("title_btn_start [Button]", closed);
			}
		}
	}
}
