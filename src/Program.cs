/*
 * Runs the game as a console program. Main calls Start, which registers a builder for each of the
 * three scenes and queues Splash, and then hands each line of standard input to Execute. Nothing
 * is built until a frame runs, so a session must begin with a wait. Each builder creates its
 * scene's objects, fills the scripts' public and private fields, and records in three handler maps
 * what a click, down or up on each button does. Execute finds a button by name, calls its handler
 * and then runs one frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start. It does the engine's part: builds the scenes in code, standing in for the scene files,
/// runs the frames, and reads the player's actions from standard input, one a line.
/// </summary>
public static class Program
{
    // Skin names in the order of the shop and of PlayerController.m_particle, then of its controllers.
    private static string[] shopSkins = { "Black", "Blue", "Blue2", "Blue3", "Orange", "Yellow" };
    /// <summary>
    /// Same names as shopSkins in another order, and the animator controllers are named in this
    /// order. Index 2 is Orange here but Blue2 in the shop, so an index into one array does not
    /// pick the same skin in the other.
    /// </summary>
    private static string[] controllerSkins = { "Black", "Blue", "Orange", "Yellow", "Blue2", "Blue3" };

    /// <summary>
    /// Handlers keyed by the button's object, not its name. Execute reaches a handler only through
    /// GameObject.Find, which returns the first active object of that name in creation order.
    /// </summary>
    private static Dictionary<GameObject, Action<string>> clicks = new Dictionary<GameObject, Action<string>>();
    private static Dictionary<GameObject, Action<string>> downs = new Dictionary<GameObject, Action<string>>();
    private static Dictionary<GameObject, Action<string>> ups = new Dictionary<GameObject, Action<string>>();

    public static void Main()
    {
        // This only queues Splash. The scene is built at the start of the first frame that a wait
        // or a handler runs.
        Start();
        string line;
        // Reads until end of input. Each command, with all the frames it runs, finishes before the
        // next line is read.
        while ((line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    public static void Start()
    {
        SceneManager.builders["Splash"] = BuildSplash;
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["Play"] = BuildPlay;
        SceneManager.LoadScene("Splash");
    }

    /// <summary>
    /// wait S, click NAME [ARG], down NAME, up NAME or show.
    /// </summary>
    public static void Execute(string line)
    {
        // Runs of spaces count as one separator, and a blank or all-space line is ignored.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // A bare "wait" with no number falls through to the handler lookup and prints "unknown
        // command". The number is read with a dot, so "wait 2.1" runs Math.Round(126.0) = 126
        // frames, and text that is not a number throws out of Main.
        if (words[0] == "wait" && words.Length > 1)
        {
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            return;
        }
        if (words[0] == "show")
        {
            // The roots are copied to a list first. Show writes only, but this walks a snapshot of
            // the shared object list.
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null).ToList())
            {
                Show(root.transform, "");
            }
            return;
        }
        // Find skips inactive objects, so a button under a hidden menu gives null here.
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        var handlers = words[0] == "click" ? clicks : words[0] == "down" ? downs : words[0] == "up" ? ups : null;
        if (handlers == null)
        {
            Console.WriteLine("unknown command: " + line);
        }
        else if (target == null || !handlers.ContainsKey(target) || !target.GetComponent<Button>().enabled)
        {
            // Covers a hidden, unknown or never-registered name, and a button whose Button
            // component is disabled. For example, "click ReviveButton" during play prints "nothing
            // to click: ReviveButton" and runs no frame. Every registered object has a Button
            // because Clickable adds one.
            Console.WriteLine("nothing to " + words[0] + ": " + line.Substring(words[0].Length).Trim());
        }
        else
        {
            // A third word replaces the handler's default argument: shop items use it in place of
            // their own name. The frame that follows lets a queued scene load and new behaviours
            // run Start before the next command is read.
            handlers[target](words.Length > 2 ? words[2] : null);
            Engine.Frame();
        }
    }

    /// <summary>
    /// Prints one line per active object: its name, then ": text", "[sprite]" and "muted" where
    /// they apply. Each level of children is indented two more spaces. Returning on an inactive
    /// object also hides its whole subtree.
    /// </summary>
    private static void Show(Transform t, string indent)
    {
        GameObject o = t.gameObject;
        if (!o.activeSelf)
        {
            return;
        }
        string line = indent + o.name;
        Text text = o.GetComponent<Text>();
        Image image = o.GetComponent<Image>();
        AudioSource audio = o.GetComponent<AudioSource>();
        if (text != null) line += ": " + text.text;
        if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
        if (audio != null && audio.mute) line += " muted";
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), indent + "  ");
        }
    }

    #region Scene building
    /// <summary>
    /// SetActive runs the engine's Awake pass even for true. While a scene is loading that pass
    /// returns at once, so the Awake of components added after this call still waits until the
    /// builder ends.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent == null ? null : parent.transform);
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// Passing null gives a button with a Button component but no click entry. SpeedButton and
    /// JumpArea get only down or up entries.
    /// </summary>
    private static GameObject Clickable(string name, GameObject parent, Action<string> onClick)
    {
        GameObject o = Make(name, parent);
        o.AddComponent<Button>();
        if (onClick != null) clicks[o] = onClick;
        return o;
    }

    private static Text Label(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    // Sets a [SerializeField] private field, as the scene file would.
    private static void Wire(object target, string field, object value)
    {
        // GetField on the runtime type sees only instance non-public fields declared on that type,
        // not private fields of a base class. A misspelt name gives null and a
        // NullReferenceException at SetValue.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static void BuildSplash()
    {
        MaskControl mask = Make("Splash").AddComponent<MaskControl>();
        mask.tip = Make("Tip");
        mask.copyright = Make("Copyright", null, false);
    }

    private static void BuildMenu()
    {
        GameObject music = Make("Background Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<BGMControl>();
        MenuScript menu = Make("Menu").AddComponent<MenuScript>();
        // Awake is held back until this builder returns, so this reads BGMControl.instance as it
        // stood before any Awake in the scene being built.
        menu.bgMusic = BGMControl.instance.GetComponent<AudioSource>();
        GameObject canvas = Make("Canvas");
        menu.Logo = Make("Logo", canvas);
        menu.BgImage = Make("BgImage", canvas, false);
        // These sprites carry only a name, which is what show prints in brackets and what the
        // tests compare.
        menu.musicOn = new Sprite { name = "musicOn" };
        menu.musicOff = new Sprite { name = "musicOff" };
        menu.musicBtn = Clickable("MusicButton", canvas, a => menu.MusicBtn_Onclick()).AddComponent<Image>();
        menu.shopButton = Clickable("ShopButton", canvas, a => menu.ShopButton_Onclick());
        menu.startButton1 = Clickable("PlayButton", canvas, a => menu.PlayBtn_Onclick());
        menu.startButton2 = Clickable("EndlessButton", canvas, a => menu.PlayBtn_Onclick_Infinite());
        menu.moerGame = Clickable("MoreGamesButton", canvas, a => menu.OnClickMoerGameButton());
        menu.shopMenu = Make("ShopMenu", canvas, false);
        menu.shopBackButton = Clickable("ShopBackButton", menu.shopMenu, a => menu.ShopBackButton_Onclick());
        foreach (string skin in shopSkins)
        {
            // Each pass captures its own skin. "click Blue Pink" sends Pink because the typed word
            // wins over the item's name.
            GameObject item = Clickable(skin, menu.shopMenu, a => menu.ShopItem_OnClick(a ?? skin));
            // The tests read which of these three children are active to tell owned, selected and
            // locked skins apart.
            Make("Icon", item);
            Make("Mark", item);
            Make("Lock", item);
            // Added after the children exist, so the item's Awake, which runs once the scene is
            // built, can already find them.
            item.AddComponent<ItemScript>();
        }
    }

    private static void BuildPlay()
    {
        Camera camera = Make("Main Camera").AddComponent<Camera>();
        GameController game = Make("GameController").AddComponent<GameController>();
        game.background = Make("Background").AddComponent<SpriteRenderer>();
        game.bgColor = new[] { new Color(0.2f, 0.6f, 0.9f), new Color(0.9f, 0.5f, 0.3f), new Color(0.4f, 0.8f, 0.4f) };
        // The camera and the background sprite both start at bgColor[0], the colour the fade
        // starts from.
        camera.backgroundColor = game.background.color = game.bgColor[0];
        game.speedMove = 7;
        game.distanceFactor = 4;
        game.foreGroundBG = new[] { Make("Foreground 0"), Make("Foreground 1") };
        game.obstacles = Obstacles("Obstacle ");
        game.obstacles1 = Obstacles("Obstacle1 ");
        game.obstacles2 = Obstacles("Obstacle2 ");

        GameObject player = Make("Player");
        PlayerController pc = player.AddComponent<PlayerController>();
        EdgeCollider2D edge = player.AddComponent<EdgeCollider2D>();
        // These are private [SerializeField] fields of PlayerController, so they are set by
        // reflection through Wire.
        Wire(pc, "m_playerAnim", player.AddComponent<Animator>());
        Wire(pc, "m_playerRigid2D", player.AddComponent<Rigidbody2D>());
        Wire(pc, "m_playerCollider2D", edge);
        Wire(pc, "m_playerRender", player.AddComponent<SpriteRenderer>());
        Wire(pc, "m_jumpForce", 8f);
        Wire(pc, "m_highestPos", new Vector3(0, 3, 0));
        // Controller i is named controllerSkins[i], so controllers follow that order, not the
        // shop's.
        pc.animatorOverrideControllers = controllerSkins.Select(s => new AnimatorOverrideController { name = s }).ToArray();
        // One particle object per shop skin, in shop order, all inactive children of the player,
        // named like "Blue Particle".
        pc.m_particle = shopSkins.Select(s => Make(s + " Particle", player, false)).ToList();

        UIManager ui = Make("UIManager").AddComponent<UIManager>();
        ui.jump = Make("Jump Sound").AddComponent<AudioSource>();
        ui.hit = Make("Hit Sound").AddComponent<AudioSource>();
        GameObject canvas = Make("Canvas");
        ui.scoreInGame = Make("Score", canvas);
        ui.scoreTextInGame = ui.scoreInGame.AddComponent<Text>();
        ui.LevelText = Label("LevelText", canvas);
        ui.pauseBtn = Clickable("PauseButton", canvas, a => ui.PauseBtn_Onclick());
        ui.SpeedSkill = Clickable("SpeedButton", canvas, null);
        downs[ui.SpeedSkill] = a => ui.Speedbutton_OnDown(true);
        // Release first calls Speedbutton_OnDown(false) and then SpeedButton_OnUp, in that order.
        ups[ui.SpeedSkill] = a => { ui.Speedbutton_OnDown(false); ui.SpeedButton_OnUp(); };
        ui.InvincibleSkill = Clickable("InvincibleButton", canvas, a => ui.InvincibleButton_OnClick());
        // Video, Mask and Cooldown are children of InvincibleButton, so hiding the button hides
        // them as well.
        ui.VideoIamge = Make("Video", ui.InvincibleSkill).AddComponent<Image>();
        ui.Mask = Make("Mask", ui.InvincibleSkill).AddComponent<Image>();
        ui.skillCDText = Label("Cooldown", ui.InvincibleSkill);
        // JumpArea reacts only to down. It calls the player directly rather than going through
        // UIManager.
        downs[Clickable("JumpArea", canvas, null)] = a => pc.TouchDown();
        ui.flash = Make("Flash", canvas, false);

        // TopMenu starts hidden, so its MusicButton can be clicked only once it is shown. The
        // menu's button of the same name was destroyed with the Menu scene.
        ui.topMenu = Make("TopMenu", canvas, false);
        ui.musicOn = new Sprite { name = "musicOn" };
        ui.musicOff = new Sprite { name = "musicOff" };
        ui.musicBtn = Clickable("MusicButton", ui.topMenu, a => ui.MusicBtn_Onclick()).AddComponent<Image>();
        ui.pauseMenu = Make("PauseMenu", canvas, false);
        Clickable("ContinueButton", ui.pauseMenu, a => ui.ContinueBtn_Onclick());
        Clickable("HomeButton", ui.pauseMenu, a => ui.HomeBtn_Obclick());

        ui.gameOverMenu = Make("GameOverMenu", canvas, false);
        ui.scoreTextInGameOver = Label("Score", ui.gameOverMenu);
        ui.bestScoreText = Label("BestScore", ui.gameOverMenu);
        // Revive goes to the player, not to UIManager.
        Clickable("ReviveButton", ui.gameOverMenu, a => pc.OnClickVideoButton());
        Clickable("RestartButton", ui.gameOverMenu, a => ui.RestartBtn_Onclick());
        Clickable("BackButton", ui.gameOverMenu, a => ui.BackBtn_Onclick());
        Clickable("ReviewButton", ui.gameOverMenu, a => ui.Review());
        Clickable("ShareButton", ui.gameOverMenu, a => ui.FBShare());

        ui.completeMenu = Make("CompleteMenu", canvas, false);
        ui.scoreTextInGameComplete = Label("Score", ui.completeMenu);
        ui.scoreTextNextLevel = Label("NextLevel", ui.completeMenu);
        // RestartButton and BackButton also exist under GameOverMenu. Find takes whichever of the
        // two is active, and the one created first when both are.
        Clickable("RestartButton", ui.completeMenu, a => ui.RestartBtn_Onclick());
        Clickable("BackButton", ui.completeMenu, a => ui.BackBtn_Onclick());
    }

    // Inactive obstacles waiting right of the player, on the ground.
    private static GameObject[] Obstacles(string name)
    {
        // Three per band, named like "Obstacle1 0", each with a default 1-by-1 box collider.
        // Because they start inactive, ObstacleScript's Awake runs only when one is first
        // activated, so the start position it records is the (12, 0, 0) set here; moving this line
        // below activation would change it.
        return Enumerable.Range(0, 3).Select(i =>
        {
            GameObject o = Make(name + i, null, false);
            o.tag = "Obstacle";
            o.transform.position = new Vector3(12, 0, 0);
            o.AddComponent<Collider2D>();
            o.AddComponent<ObstacleScript>();
            return o;
        }).ToArray();
    }
    #endregion
}
