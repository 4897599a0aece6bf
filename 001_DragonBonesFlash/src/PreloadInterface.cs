using UnityEngine;
using System.Collections.Generic;
using SpriteAssets;
// Tie to GAMOBJECT and populate a list of sprites to preload
// See PreloadManager
public class PreloadInterface : MonoBehaviour
{
	public List<string> PreloadFolders = new List<string>(); // Preloads all sprites inside of the folders
	public List<string> PreloadSprites = new List<string>(); // MANUALLY preloads the listed sprites only


	// Use this for initialization
	void Awake () 
	{

	}

	// Load all our needed assets within each behaviour
	public void LoadAssetsFromBehaviours()
	{
		
		var components = gameObject.GetComponentsInChildren<IPreloadable>();
		foreach (IPreloadable comp in components)
		{
			Trace.Log("Preload " + comp);
			comp.PreloadAssets();
		}
	}
}
