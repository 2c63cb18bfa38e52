/*
 * Builds the game's scenes in code on the stub Engine: Start clears the engine, registers one
 * builder per level scene and loads the main scene. Each builder creates GameObjects through Make,
 * adds components, and fills their private serialized fields by name through Set. This means every
 * object and reference exists before Engine.Load calls any Awake. Objects left inactive here, such
 * as the dialog windows, the location selector and the tutorial, get no Awake until they are
 * activated outside a load. A level builder runs only when its scene is loaded by name, and its
 * objects carry that scene's name, so unloading the scene removes them.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene and the level scenes as the editor holds them, built in code.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Loads the main scene, objects and fields set before any Awake; the first frame is the caller's.
    /// </summary>
    public static void Start(string versionUrl)
    {
        Engine.Reset();
        Application.version = "1.0.2";
        Engine.RegisterScene("Construction", BuildConstruction);
        Engine.RegisterScene("Autodump", BuildAutodump);
        Engine.RegisterScene("Backstreet", BuildBackstreet);
        // The lambda keeps versionUrl for BuildMain, which Load runs with the scene name set to
        // Main, so every object made there belongs to that scene.
        Engine.Load("Main", () => BuildMain(versionUrl));
    }

    private static void BuildMain(string versionUrl)
    {
        var windows = Make("Windows", null);
        // The array order must follow View.Window, Confirm then Alert, because
        // ViewDelegate.GetWindow indexes the array by the enum's value.
        Set(windows.AddComponent<ViewDelegate>(), "windows", new[] { Window("Confirm", windows), Window("Alert", windows) });

        var main = Make("Main", null).AddComponent<Main>();
        main.googlePlayController = main.gameObject.AddComponent<GooglePlayController>();
        main.googleSheetController = main.gameObject.AddComponent<GoogleSheetController>();
        main.PurchaseController = main.gameObject.AddComponent<PurchaserController>();
        if (versionUrl != null)
        {
            main.versionUrl = versionUrl;
        }

        Make("LevelManager", null).AddComponent<LevelManager>();

        var game = Make("Game", null);
        var gameUI = game.AddComponent<GameUIController>();
        var controller = game.AddComponent<GameController>();
        controller.gameUI = gameUI;
        var sequence = Text("Sequence", game, string.Empty);
        sequence.gameObject.SetActive(false);
        Set(controller, "sequenceText", sequence);
        Set(controller, "leaderboardId", "leaderboard_best_score");
        var score = Make("Score", game);
        var animation = score.AddComponent<AnimationManager>();
        Set(animation, "animator", score.AddComponent<Animator>());
        Set(animation, "stateName", "score_pop");
        gameUI.scoreLabel = score.AddComponent<ScoreLabel>();
        // The label's Text sits on the same Score object as the Animator on which AnimationManager
        // plays score_pop.
        Set(gameUI.scoreLabel, "label", score.AddComponent<Text>());
        Set(gameUI.scoreLabel, "animationManager", animation);

        var panel = Make("Menu", null).AddComponent<MainBtnController>();
        gameUI.mainBtnConroller = panel;
        Set(panel, "gameUI", gameUI);
        Set(panel, "buttonSound", Sound("button click", panel.gameObject));
        Set(panel, "achievementsBtn", Button("Achievements", panel.gameObject));
        Set(panel, "noAdBtn", Button("NoAds", panel.gameObject));
        Set(panel, "rateBtn", Button("Rate", panel.gameObject));
        Set(panel, "tutorialBtn", Button("Tutorial", panel.gameObject));
        Set(panel, "leaderboardBtn", Button("Leaderboard", panel.gameObject));
        Set(panel, "locationBtn", Button("Location", panel.gameObject));
        // Play is a root object, not a child of the Menu panel, so deactivating the panel leaves
        // it active.
        Set(panel, "playBtn", Button("Play", null));

        var selector = Make("LocationSelector", null);
        Set(panel, "locationSelector", selector.AddComponent<RectTransform>());
        foreach (var level in new[] { Level.Construction, Level.Autodump, Level.Backstreet })
        {
            // Each button's private level field gets its Level, and the button object takes the
            // level's name, so Level.Autodump gives a button named Autodump.
            Set(Button(level.ToString(), selector).gameObject.AddComponent<LocationButton>(), "level", level);
        }
        // This listener is added at build time, while each LocationButton adds its listener in
        // Awake, which waits until the selector is activated.
        Button("Back", selector).onClick.AddListener(panel.OnLocationBack);
        selector.SetActive(false);

        var tutorial = Make("Tutorial", null);
        tutorial.AddComponent<Animator>();
        tutorial.AddComponent<Text>().text = "Swipe the arrows back in the order shown";
        gameUI.tutorialController = tutorial.AddComponent<TutorialController>();
        tutorial.SetActive(false);

        Make("SwipeRecognizer", null).AddComponent<SwipeRecognizer>();
    }

    private static void BuildConstruction()
    {
        var level = Make("Construction", null);
        var finish = level.AddComponent<Construction>();
        finish.arsenal = Make("Arsenal", level);
        finish.arsenal.AddComponent<Rigidbody2D>();
        finish.playerCrushSound = Sound("player crush", level);
        finish.plankFallSound = Sound("plank fall", level);
        finish.plankCollideWithGround = Sound("plank hits the ground", level);
        Player(level);
    }

    private static void BuildAutodump()
    {
        var level = Make("Autodump", null);
        var finish = level.AddComponent<Autodump>();
        finish.carIdleSound = Sound("car idle", level);
        finish.carSpinSound = Sound("car spin", level);
        finish.chainBreakSound = Sound("chain break", level);
        finish.car = Make("Car", level);
        finish.carAnimator = finish.car.AddComponent<Animator>();
        finish.carDestination = Make("CarDestination", level).transform;
        finish.carDestination.position = new Vector3(10, 0);
        // Player puts its Slice on the same object as the PlayerController, so GetComponent finds
        // it there.
        finish.playerSliceComponent = Player(level).GetComponent<Slice>();
        finish.sChainSliceComponent = Slice("Chain", level);
        SetForceRanges(finish);
    }

    private static void BuildBackstreet()
    {
        var level = Make("Backstreet", null);
        var finish = level.AddComponent<Backstreet>();
        finish.bandit = Make("Bandit", level).AddComponent<Animator>();
        finish.player = Player(level).GetComponent<Animator>();
        finish.pistilShootSound = Sound("pistol shot", level);
        finish.playerHeadSliceComponent = Slice("PlayerHead", level);
        SetForceRanges(finish);
    }

    /// <summary>
    /// A player is a Slice object named Player, with two pieces, placed under the level, plus an
    /// Animator and the PlayerController it returns.
    /// </summary>
    private static PlayerController Player(GameObject level)
    {
        var player = Slice("Player", level).gameObject;
        player.AddComponent<Animator>();
        return player.AddComponent<PlayerController>();
    }

    private static Slice Slice(string name, GameObject parent)
    {
        // For the name Chain this makes Chain with the children Chain piece 1 and Chain piece 2,
        // each with a Rigidbody2D; Slice.WakeUP finds only these two bodies among the children,
        // since the root gets none.
        var slice = Make(name, parent);
        Make(name + " piece 1", slice).AddComponent<Rigidbody2D>();
        Make(name + " piece 2", slice).AddComponent<Rigidbody2D>();
        return slice.AddComponent<Slice>();
    }

    private static void SetForceRanges(MonoBehaviour finish)
    {
        // The fields are looked up on the runtime type, so each finish passed here needs
        // xForceRange and yForceRange fields; Autodump and Backstreet get the same ranges, x from
        // -3 to 3 and y from 4 to 8.
        Set(finish, "xForceRange", new Vector2(-3, 3));
        Set(finish, "yForceRange", new Vector2(4, 8));
    }

    private static View Window(string name, GameObject parent)
    {
        var view = Make(name, parent).AddComponent<View>();
        Set(view, "titleText", Text("Title", view.gameObject, string.Empty));
        Set(view, "descriptionText", Text("Description", view.gameObject, string.Empty));
        // The loop's names double as field names: cancelBtn and cancelBtnText, then confirmBtn and
        // confirmBtnText, matching View's fields.
        foreach (var button in new[] { "cancelBtn", "confirmBtn" })
        {
            // The Text is added to the button's own object, so GetComponent<Button> on it returns
            // that button.
            var text = Button(button, view.gameObject).gameObject.AddComponent<Text>();
            Set(view, button, text.GetComponent<Button>());
            Set(view, button + "Text", text);
        }
        // The window is inactive, so View.Awake, which hooks up the buttons, waits until
        // ViewDelegate.AddSubview activates it.
        view.gameObject.SetActive(false);
        return view;
    }

    private static AudioSource Sound(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<AudioSource>();
    }

    private static Text Text(string name, GameObject parent, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Button Button(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Button>();
    }

    private static GameObject Make(string name, GameObject parent)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent == null ? null : parent.transform;
        return gameObject;
    }

    private static void Set(object target, string field, object value)
    {
        // GetField searches the runtime type for public and non-public fields. A private field
        // declared only on a base class is not found. A name that matches nothing gives null, and
        // SetValue then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
