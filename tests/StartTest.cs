/*
 * Checks start-up from a saved settings file: Settings.json is written before Start, then the test
 * asserts the loaded volume, difficulty and skip flag, that music starts again after being
 * stopped, and that reloading MainMenu leaves one GameManager.
 */
using System.IO;
using Menus;
using UnityEngine;
using Xunit;

public class StartTest : GameTest
{
    [Fact]
    public void MainMenuStartsWithOneManagerTheSavedSettingsAndMusic()
    {
        // Written before Start so these values are loaded on the first MainMenu load; difficulty 2
        // is an index into game.difficulties.
        File.WriteAllText(Path.Combine(data, "Settings.json"), "{\"masterVolume\":0.5,\"skipMenuAnim\":true,\"difficulty\":2}");
        Start();
        GameManager first = game;

        Assert.Equal("MainMenu", Scene);
        Assert.True(SoundManager.sound.mixer.GetFloat("Master Volume", out float volume));
        Assert.Equal(0.5f, volume);
        Assert.Equal(game.difficulties[2].name, game.difficulty.name);
        Assert.True(Find<MainMenuManager>().mainMenuAnim.GetBool("Skip"));

        // --- a track plays, and another when it ends ---
        AudioSource music = MusicManager.music.GetComponents<AudioSource>()[1];
        Assert.True(music.isPlaying);
        music.Stop();
        // 4.1 seconds of engine time must be enough for another track to start on the stopped
        // source.
        Engine.Run(4.1f);
        Assert.True(music.isPlaying);

        // --- MainMenu again: its second manager is destroyed ---
        game.StartCoroutine(game.GoToScene("MainMenu"));
        Engine.Run(0.5f);
        // first was kept before the reload, so this shows the original manager stays
        // GameManager.control.
        Assert.Same(first, GameManager.control);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }
}
