/*
 * Fills a dropdown with the names of settings files from the Simulator component on the same
 * GameObject. Index 0 is a placeholder entry. Start on the placeholder flashes the dropdown red,
 * as the creation screen does with its name field. Start on a real entry stores its name in
 * GlobalOptions, has the Simulator fetch that file, and loads the simulation scene once the
 * contents arrive.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AssemblyCSharp
{
	public class SimulationLoaderUI : MonoBehaviour
	{

		[SerializeField]
		private Dropdown settingsDropdown;
		[SerializeField]
		private Button startButton;
		[SerializeField]
		private Button returnButton;

		private float timer = 0.0f;
		private bool focusInput = false;
		private int counter = 0;

		private const string SimulationMainMenu = "sim_main_menu";
		private const string SimulationGame = "simulation_game";

		public Dropdown SettingsDropdown
		{
			get
			{
				return settingsDropdown;
			}
		}

		public Button StartButton
		{
			get
			{
				return startButton;
			}
		}

		public Button ReturnButton
		{
			get
			{
				return returnButton;
			}
		}

		private static void OnReturn()
		{
			SceneManager.LoadScene (SimulationMainMenu);
		}

		private void Start()
		{
			returnButton.onClick.AddListener (OnReturn);
			startButton.onClick.AddListener (OnStart);
			LoadSimulationSettingFiles ();
		}

		/// <summary>
		/// Same flash cycle as the creation screen: each half-second pulse from white to red bumps
		/// counter, and at 6 the flash stops and the dropdown fades back to white.
		/// </summary>
		private void Update()
		{
			if (timer < 1f)
			{
				timer += Time.deltaTime / 0.5f;
			}

			if (!focusInput && counter != 0)
			{
				settingsDropdown.image.color = Color.Lerp(Color.red, Color.white, timer);
			}

			if (settingsDropdown.image.color == Color.red)
			{
				counter += 1;
				if (counter == 6)
				{
					counter = 0;
					focusInput = false;
				}
				timer = 0;
			}
			
			if (focusInput)
			{
				settingsDropdown.image.color = Color.Lerp(Color.white, Color.red, timer);
			}
		}

		private void OnStart()
		{
			// Index 0 is the placeholder added in LoadSimulationSettingFiles, so it counts as no
			// choice.
			if (settingsDropdown.value == 0)
			{
				focusInput = true;
				return;
			}
			// The chosen text has no extension, because the list entries are built with
			// GetFileNameWithoutExtension.
			var fileChoosen = settingsDropdown.options [settingsDropdown.value].text;
			var loader = gameObject.GetComponent<Simulator> ();
			ClassExtentions.SingletonClass<GlobalOptions>.instance.FileName = fileChoosen;

			// The scene loads only from this callback, after the file contents have arrived.
			loader.GetFileContents (fileChoosen, (_) =>
				{
					SceneManager.LoadScene (SimulationGame);
				});
		}

		private void LoadSimulationSettingFiles()
		{
			
			// The placeholder is always added first, so real files start at index 1, which is what
			// OnStart relies on.
			settingsDropdown.options.Clear ();
			settingsDropdown.options.Add (new Dropdown.OptionData ("指定なし"));
			var loader = gameObject.GetComponent<Simulator> ();

			// The file names are added only when the Simulator raises OnFileUrlUpdate, so until
			// then the dropdown shows only the placeholder.
			loader.OnFileUrlUpdate = () =>
			{
				foreach( var filename in loader.GetFileNameList ())
				{
					settingsDropdown.options.Add (new Dropdown.OptionData (Path.GetFileNameWithoutExtension (filename)));
				}
			};

			settingsDropdown.value = 0;
		}
	}
}
