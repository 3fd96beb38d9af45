/*
 * Main simulation menu. Each of its four buttons loads one scene by name: creation, loading,
 * results viewing, or the main title. Start wires the handlers once. The serialized buttons must
 * be assigned in the inspector, or Start fails when it adds the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace AssemblyCSharp
{
	public class SimulationUI : MonoBehaviour
	{
		[SerializeField]
		private Button createButton;
		[SerializeField]
		private Button loadButton;
		[SerializeField]
		private Button resultsButton;
		[SerializeField]
		private Button returnButton;

		/// <summary>
		/// These names must match scenes included in the build, because SceneManager.LoadScene
		/// looks scenes up by name.
		/// </summary>
		private const string SimulationCreationMenu = "sim_creation_menu2";
		private const string SimulationLoaderMenu = "sim_loading";
		private const string MainGameScene = "main_title";
		private const string SimulationResultsMenu = "sim_viewing";

		public Button CreateButton
		{
			get
			{
				return createButton;
			}
		}

		public Button LoadButton
		{
			get
			{
				return loadButton;
			}
		}

		public Button ResultsButton
		{
			get
			{
				return resultsButton;
			}
		}

		public Button ReturnButton
		{
			get
			{
				return returnButton;
			}
		}

		private static void OnCreateSim()
		{
			SceneManager.LoadScene (SimulationCreationMenu);
		}

		private static void OnLoad()
		{
			SceneManager.LoadScene (SimulationLoaderMenu);
		}

		private static void OnViewResults()
		{
			SceneManager.LoadScene (SimulationResultsMenu);
		}

		private static void OnReturn()
		{
			SceneManager.LoadScene (MainGameScene);
		}

		private void Start()
		{
			CreateButton.onClick.AddListener (OnCreateSim);
			loadButton.onClick.AddListener (OnLoad);
			ResultsButton.onClick.AddListener (OnViewResults);
			ReturnButton.onClick.AddListener (OnReturn);
		}

	}
}
