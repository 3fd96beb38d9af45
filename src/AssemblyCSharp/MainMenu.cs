/*
 * Main menu that turns button clicks into scene changes: Start hooks the two inspector-assigned
 * buttons to handlers that load the game title scene or the simulation menu scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AssemblyCSharp
{
    public class MainMenu : MonoBehaviour
    {
		private const string GameMenuScene = "game_title";
		private const string SimulationMenuScene = "sim_main_menu";
		
		/// <summary>
		/// Both buttons must be set in the inspector, since Start uses them directly.
		/// </summary>
		[SerializeField]
		private Button showGameMenu = null;
		[SerializeField]
		private Button showSimulationMenu = null;
		
		private static void DisplayGameMenu()
		{
			SceneManager.LoadScene(GameMenuScene);
		}
		
		private static void DisplaySimulationMenu()
		{
			SceneManager.LoadScene(SimulationMenuScene);
		}
		
		private void Start()
		{
			showGameMenu.onClick.AddListener(DisplayGameMenu);
			showSimulationMenu.onClick.AddListener(DisplaySimulationMenu);
		}
    }
}
