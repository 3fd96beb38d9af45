/*
 * Fetches the server's listings of simulation input files and result files, and downloads single
 * files on request. Both URL lists are static, so they persist across scenes and every instance
 * reads the last listing fetched. Awake picks the work by scene: when an object named ResultsPanel
 * exists, it fetches only the result listing and then fills the page from the file named in
 * GlobalOptions; otherwise it fetches both listings. Callers set OnFileUrlUpdate or
 * OnResultFileUrlUpdate to learn when a listing has been replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class Simulator : MonoBehaviour
	{
		static List<string> fileUrlPaths = new List<string>();
		static List<string> resultFileUrlPaths = new List<string>();

		private static readonly string BaseUrl = NetworkUtill.GetServerURL() + "ghb/";
		private const string FilePhpPrinter = "get_simulation_files.php";
		private const string OutPhpPrinter = "get_simulation_result_files.php";
		private const string ResultUiGameObjName = "ResultsPanel";
        private const string MainGameUiScene = "main_title";

		Action onFileUrlUpdate;
		public Action OnFileUrlUpdate
		{
			set { onFileUrlUpdate = value; }
		}

		Action onResultFileUrlUpdate;
		public Action OnResultFileUrlUpdate
		{
			set { onResultFileUrlUpdate = value; }
		}

		/// <summary>
		/// Returns only the last path segment of each stored URL, as a new read-only list.
		/// </summary>
		public ReadOnlyCollection<string> GetFileNameList()
		{
			List<string> files = new List<string>();

			foreach (var urlPath in fileUrlPaths)
			{
				Uri uri = new Uri(urlPath);
				files.Add(Path.GetFileName(uri.LocalPath));
			}
			return files.AsReadOnly();
		}

		public ReadOnlyCollection<string> GetResultFileNameList()
		{
			List<string> files = new List<string>();

			foreach (var urlPath in resultFileUrlPaths)
			{
				Uri uri = new Uri(urlPath);
				files.Add(Path.GetFileName(uri.LocalPath));
			}
			return files.AsReadOnly();
		}

		public void GetFileContents(string fileName, Action<string> onFinish)
		{
			// Picks the first stored URL that contains fileName, so a name that is a substring of
			// another URL can match that URL instead. With no match the index is -1 and the
			// indexer throws.
			int index = fileUrlPaths.FindIndex(i => i.Contains(fileName));

			string url = fileUrlPaths[index];

			StartCoroutine(TitleUI.DownloadFile(url, null, (result) =>
			{
				Encoding encode = Encoding.GetEncoding("UTF-8");
				string content = encode.GetString(result);

				// The input file's text is applied to GlobalOptions before onFinish runs.
				GlobalOptions.LoadOption(content);

				if (onFinish != null)
					onFinish(content);

			}, (error) =>
			{
				// A failed download is reported; onFinish is not called.
				Debug.LogError(url + ": " + error);
			}));
		}

		public void GetResultFileContents(string fileName, Action<string> onFinish)
		{
			int index = resultFileUrlPaths.FindIndex(i => i.Contains(fileName));

			string url = resultFileUrlPaths[index];

			StartCoroutine(TitleUI.DownloadFile(url, null, (result) =>
			{
				Encoding encode = Encoding.GetEncoding("UTF-8");
				string content = encode.GetString(result);

				if (onFinish != null)
					onFinish(content);

			}, (error) =>
			{
				Debug.LogError(url + ": " + error);
			}));
		}

        public void ReturnToMainMenu()
        {
            SceneManager.LoadScene(MainGameUiScene);    
        }

        public void RefreshResultsPage()
        {
			string[] results = null;
            GetResultFileContents(ClassExtentions.SingletonClass<GlobalOptions>.instance.FileName, content =>
            {
				results = content.Split('\n');

				Text txt = null;
				// Lines without a comma are skipped. A field that names an existing GameObject
				// makes that object's Text the current target and resets it, to a newline for Body
				// and to empty otherwise. Every other field is appended to the current target
				// followed by two newlines, and the target carries over to later lines. For
				// "Title,A,Body,B", Title shows A plus two newlines, and Body shows a newline, B,
				// then two newlines.
				foreach (string line in results)
				{
					if (line.Split(',').Length != 1)
					{
						foreach(string split_line in line.Split(','))
						{
							if(GameObject.Find(split_line))
							{
								txt = GameObject.Find(split_line).GetComponent<Text>();
								if (GameObject.Find(split_line).name == "Body")
								{
									txt.text = "\n";
								}
								else
								{
									txt.text = string.Empty;
								}
							}
							else
							{
								txt.text += split_line + "\n\n";
							}
						}
					}
				}
            });
        }

		void Awake()
		{
			// ResultsPanel marks the results scene; there the page is refreshed each time the
			// result listing is replaced.
			if (GameObject.Find(ResultUiGameObjName))
			{
				GetSimulationResultFileUrlPaths();
				onResultFileUrlUpdate = () =>
				{
                   RefreshResultsPage();
				};
			}
			else
			{
				GetSimulationFileUrlPaths();
				GetSimulationResultFileUrlPaths();
			}
		}

		void GetSimulationFileUrlPaths()
		{
			string url = $"{BaseUrl}{FilePhpPrinter}";
			// The error handler does nothing, so a failed download leaves the previous list in
			// place and does not call onFileUrlUpdate.
			StartCoroutine(TitleUI.DownloadFile(url, null, (result) =>
			{
				Encoding encode = Encoding.GetEncoding("UTF-8");
				string content = encode.GetString(result);
				fileUrlPaths.Clear();

				// Lazily takes the text inside each <h3>...</h3> on a single line and prefixes it
				// with BaseUrl. The list is cleared only after a successful download.
				var regexHref = new Regex("<h3>(?<inner>.*?)<\\/h3>");
				var regHrefMatches = regexHref.Matches(content);

				foreach (Match m in regHrefMatches)
				{
					fileUrlPaths.Add($"{BaseUrl}{m.Groups["inner"].ToString()}");
				}

				if (onFileUrlUpdate != null)
					onFileUrlUpdate();

			}, (error) =>
			{
			}));
		}

		void GetSimulationResultFileUrlPaths()
		{
			string url = $"{BaseUrl}{OutPhpPrinter}";
			StartCoroutine(TitleUI.DownloadFile(url, null, (result) =>
			{
				Encoding encode = Encoding.GetEncoding("UTF-8");
				string content = encode.GetString(result);
				resultFileUrlPaths.Clear();

				// Same parsing as the input listing. A match of out/a.csv becomes BaseUrl plus
				// out/a.csv, which GetResultFileNameList reduces to a.csv.
				var regexHref = new Regex("<h3>(?<inner>.*?)<\\/h3>");
				var regHrefMatches = regexHref.Matches(content);

				foreach (Match m in regHrefMatches)
				{
					resultFileUrlPaths.Add($"{BaseUrl}{m.Groups["inner"].ToString()}");
				}

				if (onResultFileUrlUpdate != null)
					onResultFileUrlUpdate();

			}, (error) =>
			{
			}));
		}
	}
}
