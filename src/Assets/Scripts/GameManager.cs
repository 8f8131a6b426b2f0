using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Serialized with JsonUtility into both Save.ken and TempSave.ken. A fresh instance starts with
/// health 100 and gun -1. ResetPlayerData sizes ammo and ammoInClip to guns.Length, one slot per
/// gun index.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public float playerX, playerY, playerZ; // player pos
    public float time; // time it took the player to complete this level
    public int keys; // amount of keys the player has
    public int specialKeys; // amount of special / boss keys the player has
    public int healAmmo; // amount of times the player can heal
    public int[] ammo; // the amount of ammo for each gun
    public int[] ammoInClip; // the amount of ammo for the clip of each gun
    public bool hasCandle; // whether the player has the candle
    public bool hasMedkit; // whether the player has the medkit
    public bool hasBat; // whether the player has the baseball bat
    public int bossesKilled; // the amount of bosses the player has killed

    public string scene; // save what scene the player has last been on
    public int deaths; // the amount of deaths - used for dynamic difficulty
    public int wins; // the amount of wins in endless mode
    public int reputation = 0; // score in endless mode
    public int health = 100; // current player health
    public int gun = -1; // current player gun 
}

/// <summary>
/// The rot fields hold the quaternion components copied from transform.rotation in Item.Save, not
/// Euler angles.
/// </summary>
[System.Serializable]
public class ItemData
{
    // position & rotation
    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
    public string itemName;
    public bool destroyOnPickup;

    public bool disabled;
}

[System.Serializable]
public class EnemyData
{
    // position & rotation
    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int health;
    public int id;

    public float dirX;
    public bool dead;
}

[System.Serializable]
public class BossData
{
    public float dirX;

    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int health;
    public int id;
}

/// <summary>
/// One entry per door, matched back to its door by index rather than by position.
/// </summary>
[System.Serializable]
public class DoorData
{
    public int index; // index of the door in the door array
    public bool open; // whether the door is open
    public bool locked; // whether the door is locked
    public bool disabled; // whether the door should be destroyed
    public bool special; // whether the door is special
    public bool requireDeadBoss; // whether the door requires the boss to be dead or not
}

[System.Serializable]
public class BlastDoorData
{
    public int index; // index of the door in the door array
    public bool open; // whether the door is open
}

[System.Serializable]
public class DestroyableData
{
    // position & rotation
    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
    public int health;
}

[System.Serializable]
public class ThrowableData
{
    // position & rotation
    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public int id;
}

[System.Serializable]
public class ObjectData
{
    public int id;
    public int index; // index of the list in object loader

    // position & rotation
    public float posX;
    public float posY;
    public float posZ;

    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;

    public bool instantiated;
}

/// <summary>
/// Every list is cleared at the start of its block in Save and refilled by each live object's own
/// Save, which appends one entry.
/// </summary>
[System.Serializable]
public class SaveData
{
    // --- Objects ---
    public List<EnemyData> enemies = new List<EnemyData>();
    public List<BossData> bosses = new List<BossData>();
    public List<ItemData> items = new List<ItemData>();
    public List<DoorData> doors = new List<DoorData>();
    public List<BlastDoorData> blastDoors = new List<BlastDoorData>();
    public List<DestroyableData> destroyables = new List<DestroyableData>();
    public List<ThrowableData> throwables = new List<ThrowableData>();
    public List<ObjectData> objects = new List<ObjectData>();
    public List<ObjectData> instantiatedObjects = new List<ObjectData>();
    // --- Player Data ---
    public PlayerData player = new PlayerData();
}

/// <summary>
/// Read from Settings.json in Start and written back only on application quit. difficulty indexes
/// the difficulties array, so it must stay within 0 to difficulties.Length - 1.
/// </summary>
[System.Serializable]
public class SettingData {
    public float ambientBrightness = 0.0f; // settings - ambient brightness
    public float masterVolume = 1.0f; // settings - master volume
    public float musicVolume = 1.0f; // settings - music volume
    public int pixelLightCount = 20; // settings - amount of pixel lights
    public bool vignette = true; // settings - vignette effect
    public bool bloom = true; // settings - bloom effect
    public bool disableClickToAim = true; // settings - disable click to aim
    public bool colorGrading = true; // settings - color grading
    public bool showAmmoAsClips = false; // settings - show ammo as clips
    public bool showScreenBlood = true; // settings - show screen blood
    public bool skipMenuAnim = false; // settings - skip menu animation
    public bool dynamicDifficulty = true; // settings - dynamic difficulty
    public int healthBar = 0; // settings - health bar type
    public int difficulty = 1; // settings - difficulty
}

