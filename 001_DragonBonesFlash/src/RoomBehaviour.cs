using UnityEngine;

// DESC: One room of a generated stage: its size, the player in it, its walls and doors, and the
// enemies, doodads and lights it places
public class RoomBehaviour : MonoBehaviour
{
	public enum WallLoc { ALL, TOP, BOTTOM, LEFT, RIGHT };

	public RoomManager Manager;
	public GameObject Player;
	public Vector2 Size { get; set; }

	private bool _doorsEnabled = false;

	// The size of a doorway: its height in a side wall, its width in a floor or ceiling
	public const float DOOR = 2f;
	public const float THICKNESS = 1f;
	public const string DOODAD = "LevelDesign/GameStage/Objects/Crate";

	// A random spot on the room's floor, within the given part of its width, relative to the room
	public Vector3 MakeObjectiveLoc(float widthPart)
	{
		if (Size.x <= 0 || Size.y <= 0) return Vector3.zero;
		float half = Size.x * widthPart / 2f;
		return new Vector3(Random.Range(-half, half), -Size.y / 2f + 1f, 0);
	}

	// Builds the four walls around the room; the two given sides get a doorway, with a door that
	// stays open until SetDoorsEnabled locks it. A doorway in a side wall stands on the floor, one in
	// the floor or ceiling at the left.
	public void MakeWalls(WallLoc entry, WallLoc exit)
	{
		Vector2 half = Size / 2f;
		foreach (WallLoc side in new WallLoc[] { WallLoc.LEFT, WallLoc.RIGHT, WallLoc.TOP, WallLoc.BOTTOM })
		{
			bool vertical = side == WallLoc.LEFT || side == WallLoc.RIGHT;
			float length = vertical ? Size.y : Size.x + 2f * THICKNESS;
			float along = vertical ? (side == WallLoc.LEFT ? -half.x - THICKNESS / 2f : half.x + THICKNESS / 2f) : (side == WallLoc.BOTTOM ? -half.y - THICKNESS / 2f : half.y + THICKNESS / 2f);
			float start = -length / 2f;
			float gapStart = vertical ? 0f : THICKNESS + 1f;
			float gap = (side == entry || side == exit) ? (vertical ? Mathf.Min(DOOR, Size.y) : DOOR) : 0f;
			makeWall(side, vertical, along, start, start + gapStart, false);
			if (gap > 0)
				makeWall(side, vertical, along, start + gapStart, start + gapStart + gap, true);
			makeWall(side, vertical, along, start + gapStart + gap, -start, false);
		}
	}

	private void makeWall(WallLoc side, bool vertical, float along, float from, float to, bool door)
	{
		if (to - from <= 0.001f) return;
		GameObject wall = new GameObject(door ? "Door" : "Wall");
		wall.layer = LayerMask.NameToLayer("Walls");
		wall.transform.SetParent(transform);
		float middle = (from + to) / 2f;
		wall.transform.localPosition = vertical ? new Vector3(along, middle, 0) : new Vector3(middle, along, 0);
		wall.AddComponent<BoxCollider2D>().size = vertical ? new Vector2(THICKNESS, to - from) : new Vector2(to - from, THICKNESS);
		SpriteRenderer art = wall.AddComponent<SpriteRenderer>();
		if (Manager != null && Manager.Tiles.Length > 0) art.sprite = Manager.Tiles[0];
		WallProperties properties = wall.AddComponent<WallProperties>();
		properties.Parent = this;
		properties.Location = side;
		properties.IsDoor = door;
		if (door) wall.SetActive(_doorsEnabled);
	}

	// Places a breakable crate on the floor; decor alone is art, which is not drawn here
	public void MakeDoodads(bool decorOnly)
	{
		if (decorOnly) return;
		Place(DOODAD, MakeObjectiveLoc(0.6f));
	}

	// The lights are art alone
	public void MakeLights()
	{
	}

	public GameObject Place(string path, Vector3 localPos)
	{
		GameObject thing = (GameObject)Instantiate(AssetManager.Instance.Load(path));
		thing.transform.SetParent(transform);
		thing.transform.localPosition = localPos;
		return thing;
	}

	public void RemoveScouts()
	{
		foreach (EnemyScoutSpawn scout in GetComponentsInChildren<EnemyScoutSpawn>())
			Destroy(scout.gameObject);
	}

	public void SpawnEnemy()
	{
		if (Manager == null || Manager.EnemyList == null) return;
		float rng = Random.Range(0f, 1f);
		float chanceSum = 0f;
		foreach (RoomManager.EnemySpawn spawn in Manager.EnemyList)
		{
			chanceSum += spawn.chance;
			if (rng >= chanceSum) continue;
			GameObject enemy = (GameObject)Instantiate(AssetManager.Instance.Load(spawn.path));
			enemy.transform.SetParent(transform);
			enemy.transform.localPosition = MakeObjectiveLoc(0.8f);
			EnemyAIBase ai = enemy.GetComponent<EnemyAIBase>();
			if (ai != null && Player != null) ai.SetCurrentTarget(Player);
			return;
		}
	}

	void SetDoorsEnabled(bool enabled)
	{
		_doorsEnabled = enabled;
		foreach (WallProperties wall in GetComponentsInChildren<WallProperties>(true))
		{
			if (wall.IsDoor) wall.gameObject.SetActive(_doorsEnabled);
		}
	}
}
