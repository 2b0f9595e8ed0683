/*
 * Plays the game through Program.Start and Program.Execute exactly as typed commands would, then
 * checks objects, PlayerPrefs and the printed output. Before each test the constructor destroys
 * every object, puts every mutable static back to its first value, empties the prefs file and
 * sends Console to a fresh writer, so each test starts like a first launch. All tests share these
 * statics and the console, so the assembly turns off parallel runs. A wait of s seconds runs
 * Math.Round(s × 60) frames, so a wait of 0.02 is one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the game does, played through the start as a player would, then the
/// error paths those rest on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty writer.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Resets statics before wiping prefs and only then captures the console, so output from
        // the teardown stays out of this test's writer.
        NewRun();
        PlayerPrefs.DeleteAll();
        Console.SetOut(output);
    }

    // Every static of the game and the engine as it was before the first test.
    private static readonly List<(FieldInfo field, object value)> firstValues = typeof(Program).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); })
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();

    // As a new run of the program: no objects and every static at its first value; PlayerPrefs stay in their file.
    private static void NewRun()
    {
        // Works on a copy, because Destroy removes each object from Engine.objects. Objects kept
        // across loads are destroyed too. The singletons' _instance fields belong to closed
        // generic types, which GetTypes does not list, so they are not reset here. They only read
        // as null because their objects are now destroyed, and Instance then makes new ones.
        Engine.objects.ToList().ForEach(UnityEngine.Object.Destroy);
        foreach (var (field, value) in firstValues)
        {
            // The field gets back its first object, which is then emptied. Engine.objects, the
            // handler maps and the scene builders start empty again. Arrays are fixed-size and
            // keep their contents, and PlayerPrefs' cache goes back to null, so the next read
            // reloads the file.
            field.SetValue(null, value);
            if (value is IList list && !list.IsFixedSize) list.Clear();
            (value as IDictionary)?.Clear();
        }
    }

    private static void Run(params string[] lines) => Array.ForEach(lines, Program.Execute);

    /// <summary>
    /// Program.Start only queues the splash, so the first line passed should be a wait.
    /// </summary>
    private static void Start(params string[] lines)
    {
        Program.Start();
        Run(lines);
    }

    /// <summary>
    /// The 2.1 seconds (126 frames) pass the splash, which ends between 1.9 and 2.1 seconds, and
    /// then press a menu button.
    /// </summary>
    private static void Play(string button = "PlayButton") => Start("wait 2.1", "click " + button);

    // From the start of a run, jumps over each obstacle as it comes.
    private static void JumpOver(int obstacles)
    {
        // The 1.3 seconds and the 2.5 seconds between jumps are timed to when each obstacle
        // reaches the player. Changing obstacle speed or start position breaks every test that
        // uses this.
        Run("wait 1.3");
        Jumps(obstacles);
    }

    private static void Jumps(int obstacles)
    {
        for (int i = 0; i < obstacles; i++) Run("down JumpArea", "wait 2.5");
    }

    private static void AssertNear(Color expected, Color actual)
    {
        // Sums the r, g and b differences and ignores alpha. For example, 0.01 off in two channels
        // gives 0.02, which already fails.
        Assert.True(Math.Abs(expected.r - actual.r) + Math.Abs(expected.g - actual.g) + Math.Abs(expected.b - actual.b) < 0.02f, actual.ToString());
    }

    private static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// False for hidden, destroyed and missing objects alike, because Find returns only objects
    /// active in the hierarchy.
    /// </summary>
    private static bool Active(string name) => Find(name) != null;
    /// <summary>
    /// The full name path separates the two labels named Score: "Canvas/Score" and
    /// "Canvas/GameOverMenu/Score". First throws when no active object has that path.
    /// </summary>
    private static string TextOf(string path) => Engine.objects.First(o => o.activeInHierarchy && Path(o) == path).GetComponent<Text>().text;
    private static string Path(GameObject o) => o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;
    /// <summary>
    /// Child names in creation order, for example "Icon Mark" for an owned, selected skin. The item
    /// itself must be active for Find to reach it.
    /// </summary>
    private static string Shown(string item) => string.Join(" ", Find(item).transform.children.Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name));
    private static SpriteRenderer PlayerRender => Find("Player").GetComponent<SpriteRenderer>();

    [Fact]
    public void Splash_InChinese_ShowsCopyrightForTwoSecondsThenMenu()
    {
        Start("wait 0.1");
        Assert.True(Active("Copyright"));
        Run("wait 1.8");
        Assert.True(Active("Splash"));
        Run("wait 0.2");
        Assert.True(Active("Menu"));
        Assert.False(Active("Splash"));
    }

    [Fact]
    public void Splash_InAnotherLanguage_GoesToMenuAtOnce()
    {
        // Made before the splash is built. The object is kept across scene loads, so the splash
        // reads English from this same instance.
        BuildSetting.Instance.language = Language.English;
        Start("wait 0.05");
        Assert.True(Active("Menu"));
    }

    [Fact]
    public void MenuStart_FirstLaunch_OwnsAndSelectsBlack()
    {
        Start("wait 2.1");
        Assert.Contains("ad: CPAD at Main", output.ToString());
        // A first launch stores 2 for Black, the value these tests read as an owned skin.
        Assert.Equal(2, PlayerPrefs.GetInt("Black"));
        Assert.Equal("Black", PlayerPrefs.GetString("showPlayer"));
        Assert.Equal("musicOn", Find("MusicButton").GetComponent<Image>().sprite.name);
        Assert.False(Find("Background Music").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void Music_FollowsPrefAndToggles_AndOneMusicSurvivesScenes()
    {
        // Set before Start, so the menu reads a muted state.
        PlayerPrefs.SetInt("MusicState", 0);
        Start("wait 2.1");
        GameObject music = Find("Background Music");
        Assert.True(music.GetComponent<AudioSource>().mute);
        Assert.Equal("musicOff", Find("MusicButton").GetComponent<Image>().sprite.name);

        Run("click MusicButton");
        Assert.False(music.GetComponent<AudioSource>().mute);
        Assert.Equal(1, PlayerPrefs.GetInt("MusicState"));
        Run("click PlayButton", "wait 0.5", "down JumpArea");
        Assert.Contains("sound: Jump Sound", output.ToString());

        Run("wait 1.5", "click PauseButton", "click MusicButton");
        Assert.Equal("musicOff", Find("MusicButton").GetComponent<Image>().sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicState"));
        Assert.True(music.GetComponent<AudioSource>().mute);
        int before = output.ToString().Length;
        Run("click ContinueButton", "down JumpArea", "wait 3");
        Assert.DoesNotContain("sound:", output.ToString().Substring(before));

        // After two scene loads there is still one music object, the same one, and its mute set
        // during play still holds.
        Run("click BackButton", "wait 0.1");
        Assert.Single(Engine.objects, o => o.name == "Background Music");
        Assert.Same(music, Find("Background Music"));
        Assert.True(music.GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void Shop_OpensWithSixLockedSkins_AndBackRestoresMenu()
    {
        // Orange is owned beforehand, so its item later shows only Icon: neither Mark nor Lock.
        PlayerPrefs.SetInt("Orange", 2);
        Start("wait 2.1", "click ShopButton");
        Assert.True(Active("ShopMenu"));
        Assert.All(new[] { "Logo", "PlayButton", "EndlessButton", "MoreGamesButton", "ShopButton" }, n => Assert.False(Active(n)));
        // Skip(1) steps over ShopBackButton, which was created as the menu's first child.
        Assert.Equal(new[] { "Black", "Blue", "Blue2", "Blue3", "Orange", "Yellow" },
            Find("ShopMenu").transform.children.Skip(1).Select(t => t.gameObject.name));
        Assert.Equal("Icon Mark", Shown("Black"));
        Assert.Equal("Icon Lock", Shown("Blue"));
        Assert.Equal("Icon", Shown("Orange"));

        Run("click ShopBackButton");
        Assert.False(Active("ShopMenu"));
        Assert.All(new[] { "Logo", "PlayButton", "EndlessButton", "MoreGamesButton", "ShopButton" }, n => Assert.True(Active(n)));
    }

    [Fact]
    public void SkinByVideo_IsOwnedSelectedAndWornInPlay()
    {
        // ADInterface reports videos as watched by default, so this one click unlocks and selects
        // Blue.
        Start("wait 2.1", "click ShopButton", "click Blue");
        Assert.Equal(2, PlayerPrefs.GetInt("Blue"));
        Assert.Equal("Blue", PlayerPrefs.GetString("showPlayer"));
        Assert.Equal(2, PlayerPrefs.GetInt("FirstGame"));
        Assert.Equal("Icon Mark", Shown("Blue"));

        Run("click ShopBackButton", "click PlayButton");
        Assert.Equal("Blue", Find("Player").GetComponent<Animator>().runtimeAnimatorController.name);
        Run("wait 2");
        Assert.True(Active("Blue Particle"));
        Assert.False(Active("Black Particle"));
    }

    [Fact]
    public void SelectedSkin_IsStillSelectedAfterRestart()
    {
        Start("wait 2.1", "click ShopButton", "click Blue3");
        // NewRun leaves the prefs file alone, so the second launch reads back Blue3.
        NewRun();
        Start("wait 2.1", "click ShopButton");
        Assert.Equal("Icon Mark", Shown("Blue3"));
        Assert.Equal("Icon", Shown("Black"));
        Run("click ShopBackButton", "click PlayButton");
        Assert.Equal("Blue3", Find("Player").GetComponent<Animator>().runtimeAnimatorController.name);
    }

    [Fact]
    public void MoreGames_AsksThePlatform()
    {
        Start("wait 2.1", "click MoreGamesButton");
        Assert.Contains("platform: more games page", output.ToString());
    }

    [Fact]
    public void LevelMode_ShowsLevel_AndDrawsObstaclesFromTheLevelsBand()
    {
        Play();
        Assert.Equal(2, PlayerPrefs.GetInt("FirstGame"));
        Assert.Equal("关卡:1", TextOf("Canvas/LevelText"));
        Assert.Single(GameController.Instance.obstacles1, o => o.activeSelf);
        Assert.DoesNotContain(GameController.Instance.obstacles.Concat(GameController.Instance.obstacles2), o => o.activeSelf);

        // Level 1 uses obstacles1, level 20 uses obstacles2 and level 21 uses obstacles. Each
        // time, exactly one band has an active obstacle.
        foreach (var (level, band) in new[] { (20, "obstacles2"), (21, "obstacles") })
        {
            NewRun();
            PlayerPrefs.SetInt("Level", level);
            Play();
            Assert.Equal("关卡:" + level, TextOf("Canvas/LevelText"));
            GameController game = GameController.Instance;
            var bands = new[] { ("obstacles", game.obstacles), ("obstacles1", game.obstacles1), ("obstacles2", game.obstacles2) };
            Assert.Equal(new[] { band }, bands.Where(b => b.Item2.Any(o => o.activeSelf)).Select(b => b.Item1));
        }
    }

    [Fact]
    public void EndlessMode_HidesLevel_UsesObstacles_AndNeverEnds()
    {
        Play("EndlessButton");
        Assert.False(Active("LevelText"));
        Assert.Single(GameController.Instance.obstacles, o => o.activeSelf);
        // 1.3 + 7 × 2.5 = 18.8 seconds of play without a complete menu or a pause.
        JumpOver(7);
        Assert.True(float.Parse(TextOf("Canvas/Score")) > 25);
        Assert.False(Active("CompleteMenu"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Run_ScrollsCountsAndFadesTheBackground()
    {
        Play("EndlessButton");
        Run("wait 1");
        // About 7 units in one second, matching speedMove 7.
        Assert.InRange(Find("Foreground 0").transform.position.y, 6.5f, 7.1f);
        Assert.Equal("4", TextOf("Canvas/Score"));

        GameController game = GameController.Instance;
        Run("wait 0.3");
        Jumps(3);
        // The checks that follow catch the background before its fade, partway through it at
        // bgColor[1], and back at bgColor[0] after eight more jumps.
        Run("down JumpArea", "wait 1");
        AssertNear(game.bgColor[0], Camera.main.backgroundColor);
        Run("wait 1");
        Assert.NotEqual(game.bgColor[0], Camera.main.backgroundColor);
        Assert.NotEqual(game.bgColor[1], Camera.main.backgroundColor);
        Run("wait 0.5");
        Jumps(1);
        AssertNear(game.bgColor[1], Camera.main.backgroundColor);
        AssertNear(game.bgColor[1], game.background.color);
        Jumps(8);
        AssertNear(game.bgColor[0], Camera.main.backgroundColor);
        Assert.False(Active("Flash"));
    }

    [Fact]
    public void Jump_StopsTheWorldInTheAir_StaysInBounds_AndLands()
    {
        Play();
        Run("wait 1.3", "down JumpArea", "wait 0.2");
        string score = TextOf("Canvas/Score");
        float highest = 0;
        // Each wait of 0.02 rounds to one frame, so these 30 samples cover half a second in the
        // air.
        for (int i = 0; i < 30; i++)
        {
            Run("wait 0.02");
            highest = Math.Max(highest, Find("Player").transform.position.y);
        }
        Assert.Equal(0, GameController.Instance.speedMove);
        Assert.Equal(score, TextOf("Canvas/Score"));
        // The peak is exactly 3, the height wired into m_highestPos.
        Assert.Equal(3, highest);
        Run("wait 1.2");
        Assert.Equal(0, Find("Player").transform.position.y);
        Assert.Equal(7, GameController.Instance.speedMove);
    }

    [Fact]
    public void Obstacles_APassedOneIsRetiredAndAnotherOfTheBandComes()
    {
        Play();
        JumpOver(1);
        GameObject[] band = GameController.Instance.obstacles1;
        Assert.All(band.Where(o => !o.activeSelf), o => Assert.Equal(12, o.transform.position.x));
        Assert.InRange(band.Single(o => o.activeSelf).transform.position.x, 3, 5);
        Assert.False(Active("Flash"));
    }

    [Fact]
    public void Death_StopsTheWorld_ThenGameOverKeepsTheBestScore()
    {
        // The stored best of 5 is below this run's 7, so it is replaced.
        PlayerPrefs.SetFloat("BestScore", 5);
        Play();
        // Without a jump, the player is hit within two seconds of pressing Play.
        Run("wait 2");
        Assert.Equal(0, GameController.Instance.speedMove);
        Assert.False(PlayerRender.enabled);
        Assert.True(Active("Flash") && Active("Black Particle"));
        Assert.Contains("sound: Hit Sound", output.ToString());
        // The Fail video is sent only when the game-over menu appears 2.5 seconds later, not at
        // the hit.
        Assert.DoesNotContain("at Fail", output.ToString());

        Run("wait 2.5");
        Assert.True(Active("GameOverMenu"));
        Assert.Equal("7", TextOf("Canvas/GameOverMenu/Score"));
        Assert.Equal("7", TextOf("Canvas/GameOverMenu/BestScore"));
        Assert.Equal(7, PlayerPrefs.GetFloat("BestScore"));
        Assert.Contains("ad: SceneVideoAD at Fail", output.ToString());
    }

    [Fact]
    public void LevelComplete_PausesShowsNextTargetAndRaisesLevel()
    {
        Play();
        // Five obstacles are enough for level 1's target of 20, and the next target shown is 40.
        JumpOver(5);
        Assert.True(Active("CompleteMenu"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("20", TextOf("Canvas/CompleteMenu/Score"));
        Assert.Equal("40", TextOf("Canvas/CompleteMenu/NextLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        Assert.Equal(20, PlayerPrefs.GetFloat("BestScore"));
    }

    [Fact]
    public void Revive_BringsBackPlayerAndWorld_BlinkingAndUnbeatableFor3Seconds()
    {
        Play();
        // 4.5 seconds is enough for the hit plus the game-over delay before Revive is pressed.
        Run("wait 4.5", "click ReviveButton");
        Assert.True(PlayerRender.enabled || PlayerController.isReviving);
        Assert.Equal(7, GameController.Instance.speedMove);
        Assert.False(Active("GameOverMenu") || Active("Flash") || Active("Black Particle"));
        Assert.True(Active("Score") && Active("PauseButton"));
        Assert.Equal(1, Time.timeScale);
        bool blinked = false;
        for (int i = 0; i < 10; i++)
        {
            Run("wait 0.1");
            blinked |= !PlayerRender.enabled;
        }
        Assert.True(blinked && PlayerController.isUnbeatable);
        // 1.0 + 2.1 = 3.1 seconds after reviving, just past the three-second protection.
        Run("wait 2.1");
        Assert.False(PlayerController.isUnbeatable);
        Assert.True(PlayerRender.enabled);
    }

    [Fact]
    public void Invincibility_AfterVideo_Lasts5SecondsWith10SecondCooldown()
    {
        Play("EndlessButton");
        // The first press only plays the video and hides its icon. The second press starts
        // invincibility.
        Run("click InvincibleButton");
        Assert.Contains("ad: RewardVideoAD at Invincible, watched", output.ToString());
        Assert.False(PlayerController.isUnbeatable);
        Assert.False(Active("Video"));

        Run("click InvincibleButton");
        Assert.True(PlayerController.isUnbeatable);
        Assert.Equal(0.5f, PlayerRender.color.a);
        Assert.False(Find("InvincibleButton").GetComponent<Button>().enabled);
        Run("wait 1.5");
        // After 1.5 of the 10-second cooldown, 8.5 seconds remain, so the mask fill is 8.5 / 10 =
        // 0.85.
        Assert.Equal("9", TextOf("Canvas/InvincibleButton/Cooldown"));
        Assert.InRange(Find("Mask").GetComponent<Image>().fillAmount, 0.84f, 0.86f);
        Run("wait 1");
        Assert.False(Active("Flash"));
        // 1.5 + 1 + 2.6 = 5.1 seconds, just past the five seconds of invincibility.
        Run("wait 2.6");
        Assert.False(PlayerController.isUnbeatable);
        Assert.Equal(1f, PlayerRender.color.a);
    }

    [Fact]
    public void Speed_HoldingRaisesTo15_LettingGoBringsBack7_ButNotInTheAir()
    {
        Play();
        Run("wait 0.3", "down SpeedButton", "wait 0.2");
        Assert.Equal(15, GameController.Instance.speedMove);
        Run("up SpeedButton", "wait 0.05");
        Assert.Equal(7, GameController.Instance.speedMove);

        // Releasing the button in the air leaves the speed at 0, the value the world keeps while
        // the player is in the air.
        Run("down SpeedButton", "down JumpArea", "wait 0.1", "up SpeedButton", "wait 0.05");
        Assert.Equal(0, GameController.Instance.speedMove);
    }

    [Fact]
    public void Pause_StopsTime_AndContinueGoesOn()
    {
        Play();
        Run("wait 0.5", "click PauseButton");
        float x = GameController.Instance.obstacles1.Single(o => o.activeSelf).transform.position.x;
        // Time scale 0 makes deltaTime 0, so the obstacle's x must not change.
        Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Active("PauseMenu"));
        Assert.False(Active("Score") || Active("PauseButton"));
        Assert.Equal(x, GameController.Instance.obstacles1.Single(o => o.activeSelf).transform.position.x);

        Run("click ContinueButton");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Active("PauseMenu"));
        Assert.True(Active("Score"));
    }

    [Fact]
    public void HomeBackAndRestart_RunTimeAndLoadWorkingScenes()
    {
        Play();
        Run("click PauseButton", "click HomeButton");
        Assert.True(Active("Menu"));
        Assert.Equal(1, Time.timeScale);

        Run("click PlayButton", "wait 4.5", "click RestartButton");
        Assert.Equal(1, Time.timeScale);
        Run("wait 0.5");
        // After Restart, the reloaded scene has fresh singletons found through Instance.
        Assert.True(GameController.Instance != null && UIManager.Instance != null && PlayerController.Instance != null);
        Assert.Equal("2", TextOf("Canvas/Score"));

        Run("wait 4", "click BackButton", "wait 0.1");
        Assert.True(Active("Menu"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SkippedVideo_ChangesNothing()
    {
        Start("wait 2.1");
        // Set after the menu has started, on the same instance the game uses.
        ADInterface.Instance.watched = false;
        Run("click ShopButton", "click Blue");
        Assert.Equal(0, PlayerPrefs.GetInt("Blue"));
        // The default of 1 is returned only if FirstGame was never written.
        Assert.Equal(1, PlayerPrefs.GetInt("FirstGame", 1));
        Assert.Equal("Black", MenuScript.showPlayer);

        Run("click ShopBackButton", "click PlayButton", "wait 4.5", "click ReviveButton");
        Assert.True(Active("GameOverMenu"));
        Assert.False(PlayerRender.enabled);

        Run("click RestartButton", "click InvincibleButton", "click InvincibleButton");
        Assert.True(Active("Video"));
        Assert.False(PlayerController.isUnbeatable);
    }

    [Fact]
    public void UnknownSkinName_SavesNoSkin()
    {
        // The third word replaces the item's own name, so the game is asked for Pink.
        Start("wait 2.1", "click ShopButton", "click Blue Pink");
        Assert.Equal(0, PlayerPrefs.GetInt("Pink"));
        Assert.Equal("Black", PlayerPrefs.GetString("showPlayer"));
        Assert.Equal("Black", MenuScript.showPlayer);
    }

    [Fact]
    public void EqualScore_LeavesTheBestScore()
    {
        // A score equal to the best must leave the stored best as it is.
        PlayerPrefs.SetFloat("BestScore", 7);
        Play();
        Run("wait 4.5");
        Assert.Equal("7", TextOf("Canvas/GameOverMenu/Score"));
        Assert.Equal("7", TextOf("Canvas/GameOverMenu/BestScore"));
        Assert.Equal(7, PlayerPrefs.GetFloat("BestScore"));
    }

    [Fact]
    public void ClickOnDisabledOrHiddenButton_DoesNothing()
    {
        Play();
        // The hidden ReviveButton and the third Invincible press, which finds the button disabled,
        // each print one "nothing to click", for two in all. Neither runs a frame, so the cooldown
        // label still reads 10.
        Run("click ReviveButton", "click InvincibleButton", "click InvincibleButton", "click InvincibleButton");
        Assert.Equal(2, output.ToString().Split('\n').Count(l => l.StartsWith("nothing to click")));
        Assert.False(Active("GameOverMenu"));
        Assert.Equal("10", TextOf("Canvas/InvincibleButton/Cooldown"));
    }
}
