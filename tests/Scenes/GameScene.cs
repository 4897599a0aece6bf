// Test helper: the objects that a level's scene and its prefabs would hold, built with the
// stand-ins (scenes and prefabs are not written). Prefabs are registered under the Resources
// paths that the game loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Prefab(string path, params Type[] components)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, go);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>The prefabs that aliens, enemies and their weapons load.</summary>
    public static void RegisterPrefabs()
    {
        Prefab("UI/GAv4", typeof(GoogleAnalyticsV4));
        var lifebar = Prefab("Sprites/Lifebar/Lifebar");
        Child(lifebar, "Dim", typeof(SpriteRenderer));
        var bar = lifebar.AddComponent<LifebarScript>();
        bar.HealthBar = Child(lifebar, "Health", typeof(SpriteRenderer));
        bar.ShieldBar = Child(lifebar, "Shield", typeof(SpriteRenderer));
        foreach (string path in new[] { "Particles/AlienImpact", "Particles/CoinGet", "Particles/EnemyShoot", "Particles/GalakZ/AlienDeath",
            "Particles/GalakZ/EnemyBulletExp", "Particles/GalakZ/GalakZ", "Particles/GalakZ/StarPop", "Particles/JumpDust/JumpDust",
            "Particles/abduct/abduct_anim", "Particles/disintegrate/Disintegrate", "Particles/teleport/teleport_anim",
            "Particles/teleport_weld/tp_anim", "Particles/x2", "Jetpack", "YellowExplosion", "FireBlast" })
            Prefab(path, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        Child(Resources.Load<GameObject>("Particles/AlienImpact"), "Sparks", typeof(ParticleSystem));
        foreach (string part in new[] { "Direction", "SpriteBot", "SpriteDirection" })
            Child(Resources.Load<GameObject>("Particles/JumpDust/JumpDust"), part, typeof(ParticleSystem));
        Prefab("WallJumpIndicator", typeof(SpriteRenderer));
        var floating = Prefab("UI/InGame/FloatingText", typeof(RectTransform));
        Child(floating, "Text", typeof(RectTransform), typeof(Text));
        floating.AddComponent<FloatingTextScript>();
        Prefab("UI/InGame/EnemyPointer", typeof(RectTransform), typeof(Image)).AddComponent<EnemyLocator>();
        // The projectiles' sprite sheet: its cells are art, so blank sprites stand in.
        foreach (string cell in new[] { "Brick", "razor_projectile", "boss_missile_big", "boss_rocket" })
        {
            var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            sprite.name = cell;
            Resources.Register("Atlases/Projectiles/" + cell, sprite);
        }

        var coin = Prefab("LevelDesign/GameStage/Objects/Coins", typeof(BoxCollider2D), typeof(CollisionControl2D));
        coin.AddComponent<PickUpCoin>();
        var powerup = Prefab("PowerUp", typeof(BoxCollider2D), typeof(CollisionControl2D));
        Child(powerup, "Icon", typeof(SpriteRenderer));
        powerup.AddComponent<PickupPowerup>();

        var bullet = Prefab("Bullet", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(CollisionControl2D));
        var shot = bullet.AddComponent<Bullet>();
        shot.ParticleSmoke = Child(bullet, "Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        shot.ParticleTrail = Child(bullet, "Trail", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Child(bullet, "Glow", typeof(SpriteRenderer));
        bullet.GetComponent<BoxCollider2D>().isTrigger = true;
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.25f, 0.25f);
        var growth = Prefab("Growth", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CollisionControl2D));
        growth.GetComponent<BoxCollider2D>().isTrigger = true;
        growth.AddComponent<GrowPassive>();

        // The soldier that the gunship boss summons.
        var soldier = Prefab("Enemies/SoldierHunter", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CollisionControl2D));
        soldier.tag = "Enemy";
        soldier.layer = LayerMask.NameToLayer("Enemies");
        foreach (Type t in new[] { typeof(Entity), typeof(EnemyAIChase), typeof(SoldierShoot) }) soldier.AddComponent(t);

        // The alien: its body with physics, life and control, and the rig that DragonBones draws.
        var alien = Prefab("PlayerSprite", typeof(BoxCollider2D));
        alien.tag = "Player";
        alien.layer = LayerMask.NameToLayer("Players");
        var head = Child(alien, "HeadRotation");
        Child(head, "PlayerSprite", typeof(SpriteRenderer), typeof(Animator));
        alien.AddComponent<CollisionControl2D>();
        alien.AddComponent<PreloadInterface>();
        alien.AddComponent<Entity>().timeOut = -1;
        alien.AddComponent<AnimatorAliens>();
        alien.AddComponent<PlayerControl>();
        var control = alien.AddComponent<CharControl>();
        control.MaxJumps = 2;
        control.CloneNumber = -1;
        control.ReceivePlayerInput = true;
        // What the alien's prefab holds before it starts: the rig's renderer, and the buff list that the power list shows.
        alien.GetComponent<AnimatorAliens>().SprRenderer = head.transform.Find("PlayerSprite").GetComponent<SpriteRenderer>();
        alien.AddComponent<BuffList>();
    }

    /// <summary>An alien as GameManager makes it, placed on the stage and started as OnSceneStart starts the one that the player controls.</summary>
    public static GameObject Alien(int index, Vector3 position)
    {
        var alien = GameManager.Instance.CreateAlien(index);
        alien.SetActive(true);
        alien.transform.SetParent(GameObject.Find("GameStage").transform);
        alien.transform.position = position;
        Engine.Step(1f / 60f);
        alien.GetComponent<CharControl>().CloneInit();
        return alien;
    }

    /// <summary>A level's scene: Main Camera with its handlers, the stage, the canvases.</summary>
    public static void Build()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioManager), typeof(CameraTarget), typeof(RoomManager), typeof(UISceneHandler));
        camera.tag = "MainCamera";
        new GameObject("DragonBones", typeof(DragonBonesManager));
        var stage = new GameObject("GameStage");
        // The level's bounds: a unit outside every room is out of the world.
        var room = Child(stage, "Room", typeof(BoxCollider2D));
        room.layer = LayerMask.NameToLayer("Rooms");
        room.GetComponent<BoxCollider2D>().isTrigger = true;
        room.GetComponent<BoxCollider2D>().size = new Vector2(100000, 100000);
        Child(stage, "Objects");
        Child(stage, "Enemies");
        var ui = new GameObject("CanvasUI", typeof(RectTransform), typeof(Canvas));
        Child(ui, "HitFlash", typeof(RectTransform), typeof(Image));
        Child(ui, "LVL", typeof(RectTransform), typeof(Text));
        Child(ui, "Coins", typeof(RectTransform), typeof(Text));
        Child(ui, "Locators", typeof(RectTransform));
        var powers = Child(ui, "Power List", typeof(RectTransform));
        Child(powers, "Text", typeof(RectTransform), typeof(Text));
        powers.AddComponent<PowerListHandler>();
        new GameObject("CanvasTransition", typeof(RectTransform), typeof(Canvas));
    }
}
