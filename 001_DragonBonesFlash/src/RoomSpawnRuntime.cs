/*
 * Spawns enemies into a room the first time a player enters it or first leaves it, depending on
 * SpawnOnEnter and SpawnOnExit. A coroutine checks the room area for players every quarter second.
 * A change from empty to occupied calls doEnter, and the reverse calls doExit. Each of these
 * spawns a random batch through teleportEnemy when fewer than three enemies are already inside.
 * teleportEnemy shows a teleport particle, then after a delay rolls and places an enemy, points it
 * at the player that triggered entry, adds an on-screen locator and knocks nearby players away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RoomState = RoomManager.RoomState;
public class RoomSpawnRuntime : MonoBehaviour
{
    public bool SpawnOnEnter = false;
    public bool SpawnOnExit = false;

    private RoomBehaviour _behaviour = null;
    /// <summary>
    /// Set once the enter handler has run, so spawning on enter happens at most once per component;
    /// nothing clears it.
    /// </summary>
    private bool _didEnter = false;
    private bool _didExit = false;
    /// <summary>
    /// True while the last check found a player; searchPlayer acts only when this differs from the
    /// new result.
    /// </summary>
    private bool _hasPlayer = false;

    /// <summary>
    /// Loaded in Awake so it is ready before any spawn; one particle is instantiated per spawned
    /// enemy.
    /// </summary>
    private UnityEngine.Object _spawnParticle = null;
    private GameObject _player = null;
    /// <summary>
    /// Most recently rolled enemy; each roll overwrites it, so delayed work that needs a specific
    /// enemy keeps its own reference.
    /// </summary>
    private GameObject _enemy = null;
    private void Awake()
	{
        _spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
	}

    void Start()
    {
        _behaviour = gameObject.GetComponent<RoomBehaviour>();
        _didEnter = false;
        _didExit = false;
        _hasPlayer = false;
        StartCoroutine(searchLoop());
    }

    private void rollEnemy()
	{
        string enemyId = "";
        // Picks a spawn by cumulative chance: with chances 0.5 and 0.3, a roll of 0.6 passes the
        // first entry (sum 0.5) and stops at the second (sum 0.8); if the roll is not below the
        // total, the loop ends on the last entry, which is then used.
        float rng = UnityEngine.Random.Range(0f, 1f);
        float chanceSum = 0f;
		foreach (RoomManager.EnemySpawn spawn in _behaviour.Manager.EnemyList)
		{
            chanceSum += spawn.chance;
            enemyId = spawn.path;
            if (rng < chanceSum)
			{
                break;
			}
		}
        // The new enemy stays inactive until teleportEnemy positions and enables it.
        _enemy = (GameObject)Instantiate(AssetManager.Instance.Load(enemyId));
        _enemy.SetActive(false);
	}

    IEnumerator searchLoop()
    {
        while (gameObject != null)
        {
            searchPlayer();
            yield return new WaitForSeconds(0.25f);
        }
    }

    private void searchPlayer()
    {
        // Half extents around the room centre; with SpawnOnExit the width shrinks to a fifth, so a
        // 10-wide room checks only 1 unit either side, and exit fires once the player leaves that
        // central strip.
        Vector2 size = _behaviour.Size / 2f;
        if (SpawnOnExit) size.x *= 0.2f;
        Collider2D[] players = Physics2D.OverlapAreaAll(
            new Vector2(gameObject.transform.position.x - size.x, gameObject.transform.position.y - size.y),
            new Vector2(gameObject.transform.position.x + size.x, gameObject.transform.position.y + size.y),
            1 << LayerMask.NameToLayer("Players"));
        if (!_hasPlayer && (players.Length != 0))
        {
            doEnter();
            // The first overlapping player becomes the target handed to enemies spawned later.
            _player = players[0].gameObject;
            _hasPlayer = true;
        }
        else if (_hasPlayer && (players.Length == 0))
        {
            doExit();
            _hasPlayer = false;
        }
    }

    private int enemyCount()
    {
        Vector2 size = _behaviour.Size / 2f;
        Collider2D[] enemies = Physics2D.OverlapAreaAll(
            new Vector2(gameObject.transform.position.x - size.x, gameObject.transform.position.y - size.y),
            new Vector2(gameObject.transform.position.x + size.x, gameObject.transform.position.y + size.y),
            1 << LayerMask.NameToLayer("Enemies"));
        return enemies.Length;
	}

    private void doEnter()
	{
        // _didEnter is set even when nothing spawns, so a player who enters while three or more
        // enemies are present uses up the one chance.
        if (!_didEnter && SpawnOnEnter && (enemyCount() < 3))
        {
            // Integer Random.Range excludes its upper bound, hence the +1: SpawnMin 2 and SpawnMax
            // 4 yield 2, 3 or 4 enemies.
            int spawnCount = UnityEngine.Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax + 1);
            for (int i = 0; i < spawnCount; ++i)
                teleportEnemy();
        }
        _didEnter = true;
	}

    private void doExit()
    {
        // Same rules as doEnter, applied the first time the player leaves the checked area.
        if (!_didExit && SpawnOnExit && (enemyCount() < 3))
        {
            int spawnCount = UnityEngine.Random.Range(_behaviour.Manager.SpawnMin, _behaviour.Manager.SpawnMax + 1);
            for (int i = 0; i < spawnCount; ++i)
                teleportEnemy();
        }
        _didExit = true;
    }

    private void teleportEnemy()
	{ 
        // spawnPos is an offset from the room's position; a zero result skips this enemy entirely.
        Vector3 spawnPos = _behaviour.MakeObjectiveLoc(.5f);
        if (spawnPos == Vector3.zero) return;
        spawnPos.y += 0.35f;
        Collider2D[] otherSpawnablesCol = Physics2D.OverlapCircleAll(spawnPos + gameObject.transform.position, 1f,
            1 << LayerMask.NameToLayer("Destructibles"));
        foreach (Collider2D cs in otherSpawnablesCol)
        {
            if (cs.gameObject.GetComponent<Crate>()) // teleports a slightly higher from crates, its a better alternative to checking where the crate is
            {
                spawnPos.y += 2;
                break;
            }
        }

        // The particle appears about one frame later and the enemy after 0.6 seconds, so the
        // teleport effect plays before the enemy shows up.
        LeanTween.delayedCall(0.016f, () =>
        {
            // The delayed callbacks can run after the room is gone, so each one checks it still
            // exists.
            if (gameObject != null)
            {
                GameObject particle = (GameObject)Instantiate(_spawnParticle, spawnPos + gameObject.transform.position,
                    new Quaternion(0, 0, 0, 0));
                particle.transform.SetParent(GameObject.Find("GameStage").transform);
            }
        });

        LeanTween.delayedCall(0.6f, () =>
        {
            if (gameObject != null)
            {
                rollEnemy();
                _enemy.SetActive(true);
                _enemy.GetComponent<Entity>().timeOut = -1f;
                // Parented to the room so spawnPos works as a local position, matching the world
                // position where the particle was placed.
                _enemy.transform.SetParent(gameObject.transform);
                _enemy.transform.localPosition = spawnPos;
                _enemy.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));
                if (_enemy.GetComponent<ShootBase>())
                {
                    // Shooting stays off for one second after arrival.
                    _enemy.GetComponent<ShootBase>().enabled = false;
                }

                EnemyAIBase enemyAI = _enemy.GetComponent<EnemyAIBase>();
                if (enemyAI != null)
                {
                    enemyAI.SetCurrentTarget(_player);
                }

                // Captured locally because a later spawn's rollEnemy can replace _enemy before
                // this one-second callback runs.
                GameObject spawnedEnemy = _enemy;
                LeanTween.delayedCall(1f, () =>
                {
                    if (spawnedEnemy != null && spawnedEnemy.GetComponent<ShootBase>() != null)
                    {
                        spawnedEnemy.GetComponent<ShootBase>().enabled = true;
                    }
                });
                // adding knockback to player further from the spawn location
                GameObject locator = (GameObject)Instantiate(AssetManager.Instance.Load("UI/InGame/EnemyPointer"));
                locator.transform.SetParent(
                    GameObject.Find("CanvasUI").transform.Find("Locators").transform);
                GOMacros.SetScale(locator, 0.7f, 0.7f, 1);
                locator.GetComponent<EnemyLocator>().AutoUpdate = false;
                locator.GetComponent<EnemyLocator>().Target = _enemy;
                //calculate knockback 
                Collider2D[] players = Physics2D.OverlapCircleAll(_enemy.transform.position, 2f,
                    1 << LayerMask.NameToLayer("Players"));
                // Each player within 2 units gets 4 units/s sideways and 6 upward; the sign of the
                // angle's cosine picks the side, so 30 degrees gives +4 and 150 degrees gives -4.
                foreach (Collider2D colPl in players)
                {
                    float deg = GOMacros.getAngleTo(_enemy, colPl.gameObject);
                    float dir = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * deg));
                    colPl.gameObject.GetComponent<CollisionControl2D>().setVelocityX(dir * 4f);
                    colPl.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6f);
                    colPl.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
                }
            }
        });
    }
}
