using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh from the example's scenes, with its saves and settings in a new folder.
public abstract class GameTest
{
    /// <summary>
    /// Each test gets its own temp folder, so one test's saves and settings never reach another.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory("program").FullName;

    protected static GameManager game => GameManager.control;

    protected void Start()
    {
        Scenes.Start(data);
        Engine.Run(0.1f);
    }

    // a new game: the tutorial, after its fade in
    protected void NewGame()
    {
        Start();
        Program.Input("GameManager.New");
        Engine.Run(2.5f);
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
