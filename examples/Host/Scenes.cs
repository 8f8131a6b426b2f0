// The scenes that the scripts name, set up in code with the game's own classes and the values a scene would hold.
// As in Unity's editor, each object is made inactive and given its inspector values, then the scene's objects are
// activated; prefabs stay inactive and are kept across scene loads. The art is blank placeholders.
using System.Collections.Generic;
using Cinemachine;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code; Start has to run before any scene loads, because the scene builders
/// read the prefab fields it fills.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers, used both as GameObject.layer and as bit positions in layer masks: 1 &lt;&lt;
    /// Ground is 256, 1 &lt;&lt; Player is 512, and the two together make 768.
    /// </summary>
    public const int Ground = 8, Player = 9, Enemies = 10; // layers

    /// <summary>
    /// The roots made by the scene now being built; it is null outside Build, so objects made then,
    /// the prefabs, are not collected and stay inactive.
    /// </summary>
    static List<GameObject> made;
    /// <summary>
    /// Prefabs made once per Start and kept across scene loads; the scenes hand them to scripts as
    /// inspector values.
    /// </summary>
    static GameObject healthBar, blood, bullet, item, enemy, bigEnemy, boss, destroyable, throwable, barrel;

    // --- starts the game: the engine afresh, the scenes registered, MainMenu loaded ---
    public static void Start(string dataPath = null)
    {
        // Reset destroys every object, kept ones too, so a second Start makes its prefabs anew
        // instead of doubling them.
        Engine.Reset(dataPath);
        // Cleared before the prefabs are made, so none of them lands in a list left over from an
        // earlier Build.
        made = null;
        healthBar = Prefab("Health Bar");
        healthBar.AddComponent<SpriteRenderer>();
        blood = Prefab("Blood");
        // Each builder takes a fresh object, adds its parts and returns it, so a prefab is made
        // and filled in one expression.
        bullet = Bullet(Prefab("Bullet"));
        item = Item(Prefab("Medkit"));
        enemy = Enemy(Prefab("Enemy"), 0);
        bigEnemy = Enemy(Prefab("Big Enemy"), 1);
        boss = Boss(Prefab("Boss"));
        destroyable = Destroyable(Prefab("Crate"));
        throwable = Throwable(Prefab("Bottle"));
        barrel = Barrel(Prefab("Barrel"), true);

        // A builder runs on every load, so each load of a scene gets fresh objects; the tutorial's
        // exit names LEVEL ENDLESS, whose exit names itself, and only the endless level gets a
        // spawner.
        Engine.AddScene("MainMenu", () => Build(MainMenu));
        Engine.AddScene("LEVEL TUTORIAL", () => Build(() => Level("LEVEL ENDLESS", false)));
        Engine.AddScene("LEVEL ENDLESS", () => Build(() => Level("LEVEL ENDLESS", true)));
        // LoadFirst activates MainMenu at once, without the frames an asynchronous load waits
        // through.
        Engine.LoadFirst("MainMenu");
    }

    /// <summary>
    /// No root of the scene is activated until the builder has made every object and set all its
    /// values, so no script wakes to a half-built scene.
    /// </summary>
    static void Build(System.Action scene)
    {
        made = new List<GameObject>();
        scene();
        // Make never deactivates a child, so activating a root shows its whole tree, except
        // children hidden on purpose, such as the pause menu and the note.
        foreach (GameObject o in made) o.SetActive(true);
    }

    // an object of the scene: a root one stays inactive until the scene is built
    static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var o = new GameObject(name) { tag = tag, layer = layer };
        o.transform.SetParent(parent);
        o.transform.position = new Vector3(x, y);
        if (parent != null) return o;
        o.SetActive(false);
        // Outside Build, made is null, so the object is recorded nowhere and stays inactive; that
        // is how prefabs stay hidden.
        made?.Add(o);
        return o;
    }

    static GameObject Prefab(string name)
    {
        GameObject o = Make(name);
        // Kept across loads, so a scene load leaves the prefabs that scripts refer to in place.
        Object.DontDestroyOnLoad(o);
        return o;
    }

    static T Add<T>(GameObject o, System.Action<T> set = null) where T : Component, new()
    {
        // The setter runs right after AddComponent, while the root is still inactive, and plays
        // the part of the inspector's values.
        T component = o.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    /// <summary>
    /// height lifts the circle's centre: Circle(door, 1, 1) puts a radius 1 circle one unit up, so
    /// its bottom rests on the object's position.
    /// </summary>
    static CircleCollider2D Circle(GameObject o, float radius, float height = 0, bool trigger = false) => Add<CircleCollider2D>(o, c => { c.radius = radius; c.offset = new Vector2(0, height); c.isTrigger = trigger; });

    static List<Sprite> Sprites(int count)
    {
        var sprites = new List<Sprite>();
        // Blank sprites where only the count matters: Door shows sprites[2] when it opens, so a
        // door needs at least 3.
        for (int i = 0; i < count; i++) sprites.Add(new Sprite());
        return sprites;
    }

    /// <summary>
    /// Mono clip at 44100 Hz; the length in samples is truncated, so 3 seconds gives 132300 and 0.2
    /// gives 8820.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("Clip", (int)(seconds * 44100), 1, 44100, false);

    // --- MainMenu ---
    static void MainMenu()
    {
        GameObject manager = Make("GameManager");
        // The volume comes first so that GameManager's postProcessing can refer to it; its profile
        // then gets Vignette, Bloom and ColorGrading settings.
        PostProcessVolume volume = Add<PostProcessVolume>(manager, v => v.profile = new PostProcessProfile());
        volume.profile.AddSettings<Vignette>();
        volume.profile.AddSettings<Bloom>();
        volume.profile.AddSettings<ColorGrading>();
        Add<GameManager>(manager, g =>
        {
            g.postProcessing = volume;
            g.guns = new[] { new Gun { itemSprite = new Sprite(), ammoSprite = new Sprite(), clipSprite = new Sprite(), ammoPerClip = 8 } };
            // Each difficulty scales enemy damage, health and speed by the same number: 0.5, 1.0
            // or 1.5.
            g.difficulties = new[] { Difficulty("Easy", 0.5f), Difficulty("Normal", 1.0f), Difficulty("Hard", 1.5f) };
            g.itemPrefabs = new[] { item };
            g.enemyPrefabs = new[] { enemy, bigEnemy };
            g.bossPrefabs = new[] { boss };
            g.destroyablePrefabs = new[] { destroyable };
            g.throwablePrefabs = new[] { throwable };
            g.objectPrefabs = new[] { barrel };
            g.endlessModeItemPrefabs = new[] { item };
        });
        // SoundManager's Awake keeps its object across loads and destroys a later copy, so this
        // whole object, GameManager included, outlives the first MainMenu, and the copy a later
        // MainMenu load builds is destroyed.
        Add<SoundManager>(manager, s => s.mixer = new AudioMixer());
        Add<AudioSource>(manager);
        Add<AudioSource>(manager);
        Add<MusicManager>(manager, m => m.tracks = new List<AudioClip> { Clip(3), Clip(4) });

        GameObject menu = Make("Main Menu");
        Add<MainMenuManager>(menu, m => m.mainMenuAnim = Add<Animator>(menu));
    }

    static Difficulty Difficulty(string name, float multiplier) => new Difficulty { name = name, enemyDamageMultiplier = multiplier, enemyHealthMultiplier = multiplier, enemySpeedMultiplier = multiplier };

    // --- a level: its exit leads to the next ---
    static void Level(string next, bool endless)
    {
        // Tagged MainCamera, the tag that Unity's Camera.main looks for.
        GameObject camera = Make("Main Camera", tag: "MainCamera");
        Add<Camera>(camera);
        Add<Noise>(camera, n => { n.positionShakeAmount = new Vector3(1, 1, 0); n.rotationShakeAmount = new Vector3(0, 0, 5); });

        GameObject background = Make("Background");
        GameObject hills = Make("Hills", parent: background.transform);
        // Make sets only x and y, so the hills' z of 2 is set afterwards.
        hills.transform.position = new Vector3(0, 0, 2);
        Add<Parallaxing>(background, p => p.layers = new[] { hills.transform });

        GameObject player = Make("Player", 0, 1, tag: "Player", layer: Player);
        Circle(player, 1);
        Add<Rigidbody2D>(player);
        Add<Player2D>(player);
        Add<MousePos>(Make("Crosshair"), m => m.multiplier = 1);
        Gui();

        // Door, Blast Door and Table are made in this order under the loader, so their sibling
        // indexes are 0, 1 and 2, the index that Door.Save and BlastDoor.Save store.
        GameObject loader = Make("ObjectLoader");
        Add<ObjectLoader>(loader);
        GameObject door = Make("Door", -8, 0, loader.transform);
        Add<SpriteRenderer>(door);
        Circle(door, 1, 1);
        // Door.Open hides Dark and shows sprites[2], hence three sprites.
        Add<Door>(door, d => { d.dark = Make("Dark", -8, 0, door.transform); d.sprites = Sprites(3); });
        GameObject blastDoor = Make("Blast Door", -10, 0, loader.transform);
        // A sprite 1 by 0.5, matching the retracted length of 0.5.
        Add<SpriteRenderer>(blastDoor, s => s.size = new Vector2(1, 0.5f));
        Add<BlastDoor>(blastDoor, b => { b.retractedLength = 0.5f; b.extendedLength = 3; });
        Barrel(Make("Table", -5, 0, loader.transform), false);
        Add<EnvironmentLoader>(Make("EnvironmentLoader"));

        // A radius 1000 circle centred 1000 below zero, so its top is at y = 0 and the ground is
        // nearly flat near the level's objects.
        Circle(Make("Ground", 0, -1000, tag: "Ground", layer: Ground), 1000);
        Item(Make("Medkit", -3, 0));
        // Make takes world positions, so the builders place the head and shot point at the
        // parent's x; this enemy's head ends up at (15, 1.8).
        Enemy(Make("Enemy", 15, 0), 0);
        Boss(Make("Boss", -20, 0));
        Destroyable(Make("Crate", 3, 0));
        Throwable(Make("Bottle", -2, 0));
        Barrel(Make("Barrel", 4, 0), true);
        GameObject exit = Make("Exit", 25, 0);
        Circle(exit, 1, 1, true);
        Add<NextLevel>(exit, n => { n.level = next; n.fadeTime = 1; n.fadeSmoothing = 0.1f; });
        if (endless) Add<EnemySpawner>(Make("Spawner", 12, 0), s => { s.id = 1; s.healthMultiplier = 2; s.damageMultiplier = 2; });
    }

    static void Gui()
    {
        GameObject gui = Make("GUI");
        // Makes a named child of the GUI with one component and returns that component.
        T Part<T>(string name) where T : Component, new() => Add<T>(Make(name, parent: gui.transform));
        GameObject pauseMenu = Make("Pause Menu", parent: gui.transform);
        // Hidden from the start, since activating the GUI root won't show it;
        // MenuManager.ChangeMenu(0) shows it and ChangeMenu(-1) hides it and the note.
        pauseMenu.SetActive(false);
        GameObject note = Make("Note", parent: gui.transform);
        // Paper is made before the note is hidden, so it stays active and shows whenever the note
        // does.
        Add<Image>(Make("Paper", parent: note.transform));
        note.SetActive(false);
        GameObject cameras = Make("Cameras", parent: gui.transform);
        for (int i = 0; i < 2; i++) Add<CinemachineVirtualCamera>(Make("Camera " + i, parent: cameras.transform));

        Add<GameGuiManager>(gui, g =>
        {
            g.health = Part<Image>("Health");
            g.health2 = Part<Image>("Health 2");
            g.damage = Part<Image>("Screen Blood");
            g.healSprite = new Sprite();
            g.noteSprites = Sprites(1);
            g.itemSprites = Sprites(3);
            g.ammoText = Part<TextMeshProUGUI>("Ammo");
            g.ammoInClipText = Part<TextMeshProUGUI>("Ammo In Clip");
            g.keysText = Part<TextMeshProUGUI>("Keys");
            g.specialKeysText = Part<TextMeshProUGUI>("Special Keys");
            g.repText = Part<TextMeshProUGUI>("Reputation");
            g.timerText = Part<TextMeshProUGUI>("Timer");
            g.levelText = Part<TextMeshProUGUI>("Level");
            g.note = note;
            g.noteTitleText = Part<TextMeshProUGUI>("Note Title");
            g.noteBodyText = Part<TextMeshProUGUI>("Note Body");
            g.answers = new List<TextMeshProUGUI> { Part<TextMeshProUGUI>("Answer 1"), Part<TextMeshProUGUI>("Answer 2") };
            g.progressSlider = Part<Slider>("Progress");
            g.item = Part<Image>("Item");
            g.itemBullet = Part<Image>("Item Bullet");
            g.itemClip = Part<Image>("Item Clip");
            g.dark = Part<Image>("Dark");
            g.fadeFromStartTime = 1;
            g.fadeFromStartSmoothing = 0.1f;
            g.cameraParent = cameras.transform;
        });
        // The order fixes the indexes that ChangeMenu takes: 0 is the pause menu, 1 the note.
        Add<MenuManager>(gui, m => m.menus = new[] { pauseMenu, note });
        Add<PauseMenuManager>(gui, m => m.PauseMenu = pauseMenu);
    }

    // --- what the scenes and the prefabs are made of ---
    static GameObject Bullet(GameObject o)
    {
        // Tagged EnemyBullet: a light trigger of radius 0.1 whose mask, 768, takes in the ground
        // and player layers.
        o.tag = "EnemyBullet";
        Add<Rigidbody2D>(o, r => r.mass = 0.05f);
        Circle(o, 0.1f, 0, true);
        Add<Animator>(o);
        Add<EnemyBullet>(o, b => b.layerMask = 1 << Ground | 1 << Player);
        return o;
    }

    static GameObject Item(GameObject o)
    {
        Add<SpriteRenderer>(o);
        Add<Item>(o, i => { i.itemName = "Medkit"; i.sprites = Sprites(1); });
        return o;
    }

    static GameObject Enemy(GameObject o, int id)
    {
        o.tag = "Enemy";
        o.layer = Enemies;
        // A negative x scale mirrors the enemy.
        o.transform.localScale = new Vector3(-1, 1, 1);
        Circle(o, 1, 1);
        GameObject head = Make("Head", o.transform.position.x, 1.8f, o.transform, "Head", Enemies);
        Circle(head, 0.3f);
        Add<HealthBar>(o, h => h.healthPrefab = healthBar);
        for (int i = 0; i < 3; i++) Add<AudioSource>(o);
        Add<Rigidbody2D>(o, r => r.drag = 5);
        Add<Animator>(o);
        Add<Enemy>(o, e =>
        {
            e.id = id;
            e.detectionRange = 10;
            // Masks built from the layer numbers: 768 for ground and player, 256 for ground alone.
            e.coverMask = 1 << Ground | 1 << Player;
            e.ground = 1 << Ground;
            e.layerMask = 1 << Ground | 1 << Player;
            e.raycastOffset = new Vector3(0, 1.5f, 0);
            e.damage = 10;
            // The shot point is 1.5 up, the same height as raycastOffset.
            e.shot = Make("Shot", o.transform.position.x, 1.5f, o.transform).transform;
            e.bloodHitPrefab = blood;
            e.footstepSounds = new[] { Clip(0.2f), Clip(0.2f) };
            // Three attacks; only the melee one has no prefab, and the slam uses the blood prefab.
            e.attacks = new[]
            {
                new EnemyAttack { name = "Shoot", type = global::Enemy.AttackType.Projectile, delayAmount = 1, damage = 1, speed = 0.5f, prefab = bullet },
                new EnemyAttack { name = "Hit", type = global::Enemy.AttackType.Melee, delayAmount = 1, damage = 1, speed = 0.3f },
                new EnemyAttack { name = "Slam", type = global::Enemy.AttackType.Slam, delayAmount = 2, damage = 2, speed = 0.5f, prefab = blood }
            };
        });
        return o;
    }

    static GameObject Boss(GameObject o)
    {
        o.tag = "Boss";
        Circle(o, 1.5f, 1.5f);
        Circle(Make("Head", o.transform.position.x, 2.8f, o.transform, "Head"), 0.4f);
        Add<AudioSource>(o);
        Add<Boss>(o);
        return o;
    }

    static GameObject Destroyable(GameObject o)
    {
        o.tag = "Destroyable";
        Circle(o, 0.5f, 0.5f);
        // Half the default of 100, so two hits of 25 break it: 50, 25, then 0, where Damage
        // destroys it.
        Add<Destroyable>(o, d => d.health = 50);
        return o;
    }

    static GameObject Throwable(GameObject o)
    {
        Add<SpriteRenderer>(o);
        Add<Rigidbody2D>(o);
        Circle(o, 0.2f, 0.2f);
        Add<Throwable>(o);
        Add<Optimiser>(o);
        return o;
    }

    static GameObject Barrel(GameObject o, bool instantiated)
    {
        Add<SpriteRenderer>(o);
        // Barrels made by the scene and the barrel prefab pass true; the loader's table passes
        // false.
        Add<ObjectPos>(o, p => p.instantiated = instantiated);
        return o;
    }
}
