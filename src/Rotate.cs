using UnityEngine;

public class Rotate : MonoBehaviour {

	private Vector3 angle = new Vector3();

	// Use this for initialization
	void Start () {
		// Starts from the current orientation, so the X and Z tilt is kept.
		this.angle = this.transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 100 degrees per second around Y, whatever the frame rate.
		this.angle.y += Time.deltaTime * 100f;
		this.transform.eulerAngles = this.angle;
	}
}
