// Combat: the player's alien walks, jumps and grabs a wall through PlayerControl, CharControl and CollisionControl2D; its clone follows; the camera follows.
using Rewired;
using UnityEngine;
using Xunit;

public class PlayerControlTests
{
    [Fact]
    public void AlienWalksToAWallJumpsGrabsItAndIsFollowed()
    {
        FreshGame.Start("RandomMission");
        GameScene.RegisterPrefabs();
        GameScene.Build();
        WeaponTests.Wall(new Vector3(0, -1.75f, 0), new Vector2(40, 1));
        WeaponTests.Wall(new Vector3(5, 3, 0), new Vector2(1, 10));
        var alien = WeaponTests.Standing(GameScene.Alien(0, Vector3.zero));
        var clone = WeaponTests.Standing(GameScene.Alien(1, new Vector3(-1, 0, 0)));
        // as the rescue power-up joins a clone to the chain
        clone.GetComponent<CharControl>().ReceivePlayerInput = false;
        clone.GetComponent<CharControl>().CloneNumber = 0;
        alien.GetComponent<CharControl>().CloneAdd(clone);
        var camera = Camera.main.GetComponent<CameraTarget>();
        camera.TargetObject = alien;
        Player player = ReInput.players.GetPlayer(0);

        player.SetAxis("Walk", 1);
        Frames.RunUntil(() => alien.GetComponent<CollisionControl2D>().FrameCollisions.right, 300);
        Assert.InRange(alien.transform.position.x, 3.4f, 4f);
        Assert.True(alien.GetComponent<CollisionControl2D>().FrameCollisions.below);

        player.SetButton("Jump", true);
        Frames.RunUntil(() => alien.transform.position.y > 1, 60);
        player.SetButton("Jump", false);
        Frames.RunUntil(() => alien.GetComponent<CharControl>().WallStick, 120);

        player.SetAxis("Walk", 0);
        Frames.RunUntil(() => alien.GetComponent<CollisionControl2D>().FrameCollisions.below, 600);
        Frames.RunUntil(() => Mathf.Abs(clone.transform.position.x - alien.transform.position.x) < 2.5f, 300);
        Assert.InRange(Camera.main.transform.position.x, 2f, 7f);
    }
}