/// <summary>
/// The entries in difficulties are presets. The active difficulty field is a JSON copy of one of
/// them, so GoToScene can change it without altering the preset.
/// </summary>
[System.Serializable]
public class Difficulty
{
    public string name = "Difficulty"; // difficulty name

    [Header("Enemies")]
    public float enemyDamageMultiplier = 1.0f; // enemy damage multiplier
    public float enemyHealthMultiplier = 1.0f; // enemy health multiplier
    public float enemySpeedMultiplier = 1.0f; // enemy speed multiplier

    [Header("Player")]
    public float playerSpeedMultiplier = 1.0f; // player speed multiplier
    public int healthPerHeal = 50; // health per heal
    public bool discardBullets = false; // whether the player should lose bullets upon reloading or not
    public bool useHealthCap = false; // whether the player has a health cap or not
    public bool aimingSlowsPlayer = false; // whether aiming should slow down the player movement
}

/// <summary>
/// Kept as a single instance in control that survives scene loads. Other scripts reach it through
/// the static fields.
/// </summary>
public class GameManager : MonoBehaviour
{
    [Header("References")]
    public Animator mainMenuAnim;
    public static GameManager control;
    public PostProcessVolume postProcessing;
    public GameObject player;
    public static GameGuiManager gui;
    public static Menus.PauseMenuManager pauseMenu;
    public static Menus.MenuManager menuManager;
    public EnvironmentLoader environmentLoader; // managers how the map / environment loads
    public ObjectLoader objectLoader; // manages how the objects load

    [Header("Other")]
    public UnityEvent onDie;
    public Gun[] guns;
    public Difficulty[] difficulties;
    public Difficulty difficulty; // this is linked to the settings difficulty - changing the settings difficulty will change this

    [Header("In-Game Data")]
    public PlayerData playerData; // the player data that the player will currently be using
    public Vector3 playerPos; // the player position when the level loads
    public bool talkingToNpc; // whether the player is talking to an npc or not
    public bool endlessMode; // whether the player is currently in endless mode or not
    private float timeCounted; // the time up to which the play time has been added to the player data

    [Header("Prefabs")]
    public GameObject[] itemPrefabs; // all item prefabs
    public GameObject[] enemyPrefabs; // all enemy prefabs
    public GameObject[] bossPrefabs; // all boss prefabs
    public GameObject[] destroyablePrefabs; // all destroyable prefabs
    public GameObject[] throwablePrefabs; // all throwable prefabs
    public GameObject[] objectPrefabs; // all object prefabs
    public GameObject[] endlessModeItemPrefabs; // prefabs for the endless mode only

    [Header("Save Data")]
    public SaveData saveData; // the current save data loaded
    public List<Enemy> enemies; // all enemies in the scene
    public List<Item> items; // all items in the scene
    public List<Boss> bosses; // all bosses in the scene
    public List<Door> doors; // all doors in the scene
    public List<BlastDoor> blastDoors; // all blast doors in the scene
    public List<Destroyable> destroyables; // all destroyables in the scene
    public List<ObjectPos> objects; // all misc. objects in the scene
    public List<Throwable> throwables; // all throwables in the scene

    [Header("Scene Load Data")]
    public bool loading; // used for the scene loader

    // --- Other Settings ---
    // Should be changed through pause menu, saved in "SettingData" class.
    [Header("Settings")]
    public SettingData settings = new SettingData();

    [Range(0.0f, 1.0f)]
    public float screenShake = 0.0f; // how violently the camera shakes - is a number between 0.0f and 1.0f

