/*
 * Spins the object about its local up axis, at 4 or -4 degrees per second as SpinLeft or SpinRight
 * sets, or not at all after StopSpinning.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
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
	
	float spinSpeed = 0.0f;
}
