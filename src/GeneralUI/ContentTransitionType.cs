/*
 * Names content transition styles; None is 0, the enum's default value.
 */
using UnityEngine;
namespace GeneralUI
{
	public enum ContentTransitionType
	{
		None,
		Linear,
		LeftToRight,
		RightToLeft,
		Upper,
		Downer,
		OpenAnim,
		CloseAnim
	}
}