    /// <summary>
    /// The first instance becomes control. A duplicate arriving with a later scene destroys itself
    /// and returns before ResetPlayerData, so it never wipes the live player data.
    /// </summary>
    private void Awake()
    {
        // ensures there are no duplicates of the game manager

        // --- sets the game manager object as control if it isnt already there ---
        if (control == null)
        {
            control = this;
            DontDestroyOnLoad(gameObject);
        }
        // --- sets the game manager object as control if it isnt already there ---

        // --- gets rid of the game manager object if it already exists ---
        else if (control != this)
        {
            Destroy(gameObject);
            return;
        }
        // --- gets rid of the game manager object if it already exists ---

        // Resets the saveData (For loading from main menu)
        ResetPlayerData();
    }

    void Start()
    {
        LoadSettings(); // loads the last modified settings (using json) - This should run before scene changing!

        if (SceneManager.GetActiveScene().name == "MainMenu") FindObjectOfType<Menus.MainMenuManager>().mainMenuAnim.SetBool("Skip", settings.skipMenuAnim); // skips the raining animation in the main menu - HAS TO BE AFTER "LoadSettings()"

        // Custom On Level Load Method //
        SceneManager.sceneLoaded += OnLevelLoad; //
        // sceneLoaded is subscribed once here, so OnLevelLoad runs on every later load, including
        // those started by GoToScene. Endless mode is decided by the scene name, and GoToScene
        // keeps it in sync afterwards.
        playerData.scene = SceneManager.GetActiveScene().name; // sets the player data scene to what ever the start scene is //

        // sets endless mode when the player is in the endless mode scene

        endlessMode = playerData.scene == "LEVEL ENDLESS";
    }

    /// <summary>
    /// Shake decays by 1.0 per scaled second, so a full 1.0 shake fades within one second. Under
    /// the 0.3 time scale set in Die, it takes about 3.3 real seconds.
    /// </summary>
    void Update()
    {
        // Shake Camera

        if (screenShake > 0.0f)
        {
            // screen Shake
            screenShake -= 1.0f * Time.deltaTime;
        }
        else
        {
            // Clears the small negative overshoot left by the last subtraction.
            screenShake = 0.0f;
        }
    }

    /// <summary>
    /// Player data is reset (keeping play time) before the tutorial scene loads.
    /// </summary>
    public void New()
    {
        // Resets the saveData & starts a new game

        ResetPlayerData();

        // goes to //
        // the first
        // level
        StartCoroutine(GoToScene("LEVEL TUTORIAL")); //
    }

    /// <summary>
    /// Returns at once in endless mode, so endless runs never touch the save file. The json flag
    /// only picks the file name; both files get identical JSON.
    /// </summary>
    public void Save(bool json = false)
    {
        // Saves all data to "saveData"

        if (endlessMode) return;

        saveData.items.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            // checks if this saved item has been destroyed or not
            // --- if it is not destroyed, a "ItemData" object is created and added to the "saveData" class ---
            if (items[i] != null)
            {
                items[i].Save();
            }
            // --- if it is not destroyed, a "ItemData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the item is removed from the "items" variable and does not get saved ---
            else
            {
                // Destroyed objects compare equal to null and are dropped here. i-- keeps the
                // index on the element that shifts down: removing slot 2 of 5 moves the old slot 3
                // into slot 2.
                items.Remove(items[i]);
                i--;
            }
            // --- if it has been destroyed, the item is removed from the "items" variable and does not get saved ---
        }

        Debug.Log("Saved Item Data");


        saveData.enemies.Clear();

        for (int i = 0; i < enemies.Count; i++)
        {
            // checks if this saved enemy has been destroyed or not
            // --- if it is not destroyed, a "EnemyData" object is created and added to the "saveData" class ---
            if (enemies[i] != null)
            {
                enemies[i].Save();
            }
            // --- if it is not destroyed, a "EnemyData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the enemy is removed from the "enemies" variable and does not get saved ---
            else
            {
                enemies.Remove(enemies[i]);
                i--;
            }
            // --- if it has been destroyed, the enemy is removed from the "enemies" variable and does not get saved ---
        }

        Debug.Log("Saved Enemy Data");


        saveData.bosses.Clear();

