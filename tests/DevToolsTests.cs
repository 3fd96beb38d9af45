/*
 * Each run starts the player in the main_title scene and drives the developer menus. It checks the
 * game and simulation menus, settings files, creating and loading simulation settings, the results
 * viewer, the in-game simulator and the debug options. Uploads are confirmed by fetching the saved
 * CSV from the server over HTTP. This file's own After starts at the first occurrence of a
 * command, unlike Steps.After, which starts at the last. Later assertions therefore see everything
 * that follows.
 */
using Xunit;

namespace CraneGame.Tests
{
	/// <summary>The developer tools: main_title, the test title, the simulation scenes, the in-game simulator and the debug options.</summary>
	public class DevToolsTests
	{
		static string After(string output, string command)
		{
			// IndexOf finds the earliest echo of the command. The returned text runs to the end of
			// the output, so it includes the output of every later command.
			int at = output.IndexOf("> " + command);
			Assert.True(at >= 0, "no command " + command);
			return output.Substring(at);
		}

		[Fact]
		public void ToolsMenuOpensBothMenusAndBackReturns()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				var output = device.Run("tap showGameMenu\nshow\ntap _backButton\ntap showSimulationMenu\nshow\ntap returnButton\nshow", "main_title");
				Assert.Contains("_startGameButton [Button] \"スタート\"", After(output, "tap showGameMenu"));
				var simulation = After(output, "tap showSimulationMenu");
				foreach (var button in new[] { "createButton", "loadButton", "resultsButton", "returnButton" })
					Assert.Contains(button + " [Button]", simulation);
				Assert.Contains("showGameMenu [Button]", After(output, "tap returnButton"));
			}
		}

		[Fact]
		public void TestTitleLoadsTheChosenSettingsFileAndStartsTheSampleGame()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Index 1 of the arm dropdown selects the three_arm prefab path. Index 1 of the
				// settings dropdown selects hard.csv. Both then show up in the game's debug
				// fields.
				var output = device.Run("tap showGameMenu\nselect _armDropDown 1\nselect _settingFileDropDown 1\nshow\ntap _startGameButton\ntap btn_positive\nwait 2\nshow", "main_title");
				Assert.Contains("set Prefab Path = Prefab/Arm/three_arm", output);
				Assert.Contains("_settingFileDropDown [Dropdown] \"hard.csv\" (1)", output);
				var game = After(output, "tap btn_positive");
				Assert.Contains("SceneInitial", game);
				Assert.Contains("_valueInputField [InputField] \"Prefab/Arm/three_arm\"", game);
				Assert.Contains("_parameterNameText [Text] \"arm_power\"", game);
				Assert.Contains("_valueSlider [Slider] 0.6", game);
				Assert.Contains("_valueInputField [InputField] \"0\"", game);
			}
		}

		[Fact]
		public void SimulationCreationUploadsTheSliderValuesAndRefusesAnEmptyName()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// The first createButton opens the form, and the drag raises arm_power to 1.6. The
				// second createButton, with the name empty, is refused. The third uploads under
				// the name mysim, which the load dropdown then lists at index 1.
				var output = device.Run("tap showSimulationMenu\ntap createButton\ndrag arm_power 30 0\ntap createButton\nshow\n"
					+ "type settingsNameField mysim\ntap createButton\nwait 1\ntap loadButton\nselect settingsDropdown 1\nshow", "main_title");
				// Matching the tap immediately followed by show picks the second, refused
				// createButton: the field still shows its 名前 placeholder.
				var refused = After(output, "tap createButton\n> show");
				Assert.Contains("arm_power [Slider] 1.6", refused);
				Assert.Contains("settingsNameField [InputField] (\"名前\")", refused);
				Assert.Contains("settingsDropdown [Dropdown] \"mysim\" (1)", After(output, "tap loadButton"));
				// The saved file holds simulate,1, the dragged arm_power and arm_speed at 2.
				Assert.Equal("simulate,1\narm_power,1.6\narm_speed,2\n", Server.Http.GetStringAsync(server.Url + "ghb/simulator/mysim.csv").Result);
			}
		}

		[Fact]
		public void SimulationIsLoadedIntoTheSimulationGameAndResultsAreViewed()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				var output = device.Run("tap showSimulationMenu\ntap loadButton\nselect settingsDropdown 1\ntap startButton\nwait 3\nshow", "main_title");
				var game = After(output, "tap startButton");
				Assert.Contains("_parameterNameText [Text] \"simulate\"", game);
				Assert.Contains("content_game_simulator", game);
				Assert.Contains("lbl_count_value [Text] \"シミュレーション回数:10\"", game);

				// This second Run on the same device keeps its data directory. Typing the filter
				// lists the result entry, tapping it opens its title and body, and returnButton
				// goes back to the simulation menu.
				output = device.Run("tap showSimulationMenu\ntap resultsButton\ntype input 24-05\nshow\ntap 24-05-01__13-30-00__sample\nwait 1\nshow\ntap returnButton\nshow", "main_title");
				Assert.Contains("24-05-01__13-30-00__sample [Button] \"24-05-01__13-30-00__sample\"", After(output, "type input"));
				var result = After(output, "tap 24-05-01__13-30-00__sample");
				Assert.Contains("Title [Text] \"sample\\n\\n\"", result);
				Assert.Contains("Body [Text] \"\\ntries 100\\n\\nprizes won 12\\n\\n\"", result);
				Assert.Contains("showSimulationMenu [Button]", After(output, "tap returnButton"));
			}
		}

		[Fact]
		public void InGameSimulatorCountsTriesAndHitsInBothModes()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Dragging sld_count by -50 lowers the count before each start. The first run hits
				// with one collide.
				var output = device.Run("tap showSimulationMenu\ntap loadButton\nselect settingsDropdown 1\ntap startButton\nwait 3\n"
					+ "drag sld_count -50 0\ntap _start_back/btn_start\nwait 1\nshow\ncollide prize_c0001_kokeshi(Clone) prize_hole\nwait 9\nshow\n"
					// A second run is cut short by the mode switch; mode 2 still simulates at normal speed.
					+ "tap btn_result_end\ntap _start_back/btn_start\nwait 1\ntap btn_change\nwait 15\ndrag sld_count -50 0\ntap _start_back/btn_start\nwait 1\n"
					+ "collide prize_can06(Clone)#10 prize_hole\nwait 9\nshow", "main_title");
				// Because After takes the first occurrence, first covers both runs, and mode1
				// begins at the first collide.
				var first = After(output, "tap _start_back/btn_start");
				Assert.Contains("PowerOnAndReset: True", first);
				Assert.Contains("lbl_simulating [Text] \"シミュレーション中\"", first);
				var mode1 = After(first, "collide");
				Assert.Contains("lbl_result_try_count [Text] \"試行回数:1\"", mode1);
				Assert.Contains("lbl_result_get_count [Text] \"景品獲得回数:1\"", mode1);
				// One try with one hit gives 100%.
				Assert.Contains("lbl_result_get_pt [Text] \"(100%)\"", mode1);
				Assert.Contains("lbl_result_arm [Text] \"アーム摩擦力:70.00\"", mode1);
				// Mode 2 is checked only from its own collide on: no error lines, and one hit
				// counted.
				var mode2 = After(output, "collide prize_can06");
				Assert.DoesNotContain("error: ", mode2);
				Assert.Contains("lbl_result_get_count [Text] \"景品獲得回数:1\"", mode2);
			}
		}

		[Fact]
		public void DebugOptionsShowEditSaveAndUploadAsSimulation()
		{
			using (var server = new Server())
			using (var device = new Device(server))
			{
				// Dragging the second value slider by 10 sets it to 60. Saving the options and
				// then the simulation uploads the loaded sample.csv with arm_power changed to 60.
				var output = device.Run("tap showSimulationMenu\ntap loadButton\nselect settingsDropdown 1\ntap startButton\nwait 2\n"
					+ "drag _valueSlider#2 10 0\ntap btn_save_option\ntap btn_save_simulation\nwait 1\nshow", "main_title");
				Assert.Contains("_valueSliderText [Text] \"60\"", After(output, "drag"));
				Assert.Equal("simulate,1\narm_power,60\narm_speed,2\n", Server.Http.GetStringAsync(server.Url + "ghb/simulator/sample.csv").Result);
			}
		}
	}
}
