/*
 * Reloads the currently loaded scene when Reload is called.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour
{
	void Reload() {
		Application.LoadLevel(Application.loadedLevel);
	}
}
