/*
 * Starts a new game, keeps the level's GameGuiManager in gui, and checks what the HUD shows
 * against player data and settings: counters, items and ammo, timer, dialog answers, camera
 * priorities, health bar styles, screen blood, notes, screen shake, parallax, the mouse marker and
 * the optimiser. Most tests change game.playerData or game.settings directly and then run a frame
 * before reading the UI back.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The HUD and the effects.
public class HudTest : GameTest
{
    /// <summary>
    /// Set by Level, which every test calls first.
    /// </summary>
    GameGuiManager gui;

    void Level()
    {
        NewGame();
        gui = Find<GameGuiManager>();
    }

    [Fact]
    public void TheHudShowsWhatThePlayerDataHolds()
    {
        Level();
        Assert.False(gui.dark.gameObject.activeSelf); // faded in
        game.playerData.keys = 2;
        game.playerData.specialKeys = 1;
        game.playerData.reputation = 30;
        gui.UpdateItem(0);
        gui.UpdateTimer("01:02", "Tutorial");
        gui.OpenDialogAnswers(new List<string> { "Yes", "No" });
        gui.UpdateCamera(1);
        Engine.Frame();
        Assert.Equal(new[] { "2", "1", "30" }, new[] { gui.keysText.text, gui.specialKeysText.text, gui.repText.text });
        Assert.Same(gui.itemSprites[0], gui.item.sprite);
        Assert.Equal(new[] { "01:02", "Tutorial" }, new[] { gui.timerText.text, gui.levelText.text });
        // Answers are numbered from 1, so the second answer, No, reads "2. No".
        Assert.Equal("2. No", gui.answers[1].text);
        // UpdateCamera(1) must leave camera 1 at priority 10 and camera 0 at 9.
        Assert.Equal(new[] { 9, 10 }, new[] { gui.cameras[0].Priority, gui.cameras[1].Priority });
        gui.CloseDialogAnswers();
        Assert.Equal("", gui.answers[0].text);
    }

    [Fact]
    public void TheHealthBarStylesAndScreenBlood()
    {
        Level();
        game.playerData.health = 40;
        Engine.Frame();
        Assert.True(gui.health.gameObject.activeSelf && !gui.health2.gameObject.activeSelf);
        Assert.Equal(0.4f, gui.health.fillAmount, 3);
        Assert.Equal(0.6f, gui.health.color.r, 3);
        // The expected alpha at 40 health is 0.75 - 40 * 0.01333, about 0.217.
        Assert.Equal(0.75f - 40 * 0.01333f, gui.damage.color.a, 3);

        // Style 1 shows only the second bar, and style 2 further down hides both bars.
        game.settings.healthBar = 1;
        Engine.Frame();
        Assert.True(!gui.health.gameObject.activeSelf && gui.health2.gameObject.activeSelf);
        Assert.Equal(0.4f, gui.health2.fillAmount, 3);

        game.settings.healthBar = 2;
        Engine.Frame();
        Assert.False(gui.health.gameObject.activeSelf || gui.health2.gameObject.activeSelf);
    }

    [Fact]
    public void AmmoIsShownAsBulletsOrClipsAndTheMedkitShowsItsHeals()
    {
        Level();
        Gun gun = game.guns[0];
        game.playerData.gun = 0;
        game.playerData.ammo[0] = 24;
        game.playerData.ammoInClip[0] = 5;
        gui.UpdateItem(1);
        Engine.Frame();
        Assert.Same(gun.itemSprite, gui.item.sprite);
        Assert.Equal(new[] { "24", "5" }, new[] { gui.ammoText.text, gui.ammoInClipText.text });
        Assert.Same(gun.ammoSprite, gui.itemClip.sprite);

        game.settings.showAmmoAsClips = true;
        Engine.Frame();
        // 24 bullets read as 3 clips, a result that rests on the first gun's ammoPerClip.
        Assert.Equal("3", gui.ammoText.text);
        Assert.Same(gun.clipSprite, gui.itemClip.sprite);

        game.playerData.healAmmo = 2;
        gui.UpdateItem(2);
        Engine.Frame();
        // For the medkit the ammo text is empty, the heal count takes the in-clip text and the
        // clip image is turned off.
        Assert.Equal(new[] { "", "2" }, new[] { gui.ammoText.text, gui.ammoInClipText.text });
        Assert.Same(gui.healSprite, gui.itemBullet.sprite);
        Assert.False(gui.itemClip.enabled);
    }

    [Fact]
    public void ANoteOpensAndCloses()
    {
        Level();
        gui.OpenNote("Diary", "Day one", 0);
        Assert.True(gui.note.activeSelf);
        Assert.Equal("Day one", gui.noteBodyText.text);
        Assert.Same(gui.noteSprites[0], gui.note.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite);
        gui.CloseNote();
        Assert.False(gui.note.activeSelf);
    }

    [Fact]
    public void ScreenShakeMovesTheCameraAndDiesAway()
    {
        Level();
        Transform camera = Camera.main.transform;
        Vector3 still = camera.position;
        // A shake of 1 must move the camera within 0.5 s, fall to exactly 0 within 1.1 s, and
        // leave the camera within 0.001 units of where it began.
        game.screenShake = 1;
        Engine.Run(0.5f);
        Assert.NotEqual(still, camera.position);
        Engine.Run(0.6f);
        Assert.Equal(0, game.screenShake);
        Assert.True(Vector3.Distance(still, camera.position) < 0.001f); // and the camera is back where it was
    }

    [Fact]
    public void ParallaxAndTheMouseFollowTheCamera()
    {
        Level();
        Transform camera = Camera.main.transform, hills = Find<Parallaxing>().layers[0];
        camera.position += new Vector3(1, 0);
        Engine.Frame();
        Assert.True(hills.position.x > 0);

        // With the stub camera's defaults (1080 pixels high, size 5), one unit is 10 / 1080 =
        // 1/108 of the height. So 108 pixels right of the centre is one unit right of the camera.
        Engine.SetMouse(new Vector3(960 + 108, 540));
        Engine.Frame();
        Assert.Equal(camera.position.x + 1, Find<MousePos>().transform.position.x, 3);
    }

    [Fact]
    public void TheOptimiserHidesFarObjectsAndDestroysThemInEndlessMode()
    {
        Level();
        Optimiser bottle = Find<Optimiser>();
        Transform player = Find<Player2D>().transform;
        // At x 100 the bottle is far from the player and must be hidden and made kinematic. Back
        // at x 0 it must show again.
        player.position = new Vector3(100, 1);
        Engine.Frame();
        Assert.False(bottle.GetComponent<SpriteRenderer>().enabled);
        Assert.True(bottle.GetComponent<Rigidbody2D>().isKinematic);
        player.position = new Vector3(0, 1);
        Engine.Frame();
        Assert.True(bottle.GetComponent<SpriteRenderer>().enabled);

        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        bottle = Find<Optimiser>();
        Find<Player2D>().transform.position = new Vector3(100, 1);
        Engine.Frame();
        // == null is used because a destroyed Unity object compares equal to null.
        Assert.True(bottle == null);
    }
}