        for (int i = 0; i < bosses.Count; i++)
        {
            // checks if this saved boss has been destroyed or not
            // --- if it is not destroyed, a "BossData" object is created and added to the "saveData" class ---
            if (bosses[i] != null)
            {
                bosses[i].Save();
            }
            // --- if it is not destroyed, a "BossData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the boss is removed from the "bosses" variable and does not get saved ---
            else
            {
                bosses.Remove(bosses[i]);
                i--;
            }
            // --- if it has been destroyed, the boss is removed from the "bosses" variable and does not get saved ---
        }

        Debug.Log("Saved Boss Data");


        saveData.doors.Clear();

        for (int i = 0; i < doors.Count; i++)
        {
            // checks if this saved door has been destroyed or not
            // --- if it is not destroyed, a "DoorData" object is created and added to the "saveData" class ---
            if (doors[i] != null)
            {
                doors[i].Save();
            }
            // --- if it is not destroyed, a "DoorData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the door is removed from the "doors" variable and does not get saved ---
            else
            {
                doors.Remove(doors[i]);
                i--;
            }
            // --- if it has been destroyed, the door is removed from the "doors" variable and does not get saved ---
        }

        Debug.Log("Saved Door Data");


        saveData.throwables.Clear();

        for (int i = 0; i < throwables.Count; i++)
        {
            // checks if this saved throwable has been destroyed or not
            // --- if it is not destroyed, a "ThrowableData" object is created and added to the "saveData" class ---
            if (throwables[i] != null)
            {
                throwables[i].Save();
            }
            // --- if it is not destroyed, a "ThrowableData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the throwable is removed from the "throwables" variable and does not get saved ---
            else
            {
                throwables.Remove(throwables[i]);
                i--;
            }
            // --- if it has been destroyed, the throwable is removed from the "throwables" variable and does not get saved ---
        }

        Debug.Log("Saved Throwable Data");


        saveData.objects.Clear();
        saveData.instantiatedObjects.Clear();

        for (int i = 0; i < objects.Count; i++)
        {
            // checks if this saved object has been destroyed or not
            // --- if it is not destroyed, a "ObjectData" object is created and added to the "saveData" class ---
            if (objects[i] != null)
            {
                objects[i].Save();
            }
            // --- if it is not destroyed, a "ObjectData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the object is removed from the "objects" variable and does not get saved ---
            else
            {
                objects.Remove(objects[i]);
                i--;
            }
            // --- if it has been destroyed, the object is removed from the "objects" variable and does not get saved ---
        }

        Debug.Log("Saved Miscellaneous Object Data");


        saveData.destroyables.Clear();

        for (int i = 0; i < destroyables.Count; i++)
        {
            // checks if this saved destroyable has been destroyed or not
            // --- if it is not destroyed, a "DestroyableData" object is created and added to the "saveData" class ---
            if (destroyables[i] != null)
            {
                destroyables[i].Save();
            }
            // --- if it is not destroyed, a "DestroyableData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the destroyable is removed from the "destroyables" variable and does not get saved ---
            else
            {
                destroyables.Remove(destroyables[i]);
                i--;
            }
            // --- if it has been destroyed, the destroyable is removed from the "destroyables" variable and does not get saved ---
        }

        Debug.Log("Saved Destroyable Data");


        saveData.blastDoors.Clear();

        for (int i = 0; i < blastDoors.Count; i++)
        {
            // checks if this saved blast door has been destroyed or not
            // --- if it is not destroyed, a "BlastDoorData" object is created and added to the "saveData" class ---
            if (blastDoors[i] != null)
            {
                blastDoors[i].Save();
            }
            // --- if it is not destroyed, a "BlastDoorData" object is created and added to the "saveData" class ---
            // --- if it has been destroyed, the blast door is removed from the "blastDoors" variable and does not get saved ---
            else
            {
                blastDoors.Remove(blastDoors[i]);
                i--;
            }
            // --- if it has been destroyed, the blast door is removed from the "blastDoors" variable and does not get saved ---
        }

        Debug.Log("Saved Blast Door Data");

