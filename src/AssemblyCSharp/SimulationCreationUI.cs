/*
 * Collects the sliders' values into a name,value CSV, uploads it under the name typed in the input
 * field, and then returns to the simulation main menu. Start labels each slider with its current
 * value and keeps that label updated as the slider moves. Pressing create with an empty name
 * uploads nothing and sets focusInput, which makes Update flash the field red. ReadSimulationData
 * must run before CreateSimulationFile, because the upload reads the sliderNamesValues dictionary
 * that it fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace AssemblyCSharp
{
	public class SimulationCreationUI : MonoBehaviour
	{

		[SerializeField]
		private List<Slider> sliderOptions = new List<Slider>();
		[SerializeField]
		private InputField settingsNameField;
		[SerializeField]
		private Button createButton;
		[SerializeField]
		private Button returnButton;

		/// <summary>
		/// These three fields drive the flash. timer goes from 0 to 1 over half a second,
		/// focusInput keeps the flash running, and counter counts how many times the field has
		/// reached full red.
		/// </summary>
		private float timer = 0.0f;
		private bool focusInput = false;
		private int counter = 0;

		private Dictionary<string, string> sliderNamesValues = new Dictionary<string, string> ();

		/// <summary>
		/// The upload script's URL is built once, when the class is first used.
		/// </summary>
		private static readonly string PhpUploader = NetworkUtill.GetServerURL() + "ghb/upload_file.php";
		private const string SimulatorDir = "simulator/";
		private const string SimulationMainMenu = "sim_main_menu";

		public List<Slider> SliderOptions
		{
			get
			{
				return sliderOptions;
			}
		}

		public InputField SettingsNameField
		{
			get
			{
				return settingsNameField;
			}
		}

		public Button CreateButton
		{
			get
			{
				return createButton;
			}
		}

		public Button ReturnButton
		{
			get
			{
				return returnButton;
			}
		}

		private static void ShowSliderValue(Slider sliderMoved)
		{
			// The label's first line is the slider's caption, so it must not contain a newline.
			// The label is rebuilt as caption, blank line, value.
			var slidertxt = sliderMoved.GetComponentInChildren<Text> ().text;
			var splittxt = slidertxt.Split ('\n') [0].Trim ();
			sliderMoved.GetComponentInChildren<Text> ().text = string.Format ("{0} \n\n{1}", splittxt, sliderMoved.value.ToString());
		}

		private static void OnReturn()
		{
			SceneManager.LoadScene (SimulationMainMenu);
		}

		/// <summary>
		/// Passed as the finish callback of the upload, so the scene changes only after a
		/// successful upload.
		/// </summary>
		private static void OnUpload()
		{
			SceneManager.LoadScene (SimulationMainMenu);
		}

		private void OnCreate()
		{
			if (string.IsNullOrEmpty(settingsNameField.text))
			{
				focusInput = true;
				return;
			}

			ReadSimulationData ();
			CreateSimulationFile (OnUpload);
		}

		private void Start()
		{
			createButton.onClick.AddListener (OnCreate);
			returnButton.onClick.AddListener (OnReturn);

			foreach (var item in SliderOptions)
			{
				var handle = item;
				handle.GetComponentInChildren<Text> ().text = string.Format ("{0} \n{1}", handle.GetComponentInChildren<Text> ().text, handle.value.ToString());
				handle.onValueChanged.AddListener ((a) => ShowSliderValue(handle));
			}
			
		}
		

		/// <summary>
		/// Lerp clamps timer at 1, so each white-to-red pulse ends at full red. That pulse resets
		/// timer and bumps counter. At 6, counter and focusInput clear and the field fades back
		/// from red to white.
		/// </summary>
		private void Update()
		{

			if(timer < 1f)
			{
				timer += Time.deltaTime / 0.5f;
			}

			if (!focusInput && counter != 0)
			{
				settingsNameField.image.color = Color.Lerp(Color.red, Color.white, timer);
			}

			if (settingsNameField.image.color == Color.red)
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
				settingsNameField.image.color = Color.Lerp(Color.white, Color.red, timer);
			}
		}

		private void ReadSimulationData()
		{ 
			// Clearing first stops a second press from failing on keys already added. Two sliders
			// with the same GameObject name still make Add throw.
			sliderNamesValues.Clear ();
			foreach (var item in SliderOptions)
			{
				var name = item.gameObject.name;
				// The invariant culture always writes a dot as the decimal mark, so a value such
				// as 2.5 cannot add a comma to the CSV row.
				var value = item.value.ToString (System.Globalization.CultureInfo.InvariantCulture);
				sliderNamesValues.Add (name, value);
			}
		}

		private void CreateSimulationFile(Action onFinish = null)
		{
			var summaryCsv = string.Empty;

			foreach (var item in sliderNamesValues)
			{
				// A slider named speed set to 2.5 gives the line "speed,2.5".
				summaryCsv += string.Format("{0},{1}\n", item.Key, item.Value);
			}

			// Passing false leaves out the UTF-8 byte order mark, so the file starts directly with
			// the first slider name.
			byte[] contents = new UTF8Encoding (false).GetBytes (summaryCsv);

			// The file is stored as simulator/<typed name>.csv. An upload error is rethrown inside
			// the coroutine's callback, and onFinish does not run.
			StartCoroutine (TitleUI.UploadFile (PhpUploader, SimulatorDir + SettingsNameField.text + ".csv",
				contents, null, (result) => 
				{
					if(onFinish != null)
					{
						onFinish ();
					}
				}, 
				(error) =>
				{
					throw new Exception (error);
				}
			));
		}
	}
}
