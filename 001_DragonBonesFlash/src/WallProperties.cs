/*
 * Data-only marker for a wall piece: the room it belongs to, its side, and whether it is a corner
 * or a door.
 */
using UnityEngine;

public class WallProperties : MonoBehaviour {
	public RoomBehaviour Parent = null;
	public RoomBehaviour.WallLoc Location = RoomBehaviour.WallLoc.ALL; 
	public bool IsCorner = false;
	public bool IsDoor = false;

	// Use this for initialization
	void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
	
	}
}
