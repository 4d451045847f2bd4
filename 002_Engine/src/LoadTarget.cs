/*
 * Keeps its object, with the machine name and load type it carries, alive across scene loads.
 */
using Engine;
using Facebook;
using UnityEngine;


public class LoadTarget : MonoBehaviour {
	
	public string MachineName;
	public string LoadType;
	
	private void Awake() {
		GameObject.DontDestroyOnLoad (gameObject);
	}
	
	
	void Start () {
		GameObject.DontDestroyOnLoad (gameObject);
	}
}
