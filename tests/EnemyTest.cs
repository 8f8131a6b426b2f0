/*
 * Plays the tutorial level through the host's frame loop and checks combat: enemy bullets, melee
 * and slam attacks, sight and alerting, explosions with their falloff and headshots, the player's
 * death, enemy death, spawners and doors. Each test begins with NewGame, places the player and the
 * level's one enemy by hand, runs time with Engine.Run or Engine.Frame, and then reads health,
 * cooldowns, velocities and flags. Enemy(x) is called again whenever the same enemy must be placed
 * anew. Explode builds a bare explosion object and runs exactly one frame, and its caller reads
 * the results right after that.
 */
using UnityEngine;
using Xunit;

// The player hurt and killed, enemies, explosions.
public class EnemyTest : GameTest
{
    /// <summary>
    /// The lookup runs again on every use, so after a scene reload it gives the new player's
    /// transform and not the old one.
    /// </summary>
    static Transform Player => Find<Player2D>().transform;

    // the level's enemy, standing still at x
    static Enemy Enemy(float x)
    {
        Enemy enemy = Find<Enemy>();
        enemy.transform.position = new Vector3(x, 0);
        enemy.speed = new Vector2();
        return enemy;
    }

    static void Explode(float x, float y)
    {
        var explosion = new GameObject("Explosion");
        explosion.transform.position = new Vector3(x, y);
        // AnimationCurve.Linear(0, 0, 1, 1) evaluates to its input between 0 and 1 in the stub
        // (0.25 gives 0.25), and it gives 0 below 0 and 1 above 1.
        explosion.AddComponent<Explosion>().damageDissapation = AnimationCurve.Linear(0, 0, 1, 1);
        Engine.Frame();
    }

    [Fact]
    public void AnEnemysBulletHurtsThePlayer()
    {
        NewGame();
        Enemy(6).cooldown = 500;
        Engine.Run(2);
        Assert.Equal(90, game.playerData.health);

        // --- a bullet hurts nothing behind it ---
        EnemyBullet bullet = Object.Instantiate(Find<Enemy>().attacks[0].prefab, new Vector3(100, 3), Quaternion.identity).GetComponent<EnemyBullet>();
        bullet.damage = 10;
        bullet.rb.velocity = new Vector2(20, 0);
        Engine.Run(0.2f);
        // After 0.2 s at 20 units per second the bullet is near x 104, so the player at x 101 is
        // behind it. The next 0.1 s carries it further on, and health must stay at 90.
        Player.position = new Vector3(101, 3);
        Engine.Run(0.1f);
        Assert.Equal(90, game.playerData.health);
    }

    [Fact]
    public void AnExplosionHurtsMoreNearItsCentreThanAtItsEdge()
    {
        NewGame();
        Player.position = new Vector3(-50, 1);
        Enemy enemy = Enemy(40);
        // Health this large keeps the enemy alive through the blast, so its loss can be read as
        // 10000 minus what is left.
        enemy.health = 10000;
        // The blast at x 48 is 8 units from the enemy at 40, the edge case, and the blast at 41 is
        // 1 unit away. The push direction is body minus blast, 40 - 48 = -8, so the enemy moves
        // left.
        Explode(48, 0);
        int atTheEdge = 10000 - enemy.health;
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x < 0); // pushed away

