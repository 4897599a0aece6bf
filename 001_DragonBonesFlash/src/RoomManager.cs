using UnityEngine;
using System.Collections.Generic;

// DESC: Generates a random stage: a path of rooms joined by doors within the size and count ranges
// the game manager sets, with the entrance, the exit, and the enemies, civilians, obstacles,
// sensors and reactors that its biases give; a boss level has its boss in the last room
public class RoomManager : MonoBehaviour
{
	public enum RoomState { EMPTY, ENTERED, CLEARED };

	public class EnemySpawn
	{
		public float chance;
		public string path;

		public EnemySpawn(float chance, string path)
		{
			this.chance = chance;
			this.path = path;
		}
	}

	public float EnemyBias;
	public float SensorBias;
	public float ReactorBias;
	public float ObstacleBias;
	public float HorizontalRoomBias;
	public float RescueBias;
	public int SpawnMin;
	public int SpawnMax;
	public int WidthMin;
	public int WidthMax;
	public int HeightMin;
	public int HeightMax;
	public int RoomsMin;
	public int RoomsMax;
	public int EnemiesMin;
	public int EnemiesMax;
	public List<EnemySpawn> EnemyList = new List<EnemySpawn>();

	public Vector3 EntrancePos;

	private int _tileSet = 1;
	private Sprite[] _tiles = new Sprite[0];

	// Prefabs of the objects placed in the rooms
	public const string EXIT = "LevelDesign/GameStage/Objects/Exit";
	public const string OBSTACLE = "LevelDesign/GameStage/Objects/Obstacle";
	public const string SENSOR = "LevelDesign/GameStage/Objects/Sensor";
	public const string REACTOR = "LevelDesign/GameStage/Objects/Reactor";
	public const string CIVILIAN = "Civilian";
	// The five bosses, BOSS + 1 to BOSS + 5, as GameManager.NextBossEnemy picks them (0.2 to 1.0)
	public const string BOSS = "Enemies/Bosses/Boss";

	public Sprite[] Tiles { get { return _tiles; } }

	// Picks the tileset's art that the walls are drawn with
	public void MakeStageAssets(int tileSet)
	{
		_tileSet = tileSet;
		_tiles = AssetManager.Instance.LoadSpriteAtlas("Atlases/Stage" + _tileSet + "Tiles");
	}

	// Lays out a path of rooms from the entrance to the exit: each room is joined by a door to the
	// next one, which stands on its right (by HorizontalRoomBias) or above it. A step right keeps
	// the floor, a step up keeps the left side, so no room overlaps one laid before. A room's area
	// (its trigger on the Rooms layer) holds its walls too, so the areas of joined rooms touch.
	public void Generate(GameObject stage)
	{
		int rooms = Random.Range(RoomsMin, RoomsMax + 1);
		List<RoomBehaviour> made = new List<RoomBehaviour>();
		List<bool> rightOf = new List<bool>();
		float left = 0f;
		float floor = 0f;
		for (int i = 0; i < rooms; ++i)
		{
			GameObject room = new GameObject("Room" + i);
			room.layer = LayerMask.NameToLayer("Rooms");
			room.transform.SetParent(stage.transform);
			RoomBehaviour behaviour = room.AddComponent<RoomBehaviour>();
			behaviour.Manager = this;
			behaviour.Size = new Vector2(Random.Range(WidthMin, WidthMax + 1), Random.Range(HeightMin, HeightMax + 1));
			if (i > 0)
			{
				RoomBehaviour last = made[i - 1];
				bool horizontal = Random.value < HorizontalRoomBias;
				if (horizontal)
					left += last.Size.x + 2f * RoomBehaviour.THICKNESS;
				else
					floor += last.Size.y + 2f * RoomBehaviour.THICKNESS;
				rightOf.Add(horizontal);
			}
			room.transform.localPosition = new Vector3(left + behaviour.Size.x / 2f, floor + behaviour.Size.y / 2f, 0);
			BoxCollider2D area = room.AddComponent<BoxCollider2D>();
			area.isTrigger = true;
			area.size = behaviour.Size + new Vector2(2f, 2f) * RoomBehaviour.THICKNESS;
			made.Add(behaviour);
		}

		for (int i = 0; i < rooms; ++i)
		{
			RoomBehaviour room = made[i];
			RoomBehaviour.WallLoc entry = (i == 0) ? RoomBehaviour.WallLoc.ALL : (rightOf[i - 1] ? RoomBehaviour.WallLoc.LEFT : RoomBehaviour.WallLoc.BOTTOM);
			RoomBehaviour.WallLoc exit = (i == rooms - 1) ? RoomBehaviour.WallLoc.ALL : (rightOf[i] ? RoomBehaviour.WallLoc.RIGHT : RoomBehaviour.WallLoc.TOP);
			room.MakeWalls(entry, exit);
			room.MakeDoodads(false);
			room.MakeLights();

			if (i == rooms - 1)
				room.Place(EXIT, new Vector3(room.Size.x / 2f - 2f, -room.Size.y / 2f + 1f, 0));
			if (i == rooms - 1 && (GameManager.Instance.Mode == GameMode.BOSSRUSH || GameManager.Instance.IsCampaignBoss()))
				room.Place(BOSS + Mathf.RoundToInt(GameManager.Instance.NextBossEnemy() * 5f), new Vector3(0, -room.Size.y / 2f + 1f, 0));
			if (i == 0)
			{
				EntrancePos = room.transform.position + new Vector3(-room.Size.x / 2f + 2f, -room.Size.y / 2f + 1f, 0);
				GameObject entrance = new GameObject("Entrance");
				entrance.transform.SetParent(room.transform);
				entrance.transform.position = EntrancePos;
				continue;
			}

			if (Random.value < RescueBias)
				room.Place(CIVILIAN, room.MakeObjectiveLoc(0.8f));
			if (Random.value < ObstacleBias)
				room.Place(OBSTACLE, room.MakeObjectiveLoc(0.5f));
			if (Random.value < SensorBias)
				room.Place(SENSOR, new Vector3(0, room.Size.y / 2f - 1f, 0));
			if (Random.value < ReactorBias)
				room.Place(REACTOR, room.MakeObjectiveLoc(0.8f));
			if (Random.value < EnemyBias)
			{
				int enemies = Random.Range(EnemiesMin, EnemiesMax + 1);
				for (int e = 0; e < enemies; ++e)
					room.SpawnEnemy();
			}
			if (SpawnMax > 0 && EnemyList.Count > 0)
				room.gameObject.AddComponent<RoomSpawnRuntime>().SpawnOnEnter = true;
		}
	}
}
