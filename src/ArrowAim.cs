using UnityEngine;

/// <summary>
/// Turns its object about origin at angleVelocity degrees a second, clockwise or not, so an
/// aiming arrow sweeps from +x toward its target.
/// </summary>
public class ArrowAim : MonoBehaviour {
	public float angleVelocity;
	public Transform origin;
	public bool clockwise;

	void Update() {
		if (origin == null) {
			return;
		}
		var q = Quaternion.Euler(0, 0, (clockwise ? -1 : 1) * angleVelocity * Time.deltaTime);
		var pivot = origin.position;
		transform.position = pivot + q * (transform.position - pivot);
		transform.rotation = q * transform.rotation;
	}
}
