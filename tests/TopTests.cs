/*
 * Checks the terms page, the top screen and the global menu by registering a user through the
 * server API, running scripted device sessions, and cutting each log with After and Before. The
 * markers are the echoed commands, such as "> tap btn_one", so a slice holds what one step printed
 * up to the next. TokenDate reads the server's record directly, to see whether a start refreshed
 * the token date. Each test makes its own server and device, so no state passes between tests.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>Issue 4: the terms page, the top page with its header, dialogs and banners, and the global menu.</summary>
	public class TopTests
	{
		/// <summary>Registers the device's user on the server; with accept, also records the terms as accepted.</summary>
		internal static void Register(Server server, Device device, bool accept = true)
		{
			// Without the tutorial finish call the user is registered but has not accepted the
			// terms, the state the terms-page test needs.
			server.Post("api/user/regist", device.Id, ("name", "テスト"));
			if (accept)
				server.Post("api/tutorial/finish", device.Id, ("scene_no", "100"));
		}

		static string After(string output, string marker)
		{
			// A missing marker fails the test and prints the whole log; otherwise the text after
			// the first occurrence is returned, so a repeated marker must be narrowed by an
			// earlier After.
			int i = output.IndexOf(marker);
			Assert.True(i >= 0, "missing: " + marker + "\n" + output);
			return output.Substring(i + marker.Length);
		}

		static string Before(string output, string marker)
		{
			// Unlike After, a missing marker is no error: the whole text comes back, letting a
			// slice run to the end of the log.
			int i = output.IndexOf(marker);
			return i < 0 ? output : output.Substring(0, i);
		}

		static string TokenDate(Server server, Device device)
		{
			// The group keeps the JSON value as written, either the bare word null or the date
			// with its quotes, so callers compare with "null" or a quoted string.
			var m = Regex.Match(server.Post("api/top", device.Id), "\"token_id_update_last_date\":(null|\"[^\"]*\")");
			return m.Groups[1].Value;
		}

		[Fact]
		public void TermsPageUntilAcceptedThenTop()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device, accept: false);
				var output = device.Run("tap title_btn_start\nwait 4\nshow\ntap btn_accept_term_cond\nwait 3\nshow");
				// The slice runs from the first dump to the accept tap, so content_top inside it
				// would mean the top page had shown before acceptance.
				var terms = Before(After(output, "> show"), "> tap btn_accept_term_cond");
				Assert.Contains("content_tutorial_term", terms);
				Assert.Contains("btn_accept_term_cond [Button] \"同意する\"", terms);
				Assert.DoesNotContain("content_top", terms);
				var top = After(output, "> tap btn_accept_term_cond");
				Assert.Contains("content_top", top);
				Assert.Contains("btn_menu [Button]", top);
				Assert.DoesNotContain("[disabled]", top);

				var again = After(device.Run("tap title_btn_start\nwait 4\nshow"), "> show");
				Assert.Contains("content_top", again);
				Assert.DoesNotContain("content_tutorial_term", again);
			}
		}

		[Fact]
		public void TopShowsUserBadgeAndGrantedItems()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				// The token date starts as null, which makes the first start refresh it.
				Assert.Equal("null", TokenDate(server, device));
				// First start of the day: the login bonus.
				var output = device.Run("tap title_btn_start\nwait 4\nshow\ntap btn_one\nshow");
				var first = Before(After(output, "> show"), "> tap btn_one");
				Assert.Contains("lbl_text [Text] \"Pt x 100 個\\nを獲得しました！\"", first);
				Assert.Contains("lbl_hint [Text] \"ログインボーナス\"", first);
				var closed = After(output, "> tap btn_one");
				Assert.DoesNotContain("dialog_content_get_item", closed);
				Assert.Contains("lbl_user_name [Text] \"テスト\"", closed);
				Assert.Contains("lbl_user_point_value [Text] \"600\"", closed);
				Assert.Contains("lbl_badge [Text] \"NEW\"", closed);
				// A token never updated is refreshed.
				Assert.NotEqual("null", TokenDate(server, device));

				// The next start: the present, then the ticket count; with all news read, no badge.
				foreach (var id in new[] { "1", "2", "3", "4" })
					server.Post("api/information/read", device.Id, ("id", id));
				output = device.Run("tap title_btn_start\nwait 4\nshow\ntap btn_one\nshow");
				var second = Before(After(output, "> show"), "> tap btn_one");
				Assert.Contains("lbl_text [Text] \"イベントチケット x 2 個\\nを獲得しました！\"", second);
				Assert.Contains("lbl_hint [Text] \"はじめてのプレゼント\"", second);
				closed = After(output, "> tap btn_one");
				Assert.Contains("lbl_event_value [Text] \"2\"", closed);
				Assert.DoesNotContain("lbl_badge", closed);
			}
		}

		[Fact]
		public void TokenIsRefreshedOnlyWhenOlderThanADay()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				// The server keeps the date in Japan time.
				var recent = DateTime.UtcNow.AddHours(9 - 12).ToString("yyyy-MM-dd HH:mm:ss");
				server.Post("_control/token_date", device.Id, ("device", device.Id), ("date", recent));
				device.Run("tap title_btn_start\nwait 4");
				Assert.Equal("\"" + recent + "\"", TokenDate(server, device));

				// 9 - 30 makes the token 30 hours old, past one day, so the start replaces it with
				// a date on the current Japan-time day.
				var old = DateTime.UtcNow.AddHours(9 - 30).ToString("yyyy-MM-dd HH:mm:ss");
				server.Post("_control/token_date", device.Id, ("device", device.Id), ("date", old));
				device.Run("tap title_btn_start\nwait 4");
				var refreshed = TokenDate(server, device);
				Assert.NotEqual("\"" + old + "\"", refreshed);
				Assert.StartsWith("\"" + DateTime.UtcNow.AddHours(9).ToString("yyyy-MM-dd"), refreshed);
			}
		}

		[Fact]
		public void BannersRotateOnTheirOwnAndOnASwipe()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				var output = device.Run("tap title_btn_start\nwait 3\ntap btn_one\nshow\nwait 5\nshow\ndrag banners -300 0\nshow");
				// A lit dot is an indicator line followed by its _on child; collecting the digit
				// from each of the three dumps gives the order the dots lit in.
				var dots = Regex.Matches(output, "indicator(\\d)\\n\\s+_on ");
				var lit = string.Join(",", Array.ConvertAll(ToArray(dots), m => m.Groups[1].Value));
				// Three banners in their window: the first one first, then the second on its own, then the third on a swipe.
				Assert.Equal("1,2,3", lit);
				Assert.DoesNotContain("indicator4", output);
			}
		}

		/// <summary>
		/// Array.ConvertAll needs an array, so the MatchCollection is copied into one.
		/// </summary>
		static Match[] ToArray(MatchCollection matches)
		{
			var array = new Match[matches.Count];
			matches.CopyTo(array, 0);
			return array;
		}

		[Fact]
		public void BannerTypesOpenUrlNewsAndCategory()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				// The centred banner: first the first of three (type 1); five seconds on the second (type 2, news 2); after a
				// swipe the third (type 3, category 300).
				var output = device.Run("tap title_btn_start\nwait 3\ntap btn_one\ntap banner_primary");
				Assert.Contains("open url: http://game.example/", After(output, "> tap banner_primary"));

				output = device.Run("tap title_btn_start\nwait 3\nwait 5\ntap banner_secondary");
				Assert.Contains("id=2", After(output, "> tap banner_secondary"));

				output = device.Run("tap title_btn_start\nwait 3\nwait 5\ndrag banners -300 0\nwait 1\ntap banner_primary\nwait 1\nshow");
				Assert.Contains("content_select_sub_category", After(output, "> tap banner_primary"));
				Assert.Contains("lbl_page_title [Text] \"ぬいぐるみ\"", After(output, "> tap banner_primary"));
			}
		}

		[Fact]
		public void GlobalMenuOpensScreensReturnsToTopAndClearsCache()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				Register(server, device);
				// One session visits each menu entry in turn, reopening the menu before each, and
				// every slice below runs from one entry's tap to the next menu tap.
				var output = device.Run("tap title_btn_start\nwait 3\ntap btn_one\ntap btn_menu\nshow\ntap btn_setting\nwait 1\nshow\n"
					+ "tap btn_menu\ntap btn_top\nwait 1\nshow\ntap btn_menu\ntap btn_stock_probability\nwait 1\nshow\n"
					+ "tap btn_menu\ntap btn_debug_web\nwait 1\nshow\ntap btn_next\nwait 1\nshow\ntap btn_menu\ntap content_global_menu/btn_shop\nwait 1\nshow\n"
					+ "tap btn_menu\ntap btn_cache_clear\nshow\ntap btn_negative\nshow\n"
					+ "tap btn_menu\ntap btn_cache_clear\ntap btn_positive\nwait 2\nshow");
				var menu = Before(After(output, "> tap btn_menu\n"), "> tap btn_setting");
				foreach (var entry in new[] { "btn_play", "btn_top", "btn_shop", "btn_ranking", "btn_correction", "btn_news", "btn_entrycode",
					"btn_help", "btn_contact", "btn_capture", "btn_setting", "btn_change", "btn_cache_clear", "btn_stock_probability", "btn_debug_web" })
					Assert.Contains(entry + " [Button]", menu);
				Assert.Contains("btn_close [Button]", menu);
				var setting = Before(After(output, "> tap btn_setting"), "> tap btn_menu");
				Assert.Contains("content_user_setting", setting);
				Assert.DoesNotContain("content_global_menu", setting);
				var top = Before(After(output, "> tap btn_top"), "> tap btn_menu");
				Assert.Contains("content_top", top);
				Assert.DoesNotContain("content_user_setting", top);
				// The developer entries: the server's bonus rate and stock of each prize, and its debug page.
				var stock = Before(After(output, "> tap btn_stock_probability"), "> tap btn_menu");
				Assert.Contains("lbl_rate [Text] \"5.5%\"", stock);
				Assert.Contains("lbl_stock [Text] \"在庫:1\"", stock);
				// The debug entry opens a web view of the server's debug page, and btn_next closes
				// it back to a screen with the menu button.
				var web = Before(After(output, "> tap btn_debug_web"), "> tap btn_next");
				Assert.Contains("webview show: " + server.Url + "debug/index", web);
				Assert.Contains("content_debug_web", web);
				var closed = Before(After(output, "> tap btn_next"), "> tap btn_menu");
				Assert.DoesNotContain("content_debug_web", closed);
				Assert.Contains("btn_menu [Button]", closed);
				Assert.Contains("content_point_shop", Before(After(output, "> tap content_global_menu/btn_shop"), "> tap btn_menu"));
				// The first cache clear is declined with btn_negative, which leaves the point shop
				// showing and the menu closed; the second is confirmed.
				var ask = Before(After(output, "> tap btn_cache_clear"), "> tap btn_negative");
				Assert.Contains("ダウンロードデータを初期化します。", ask);
				var no = Before(After(output, "> tap btn_negative"), "> tap btn_menu");
				Assert.DoesNotContain("content_global_menu", no);
				Assert.Contains("content_point_shop", no);
				// The first btn_positive in this log is the confirming one, so after it the title
				// screen shows with no header.
				var yes = After(output, "> tap btn_positive");
				Assert.Contains("title_btn_start [Button]", yes);
				Assert.DoesNotContain("content_header", yes);
			}
		}
	}
}
