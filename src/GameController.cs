/*
 * Runs rounds of a swipe-memory game through the static SwipeRecognizer.Swipe event. StartGame
 * clears the state and opens the first round. OnSwipe then checks each swipe against _sequence at
 * the index _step, and a correct last swipe adds a point and calls NextRound. A wrong swipe calls
 * Die, which reports the score and plays the first IFinish found in the scene. When that finish
 * raises OnEnd, the Confirm window appears, and either of its buttons ends up in EndLevel, which
 * reloads the level and turns game mode off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The memory game: each round adds a random swipe to the sequence and shows the whole of it until
/// the round's first swipe. Swiping it back in order scores a point; any other swipe is a death, which
/// plays the level's finish and then shows the score window.
/// </summary>
public class GameController : MonoBehaviour
{
    public GameUIController gameUI;

    [SerializeField]
    private Text sequenceText;

    [SerializeField]
    private string leaderboardId;

    /// <summary>
    /// Set in Awake, so the last controller to wake is the one other code reaches.
    /// </summary>
    private static GameController _instance;

    private readonly List<SwipeRecognizer.Direction> _sequence = new List<SwipeRecognizer.Direction>();
    private bool _isGameMode;
    /// <summary>
    /// Once this is above zero, OnSwipe ignores swipes until StartGame sets it back to zero.
    /// </summary>
    private int _deathCount;
    private int _score;
    /// <summary>
    /// Index in _sequence of the swipe expected next. Each round sets it back to zero.
    /// </summary>
    private int _step;

    public static GameController Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool IsGameMode
    {
        get
        {
            return _isGameMode;
        }
    }

    public int GetDeathCount()
    {
        return _deathCount;
    }

    private void Awake()
    {
        _instance = this;
        // The event is static, so OnDestroy must unsubscribe, or a destroyed controller would
        // still get swipes.
        SwipeRecognizer.Swipe += OnSwipe;
    }

    private void OnDestroy()
    {
        SwipeRecognizer.Swipe -= OnSwipe;
    }

    private void Start()
    {
        LevelManager.Instance.Load(LevelManager.Instance.CurrentLevel);
    }

    public void StartGame()
    {
        _isGameMode = true;
        _deathCount = 0;
        _score = 0;
        _sequence.Clear();
        NextRound();
    }

    public void EndLevelByBackButton()
    {
        EndLevel();
    }

    private void NextRound()
    {
        _step = 0;
        // Up, Down, Left and Right are the directions that SwipeRecognizer raises.
        _sequence.Add((SwipeRecognizer.Direction)Random.Range((int)SwipeRecognizer.Direction.Up, (int)SwipeRecognizer.Direction.Right + 1));
        sequenceText.text = string.Join(" ", _sequence);
        sequenceText.gameObject.SetActive(true);
    }

    private void OnSwipe(SwipeRecognizer.Direction direction)
    {
        gameUI.tutorialController.Hide();

        // The tutorial above is hidden on any swipe, even outside a game.
        if (!_isGameMode || _deathCount > 0)
        {
            return;
        }

        sequenceText.gameObject.SetActive(false);

        // With the sequence [Up, Left]: Up moves _step to 1, which is not 2. Then Left moves it to
        // 2, which equals Count, so a point is scored.
        if (direction != _sequence[_step])
        {
            Die();
        }
        else if (++_step == _sequence.Count)
        {
            _score++;
            // "score" is a running total kept across games. EndLevel shows it on the menu.
            PlayerPrefs.SetInt("score", PlayerPrefs.GetInt("score") + 1);
            gameUI.scoreLabel.SetText(_score.ToString());
            gameUI.scoreLabel.AnimationManager.PlayAnimation();
            NextRound();
        }
    }

    private void Die()
    {
        _deathCount++;
        Main.Instance.googlePlayController.ReportLeaderboardScore(_score, leaderboardId);

        var finish = GetFinish();
        finish.OnEnd += OnFinishEnd;
        finish.Execute();
    }

    private void OnFinishEnd(object sender, System.EventArgs e)
    {
        // When no rewarded ad is ready, the empty text hides the confirm button.
        var rewardText = Main.Instance.IsRewardedAdReady() ? "+15" : string.Empty;
        var confirm = ViewDelegate.Instance.GetWindow(View.Window.Confirm);

        // The cancel button, labelled "Menu", runs OnMenuClick, and the confirm button runs
        // OnRewardClick. The window closes before either of them runs.
        confirm.SetArgs("Score", _score.ToString(), "Menu", rewardText, OnMenuClick, OnRewardClick);
        ViewDelegate.Instance.AddSubview(confirm);
    }

    private void OnMenuClick()
    {
        // The interstitial ad is skipped only when "no_ads" is exactly 1.
        if (PlayerPrefs.GetInt("no_ads") != 1)
        {
            Main.Instance.ShowAd();
        }

        EndLevel();
    }

    private void OnRewardClick()
    {
        Main.Instance.ShowRewardedAd();
        EndLevel();
    }

    /// <summary>
    /// Loads the level again, so that its scene starts afresh, and brings the menu back.
    /// </summary>
    private void EndLevel()
    {
        GetFinish().RemoveEvents();
        _isGameMode = false;
        sequenceText.gameObject.SetActive(false);
        LevelManager.Instance.Load(LevelManager.Instance.CurrentLevel);
        gameUI.scoreLabel.SetText(PlayerPrefs.GetInt("score").ToString());
        gameUI.mainBtnConroller.ComeFromLevel();
    }

    /// <summary>
    /// Gives the first MonoBehaviour in the scene that implements IFinish, or null if none does.
    /// </summary>
    private IFinish GetFinish()
    {
        foreach (var behaviour in FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour is IFinish)
            {
                return (IFinish)behaviour;
            }
        }

        return null;
    }
}
