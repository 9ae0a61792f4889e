/*
 * Spins the object about its local up axis at a speed set by SpinLeft (4 degrees per second),
 * SpinRight (-4) and StopSpinning (0).
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour {

	float spinSpeed = 0;
	
	void Update() {
		transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
	}
	
	void SpinLeft() {
		spinSpeed = 4;
	}
	
	void SpinRight() {
		spinSpeed = -4;
	}
	
	void StopSpinning() {
		spinSpeed = 0;
	}
}