        // player
        playerData.scene = SceneManager.GetActiveScene().name;
        // Adds only the time elapsed since the last checkpoint, then moves the checkpoint forward
        // so no interval is counted twice. Saves at Time.time 100 and then 160 add 60.
        playerData.time += Time.time - timeCounted;
        timeCounted = Time.time;
        playerData.playerX = player.transform.position.x;
        playerData.playerY = player.transform.position.y;
        playerData.playerZ = player.transform.position.z;

        // This stores a reference, not a copy, so later changes to playerData also show in
        // saveData.player until Load replaces it.
        saveData.player = playerData;

        Debug.Log("Saved Player Data");

        // --- Writes the save data to file ---

        if (json)
        {
            // save as json
            string data = JsonUtility.ToJson(saveData);
            File.WriteAllText(Application.persistentDataPath + "/Save.ken.json", data);
        }
        else
        {
            // save to the default save file
            string data = JsonUtility.ToJson(saveData);
            File.WriteAllText(Application.persistentDataPath + "/Save.ken", data);
        }

        // --- Writes the save data to file ---

        Debug.Log("Finished Saving Data");
    }

    public void Load(bool json = false)
    {
        // Loads the save file

        // --- if the save file exists ---
        if (json && File.Exists(Application.persistentDataPath + "/Save.ken.json") || !json && File.Exists(Application.persistentDataPath + "/Save.ken"))
        {
            // && binds tighter than ||, so the condition only checks the file matching the json
            // flag. With no such file, a new game starts instead. loading stays true until
            // ResetPlayerData, and while it is true, scene Items not flagged loaded destroy
            // themselves in Start.
            loading = true;

            // --- converts the save data back to the SaveData class ---

            if (json)
            {
                // load save data from json
                string data = File.ReadAllText(Application.persistentDataPath + "/Save.ken.json");

                saveData = JsonUtility.FromJson<SaveData>(data);
            } else
            {
                // load save data from the default save file
                string data = File.ReadAllText(Application.persistentDataPath + "/Save.ken");

                saveData = JsonUtility.FromJson<SaveData>(data);
            }

            // --- converts the save data back to the SaveData class ---

            playerData = saveData.player;

            playerPos = new Vector3(saveData.player.playerX, saveData.player.playerY, saveData.player.playerZ);


            Debug.Log("Loaded last saved game");
            // Type 0 leaves the death and win counters unchanged.
            StartCoroutine(GoToScene(saveData.player.scene));
        }
        // --- if the save file exists ---

        // if the save file doesnt exist
        // --- starts a new game ---
        else
        {
            New();
        }
        // --- starts a new game ---
    }

    public void Quit()
    {
        // quits the game
        Application.Quit();
    }

    /// <summary>
    /// Used for restarting a level (keeps track of items, deaths and so on)
    /// </summary>
    public void SavePlayerData(bool updateData = true)
    {
        // Passing false leaves scene, time and position as they are and never reads player.
        if (updateData)
        {
            playerData.scene = SceneManager.GetActiveScene().name;
            playerData.time += Time.time - timeCounted;
            timeCounted = Time.time;
            playerData.playerX = player.transform.position.x;
            playerData.playerY = player.transform.position.y;
            playerData.playerZ = player.transform.position.z;
        }

        // save player data seperately
        string data = JsonUtility.ToJson(playerData);
        // Only PlayerData goes to TempSave.ken, separate from Save.ken. ReloadLevel restores from
        // it.
        File.WriteAllText(Application.persistentDataPath + "/TempSave.ken", data);


        Debug.Log("Finished Saving Temporary Data");
    }

    /// <summary>
    /// If the file is missing, playerData is left unchanged.
    /// </summary>
    public void LoadPlayerData()
    {
        // --- if the temp file exists ---
        if (!File.Exists(Application.persistentDataPath + "/TempSave.ken")) return;

        // --- converts the temp data back to the PlayerData class ---

        string data = File.ReadAllText(Application.persistentDataPath + "/TempSave.ken");

        playerData = JsonUtility.FromJson<PlayerData>(data);

        // --- converts the temp data back to the PlayerData class ---
    }

    public void ResetPlayerData()
    {
        // Resets Saved Data, Except Time

        saveData = new SaveData();
        loading = false;

        // Play time is the only value carried across the reset.
        float time = playerData.time; // clones the time value to reinsert into player data later

        playerData = new PlayerData();

        playerData.ammo = new int[guns.Length];
        playerData.ammoInClip = new int[guns.Length];
        playerData.time = time;
        playerData.scene = SceneManager.GetActiveScene().name;

        playerPos = new Vector3(); // resets the player position

        // Writes the reset state to TempSave.ken, so a later ReloadLevel cannot bring back older
        // player data.
        SavePlayerData(false);
    }

    /// <summary>
    /// Restarts from the player data stored at the last SavePlayerData call. Changes made since
    /// then are dropped.
    /// </summary>
    public void ReloadLevel()
    {
        // --- loads/retrieves the player data before reloading the level ---
        LoadPlayerData();
        // --- loads/retrieves the player data before reloading the level ---

        StartCoroutine(GoToScene(playerData.scene));
    }

    /// <param name="type">0 (no animation), 1 (victory), 2 (death)</param>
    public IEnumerator GoToScene(string scene, int type = 0)
    {
        // --- Handles victory and death counters ---
        if (type == 1)
        {
            // A victory zeroes deaths and a death zeroes wins, so at most one streak counts toward
            // dynamic difficulty.
            playerData.deaths = 0;
            playerData.wins++;
            // Writes the victory counters to TempSave.ken before leaving the scene. The death
            // branch does not write them there.
            SavePlayerData();
        } else if (type == 2)
        {
            playerData.deaths++;
            playerData.wins = 0;
        }
        // --- Handles victory and death counters ---

        // sets a new difficulty for the level
        if (settings.dynamicDifficulty)
        {
            // --- handles dynamic difficulty ---
            int level = playerData.deaths > 1 && settings.difficulty > 0 ? settings.difficulty - 1 : playerData.wins > 1 && settings.difficulty < difficulties.Length - 1 ? settings.difficulty + 1 : settings.difficulty;

            // Deaths are checked first. More than one death steps one preset easier, more than one
            // win steps one harder, and both stay within the array. For example, with preset 1 and
            // 2 deaths, preset 0 is used; with 2 wins and 3 presets, preset 2 is used. Only these
            // four fields are copied, and they go into the active copy.
            difficulty.enemyDamageMultiplier = difficulties[level].enemyDamageMultiplier;
            difficulty.enemyHealthMultiplier = difficulties[level].enemyHealthMultiplier;
            difficulty.enemySpeedMultiplier = difficulties[level].enemySpeedMultiplier;

            difficulty.playerSpeedMultiplier = difficulties[level].playerSpeedMultiplier;

            // --- handles dynamic difficulty ---
        }

        // After any scene change, a return to the main menu skips its animation. This value is
        // also written to Settings.json on quit.
        settings.skipMenuAnim = true;

        // If gui is null, nothing waits on this load, so the lines after the loop run before the
        // new scene has finished loading.
        AsyncOperation loadLevel = SceneManager.LoadSceneAsync(scene);

        // --- when null in some scenes, it would crash ---
        if (gui != null)
        {
            // --- the progress bar for loading ---
            while (!loadLevel.isDone)
            {
                // Unity's load progress reaches only 0.9 before activation. Dividing by 0.9 maps
                // it to 0 to 1, so 0.45 becomes 0.5.
                float progress = Mathf.Clamp01(loadLevel.progress / 0.9f); // a value between 0.0f and 1.0f depicting how close the level has loaded

                gui.UpdateProgress(progress);
                yield return null;
            }
            // --- the progress bar for loading ---
        }
        // --- when null in some scenes, it would crash ---

        // --- the loading to finish and variable updates ---

        // sets the time to "normal" speed
        Time.timeScale = 1.0f;

        // Time scale is restored here because Die left it at 0.3.
        playerData.scene = scene;
        endlessMode = scene == "LEVEL ENDLESS";

        Debug.Log("Going to scene: " + scene);

        // --- the loading to finish and variable updates ---
    }

    /// <summary>
    /// Runs as each scene finishes loading. The main menu and endless scenes always start with
    /// reset player data.
    /// </summary>
    private void OnLevelLoad(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MainMenu")
        {
            FindObjectOfType<Menus.MainMenuManager>().mainMenuAnim.SetBool("Skip", settings.skipMenuAnim); // skips the raining animation in the main menu - HAS TO BE AFTER "LoadSettings()"
            ResetPlayerData();
        }

        if (scene.name == "LEVEL ENDLESS")
        {
            ResetPlayerData();
        }

        // Enemies from the previous scene are gone, so the list is emptied. Settings are then
        // reapplied to the new scene.
        enemies.Clear();

        ChangeSettings();
    }

    public IEnumerator Die()
    {
        // --- Links the OnDie() Event to the enemies ---
        onDie.Invoke();
        // --- Links the OnDie() Event to the enemies ---

        // Slow Motion
        Time.timeScale = 0.3f;

        // WaitForSeconds uses scaled time, so at 0.3 this pause lasts about 1.67 real seconds.
        yield return new WaitForSeconds(0.5f);

        if (!endlessMode)
        {
            // always loads the latest save
            Load();
        } else
        {
            // Type 2 counts a death and clears the win streak before reloading the same scene.
            StartCoroutine(GoToScene(playerData.scene, 2));
        }

        // This runs as soon as the load has started, not after it finishes.
        screenShake = 0.0f;
    }

    // save settings
    public void OnApplicationQuit()
    {
        // Settings are written to disk only here.
        SaveSettings();
    }

    // saves settings
    private void SaveSettings()
    {
        // Writes the save data to file

        // save as json
        string data = JsonUtility.ToJson(settings);
        File.WriteAllText(Application.persistentDataPath + "/Settings.json", data);
    }

    // loads settings
    private void LoadSettings()
    {
        // Without a file, the defaults stay, and ChangeSettings first runs on the next scene load.
        if (File.Exists(Application.persistentDataPath + "/Settings.json"))
        {
            // load save data from json
            string data = File.ReadAllText(Application.persistentDataPath + "/Settings.json");

            settings = JsonUtility.FromJson<SettingData>(data);

            ChangeSettings();
        }
    }

    // readjusts the settings
    public void ChangeSettings()
    {
        // Below, the active difficulty is replaced only when the preset name differs, so presets
        // need distinct names for a switch to take effect. A load keeps any dynamic changes made
        // to the copy.
        SoundManager.sound.mixer.SetFloat("Music Volume", settings.musicVolume);
        SoundManager.sound.mixer.SetFloat("Master Volume", settings.masterVolume);
        QualitySettings.pixelLightCount = settings.pixelLightCount;
        // One value drives all three channels, giving a grey ambient light. The default 0 is
        // black.
        RenderSettings.ambientLight = new Color(settings.ambientBrightness, settings.ambientBrightness, settings.ambientBrightness);

        Debug.Log("Set ambient brightness to " + settings.ambientBrightness);

        // sets the difficulty to a copy of the chosen preset: dynamic difficulty changes the copy, and a level load keeps it
        if (difficulty.name != difficulties[settings.difficulty].name) difficulty = JsonUtility.FromJson<Difficulty>(JsonUtility.ToJson(difficulties[settings.difficulty]));
        // sets the difficulty ↑

        // --- post processing ---
        postProcessing.profile.TryGetSettings(out Vignette vignette);
        // TryGetSettings gives null when the profile lacks the effect, so the profile must contain
        // Vignette, Bloom and ColorGrading.
        vignette.enabled.Override(settings.vignette);

        postProcessing.profile.TryGetSettings(out Bloom bloom);
        bloom.enabled.Override(settings.bloom);

        postProcessing.profile.TryGetSettings(out ColorGrading colorGrading);
        colorGrading.enabled.Override(settings.colorGrading);
        // --- post processing ---
    }

    /// <summary>
    /// Returns true depending on a given chance from 0.0 (false) to 1.0 (true)
    /// </summary>
    public static bool Chance(float chance)
    {
        // Random.value lies in 0 to 1, so 0.25 returns true about a quarter of the time, and 0 or
        // less never does.
        return Random.value < chance;
    }
}
