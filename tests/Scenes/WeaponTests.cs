// Combat: each alien's weapon, as GameManager.CreateAlien gives it, targets, fires and damages an enemy.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WeaponTests
{
    static GameObject Enemy(Vector3 position)
    {
        var enemy = new GameObject("Soldier", typeof(BoxCollider2D), typeof(CollisionControl2D));
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = position;
        var entity = enemy.AddComponent<Entity>();
        entity.health = 1000;
        return enemy;
    }

    [Fact]
    public void EachAliensWeaponDamagesAnEnemyInRange()
    {
        var log = new List<string>();
        Application.LogCallback keep = (c, s, t) => { if (t == LogType.Exception) log.Add(c + "\n" + s); };
        Application.logMessageReceived += keep;
        var unhurt = new List<string>();
        for (int i = 0; i < 13; i++)
        {
            FreshGame.Start("RandomMission");
            GameScene.RegisterPrefabs();
            GameScene.Build();
            var alien = GameManager.Instance.CreateAlien(i);
            alien.SetActive(true);
            alien.transform.SetParent(GameObject.Find("GameStage").transform);
            var enemy = Enemy(new Vector3(2, 0, 0)).GetComponent<Entity>();
            for (int f = 0; f < 300 && enemy != null && enemy.GetHealth() == enemy.GetMaxHealth(); f++) Engine.Step(1f / 60f);
            if (enemy != null && enemy.GetHealth() == enemy.GetMaxHealth()) unhurt.Add(alien.name + " " + alien.GetComponent<ShootBase>());
        }
        Application.logMessageReceived -= keep;
        Assert.True(log.Count == 0, string.Join("\n----\n", log.GetRange(0, System.Math.Min(4, log.Count))));
        Assert.Empty(unhurt);
    }
}
