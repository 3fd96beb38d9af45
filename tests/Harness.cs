using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>The repo's built programs: the stand-in server and the player, run as child processes.</summary>
	static class Repo
	{
		public static readonly string Root = FindRoot();
		public static readonly string Configuration = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";

		static string FindRoot()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "CraneGame.sln"))) dir = dir.Parent;
			return dir.FullName;
		}

		public static string Dll(string project, string name)
		{
			return Path.Combine(Root, project, "bin", Configuration, "net10.0", name + ".dll");
		}
	}

	/// <summary>The stand-in game server on a free loopback port, for the length of a test.</summary>
	sealed class Server : IDisposable
	{
		readonly Process process;
		public readonly string Url;
		public static readonly HttpClient Http = new HttpClient();

		public Server()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			var info = new ProcessStartInfo("dotnet", "\"" + Repo.Dll("stubs/GameServer", "GameServer") + "\" --urls http://127.0.0.1:" + port)
			{
				RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
				WorkingDirectory = Path.GetDirectoryName(Repo.Dll("stubs/GameServer", "GameServer"))
			};
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			for (int i = 0; i < 300; i++)
			{
				try { if (Http.GetAsync(Url).Result.IsSuccessStatusCode) return; }
				catch (Exception) { }
				Thread.Sleep(100);
			}
			throw new Exception("the stand-in server did not start");
		}

		/// <summary>Posts a form to the server as the given device, as another player's client would.</summary>
		public string Post(string path, string device, params (string, string)[] fields)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, Url + path);
			request.Headers.Add("X-Device-Id", device);
			request.Content = new FormUrlEncodedContent(Array.ConvertAll(fields, f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)));
			return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
		}

		public void Dispose()
		{
			try { process.Kill(true); } catch (Exception) { }
			process.Dispose();
		}
	}

	/// <summary>One device running the player against a server; each Run is one start of the program.</summary>
	sealed class Device : IDisposable
	{
		readonly Server server;
		public readonly string Id = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);
		public readonly string Data = Path.Combine(Path.GetTempPath(), "cranegame-test-" + Guid.NewGuid().ToString("N"));

		public Device(Server server)
		{
			this.server = server;
		}

		/// <summary>Starts the player, types the commands, and returns what it printed.</summary>
		public string Run(string commands, string scene = null)
		{
			return Run(new[] { Repo.Dll("player", "Player") }, commands, scene);
		}

		/// <summary>As Run, but the store stand-in completes the next purchase with the data this test gives.</summary>
		public string RunWithPaidPurchase(string signedData, string signature, string commands)
		{
			return Run(new[] { Repo.Dll("tests/PurchaseHost", "PurchaseHost"), signedData, signature }, commands, null);
		}

		string Run(string[] program, string commands, string scene)
		{
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			foreach (var arg in program) info.ArgumentList.Add(arg);
			foreach (var arg in new[] { "--server", server.Url, "--data", Data, "--device", Id }) info.ArgumentList.Add(arg);
			if (scene != null) { info.ArgumentList.Add("--scene"); info.ArgumentList.Add(scene); }
			using (var process = Process.Start(info))
			{
				var output = new System.Text.StringBuilder();
				process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
				process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				// The boot scene takes about two seconds to reach the title.
				process.StandardInput.Write("wait 2\n" + commands.Replace("\r", "").Trim() + "\nquit\n");
				process.StandardInput.Close();
				if (!process.WaitForExit(240000)) { try { process.Kill(true); } catch (Exception) { } }
				process.WaitForExit();
				lock (output) return output.ToString();
			}
		}

		public void Dispose()
		{
			try { Directory.Delete(Data, true); } catch (Exception) { }
		}

		/// <summary>What each `show` of a run printed, in order.</summary>
		public static string[] Shows(string output)
		{
			var shows = new System.Collections.Generic.List<string>();
			foreach (var step in ("\n" + output).Split("\n> "))
				if (step.StartsWith("show\n") || step == "show") shows.Add(step);
			return shows.ToArray();
		}
	}

	/// <summary>Shared steps of the player tests.</summary>
	static class Steps
	{
		/// <summary>What the player printed from the last time the command was typed on.</summary>
		public static string After(string output, string command)
		{
			int at = output.LastIndexOf("> " + command, StringComparison.Ordinal);
			Assert.True(at >= 0, "no command " + command);
			return output.Substring(at);
		}

		/// <summary>A registered user past the terms whose login bonus and presents have been shown.</summary>
		public static void Ready(Server server, string device)
		{
			server.Post("api/user/regist", device, ("name", "tester"));
			server.Post("api/tutorial/finish", device, ("scene_no", "100"));
			server.Post("api/user/get_ng_word_list", device);
			server.Post("api/top", device);
			server.Post("api/user/get_ng_word_list", device);
			server.Post("api/top", device);
		}
	}
}
