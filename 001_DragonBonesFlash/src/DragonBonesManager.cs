/*
 * Moves every armature on the shared WorldClock forward by each frame's delta time.
 */
using DragonBonesFlash;
using UnityEngine;

public class DragonBonesManager : MonoBehaviour {
	void Start () {

	}

	void Update () {
		WorldClock.clock.advanceTime(Time.deltaTime);
	}
}
