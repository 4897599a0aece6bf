using UnityEngine;
using System.Collections.Generic;

// DESC: Generates a random stage: a row of rooms within the size and count ranges the game manager
// sets, with the enemy mix it hands over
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

	public void MakeStageAssets(int tileSet)
	{
		_tileSet = tileSet;
	}

	public void Generate(GameObject stage)
	{
		int rooms = Random.Range(RoomsMin, RoomsMax + 1);
		float x = 0f;
		for (int i = 0; i < rooms; ++i)
		{
			GameObject room = new GameObject("Room" + i);
			room.transform.SetParent(stage.transform);
			RoomBehaviour behaviour = room.AddComponent<RoomBehaviour>();
			behaviour.Manager = this;
			behaviour.Size = new Vector2(Random.Range(WidthMin, WidthMax + 1), Random.Range(HeightMin, HeightMax + 1));
			x += behaviour.Size.x / 2f;
			room.transform.localPosition = new Vector3(x, 0, 0);
			x += behaviour.Size.x / 2f;
			if (i == 0)
				EntrancePos = room.transform.position + new Vector3(-behaviour.Size.x / 2f + 1f, -behaviour.Size.y / 2f + 1f, 0);
			int enemies = Random.Range(EnemiesMin, EnemiesMax + 1);
			for (int e = 0; i > 0 && e < enemies; ++e)
				behaviour.SpawnEnemy();
		}
	}
}
