/*
 * Drives the game through the text commands of Program.Play, asserting that each one succeeds,
 * then checks the cat's position, animator flags, the fade's alpha, the save file and which
 * objects remain. The constructor gives each test a fresh temporary persistent-data folder, resets
 * the static SceneFader.currentScene to "Menu" and calls Program.Start, so every test starts at
 * the menu with no save. Tests run one at a time because they share static state: the engine's
 * live objects, Physics2D's contact set, SceneManager.builders and the fader. Most tests start
 * with NewGame, then use Place to put the cat somewhere and "wait n" to step n frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Cainos.PixelArtPlatformer_VillageProps;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes with its commands, one job or rule a test.
/// </summary>
public class GameTests
{
    private Cat Cat => Object.FindAnyObjectByType<Cat>();
    private Vector3 CatAt => Cat.transform.position;
    private Animator CatAnimator => Cat.GetComponentInChildren<Animator>();
    /// <summary>
    /// Reads the fader's fadeImage field through Scenes.Get; an alpha of 1 means the screen is
    /// fully covered and 0 means it is clear.
    /// </summary>
    private float Fade => Scenes.Get<Image>(SceneFader.Instance, "fadeImage").color.a;
    private string SavePath => Path.Combine(Application.persistentDataPath, "savecat.json");
    private Coffee[] Coffees => Object.FindObjectsByType<Coffee>(FindObjectsSortMode.None);

    public GameTests()
    {
        // A new temporary folder per test keeps a save written by one test from being read by the
        // next.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        SceneFader.currentScene = "Menu";
        Program.Start();
    }

    private static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.True(Program.Play(command), command);
        }
    }

    /// <summary>
    /// Sixty frames is long enough for the new-game fade to finish and the level to load, as the
    /// first test shows.
    /// </summary>
    private void NewGame() => Play("new game", "wait 60");

    /// <summary>
    /// Zeroing the velocity drops any fall speed built up before the move, so the cat starts from
    /// rest at the new spot.
    /// </summary>
    private void Place(float x, float y)
    {
        Cat.transform.position = new Vector3(x, y);
        Cat.GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
    }

    /// <summary>
    /// Samples the alpha after each single frame; the list has one entry per frame.
    /// </summary>
    private List<float> FadesOver(int frames) => Enumerable.Range(0, frames).Select(_ => { Play("wait 1"); return Fade; }).ToList();

    /// <summary>
    /// Steps one frame at a time until the condition holds, up to the frame budget. It then asserts
    /// the condition, so a budget that runs out fails the test.
    /// </summary>
    private void WaitUntil(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Play("wait 1");
        }
        Assert.True(done());
    }

    [Fact]
    public void MenuNewGameFadesIntoTheLevel()
    {
        Assert.Equal("Menu", Scenes.loaded);
        Play("new game");
        List<float> fades = FadesOver(60);
        // IndexOf returns -1 if the alpha never reaches 1, so the check below also fails in that
        // case.
        int covered = fades.IndexOf(1);
        // Comparing the frames before full cover with their sorted copy checks that the alpha
        // never falls while it rises. Reaching 1 only after frame 10 shows the fade is gradual.
        Assert.True(covered > 10 && fades.Take(covered).SequenceEqual(fades.Take(covered).Order()));
        Assert.Equal(0, fades.Last());
        Assert.Equal("Level", Scenes.loaded);
    }

    [Fact]
    public void WalkMovesAtSpeedFacingTheWayUntilTheWall()
    {
        NewGame();
        Play("right", "wait 5");
        float x = CatAt.x;
        Play("wait 1");
        // After five frames the cat is at full speed, so one frame should move it 4 ×
        // Time.fixedDeltaTime, correct to 3 decimal places.
        Assert.Equal(4 * Time.fixedDeltaTime, CatAt.x - x, 3);
        Assert.True(CatAnimator.GetBool("walking"));
        Play("left", "wait 80");
        // A scale x of -1 is the left-facing flip. BoxCollider2D takes the absolute scale, so the
        // flip leaves the box unchanged.
        Assert.Equal(-1, Cat.transform.localScale.x);
        x = CatAt.x;
        // The lower bound is -2.5 + 0.4, the same half width the slope test uses. The upper bound
        // -2 shows the cat actually reached the wall.
        Assert.InRange(x, -2.5f + 0.4f, -2);
        Play("wait 5");
        Assert.Equal(x, CatAt.x);
        // The wall blocks only motion into it.
        Play("right", "wait 5");
        Assert.True(CatAt.x > x + 0.3f);
        Play("release", "wait 1");
        Assert.False(CatAnimator.GetBool("walking"));
    }

    [Fact]
    public void JumpLiftsTheCatAndLands()
    {
        NewGame();
        Play("jump", "wait 1");
        Assert.True(CatAnimator.GetBool("jumping"));
        Play("wait 10");
        // Ten frames after the jump the cat is above 0.8 and marked flying. Sixty frames later it
        // is back at the ground height of 0.25.
        Assert.True(CatAt.y > 0.8f && CatAnimator.GetBool("flying"));
        Play("wait 60");
        Assert.Equal(0.25f, CatAt.y, 2);
        Assert.False(CatAnimator.GetBool("flying") || CatAnimator.GetBool("jumping"));
    }

    [Fact]
    public void CoyoteAndBufferWindowsGiveOneJumpOnly()
    {
        NewGame();
        Rigidbody2D body = Cat.GetComponent<Rigidbody2D>();
        // A second press four frames after the first must not add height: an apex between 1.2 and
        // 1.6 fits one jump, not two.
        Play("jump", "wait 4", "jump");
        float apex = 0;
        for (int i = 0; i < 60; i++)
        {
            Play("wait 1");
            apex = Math.Max(apex, CatAt.y);
        }
        Assert.InRange(apex, 1.2f, 1.6f);

        // Just off the ledge the press still jumps; well after it, it does nothing.
        Place(11.5f, -0.75f);
        Play("right");
        // Walking right from x 11.5 past 12.45 takes the cat off the ledge before the press.
        WaitUntil(() => CatAt.x > 12.45f);
        Play("jump", "wait 1");
        Assert.True(body.linearVelocityY > 0);
        Place(11.5f, -0.75f);
        WaitUntil(() => CatAt.x > 12.45f);
        // Twelve frames after leaving the ledge the press comes too late: the cat keeps falling
        // and lands at -2.25.
        Play("release", "wait 12", "jump", "wait 1");
        Assert.True(body.linearVelocityY < 0);
        Play("wait 40");
        Assert.Equal(-2.25f, CatAt.y, 2);

        // A press just before landing jumps on landing.
        Place(13, -1.5f);
        // The press comes while the cat is still falling toward the floor at -2.25. After eight
        // frames it is moving up and is above -2.2, so the buffered press jumped.
        WaitUntil(() => CatAt.y < -1.95f);
        Play("jump", "wait 8");
        Assert.True(body.linearVelocityY > 0 && CatAt.y > -2.2f);
    }

    [Fact]
    public void WalkingDownAndUpTheSlopeKeepsTheCatOnIt()
    {
        NewGame();
        Place(7.5f, 0.25f);
        Play("right");
        while (CatAt.x < 9.7f)
        {
            Play("wait 1");
            // The slope falls 0.5 a unit from x 8; the box rests on it by its back corner, 0.4 behind.
            float surface = Math.Min(0, -0.5f * (CatAt.x - 0.4f - 8));
            Assert.InRange(CatAt.y - 0.25f - surface, -0.06f, 0.02f);
        }

        // Facing left, the probe ahead must look left to keep the climb: the top takes under 35 frames, not 39.
        Place(10.6f, -0.75f);
        Play("left");
        WaitUntil(() => CatAt.y >= 0.25f, 35);
    }

    [Fact]
    public void WarmthFallsShowsOnTheBarAndRespawnsAtZero()
    {
        NewGame();
        Play("wait 20");
        // The start area keeps the cat at full warmth.
        Assert.Equal(1, Cat.WarmthLevel);
        Place(-1.5f, 0.25f);
        Play("wait 50");
        float warmth = Cat.WarmthLevel;
        // Fifty frames at x -1.5 bring warmth down to 0.8.
        Assert.Equal(0.8f, warmth, 2);
        Assert.Equal(warmth, Scenes.Get<Slider>(Cat, "warmthBar").value);
        Color colour = Scenes.Get<Image>(Cat, "warmFillArea").color;
        // The fill colour follows warmth: at 0.8 it is (0.8, 0.4, 0.2), shifting from blue when
        // cold to orange when warm.
        Assert.Equal((warmth, 0.5f * warmth, 1 - warmth), (colour.r, colour.g, colour.b));
        // When warmth runs out the cat is sent back to x 0, warm again and at ground height.
        WaitUntil(() => CatAt.x == 0);
        Assert.InRange(Cat.WarmthLevel, 0.99f, 1);
        Assert.Equal(0.25f, CatAt.y, 2);
    }

    [Fact]
    public void CheckpointSavesWarmsAndRefillsTakenCoffee()
    {
        NewGame();
        Place(4.5f, 0.25f);
        Play("wait 30");
        // Thirty frames at x 4.5 are enough for the cat to drink the only coffee.
        Assert.Empty(Coffees);
        Place(6.5f, 0.25f);
        Play("wait 1");
        float warmth = Cat.WarmthLevel;
        Play("wait 5");
        Assert.True(Cat.WarmthLevel > warmth);
        // Reaching x 6.5 raises warmth frame by frame, sets checkpoint 1 and writes the save.
        Assert.Equal(1, Cat.CheckpointID);
        // The save file holds the JSON text encoded as Base64.
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"checkpointID\":1}")), File.ReadAllText(SavePath));
        // The checkpoint puts back the coffee that was drunk.
        Assert.Single(Coffees);
    }

    [Fact]
    public void SaveIsWrittenOnChangeReadOnContinueAndResetByNewGame()
    {
        NewGame();
        Assert.False(File.Exists(SavePath));
        Place(6.5f, 0.25f);
        Play("wait 1");
        // After the file is deleted, leaving and re-entering the same checkpoint writes nothing,
        // because the checkpoint has not changed.
        File.Delete(SavePath);
        Place(5, 0.25f);
        Play("wait 1");
        Place(6.5f, 0.25f);
        Play("wait 1");
        Assert.False(File.Exists(SavePath));
        Place(0, 0.25f);
        Play("wait 1");
        // The file is written again after the cat has been at x 0 in between; the continue below
        // depends on it.
        Place(6.5f, 0.25f);
        Play("wait 1");
        Play("pause", "wait 60", "continue", "wait 60");
        Assert.Equal((1, 6.5f), (Cat.CheckpointID, CatAt.x));
        // After continue the cat is back at checkpoint 1 at x 6.5, and the sign is gone.
        Assert.Null(Object.FindAnyObjectByType<DialogTrigger>());

        // New game deletes the save, puts the cat back at checkpoint 0 at x 0 and brings the sign
        // back.
        Play("pause", "wait 60", "new game", "wait 60");
        Assert.False(File.Exists(SavePath));
        Assert.Equal((0, 0f), (Cat.CheckpointID, CatAt.x));
        Assert.NotNull(Object.FindAnyObjectByType<DialogTrigger>());
    }

    [Fact]
    public void CoffeeAppearsBobsAndIsDrunkOnce()
    {
        NewGame();
        Coffee coffee = Assert.Single(Coffees);
        Assert.Equal(1, coffee.GetComponent<SpriteRenderer>().color.a);
        float top = coffee.transform.position.y;
        Play("wait 10");
        // The coffee bobs, so its height changes within ten frames.
        Assert.NotEqual(top, coffee.transform.position.y);

        Place(-1.5f, 0.25f);
        Play("wait 20");
        Place(4.5f, 0.25f);
        // The cat has been cooled at x -1.5 first; one frame on the coffee brings warmth back to
        // 1.
        Play("wait 1");
        Assert.Equal(1, Cat.WarmthLevel);
        Play("wait 5");
        float warmth = Cat.WarmthLevel;
        // Sending the trigger again by hand checks that the coffee warms only once: warmth stays
        // where it was.
        coffee.gameObject.SendMessage("OnTriggerEnter2D", Cat.GetComponent<Collider2D>());
        Assert.Equal(warmth, Cat.WarmthLevel);
        // While being drunk the cup sinks, grows and is part faded, then it is gone ten frames
        // later.
        Assert.True(coffee.transform.position.y < 0.5f && coffee.transform.localScale.x > 1);
        Assert.InRange(coffee.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);
        Play("wait 10");
        Assert.Empty(Coffees);
    }

    [Fact]
    public void DangerSendsTheCatBackWarm()
    {
        NewGame();
        Place(15, -4);
        Play("wait 15");
        // The height is rounded to 3 places, so small physics error does not fail the comparison.
        Assert.Equal((0f, 0.25f), (CatAt.x, (float)Math.Round(CatAt.y, 3)));
        Assert.InRange(Cat.WarmthLevel, 0.99f, 1);
    }

    [Fact]
    public void SignFadesInShowsItsMessageSlowsTheCatAndGoes()
    {
        NewGame();
        DialogTrigger sign = Object.FindAnyObjectByType<DialogTrigger>();
        DialogController bubble = Object.FindAnyObjectByType<DialogController>();
        Play("right", "wait 5");
        float alpha = sign.GetComponent<SpriteRenderer>().color.a;
        Play("wait 5");
        // The sign's alpha rises as the cat walks toward it.
        Assert.True(sign.GetComponent<SpriteRenderer>().color.a > alpha);
        WaitUntil(() => bubble.transform.localScale.x > 0);
        // While the bubble is open the cat's private speed field is 0.1, and it is back to 4 once
        // the message has finished.
        Assert.Equal(0.1f, Scenes.Get<float>(Cat, "speed"));
        Play("wait 20");
        Assert.Equal(1, bubble.transform.localScale.x);
        // Twenty frames after opening, only part of the text is shown, and ShowText returns false
        // while a message is already showing.
        Assert.InRange(bubble.GetComponentInChildren<TextMeshProUGUI>().text.Length, 1, 12);
        Assert.False(bubble.ShowText("again"));
        Play("wait 40");
        Assert.Equal("Coffee ahead!", bubble.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(4, Scenes.Get<float>(Cat, "speed"));
        WaitUntil(() => bubble.transform.localScale.x == 0);
        // After the bubble closes the sign fades, and thirty frames later the sign object is gone
        // and compares equal to null.
        Assert.True(sign == null || sign.GetComponent<SpriteRenderer>().color.a < 1);
        Play("wait 30");
        Assert.True(sign == null);
    }

    [Fact]
    public void SignStaysUntilTheLastCatColliderLeaves()
    {
        NewGame();
        // A trigger box 2.4 wide on the cat reaches 1.2 to each side, well past the cat's own box.
        BoxCollider2D wide = Cat.gameObject.AddComponent<BoxCollider2D>();
        wide.size = new Vector2(2.4f, 0.5f);
        wide.isTrigger = true;
        Transform bubble = Object.FindAnyObjectByType<DialogController>().transform;
        Place(2.5f, 0.25f);
        Play("wait 20");
        Assert.Equal(1, bubble.localScale.x);
        // The cat's own box has left the sign, the wide one has not.
        Place(3.6f, 0.25f);
        Play("wait 20");
        Assert.Equal(1, bubble.localScale.x);
        // At x 4.6 the wide box reaches back only to 3.4, so both of the cat's boxes are off the
        // sign.
        Place(4.6f, 0.25f);
        Play("wait 20");
        Assert.Equal(0, bubble.localScale.x);
    }

    [Fact]
    public void SceneSwitchAndPauseGoToTheMenuOnce()
    {
        NewGame();
        Place(19, -2.25f);
        Play("wait 10");
        // The switch area at x 19 has already started a fade. The extra LoadScene call below must
        // not start a second one.
        Assert.True(Fade > 0);
        SceneFader.Instance.LoadScene("Menu");
        List<float> fades = FadesOver(50);
        int covered = fades.IndexOf(1);
        // From the first fully covered frame the alpha only falls, ending clear with the menu
        // loaded.
        Assert.True(covered > 0 && fades.Skip(covered).SequenceEqual(fades.Skip(covered).OrderDescending()));
        Assert.Equal((0f, "Menu"), (fades.Last(), Scenes.loaded));

        Play("continue", "wait 60", "pause", "wait 60");
        Assert.Equal("Menu", Scenes.loaded);
        // A pause on the menu starts no fade.
        Play("pause", "wait 5");
        Assert.Equal(0, Fade);
    }

    [Fact]
    public void CameraFollowsPastTheRadiusAndSettlesAtTheCatLessOffset()
    {
        NewGame();
        Transform camera = Object.FindAnyObjectByType<Camera>().transform;
        // The camera starts on the cat at (0, 0.25).
        Assert.Equal((0f, 0.25f), (camera.position.x, camera.position.y));
        Play("left", "wait 4");
        // Four frames of walking keep the cat within the follow radius, so the camera does not
        // move.
        Assert.Equal(0, camera.position.x);
        Play("wait 60");
        Assert.Equal((CatAt.x - 0.5f, 0.25f), (camera.position.x, camera.position.y));
        Play("release");
        Place(13, -2.25f);
        Play("wait 60");
        for (int i = 0; i < 20; i++)
        {
            Play("wait 1");
            // Once settled, the camera stays exactly 0.5 left of and 0.5 below the cat on every
            // frame.
            Assert.Equal((CatAt.x - 0.5f, CatAt.y - 0.5f), (camera.position.x, camera.position.y));
        }
    }

    [Fact]
    public void AspectRatioLetterboxesNarrowAndPillarboxesWide()
    {
        NewGame();
        Camera camera = Object.FindAnyObjectByType<Camera>();
        Play("window 800 600", "wait 1");
        // Worked example: 800 × 600 is 1.333 wide, and 1.333 / 1.778 = 0.75 of the height. That
        // leaves 0.125 bars above and below for a 16:9 view.
        Assert.Equal((0f, 0.125f, 1f, 0.75f), (camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height));
        Play("window 2560 1080", "wait 1");
        // 2560 × 1080 is 2.370 wide, and 1.778 / 2.370 = 0.75 of the width. That leaves 0.125 bars
        // on each side.
        Assert.Equal((0.125f, 0f, 0.75f, 1f), (camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height));
    }

    [Fact]
    public void FallingGroundShakesFadesAndDropsTheCat()
    {
        NewGame();
        FallingGround ground = Object.FindAnyObjectByType<FallingGround>();
        Tilemap visual = Scenes.Get<Tilemap>(ground, "visualGround");
        Place(15, -2.25f);
        var offsets = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            Play("wait 1");
            offsets.Add(((Vector2)(visual.transform.position - ground.transform.position)).magnitude);
        }
        // The shake ends within about 0.03 of where it began, and stays there.
        Assert.True(offsets.Take(20).Max() > 0.02f);
        // Frames 34 to 39 all have the same offset, under 0.04: the shake has stopped.
        Assert.True(offsets.Skip(34).Distinct().Count() == 1 && offsets.Last() < 0.04f);
        Assert.InRange(visual.color.a, 0.01f, 0.99f);
        // The ground's tilemap and its fill fade together and share one alpha.
        Assert.Equal(visual.color.a, Scenes.Get<Tilemap>(ground, "groundFill").color.a);
        Play("wait 40");
        // Forty frames later the ground object is gone and the cat has fallen below -2.5.
        Assert.True(ground == null && CatAt.y < -2.5f);

        // Stepping off and on again while it shakes starts no second shake, which would hold it up for good.
        Engine.Start("Level");
        // Engine.Start reloads the level directly; the first frame lets the new scene settle.
        Play("wait 1");
        ground = Object.FindAnyObjectByType<FallingGround>();
        Place(14.3f, -2.25f);
        Play("right", "wait 3", "left", "wait 4", "right", "wait 4", "release", "wait 60");
        Assert.True(ground == null);
    }

    [Fact]
    public void FallingGroundWithAwakeDelayShakesOnceAndStays()
    {
        // Builds the usual level plus a second falling ground at x 30, registered under its own
        // scene name.
        SceneManager.builders["Delayed"] = () => { Scenes.Level(); Scenes.FallingGround(30, 0.2f); };
        Engine.Start("Delayed");
        // Single picks out the added ground, the only one past x 30.
        FallingGround ground = Object.FindObjectsByType<FallingGround>(FindObjectsSortMode.None).Single(g => g.transform.position.x > 30);
        Transform visual = Scenes.Get<Tilemap>(ground, "visualGround").transform;
        float moved = 0;
        for (int i = 0; i < 30; i++)
        {
            Play("wait 1");
            moved = Math.Max(moved, (visual.position - ground.transform.position).magnitude);
        }
        Assert.True(moved > 0.02f);
        Play("wait 30");
        Vector3 rest = visual.position;
        Play("wait 50");
        // The ground shook once and then stays: it still exists, it no longer moves and it is
        // fully opaque.
        Assert.True(ground != null && visual.position.x == rest.x && visual.GetComponent<Tilemap>().color.a == 1);
    }

    [Fact]
    public void TileRowGetsItsSpritesTurnedAQuarter()
    {
        NewGame();
        Assert.Equal(6, Scenes.tileRow.Count);
        Assert.All(Scenes.tileRow, cell =>
        {
            Assert.StartsWith("leaves", cell.sprite.name);
            Assert.Equal(0, cell.transform.m00, 5);
            // m00 = cos 90° = 0 and m10 = sin 90° = 1, so each cell's matrix turns its leaf sprite
            // a quarter turn.
            Assert.Equal(1, cell.transform.m10, 5);
        });
    }

    [Fact]
    public void ChestButtonsOpenAndClose()
    {
        NewGame();
        Animator animator = Object.FindAnyObjectByType<Chest>().animator;
        // The open and close commands switch the chest animator's IsOpened flag.
        Play("open");
        Assert.True(animator.GetBool("IsOpened"));
        Play("close");
        Assert.False(animator.GetBool("IsOpened"));
    }
}
