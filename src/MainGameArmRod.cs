/*
 * Holds the rod and two lane objects that CreateRodModel hands to the arm manager.
 */
using UnityEngine;

public class MainGameArmRod : MonoBehaviour
{
	public GameObject _zLane;
	public GameObject _xLane;
	public GameObject _Rod;
}
