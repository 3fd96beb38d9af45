/*
 * Checks an InputField's text when editing ends against a chain of rules (at most eight
 * characters, letters or digits only) and logs whether the text passed.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using LitJson;

namespace AssemblyCSharp
{

	public class NicknameValidator : MonoBehaviour {

		private const int MaxNameLength = 8;

		InputField field;
		bool isValid;

		Func<string, bool> isDataValid;

		static bool ValidateUsernameLength(string input)
		{
            Debug.Log(input.Length);
			return input.Length <= MaxNameLength;
		}

		static bool ValidateUsernameContent(string input)
		{
            Debug.Log("char check...");

			return input.All(c => char.IsLetterOrDigit(c));
		}

		void Start(){
			field = gameObject.GetComponent<InputField> ();

			field.onEndEdit.AddListener (Validate);

			isDataValid += ValidateUsernameLength;

			isDataValid += ValidateUsernameContent;
		}

		void Validate(string input)
		{
			// check all rules/ use delagates here

			if (isDataValid != null)
			{
				// Each rule is called on its own because calling the multicast delegate directly
				// returns only the last rule's result. The loop stops at the first failure, so
				// isValid is true only if every rule passed.
				foreach (var del in isDataValid.GetInvocationList())
				{
					isValid = ((Func<string, bool>)del)(input);

					if (!isValid)
					{
						break;
					}
				}
			}

            Debug.Log(isValid);
		}
	}

}