        enemy = Enemy(40);
        enemy.health = 10000;
        Explode(41, 0);
        Assert.True(10000 - enemy.health > atTheEdge);
    }

    [Fact]
    public void ThePlayersDeathRunsDieOnceAndLoadsTheLastSave()
    {
        NewGame();
        Player.position = new Vector3(-1, 1);
        // Input converts "false" to the parameter type of Save, so this saves the player at x -1.
        // The death below loads this save back.
        Program.Input("PauseMenuManager.Save false");
        int deaths = 0;
        game.onDie.AddListener(() => deaths++);
        Player.position = new Vector3(-4, 1);
        // 150 damage takes health below zero and starts Die once. The second hit finds dead
        // already set in Player2D and starts nothing, which the deaths counter checks.
        Find<Player2D>().Damage(150);
        Find<Player2D>().Damage(10);
        Assert.Equal(0.3f, Time.timeScale);

        Engine.Run(2.5f);
        Assert.Equal(1, deaths);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(100, game.playerData.health);
        Assert.Equal(new Vector3(-1, 1), Player.position);

        // --- in endless mode the scene restarts and the death is counted: two or more pick an easier difficulty ---
        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        game.playerData.deaths = 1;
        Transform player = Player;
        Find<Player2D>().Damage(100);
        Engine.Run(2.5f);
        Assert.Equal("LEVEL ENDLESS", Scene);
        // A different transform shows that the scene was loaded anew, not that the old player was
        // moved back.
        Assert.NotSame(player, Player);
        Assert.Equal(game.difficulties[0].enemyDamageMultiplier, game.difficulty.enemyDamageMultiplier);
    }

    [Fact]
    public void AnEnemySeesThePlayerOnlyInItsFieldOfViewAndNotThroughCoverThenAlertsItsNeighbours()
    {
        NewGame();
        Enemy enemy = Enemy(6);
        Enemy neighbour = Object.Instantiate(game.enemyPrefabs[0], new Vector3(8, 0), Quaternion.identity).GetComponent<Enemy>();
        neighbour.FOV = 0;
        enemy.FOV = 0;
        Engine.Run(0.1f);
        Assert.Equal(0, enemy.cooldown);

        // The wall stands on the Ground layer at (3, 1.2), between the player at the start and the
        // enemy at x 6. With FOV now 360, only the cover can keep the cooldown at 0.
        var cover = new GameObject("Wall") { layer = Scenes.Ground };
        cover.AddComponent<CircleCollider2D>().transform.position = new Vector3(3, 1.2f);
        enemy.FOV = 360;
        Engine.Run(0.1f);
        Assert.Equal(0, enemy.cooldown);

        Object.Destroy(cover);
        Engine.Run(0.1f);
        Assert.True(enemy.cooldown > 400);
        // The neighbour still has FOV 0, so a cooldown of its own can only come from being
        // alerted.
        Assert.True(neighbour.cooldown > 500);
    }

    [Fact]
    public void MeleeHitsOnlyInReachAndSlamHitsOnBothSides()
    {
        NewGame();
        Enemy enemy = Enemy(6);
        EnemyAttack[] attacks = enemy.attacks;
        // Only one attack is kept at a time, so the hits below come from that attack alone.
        enemy.attacks = new[] { attacks[1] };
        Player.position = new Vector3(4.5f, 1);
        // For one frame the player stands 1.5 units from the enemy, and is then moved away before
        // the blow can land.
        Engine.Frame();
        Player.position = new Vector3(2, 1); // out of reach before the blow lands
        Engine.Run(0.5f);
        Assert.Equal(100, game.playerData.health);
        Player.position = new Vector3(4.5f, 1);
        Engine.Run(1);
        Assert.Equal(90, game.playerData.health);

        enemy.attacks = new[] { attacks[2] };
        Engine.Run(2);
        Assert.Equal(70, game.playerData.health);
        // x 7.5 is on the enemy's other side (it stands at 6), and there the health must fall
        // another 20, from 70 to 50.
        Player.position = new Vector3(7.5f, 1);
        Engine.Run(2);
        Assert.Equal(50, game.playerData.health);
    }

    [Fact]
    public void AKilledEnemyTurnsItsCollidersOffAndInEndlessModeLeavesTheList()
    {
        NewGame();
        Enemy enemy = Find<Enemy>();
        enemy.Damage(10);
        Engine.Frame();
        Assert.Equal(0.4f, enemy.GetComponentsInChildren<SpriteRenderer>()[0].size.x, 3);
        enemy.Damage(100);
        Assert.True(enemy.dead);
        Assert.All(enemy.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.Contains(enemy, game.enemies);

        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        enemy = Find<Enemy>();
        enemy.Damage(100);
        Assert.DoesNotContain(enemy, game.enemies);
    }

    [Fact]
    public void AnEnemySpawnerAppliesItsMultipliers()
    {
        NewGame();
        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        // No argument follows the method name, so each parameter of Spawn, if it has any, gets its
        // default value.
        Program.Input("EnemySpawner.Spawn");
        Engine.Frame();
        // The spawned enemy is taken to be the last one added to game.enemies.
        Enemy spawned = game.enemies[game.enemies.Count - 1];
        Assert.Equal(1, spawned.id);
        Assert.Equal(100, spawned.health);
        Assert.Equal(20, spawned.damage);
    }

    [Fact]
    public void AnEnemyOpensAnUnlockedDoorItRunsIntoButNotALockedOne()
    {
        NewGame();
        Player.position = new Vector3(50, 1);
        Door door = Find<Door>();
        door.locked = true;
        // Starting at -5.9 and moving left at 5 units per second, the enemy covers about 0.5 units
        // in 0.1 s.
        Enemy enemy = Enemy(-5.9f);
        enemy.GetComponent<Rigidbody2D>().velocity = new Vector2(-5, 0);
        Engine.Run(0.1f);
        Assert.False(door.open);

        door.locked = false;
        // One frame at x -3 takes the enemy away from the door, so the second run reaches the door
        // afresh.
        enemy = Enemy(-3);
        Engine.Frame();
        enemy = Enemy(-5.9f);
        enemy.GetComponent<Rigidbody2D>().velocity = new Vector2(-5, 0);
        Engine.Run(0.1f);
        Assert.True(door.open);
    }

    [Fact]
    public void AnExplosionHurtsEachThingByItsTag()
    {
        NewGame();
        Enemy enemy = Enemy(105);
        // The head colliders are turned off, so that only body hits count. They are turned on
        // again for the headshot part.
        enemy.transform.GetChild(0).GetComponent<Collider2D>().enabled = false;
        Boss boss = Find<Boss>();
        boss.transform.position = new Vector3(95, 0);
        boss.transform.GetChild(0).GetComponent<Collider2D>().enabled = false;
        Destroyable crate = Find<Destroyable>();
        crate.transform.position = new Vector3(100, 5);
        Player.position = new Vector3(100, -5);
        EnemyBullet bullet = Object.Instantiate(enemy.attacks[0].prefab, new Vector3(100, 3), Quaternion.identity).GetComponent<EnemyBullet>();
        // The remains are checked with == null, because a destroyed Unity object compares equal to
        // null.
        var remains = new GameObject("Remains") { tag = "DeadBoss" };
        remains.AddComponent<CircleCollider2D>().transform.position = new Vector3(100, -3);
        remains.AddComponent<DeadBoss>();

        // The enemy, the boss, the crate and the player all stand 5 units from (100, 0), so their
        // different losses cannot come from distance. The bullet and the remains stand 3 units
        // away.
        Explode(100, 0);
        Assert.Equal(25, enemy.health);
        Assert.Equal(469, boss.health);
        Assert.Equal(19, crate.health);
        Assert.Equal(75, game.playerData.health);
        Assert.True(bullet.GetComponent<Animator>().GetBool("Die"));
        Assert.True(remains == null);

        // --- a headshot multiplies the damage and plays the headshot sound ---
        enemy.transform.GetChild(0).GetComponent<Collider2D>().enabled = true;
        // By the stub's Create, 4410 samples at 44100 Hz give a clip 0.1 s long.
        enemy.headShotSound = AudioClip.Create("Headshot", 4410, 1, 44100, false);
        // The same enemy is placed again with 5000 health. The blast at y 1.8 is raised to reach
        // its head collider, which is enabled again.
        Enemy(105).health = 5000;
        Explode(105, 1.8f);
        Assert.True(5000 - enemy.health >= 50 * enemy.headshotMultiplier);
        Assert.Same(enemy.headShotSound, enemy.GetComponents<AudioSource>()[2].clip);
    }
}
