using UnityEngine;

// DESC: One room of a generated stage: its size, the player in it, and the enemies, doodads and
// lights it places
public class RoomBehaviour : MonoBehaviour
{
	public enum WallLoc { ALL, TOP, BOTTOM, LEFT, RIGHT };

	public RoomManager Manager;
	public GameObject Player;
	public Vector2 Size { get; set; }

	private bool _doorsEnabled = false;

	// A random spot on the room's floor, within the given part of its width, relative to the room
	public Vector3 MakeObjectiveLoc(float widthPart)
	{
		if (Size.x <= 0 || Size.y <= 0) return Vector3.zero;
		float half = Size.x * widthPart / 2f;
		return new Vector3(Random.Range(-half, half), -Size.y / 2f + 1f, 0);
	}

	public void MakeDoodads(bool decorOnly)
	{
	}

	public void MakeLights()
	{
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
		float val = 0f;
		foreach (RoomManager.EnemySpawn spawn in Manager.EnemyList)
		{
			val += spawn.chance;
			if (rng >= val) continue;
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
