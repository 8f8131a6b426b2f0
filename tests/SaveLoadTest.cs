/*
 * Saves the tutorial level and loads it back, and checks the player, keys, enemies, doors, blast
 * door, boss, throwables, loader children, instantiated objects, items and destroyables against
 * their state at the save. It also checks that the JSON save keeps the dead and leaves out the
 * destroyed, that endless mode saves nothing, and that Reload returns to the level's start. Save
 * and Load are clicked through Program.Input, which converts "true" or "false" to the bool
 * parameter: true goes with Save.ken.json, false with Save.ken, both in the test's data folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTest : GameTest
{
    /// <summary>
    /// The ObjectLoader's child at the given index. Child 2 is moved before the save.
    /// </summary>
    static Transform Loader(int child) => Find<ObjectLoader>().transform.GetChild(child);

    /// <summary>
    /// Assert.Single fails unless exactly one ObjectPos has instantiated set, and it returns that
    /// one.
    /// </summary>
    static ObjectPos Instantiated() => Assert.Single(Object.FindObjectsOfType<ObjectPos>(), o => o.instantiated);

    [Fact]
    public void LoadBringsBackTheSavedLevel()
    {
        NewGame();
        Find<Player2D>().transform.position = new Vector3(2, 1);
        game.playerData.keys = 3;
        Enemy enemy = Find<Enemy>();
        enemy.Damage(10);
        // false means the player is not the one opening, so by Door.Open this opens only an
        // unlocked door.
        Find<Door>().Open(false);
        // Only the flag is set, and BlastDoor.Save writes it along with the door's sibling index.
        Find<BlastDoor>().open = true;
        Find<Boss>().Damage(100);
        Find<Throwable>().transform.position = new Vector3(-1, 0);
        Loader(2).position = new Vector3(-6, 1);
        Instantiated().transform.position = new Vector3(5, 0);
        Program.Input("PauseMenuManager.Save false");
        Assert.InRange(game.playerData.time, 0, Time.time); // the play time, counted once

        // --- what changes after the save ---
        Find<Player2D>().transform.position = new Vector3(9, 1);
        game.playerData.keys = 0;
        // After the save the enemy is killed and the destroyable is damaged. Loading must undo
        // both changes.
        enemy.Damage(100);
        Find<Destroyable>().Damage(100);
        Engine.Run(0.1f);

        Program.Input("GameManager.Load false");
        Engine.Run(1);
        Assert.Equal("LEVEL TUTORIAL", Scene);
        Assert.False(game.loading);
        Assert.Equal(new Vector3(2, 1), Find<Player2D>().transform.position);
        Assert.Equal(3, game.playerData.keys);
        // Assert.Single also catches a loaded enemy that appears next to the scene's own.
        enemy = Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(40, enemy.health);
        Assert.False(enemy.dead);
        Door door = Find<Door>();
        Assert.True(door.open);
        Assert.Same(door.sprites[2], door.GetComponent<SpriteRenderer>().sprite);
        Assert.False(door.GetComponent<Collider2D>().enabled);
        Assert.False(door.dark.activeSelf);
        Assert.True(Find<BlastDoor>().open);
        Assert.Equal(3, Find<BlastDoor>().GetComponent<SpriteRenderer>().size.y);
        // The boss took 100 before the save and must come back at 400, once only.
        Assert.Equal(400, Assert.Single(Object.FindObjectsOfType<Boss>()).health);
        Assert.Equal(new Vector3(-1, 0), Assert.Single(Object.FindObjectsOfType<Throwable>()).transform.position);
        Assert.Equal(new Vector3(-6, 1), Loader(2).position);
        Assert.Equal(new Vector3(5, 0), Instantiated().transform.position);
        Assert.True(Instantiated().loaded);
        Assert.Single(Object.FindObjectsOfType<Item>());
        Assert.Equal(50, Assert.Single(Object.FindObjectsOfType<Destroyable>()).health);
    }

    [Fact]
    public void JsonSaveKeepsTheDeadAndLeavesOutTheDestroyed()
    {
        NewGame();
        Find<Enemy>().Damage(100);
        Find<Destroyable>().Damage(100);
        Engine.Run(0.1f);
        Program.Input("PauseMenuManager.Save true");
        Assert.True(File.Exists(Path.Combine(data, "Save.ken.json")));
        // The JSON save must write no binary file next to it.
        Assert.False(File.Exists(Path.Combine(data, "Save.ken")));

        Program.Input("GameManager.Load true");
        Engine.Run(1);
        Enemy enemy = Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.True(enemy.dead);
        Assert.All(enemy.GetComponents<Collider2D>(), c => Assert.False(c.enabled));
        // A destroyable destroyed before the save is left out of it, so none exists after loading.
        Assert.Empty(Object.FindObjectsOfType<Destroyable>());
    }

    [Fact]
    public void NothingIsSavedInEndlessModeAndLoadingNoSaveStartsANewGame()
    {
        NewGame();
        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        Assert.True(game.endlessMode);
        Program.Input("PauseMenuManager.Save false");
        // In endless mode Save writes no file, so the Load after it finds none and starts a new
        // game in the tutorial.
        Assert.False(File.Exists(Path.Combine(data, "Save.ken")));

        Program.Input("GameManager.Load false");
        Engine.Run(1);
        Assert.Equal("LEVEL TUTORIAL", Scene);
    }

    [Fact]
    public void ReloadBringsBackThePlayerDataOfTheLevelsStart()
    {
        NewGame();
        game.playerData.keys = 5;
        game.playerData.health = 40;
        Find<Player2D>().transform.position = new Vector3(7, 1);

        // Player2D.Start calls SavePlayerData when the level begins, and Reload brings back that
        // copy: keys 0, health 100 and the start at (0, 1).
        Program.Input("PauseMenuManager.Reload");
        Engine.Run(1);
        Assert.Equal("LEVEL TUTORIAL", Scene);
        Assert.Equal(0, game.playerData.keys);
        Assert.Equal(100, game.playerData.health);
        Assert.Equal(new Vector3(0, 1), Find<Player2D>().transform.position);
    }
}
