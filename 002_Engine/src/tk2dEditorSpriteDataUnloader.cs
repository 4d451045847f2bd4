/*
 * Editor-mode behaviour whose static Register and Unregister bodies are empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dEditorSpriteDataUnloader : MonoBehaviour 
{
	public static void Register(tk2dSpriteCollectionData data)
	{
	}
	
	public static void Unregister(tk2dSpriteCollectionData data)
	{
	}
}
