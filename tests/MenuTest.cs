/*
 * Drives the menus through Program.Input as the host does: new game, Cancel to pause, pause menu
 * buttons, settings and their saving, the exit to the next level, and dynamic difficulty. A
 * Type.Method click runs its method at once, but a button name such as Cancel is seen only by the
 * next frame, so every Cancel is followed by Engine.Frame.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

// New game, the pause menu, settings, level change.
public class MenuTest : GameTest
{
    [Fact]
    public void NewGameResetsThePlayerDataAndLoadsTheTutorialWithItsLoadingBar()
    {
        Start();
        game.playerData.time = 12;
        game.playerData.keys = 4;
        Program.Input("GameManager.New");
        Assert.Equal(0, game.playerData.keys);
        // The old play time of 12 must already be in TempSave.ken in the test's data folder right
        // after the click, before any frame runs.
        Assert.Contains("\"time\":12", File.ReadAllText(Path.Combine(data, "TempSave.ken")));
        Engine.Run(1);
        Assert.Equal("LEVEL TUTORIAL", Scene);

        // --- where there is a GUI, its loading bar rises ---
        var bar = Find<GameGuiManager>().progressSlider;
        // New is clicked again from inside the level, where a GUI with its progress slider exists.
        // The bar is read after two frames and again after a third, and it must have grown.
        Program.Input("GameManager.New");
        Engine.Frame();
        Engine.Frame();
        float first = bar.value;
        Engine.Frame();
        Assert.True(first > 0 && bar.value > first);
    }

    [Fact]
    public void CancelPausesAndUnpausesAndThePauseMenuGoesWhereItSays()
    {
        NewGame();
        var menu = Find<Menus.PauseMenuManager>();
        Program.Input("Cancel");
        Engine.Frame();
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.PauseMenu.activeSelf);
        Program.Input("Cancel");
        Engine.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.False(menu.PauseMenu.activeSelf);

        Program.Input("Cancel");
        Engine.Frame();
        Program.Input("PauseMenuManager.GoToScene LEVEL ENDLESS");
        Engine.Run(1);
        Assert.Equal("LEVEL ENDLESS", Scene);
        Assert.Equal(1, Time.timeScale);
        Program.Input("PauseMenuManager.MainMenu");
        Engine.Run(1);
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void SettingsAreAppliedSavedOnQuitAndReadAtTheNextStart()
    {
        Start();
        // All three effect flags are off, and every effect in the post-processing profile must
        // then read disabled.
        game.settings = new SettingData { musicVolume = 0.3f, pixelLightCount = 5, ambientBrightness = 0.2f, difficulty = 0, vignette = false, bloom = false, colorGrading = false };
        Program.Input("GameManager.ChangeSettings");
        Assert.True(SoundManager.sound.mixer.GetFloat("Music Volume", out float music));
        Assert.Equal(0.3f, music);
        Assert.Equal(5, QualitySettings.pixelLightCount);
        // ambientBrightness 0.2 must appear as the green channel of the ambient light.
        Assert.Equal(0.2f, RenderSettings.ambientLight.g);
        Assert.Equal(game.difficulties[0].name, game.difficulty.name);
        PostProcessProfile profile = game.postProcessing.profile;
        Assert.All(profile.settings, effect => Assert.False(effect.enabled.value));

        // Start then runs again on the same data folder, so the settings written at quit are read
        // back.
        Application.Quit();
        Start();
        Assert.Equal(0.3f, game.settings.musicVolume);
        // After the restart the profile is a different object, yet its effects are still all off.
        Assert.True(profile != game.postProcessing.profile);
        Assert.All(game.postProcessing.profile.settings, effect => Assert.False(effect.enabled.value));
    }

    [Fact]
    public void TheExitFadesToTheNextLevelAsAVictory()
    {
        NewGame();
        game.playerData.deaths = 3;
        game.playerData.wins = 1;
        // At x 25 the player reaches the exit. One second later the fade must be visible.
        Find<Player2D>().transform.position = new Vector3(25, 1);
        Engine.Run(1);
        Image dark = Find<GameGuiManager>().dark;
        Assert.True(dark.gameObject.activeSelf && dark.color.a > 0);

        // --- the deaths end and the second win picks a harder difficulty ---
        Engine.Run(2);
        Assert.Equal("LEVEL ENDLESS", Scene);
        Assert.True(game.endlessMode);
        Assert.Equal(game.difficulties[2].enemyDamageMultiplier, game.difficulty.enemyDamageMultiplier);
        Assert.Equal(1.0f, game.difficulties[1].enemyDamageMultiplier); // the chosen preset stays as it is
    }

    [Fact]
    public void DynamicDifficultyNeverGoesPastTheFirstOrTheLast()
    {
        NewGame();
        game.settings.difficulty = 2;
        game.playerData.wins = 2;
        // The coroutine is started directly here, not through a pause menu click.
        game.StartCoroutine(game.GoToScene("LEVEL ENDLESS"));
        Engine.Run(0.5f);
        Assert.Equal("LEVEL ENDLESS", Scene);
        // Preset 2 with two wins must stay at the 1.5 multiplier. Preset 0 with two deaths below
        // must stay at 0.5.
        Assert.Equal(1.5f, game.difficulty.enemyDamageMultiplier);

        game.settings.difficulty = 0;
        game.playerData.deaths = 2;
        game.StartCoroutine(game.GoToScene("LEVEL TUTORIAL"));
        Engine.Run(0.5f);
        Assert.Equal("LEVEL TUTORIAL", Scene);
        Assert.Equal(0.5f, game.difficulty.enemyDamageMultiplier);
    }
}
