// The editor's part: builds the Menu and Level scenes from the game's classes and sets their inspector values, as the
// scene files would (engine scenes are not written).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cainos.PixelArtPlatformer_VillageProps;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.Load while Wake only queues behaviours, so no Awake runs until
/// the builder returns and every field set here is in place by then.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer index; the cat's groundLayer mask is 1 &lt;&lt; 3 = 8.
    /// </summary>
    public const int GroundLayer = 3;

    /// <summary>
    /// The scene last built, and the tile row the level drew.
    /// </summary>
    public static string loaded;
    /// <summary>
    /// Refilled on each Level build, so it holds the last build's six cells.
    /// </summary>
    public static readonly List<TileData> tileRow = new List<TileData>();

    public static void Register()
    {
        SceneManager.builders["Menu"] = Menu;
        SceneManager.builders["Level"] = Level;
    }

    /// <summary>
    /// The fade image starts black at alpha 0, fully transparent.
    /// </summary>
    private static void Menu()
    {
        loaded = "Menu";
        new GameObject("SaveManager").AddComponent<SaveManager>();
        Image fade = Make("Fade", 0, 0, Make("Canvas", 0, 0).transform).AddComponent<Image>();
        fade.color = new Color(0, 0, 0, 0);
        Set(new GameObject("SceneFader").AddComponent<SceneFader>(), "fadeImage", fade);
        new GameObject("Navigator").AddComponent<Navigator>();
    }

    public static void Level()
    {
        loaded = "Level";
        new GameObject("SaveManager").AddComponent<SaveManager>();
        // Assigning pauseAction right after AddComponent works only because Awake is deferred
        // until the builder returns.
        new GameObject("Exiter").AddComponent<Exiter>().pauseAction = new InputAction();

        // The cat's 0.5-high box, centred at y 0.25, spans 0 to 0.5 and rests on Ground's top at
        // 0; the paws sit at y 0, its bottom edge.
        GameObject catObject = Make("Cat", 0, 0.25f);
        catObject.AddComponent<Rigidbody2D>();
        BoxCollider2D catBox = Box(catObject, 0.8f, 0.5f, false);
        Transform backPaw = Make("BackPaw", -0.3f, 0, catObject.transform).transform;
        Transform frontPaw = Make("FrontPaw", 0.3f, 0, catObject.transform).transform;
        Make("Sprite", 0, 0.25f, catObject.transform).AddComponent<Animator>();
        Slider bar = new GameObject("WarmthBar").AddComponent<Slider>();
        Image fill = Make("Fill", 0, 0, bar.transform).AddComponent<Image>();
        // Each name must be a field of Cat; the mask is cast to LayerMask because SetValue applies
        // no user-defined conversion from int.
        Set(catObject.AddComponent<Cat>(), "speed", 4f, "wallHitDistance", 0.45f, "jumpForce", 5f, "warmthDecrease", 0.2f,
            "warmthIncrease", 0.6f, "backPaw", backPaw, "frontPaw", frontPaw, "groundLayer", (LayerMask)(1 << GroundLayer),
            "warmFillArea", fill, "coldColor", new Color(0, 0, 1), "warmColor", new Color(1, 0.5f, 0), "warmthBar", bar,
            "physicalCollider", catBox);

        GameObject cameraObject = Make("Camera", 0, 0.25f);
        cameraObject.transform.position = new Vector3(0, 0.25f, -10);
        cameraObject.AddComponent<Camera>();
        Set(cameraObject.AddComponent<CameraController>(), "toFollow", catObject.transform, "offset", new Vector2(0.5f, 0.5f),
            "speed", 0.2f, "keepDistance", 0.1f);
        cameraObject.AddComponent<AspectRatioController>();

        GameObject bubble = new GameObject("Bubble");
        Make("Text", 0, 0, bubble.transform).AddComponent<TextMeshProUGUI>();
        Set(bubble.AddComponent<DialogController>(), "appearCurve", Curve(0, 0, 1, 1), "printTextSpeed", 0.05f);

        // A wall, the ground, a slope of fine steps, a ledge, the falling ground over a danger pit, the way out.
        Ground("Wall", -3.5f, -2.5f, 3, 0);
        Ground("Ground", -3.5f, 8, 0, -1);
        // Twenty steps 0.1 wide, each 0.05 lower: step 0 spans x 8 to 8.1 with top -0.05, step 19
        // spans 9.9 to 10 with top -1, meeting the Ledge at x 10.
        for (int i = 0; i < 20; i++)
        {
            Ground("Step" + i, 8 + i * 0.1f, 8.1f + i * 0.1f, -0.05f * (i + 1), -2);
        }
        Ground("Ledge", 10, 12, -1, -2.5f);
        Ground("Below", 12, 14, -2.5f, -3.5f);
        // The falling ground fills x 14 to 16 between Below and Beyond; the Danger trigger, 2
        // wide, lies under it from y -5.5 to -4.5.
        FallingGround(14, 0);
        Ground("Beyond", 16, 20, -2.5f, -3.5f);
        Box(Make("Danger", 15, -5), 2, 1, true).gameObject.AddComponent<Danger>();

        Set(Box(Make("Checkpoint0", 0, 0.25f), 1, 1, true).gameObject.AddComponent<Checkpoint>(), "id", 0);
        Set(Box(Make("Checkpoint1", 6.5f, 0.25f), 1, 1, true).gameObject.AddComponent<Checkpoint>(), "id", 1);

        // The prefab is outside Engine.objects, so AddComponent wakes none of its scripts; only
        // copies made by Instantiate are woken.
        GameObject coffeePrefab = Engine.Prefab("Coffee");
        Box(coffeePrefab, 0.3f, 0.3f, true);
        coffeePrefab.AddComponent<SpriteRenderer>();
        Coffee coffee = coffeePrefab.AddComponent<Coffee>();
        Set(coffee, "appearingCurve", Curve(0, 0, 1, 1), "levitationCurve", Curve(0, 0, 0.25f, 1, 0.5f, 0));
        Set(Make("CoffeeSpawner", 4.5f, 0.4f).AddComponent<CoffeeSpawner>(), "coffeePrefab", coffee);

        GameObject sign = Make("Sign", 2.5f, 0.5f);
        Box(sign, 1, 1, true);
        sign.AddComponent<SpriteRenderer>();
        Set(sign.AddComponent<DialogTrigger>(), "message", "Coffee ahead!", "radius", 2f, "inRadius", 0.5f, "lastCheckpoint", 0);

        GameObject chest = Make("Chest", -1.5f, 0.5f);
        chest.AddComponent<Chest>().animator = chest.AddComponent<Animator>();

        Set(Box(Make("ToMenu", 19, -2), 1, 1, true).gameObject.AddComponent<SceneSwitchTrigger>(), "sceneName", "Menu");

        // What a tilemap does when it draws its row of cells with one tile.
        var tile = new RotatableRandomTile { rotation = RotatableRandomTile.Rotation.Deg90 };
        tile.sprites = new[] { "leaves0", "leaves1", "leaves2" }.Select(name => new Sprite { name = name }).ToArray();
        tileRow.Clear();
        // Six cells, x 0 to 5 on row 0, each with fresh TileData; no tilemap exists, so null is
        // passed for it.
        for (int x = 0; x < 6; x++)
        {
            var data = new TileData();
            tile.GetTileData(new Vector3Int(x, 0, 0), null, ref data);
            tileRow.Add(data);
        }
    }

    /// <summary>
    /// Ground from left to left + 2, with its visual and fill tilemaps.
    /// </summary>
    public static FallingGround FallingGround(float left, float awakeDelay)
    {
        // The box spans y -3 to -2.5, centred at (left + 1, -2.75), where both tilemaps are also
        // made, so the printed visual offset starts at (0, 0).
        GameObject ground = Ground("FallingGround", left, left + 2, -2.5f, -3);
        Tilemap visual = Make("Visual", left + 1, -2.75f, ground.transform).AddComponent<Tilemap>();
        Tilemap fill = Make("Fill", left + 1, -2.75f, ground.transform).AddComponent<Tilemap>();
        return Set(ground.AddComponent<FallingGround>(), "visualGround", visual, "groundFill", fill, "shake", Curve(0, 0.2f, 1, 0.05f),
            "shakeTime", 0.5f, "shakeSpeed", 2f, "fadeTime", 0.5f, "awakeDelay", awakeDelay);
    }

    /// <summary>
    /// Parent is set before position, so x and y are world coordinates.
    /// </summary>
    private static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var made = new GameObject(name);
        made.transform.parent = parent;
        made.transform.position = new Vector3(x, y);
        return made;
    }

    private static BoxCollider2D Box(GameObject owner, float width, float height, bool trigger)
    {
        BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Edges become a centre and size: Ground("Ground", -3.5, 8, 0, -1) gives centre (2.25, -0.5)
    /// and a box 11.5 by 1.
    /// </summary>
    private static GameObject Ground(string name, float left, float right, float top, float bottom)
    {
        GameObject ground = Make(name, (left + right) / 2, (top + bottom) / 2);
        ground.layer = GroundLayer;
        Box(ground, right - left, top - bottom, false);
        return ground;
    }

    /// <summary>
    /// Needs an even count of time, value pairs: Curve(0, 0, 0.25f, 1, 0.5f, 0) gives keys (0, 0),
    /// (0.25, 1) and (0.5, 0).
    /// </summary>
    private static AnimationCurve Curve(params float[] timeValuePairs) =>
        new AnimationCurve(timeValuePairs.Chunk(2).Select(pair => new Keyframe(pair[0], pair[1])).ToArray());

    /// <summary>
    /// Sets inspector fields, private ones too, as a scene file does: name, value, name, value...
    /// </summary>
    public static T Set<T>(T target, params object[] namesAndValues)
    {
        // A name that is not an instance field of the target's runtime type finds no field; each
        // value must suit its field's type.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            Field(target, (string)namesAndValues[i]).SetValue(target, namesAndValues[i + 1]);
        }
        return target;
    }

    /// <summary>
    /// The cast unboxes, so T must be the field's exact type.
    /// </summary>
    public static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);

    private static FieldInfo Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
}
