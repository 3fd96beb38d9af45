/*
 * Lets the user search simulation result files by typing, then open one. On Start it asks the
 * Simulator on the same GameObject to fill resultFiles once its result listing arrives, and it
 * wires up the return, show-more and input handlers. Each input change destroys the old buttons
 * and clones ButtonTemplate for every stored name that contains the typed text. Clicking a clone
 * records the name in GlobalOptions, downloads that file through the Simulator, then loads the
 * results scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace AssemblyCSharp
{
	public class SimulationViewer : MonoBehaviour
	{
		private const string SimulationMainMenu = "sim_main_menu";
		private const string SimulationResultsMenu = "simulation_results";

		[SerializeField]
		Image settingsArea;
		public Image SettingsArea
		{
			get { return this.settingsArea; }
		}

		[SerializeField]
		Button returnButton;
		public Button ReturnButton
		{
			get { return this.returnButton; }
		}

		[SerializeField]
		Button showMoreButton;
		public Button ShowMoreButton
		{
			get { return this.showMoreButton; }
		}

		[SerializeField]
		InputField input;

		[SerializeField]
		RectTransform contentPanel;

		[SerializeField]
		Text tooltip;

		const float ScrollExtender = 200.0f;
		const float DistanceBetweenBtns = 0.6f;

		List<string> resultFiles = new List<string>();

		static void OnReturn()
		{
			SceneManager.LoadScene(SimulationMainMenu);
		}

		/// <summary>
		/// Makes the scroll content 200 units taller on each press, so more of the stacked result
		/// buttons can be scrolled into view.
		/// </summary>
		void OnDisplayMore()
		{
			float x, y;
			x = contentPanel.sizeDelta.x;
			y = contentPanel.sizeDelta.y;

			contentPanel.sizeDelta = new Vector2(x, y += ScrollExtender);
		}

		void Start()
		{
			LoadSimulationResultFiles();
            returnButton.onClick.AddListener(OnReturn);
            showMoreButton.onClick.AddListener(OnDisplayMore);
			input.onValueChanged.AddListener(DisplayResults);
        }

		/// <summary>
		/// Only registers a callback here; resultFiles stays empty until the Simulator finishes
		/// downloading its listing. Each name keeps just the text before its first '~', so
		/// "abc~xyz" is stored as "abc".
		/// </summary>
		void LoadSimulationResultFiles()
		{
			Simulator sim = gameObject.GetComponent<Simulator>();
			sim.OnResultFileUrlUpdate = () =>
			{
				IEnumerable<string> _resultFiles = sim.GetResultFileNameList();
				foreach (var resultFile in _resultFiles)
					resultFiles.Add(resultFile.Split('~')[0]);
			};
		}

		/// <summary>
		/// The template is kept because DisplayResults finds it by name on every rebuild.
		/// </summary>
		void WipeResults()
		{
			foreach(RectTransform child in settingsArea.transform)
			{
				if (child.gameObject.name != "ButtonTemplate")
					Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Expects a name shaped date__time__setting, with '-' separating the fields inside date
		/// and time. The date gets "20" prepended to make a four-digit year, and the string is
		/// parsed with the current culture. A name with fewer than three parts throws.
		/// </summary>
		string NiceResultView(string resultFile)
		{
			var parts = resultFile.Split(new string[] { "__" }, StringSplitOptions.None).ToList();

			var date = parts[0].Replace('-', '/');
			var time = parts[1].Replace('-', ':');

			DateTime dt = Convert.ToDateTime($"20{date}" + " " + time);
			// "F" formats the file's own time as full date/time, with no time zone conversion.
			return $"設定: {parts[2]}  日付: {dt.ToString("F")}";

		}

		void DisplayResults(string val)
		{
			if (string.IsNullOrEmpty(input.text))
			{
				WipeResults();
				return;
			}

			WipeResults();
			if (resultFiles.Any(s => s.Contains(val)))
			{
				float yOffset = 0.0f;

				// Every clone takes the template's position and scale. yOffset drops by 0.6 world
				// units per match, so the third match sits 1.2 below the template.
				Vector3 pos = GameObject.Find("ButtonTemplate").transform.position;
				Vector3 scale = GameObject.Find("ButtonTemplate").transform.localScale;
				foreach (string str in resultFiles)
				{
					if (str.Contains(val))
					{
						var buttonObj = Instantiate(GameObject.Find("ButtonTemplate"));

						var image = buttonObj.gameObject.GetComponent<Image>();
						var button = buttonObj.gameObject.GetComponent<Button>();
						var text = buttonObj.gameObject.GetComponentInChildren<Text>();

						buttonObj.transform.parent = settingsArea.transform;
						buttonObj.transform.position = new Vector3(pos.x, pos.y + yOffset, pos.z);
						buttonObj.transform.localScale = scale;
						// The object name carries the stored file name, which the tooltip and
						// click handlers read back later.
						buttonObj.gameObject.name = str;

						// The clone's Image, Button and Text are switched on explicitly, so clones
						// are visible even when the template's own components are off.
						image.enabled = true;
						button.enabled = true;
						text.enabled = true;

						text.text = str;

						yOffset -= DistanceBetweenBtns;

						var trigger = buttonObj.AddComponent<EventTrigger>();
						var mouseOver = new EventTrigger.Entry();
						var mouseExit = new EventTrigger.Entry();

						mouseOver.eventID = EventTriggerType.PointerEnter;
						mouseOver.callback.AddListener((eventData) => tooltip.text = NiceResultView(buttonObj.gameObject.name));

						mouseExit.eventID = EventTriggerType.PointerExit;
						mouseExit.callback.AddListener((eventData) => tooltip.text = string.Empty);

						trigger.triggers.Add(mouseOver);
						trigger.triggers.Add(mouseExit);

						// The downloaded content is ignored here; in the results scene,
						// Simulator.RefreshResultsPage reads the file named in
						// GlobalOptions.FileName again.
						button.onClick.AddListener(() =>
						{
							ClassExtentions.SingletonClass<GlobalOptions>.instance.FileName = buttonObj.gameObject.name;
							Simulator sim = gameObject.GetComponent<Simulator>();
                            sim.GetResultFileContents(buttonObj.gameObject.name, _t =>
                            {
                                SceneManager.LoadScene(SimulationResultsMenu);
                            });
						});
					}
				}
			}
			else
			{
				WipeResults();
				return;
			}

		}
	}
}
