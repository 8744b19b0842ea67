// The start: plays the engine's part on the stand-in. Reads a player's keys and the editor's buttons from standard
// input, one command a line, runs the frames and prints what the screen shows after each command.
using System;
using System.IO;
using System.Linq;
using Cainos.PixelArtPlatformer_VillageProps;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed instead of the screen whenever Play returns false.
    /// </summary>
    public const string Usage = "commands: left | right | release | jump | pause | wait N | new game | continue | open | close | window W H";

    public static void Main(string[] args)
    {
        // Replaces the save folder before any scene is built, so the savecat.json shown is the one
        // in that folder.
        if (args.Length > 0)
        {
            Application.persistentDataPath = args[0];
        }
        Start();
        Console.WriteLine(Screen());
        string line;
        // ReadLine gives null only at the end of input; a blank line still reaches Play, which
        // rejects it.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Play(line) ? Screen() : Usage);
        }
    }

    public static void Start()
    {
        // Register must come first: Engine.Start loads Menu at once from the registered builders.
        Scenes.Register();
        Engine.Start("Menu");
    }

    /// <summary>
    /// One command; false for a line it does not know.
    /// </summary>
    public static bool Play(string command)
    {
        // RemoveEmptyEntries lets extra spaces pass, so "wait   5" still gives two words; a blank
        // line gives none and falls to default.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Null outside Level; the movement cases then do nothing yet still return true.
        GameObject cat = UnityEngine.Object.FindAnyObjectByType<Cat>()?.gameObject;
        switch (words.FirstOrDefault())
        {
            // As PlayerInput does: the action's message to the cat's object, with its value.
            case "left": cat?.SendMessage("OnMove", new InputValue(-1f)); return true;
            case "right": cat?.SendMessage("OnMove", new InputValue(1f)); return true;
            case "release": cat?.SendMessage("OnMove", new InputValue(0f)); return true;
            case "jump": cat?.SendMessage("OnJump", new InputValue(1f)); return true;
            case "pause": Exiter.instance?.pauseAction.Press(); return true;
            // Guarded on the whole trimmed line, so "new  game" with two spaces falls to default;
            // the save is reset before the level is requested.
            case "new" when command.Trim() == "new game": Navigator.ResetSave(); Navigator.GoToScene("Level"); return true;
            case "continue": Navigator.GoToScene("Level"); return true;
            case "open": UnityEngine.Object.FindAnyObjectByType<Chest>()?.Open(); return true;
            case "close": UnityEngine.Object.FindAnyObjectByType<Chest>()?.Close(); return true;
            // At 0.02 seconds a frame, "wait 50" is one second of game time; zero or a negative
            // count runs nothing but is still accepted.
            case "wait" when words.Length == 2 && int.TryParse(words[1], out int frames):
                for (int i = 0; i < frames; i++)
                {
                    Engine.Frame();
                }
                return true;
            // Only stores the size; whatever depends on it changes only in frames run later.
            case "window" when words.Length == 3 && int.TryParse(words[1], out int width) && int.TryParse(words[2], out int height):
                UnityEngine.Screen.width = width;
                UnityEngine.Screen.height = height;
                return true;
            default: return false;
        }
    }

    public static string Screen()
    {
        // Time.time is the frame count times 0.02 in float, so the quotient is rounded back to a
        // whole frame number.
        string screen = $"frame {Math.Round(Time.time / Time.fixedDeltaTime)}  scene {Scenes.loaded}  fade {Scenes.Get<Image>(SceneFader.Instance, "fadeImage").color.a:0.00}";
        Cat cat = UnityEngine.Object.FindAnyObjectByType<Cat>();
        // Without a cat, as in Menu, only this first line is shown.
        if (cat == null)
        {
            return screen;
        }
        Animator animator = cat.GetComponentInChildren<Animator>();
        // Only flags set true are listed; a name never set reads as false.
        string flags = string.Join(" ", new[] { "walking", "jumping", "flying" }.Where(animator.GetBool));
        string save = Path.Combine(Application.persistentDataPath, "savecat.json");
        DialogController bubble = UnityEngine.Object.FindAnyObjectByType<DialogController>();
        // A destroyed sign or falling ground is no longer found, so it shows as gone.
        DialogTrigger sign = UnityEngine.Object.FindAnyObjectByType<DialogTrigger>();
        Transform camera = UnityEngine.Object.FindAnyObjectByType<Camera>().transform;
        FallingGround ground = UnityEngine.Object.FindAnyObjectByType<FallingGround>();
        // A rotation by θ about z has m00 = cos θ and m10 = sin θ, so Atan2(m10, m00) gives θ
        // back: a quarter turn gives 0 and 1 and prints 90. The chest and camera must exist
        // whenever the cat does.
        screen += $"\ncat {cat.transform.position} facing {(cat.transform.localScale.x > 0 ? "right" : "left")} [{flags}] speed {Scenes.Get<float>(cat, "speed")}"
            + $"\nwarmth {cat.WarmthLevel:0.00}  bar {Scenes.Get<Slider>(cat, "warmthBar").value:0.00} colour {Scenes.Get<Image>(cat, "warmFillArea").color}"
            + $"\ncheckpoint {cat.CheckpointID}  savecat.json {(File.Exists(save) ? File.ReadAllText(save) : "none")}"
            + $"\nbubble scale {bubble.transform.localScale.x:0.00} text \"{bubble.GetComponentInChildren<TextMeshProUGUI>().text}\""
            + $"  sign {(sign == null ? "gone" : $"alpha {sign.GetComponent<SpriteRenderer>().color.a:0.00}")}"
            + string.Concat(UnityEngine.Object.FindObjectsByType<Coffee>(FindObjectsSortMode.None)
                .Select(c => $"\ncoffee alpha {c.GetComponent<SpriteRenderer>().color.a:0.00} at {c.transform.position}"))
            + $"\ncamera {camera.position} rect {camera.GetComponent<Camera>().rect}"
            + $"\nfalling ground {(ground == null ? "gone" : $"offset {(Vector2)(Scenes.Get<Tilemap>(ground, "visualGround").transform.position - ground.transform.position)} alpha {Scenes.Get<Tilemap>(ground, "visualGround").color.a:0.00}")}"
            + $"\nchest {(UnityEngine.Object.FindAnyObjectByType<Chest>().IsOpened ? "open" : "closed")}"
            + "\ntiles " + string.Join(" ", Scenes.tileRow.Select(t => $"{t.sprite.name}@{Math.Round(Math.Atan2(t.transform.m10, t.transform.m00) * 180 / Math.PI)}"));
        return screen;
    }
}
