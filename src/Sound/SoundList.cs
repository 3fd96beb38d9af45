/*
 * Holds an inspector-assigned array of audio clips for other components.
 */
using UnityEngine;

namespace Sound  {

public class SoundList : MonoBehaviour {
	
	//サウンド
	public AudioClip[] _clip;
}
}
