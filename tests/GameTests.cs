/*
 * Drives the game headlessly with xUnit. Each test wipes saved prefs, writes a version file to the
 * temp folder and starts the program with that file's URI. It then sends text commands through
 * Program.Execute and checks the captured console output and the scene objects. The constructor
 * sends console output into one writer, and Play drains that writer after each batch, so every
 * assertion sees only the text from its own commands. Sequence, SwipeSequence and Die read the
 * last printed sequence, then either replay it to score a round or swipe against it to lose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Holds all console output for one test instance until Play reads and clears it.
    /// </summary>
    private readonly StringWriter _console = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance per test, so prefs are wiped before every test. Marking the
    /// tutorial done makes "click Play" go straight to a sequence unless a test sets the flag back
    /// to 0.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(_console);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("tutorialCompleted", 1);
    }

    private static string Restart(string versionJson)
    {
        // Clears the private static store controller by reflection so the next start sets up
        // purchasing again instead of reusing an earlier test's store.
        typeof(PurchaserController).GetField("_mStoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var path = Path.Combine(Path.GetTempPath(), "version.json");
        // An empty string writes an empty file, which is what plain Start() uses.
        File.WriteAllText(path, versionJson);
        return new Uri(path).AbsoluteUri;
    }

    private string Start(string versionJson = "", string versionUrl = null)
    {
        Console.SetIn(new StringReader(string.Empty));
        var url = Restart(versionJson);
        // A given versionUrl, such as a loopback HTTP server, replaces the file URI, although the
        // file is still written.
        Program.Main(new[] { versionUrl ?? url });
        return Play();
    }

    private string Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            // Each command's return value is printed, so it lands in the capture next to whatever
            // the game logged.
            Console.WriteLine(Program.Execute(line));
        }
        var output = _console.ToString();
        // Resetting the builder makes the next Play return only new text.
        _console.GetStringBuilder().Clear();
        return output;
    }

    private static void Has(string output, params string[] parts)
    {
        foreach (var part in parts)
        {
            Assert.Contains(part, output);
        }
    }

    private static string[] Sequence(string output)
    {
        // Uses the last "Sequence:" line, so after a round the newest sequence wins. For example,
        // "Sequence: Up Left" gives ["up", "left"]. Last() throws if nothing was printed.
        return Regex.Matches(output, "Sequence: (.*)").Last().Groups[1].Value.Trim().ToLower().Split(' ');
    }

    private string SwipeSequence(string output)
    {
        return Play(Sequence(output).Select(d => "swipe " + d).ToArray());
    }

    private string Die(string output = null)
    {
        // Swipes down when the first expected direction is up, and up otherwise, so the first
        // swipe is always wrong. With no output given, it clicks Play first to get a sequence.
        return Play(Sequence(output ?? Play("click Play"))[0] == "up" ? "swipe down" : "swipe up");
    }

    private static GameObject Named(string name)
    {
        // First() throws when no transform has that name, which fails the test at the lookup.
        return Object.FindObjectsOfType<Transform>().First(t => t.name == name).gameObject;
    }

    [Fact]
    public void StartSignsInShowsSavedScoreAndNewerVersion()
    {
        PlayerPrefs.SetInt("score", 7);
        // Port 0 lets the OS choose a free port. The endpoint's text becomes the version URL.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Has(Start(null, "http://" + server.LocalEndpoint), "Google Play Authenticate True", "| Score: 7");
        // Accepts the game's version request, reads it, and answers by hand. With HTTP/1.0 and no
        // length header, closing the socket ends the body.
        var socket = server.AcceptSocket();
        socket.Receive(new byte[4096]);
        socket.Send("HTTP/1.0 200 OK\r\n\r\n{\"Version\": 103}"u8);
        socket.Close();
        // The check finishes asynchronously, so short waits are polled for up to 5 seconds.
        Assert.True(SpinWait.SpinUntil(() => Play("wait 0.1").Contains("New version available on market"), 5000));
        Has(Play("click Update"), "OpenURL market://details?id=com.BrivaVik.FortuneMemory");
        Assert.Single(Object.FindObjectsOfType<Construction>());
    }

    [Fact]
    public void VersionCheckShowsNothingForSameOrUnreadableVersion()
    {
        // Both an equal version and a body that cannot be parsed must produce no notice. The 500
        // ms sleep gives the check time to finish before the output is read.
        foreach (var json in new[] { "{\"Version\": 102}", "not json" })
        {
            Start(json);
            Thread.Sleep(500);
            Assert.DoesNotContain("New version", Play("wait 0.1"));
        }
    }

    [Fact]
    public void BackKeyShowsOneDialogAndOnlyBeforeADeath()
    {
        Start();
        Has(Play("back"), "Do you want to quit the game?");
        Assert.DoesNotContain("Title", Play("click Cancel"));
        // During a level the back key offers to end the level, and Menu returns to the title
        // screen with its Play button.
        Has(Play("click Play", "back"), "You want to end the level now?");
        Has(Play("click Menu"), "[Play]");
        Die();
        Assert.DoesNotContain("Title", Play("back"));
        // Waiting 2 seconds lets the score window open so Menu can be clicked. From the title
        // screen, back followed by Confirm quits.
        Play("wait 2", "click Menu", "back", "click Confirm");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void PlayShowsTheTutorialTheFirstTimeOnly()
    {
        PlayerPrefs.SetInt("tutorialCompleted", 0);
        PlayerPrefs.SetInt("score", 5);
        Start();
        // The run's score shows 0 even though 5 is saved.
        Has(Play("click Play"), "Tutorial: Swipe", "| Score: 0", "Sequence: ");
        Play("back", "click Menu");
        var output = Play("click Play");
        // A second Play in the same run skips the tutorial, so the first showing has already
        // recorded it as done.
        Assert.DoesNotContain("Tutorial_Show", output);
        Has(output, "Sequence: ");
    }

    [Fact]
    public void SwipesRaiseOneDirectionAGestureByTheLargerAxis()
    {
        var directions = new List<SwipeRecognizer.Direction>();
        Start();
        SwipeRecognizer.Swipe += directions.Add;
        Play("swipe up", "swipe down", "swipe left", "swipe right");
        // Each gesture is a still frame, then moving frames, then an empty step. The larger axis
        // decides the direction: (30,10) gives Right, (-10,-30) gives Down, (20,-20) gives Down.
        // The tie (20,20) comes out Up.
        foreach (var move in new[] { new Vector2(30, 10), new Vector2(-10, -30), new Vector2(20, 20), new Vector2(20, -20) })
        {
            Engine.Step(KeyCode.None, new Touch());
            Engine.Step(KeyCode.None, new Touch { deltaPosition = move });
            Engine.Step(KeyCode.None, new Touch { position = move, deltaPosition = move });
            Engine.Step(KeyCode.None, new Touch { position = move, deltaPosition = move });
            Engine.Step();
        }
        // Without a still frame first, a new movement is the old gesture.
        Engine.Step(KeyCode.None, new Touch { deltaPosition = new Vector2(1, 0) });
        Engine.Step(KeyCode.None, new Touch { position = new Vector2(-5, 0), deltaPosition = new Vector2(1, 0) });
        // The event is static, so the handler is removed to keep later tests from filling this
        // list.
        SwipeRecognizer.Swipe -= directions.Add;
        Assert.Equal("Up Down Left Right Right Down Up Down", string.Join(" ", directions));
    }

    [Fact]
    public void SequenceScoresRoundsAndAWrongSwipeIsADeath()
    {
        // Each finished round adds one to both the shown and the saved score: 0→1→2 on screen and
        // 10→12 in prefs.
        PlayerPrefs.SetInt("score", 10);
        Start();
        var output = SwipeSequence(Play("click Play"));
        Has(output, "| Score: 1");
        output = SwipeSequence(output);
        Has(output, "| Score: 2");
        Assert.Equal(12, PlayerPrefs.GetInt("score"));
        Has(Die(output), "Google Play Leaderboard report score True");
        Assert.Equal(1, GameController.Instance.GetDeathCount());
    }

    [Fact]
    public void EachLevelPlaysItsFinishThenTheScoreWindow()
    {
        Start();
        Has(Die(), "Sound plank fall plays");
        // The finish lasts about 2 seconds: there is no menu at 1.9 s, and it appears after
        // another 0.1 s.
        Assert.DoesNotContain("[Menu]", Play("wait 1.9"));
        Assert.True(Named("Arsenal").transform.position.y < -1);
        Has(Play("wait 0.1"), "| Description: 0", "[Menu]");
        Has(Play("click Menu"), "[Play]");

        // The saved cLevel chooses the level that the next Start loads.
        PlayerPrefs.SetInt("cLevel", (int)Level.Autodump);
        Start();
        Has(Die(), "Sound chain break plays", "Sound car idle stops", "Sound car spin plays", "Animation Car: car_move");
        var car = Named("Car");
        Has(Play("wait 1.5"), "[Menu]");
        // After 1.5 s the car has come to rest between x 6 and 6.2.
        Assert.InRange(car.transform.position.x, 6, 6.2);
        Assert.False(Named("Chain piece 1").GetComponent<Rigidbody2D>().isKinematic);

        PlayerPrefs.SetInt("cLevel", (int)Level.Backstreet);
        Start();
        Has(Die(), "Sound pistol shot plays", "Animation Bandit: shot", "Animation Player: die");
        Assert.False(Named("PlayerHead piece 2").GetComponent<Rigidbody2D>().isKinematic);
        Has(Play("wait 1.5"), "[Menu]");
    }

    [Fact]
    public void RemovedEventsShowNoScoreWindow()
    {
        Start();
        Die();
        // Detaching the level's events keeps the score window closed even after 3 seconds.
        Object.FindObjectsOfType<Construction>()[0].RemoveEvents();
        Assert.DoesNotContain("[Menu]", Play("wait 3"));
    }

    [Fact]
    public void RewardedAdAddsFifteenToTheSavedScore()
    {
        PlayerPrefs.SetInt("score", 4);
        Start();
        Die();
        // 4 saved plus the 15-point reward gives 19, both on screen and in prefs.
        Has(Play("wait 2", "click +15"), "| Score: 19");
        Assert.Equal(19, PlayerPrefs.GetInt("score"));
    }

    [Fact]
    public void AchievementsAndLeaderboardNeedSignIn()
    {
        Start();
        // One scored round, then a death, so the leaderboard receives 1.
        Die(SwipeSequence(Play("click Play")));
        Play("wait 2", "click Menu");
        Has(Play("click Leaderboard", "click Achievements"), "leaderboards: leaderboard_best_score 1", "Google Play achievements:");

        // Only the start inside this window runs signed out. Clearing the variable right away lets
        // later starts sign in.
        Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_OUT", "1");
        Start();
        Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_OUT", null);
        Has(Play("click Achievements"), "| Title: Google Play", "| Description: Sign in to Google Play Games");
        Has(Play("click OK", "click Leaderboard"), "| Title: Google Play");
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWhenPaid()
    {
        Start();
        // Without payment the purchase fails and the no_ads flag stays 0.
        var output = Play("click NoAds");
        Has(output, "OnPurchaseFailed");
        Assert.DoesNotContain("Ads already disabled", output);
        Assert.Equal(0, PlayerPrefs.GetInt("no_ads"));

        UnityPurchasing.PayForTest("nonconsumable");
        // The flag is reset after paying, yet the click still reports ads disabled and sets it to
        // 1 again, so the purchase record rather than the pref decides.
        PlayerPrefs.SetInt("no_ads", 0);
        Has(Play("click NoAds"), "Ads already disabled");
        Assert.Equal(1, PlayerPrefs.GetInt("no_ads"));
        Start();
        Has(Play("click NoAds"), "Ads already disabled");
    }

    [Fact]
    public void PurchaserRefusesBeforeTheStoreIsReady()
    {
        // With no Engine.Step the store is not ready, so both calls log "Not initialized" and
        // nothing counts as bought.
        Scene.Start(Restart(string.Empty));
        var purchaser = Main.Instance.PurchaseController;
        purchaser.RestorePurchases();
        purchaser.BuyNonConsumable();
        Has(Play(), "RestorePurchases FAIL. Not initialized.", "BuyProductID FAIL. Not initialized.");
        Assert.False(purchaser.IsProductPurchased("no_ads"));

        // One step finishes setup. Paying for "nonconsumable" is then stored under the "no_ads"
        // key.
        Engine.Step();
        UnityPurchasing.PayForTest("nonconsumable");
        Assert.Equal(1, PlayerPrefs.GetInt("no_ads"));
        Assert.True(purchaser.IsProductPurchased("no_ads"));
        Assert.False(purchaser.IsProductPurchased("nonconsumable"));
    }

    [Fact]
    public void RateOpensTheMarketPage()
    {
        Start();
        Has(Play("click Rate"), "OpenURL market://details?id=com.BrivaVik.FortuneMemory");
    }

    [Fact]
    public void TutorialButtonStartsTheGameAndASwipeHidesIt()
    {
        Start();
        var output = Play("click Tutorial");
        Has(output, "Tutorial: Swipe", "Sequence: ");
        Play("swipe " + Sequence(output)[0], "back", "click Menu", "click Tutorial");
        // Half a second after Tutorial, the hint is still shown. It outlasts the swipe's own
        // output and is gone within the next 0.45 s.
        Has(Play("wait 0.45"), "Tutorial: Swipe");
        Has(Play("swipe left"), "Tutorial: Swipe");
        Assert.DoesNotContain("Tutorial: Swipe", Play("wait 0.45"));
    }

    [Fact]
    public void LocationLoadsTheLevelForThisAndTheNextStart()
    {
        PlayerPrefs.SetInt("score", 3);
        Start();
        Has(Play("click Location"), "| Score: 3", "[Backstreet]");
        Has(Play("click Backstreet", "click Back"), "[Play]");
        // Picking Backstreet replaces Construction at once and is saved for the next start.
        Assert.Empty(Object.FindObjectsOfType<Construction>());
        Start();
        Assert.Single(Object.FindObjectsOfType<Backstreet>());
    }

    [Fact]
    public void LevelManagerLoadsConstructionFirstAndCallsBackAfterTheLoad()
    {
        Scene.Start(Restart(string.Empty));
        var loaded = 0;
        // The callback runs only after a step, and by then Construction, which is loaded first,
        // exists.
        LevelManager.Instance.Load(Level.Backstreet, () => loaded = Object.FindObjectsOfType<Construction>().Length);
        Assert.Equal(0, loaded);
        Engine.Step();
        Assert.Equal(1, loaded);
        // This second load shows up without a step, and it saves the level index to prefs.
        LevelManager.Instance.Load(Level.Autodump);
        Assert.Empty(Object.FindObjectsOfType<Construction>());
        Assert.Single(Object.FindObjectsOfType<Autodump>());
        Assert.Equal((int)Level.Autodump, PlayerPrefs.GetInt("cLevel"));
    }

    [Fact]
    public void CallsWithoutAButtonWork()
    {
        Start();
        Main.Instance.googlePlayController.ReportAchievementProgress("first_point", 100);
        Main.Instance.googlePlayController.ShowSavedGames();
        Main.Instance.PurchaseController.RestorePurchases();
        PlayerController.Instance.DestroyEffect(new Vector2(1, 2), new Vector2(3, 4));
        // Output from the direct calls shows in the next Play. Restoring fails because the
        // platform reports Android.
        Has(Play("wait 0.1", "click Achievements"), "achievements: first_point 100", "saved games \"Select saved game\": up to 5, create False, delete True", "RestorePurchases FAIL. Not supported on this platform. Current = Android");
        // The destroy effect pushes the player's pieces to positive x.
        Assert.True(Named("Player piece 1").transform.position.x > 0);
    }
}
