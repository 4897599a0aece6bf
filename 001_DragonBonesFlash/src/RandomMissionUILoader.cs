/*
 * Creates the random-mission UI prefab when the object loads and configures how its canvases
 * render.
 */
using UnityEngine;

public class RandomMissionUILoader : MonoBehaviour 
{
	GameObject _randomUI;

	void Awake()
	{
		// Awake runs before Start for objects loaded with the scene, so the named canvases exist
		// before Start methods such as PowerUpScreenHandler's look them up. Three canvases are set
		// to screen-space overlay, and CanvasDialog gets the main camera.
		_randomUI = (GameObject) GameObject.Instantiate(Resources.Load("UI/InGame/RandomMissionUI"));
		_randomUI.name = "RandomMissionUI";

		_randomUI.transform.Find("CanvasGamepad").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		_randomUI.transform.Find("CanvasUI").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		_randomUI.transform.Find("CanvasTransition").gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		_randomUI.transform.Find("CanvasDialog").gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
	}

	void Start ()
	{
	}

	void Update ()
	{
	}
}
