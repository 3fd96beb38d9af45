/*
 * Checks NetworkUtill's start-up rules one at a time: user names against the NG word cache, the
 * term window against the clock set through TimeEx, the success rule for a parsed API reply, and a
 * download whose digest check fails. Only the download test starts a Server and a thread of its
 * own.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UniRx;
using UnityEngine;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>The rules the start-up and registration rest on: name check, date window, response parsing, a download's digest.</summary>
	public class NetworkUtillTests
	{
		[Fact]
		public void UserNameMustBeShortPlainAndFreeOfNgWords()
		{
			// The cache is filled directly, so the name check sees exactly one NG word.
			ApiResponseDB.instance.UpdateCache("m_ng_word_list", new[] { new MNgWord { ng_word = "ばか" } });
			Assert.True(NetworkUtill.IsValidUserName("くまきち01"));
			Assert.False(NetworkUtill.IsValidUserName(""));
			// Six characters pass and nine do not; a space, or a name containing the NG word,
			// fails too.
			Assert.False(NetworkUtill.IsValidUserName("くまきち01234"));
			Assert.False(NetworkUtill.IsValidUserName("くま きち"));
			Assert.False(NetworkUtill.IsValidUserName("おおばかもの"));
		}

		[Fact]
		public void DownloadWhoseMd5DiffersEndsInAnErrorAndLeavesNoFile()
		{
			// The engine's own thread: the main-thread scheduler's work runs only from a thread outside the pool.
			Exception failure = null, error = null;
			bool completed = false;
			var file = Path.Combine(Path.GetTempPath(), "cranegame-md5-" + Guid.NewGuid().ToString("N"));
			using (var server = new Server())
			{
				// Exceptions are caught into failure because a throw on this thread would not
				// reach the test; the results are read only after Join.
				var thread = new Thread(() =>
				{
					try
					{
						var request = (HttpWebRequest)WebRequest.Create(server.Url + "assets/version.txt");
						request.GetResponseAsObservable().SelectMany(r => r.DownloadDataAsync(file, new byte[1024], "00000000000000000000000000000000"))
							.Subscribe(_ => { }, e => error = e, () => completed = true);
						// Runs up to 100 engine steps of 0.05 s, about 5 s of engine time, and
						// stops early once the download errors or completes.
						for (int i = 0; i < 100 && error == null && !completed; i++)
							EngineHost.RunFor(0.05f);
					}
					catch (Exception e) { failure = e; }
				});
				thread.Start();
				thread.Join();
			}
			Assert.Null(failure);
			Assert.False(completed);
			// The digest mismatch arrives as InvalidDataException through onError, and the written
			// file is removed.
			Assert.IsType<InvalidDataException>(error);
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void InTermComparesWithTheServerClock()
		{
			TimeEx.Init(new DateTime(2026, 1, 10, 12, 0, 0));
			Assert.True(NetworkUtill.isInTerm("2026-01-01 00:00:00", "2026-01-31 00:00:00"));
			// A window that starts the next day does not hold the set clock.
			Assert.False(NetworkUtill.isInTerm("2026-01-11 00:00:00", "2026-01-31 00:00:00"));
			// Server dates are Japan time: the UTC instant 12:00 is 21:00 there.
			Assert.False(NetworkUtill.isInTerm("2026-01-01 00:00:00", "2026-01-10 20:00:00"));
		}

		[Fact]
		public void RequestResultSucceedsOnlyOnStatusZero()
		{
			string outcome = null;
			Action<string> parse = json => NetworkUtill.ApiRequestResult<TBaseResponse>(Encoding.UTF8.GetBytes(json),
				ok => outcome = "ok", failed => outcome = failed == null ? "null" : "failed " + failed.err_cd);
			parse("{\"res_status\":0,\"err_cd\":\"0\"}");
			Assert.Equal("ok", outcome);
			parse("{\"res_status\":1,\"err_cd\":\"32\"}");
			Assert.Equal("failed 32", outcome);
			parse("<html>not json</html>");
			Assert.Equal("null", outcome);
		}
	}
}
