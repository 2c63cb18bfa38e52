/*
 * Boots the game and handles app-wide actions. Awake registers the static Instance, loads the
 * localization data in English, activates and signs into Google Play Games, and starts a
 * background version check. Update turns the Escape key into a quit or end-level confirmation. Ads
 * are shown through Unity Ads, and a finished rewarded ad adds to the saved score.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Net;

public class Main : MonoBehaviour 
{
    public GooglePlayController googlePlayController;
    public GoogleSheetController googleSheetController;
    public PurchaserController PurchaseController;

    /// <summary>
    /// Stops a second confirmation from opening while one is shown. Update clears it when it opens
    /// a window, and the Cancel and Menu callbacks set it back; confirming exit never does.
    /// </summary>
    public bool isEnableExit = true;

    // The address of the published version, a setting of the scene.
    public string versionUrl = "http://brivavik.com/fm/fm_google_play.json";

    private static Main _instance;

    private Main() {}

    public static Main Instance
    {
        get
        {
            return _instance;
        }

        private set
        {
            _instance = value;
        }
    }

    private void Awake()
    {
        // Set first so that code running later in startup can reach Main.Instance.
        _instance = this;

        // LoadData has to precede SetLanguage, which writes into the loaded asset.
        googleSheetController.LoadData();
        googleSheetController.SetLanguage("EN");

        googlePlayController.Activate();
        googlePlayController.Authenticate();

        StartCoroutine(CheckActualVersion());
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isEnableExit)
            {
                // The main menu counts as open while the menu button panel is active in the
                // hierarchy; MainBtnController hides that panel when play starts.
                if (isMainMenu())
                {
                    isEnableExit = false;
                    var confirm = ViewDelegate.Instance.GetWindow(View.Window.Confirm);

                    confirm.SetArgs("Exit", "Do you want to quit the game?", "Cancel", "Confirm", OnCancelClick, OnExitConfirmClick);
                    ViewDelegate.Instance.AddSubview(confirm);
                }
                else if(GameController.Instance.IsGameMode && GameController.Instance.GetDeathCount() == 0)
                {
                    // This branch is reached only mid-level while GameController reports zero
                    // deaths; in any other state, Escape does nothing.
                    isEnableExit = false;
                    var confirm = ViewDelegate.Instance.GetWindow(View.Window.Confirm);

                    confirm.SetArgs("Exit", "You want to end the level now?", "Cancel", "Menu", OnCancelClick, OnMainMenuConfirmClick);
                    ViewDelegate.Instance.AddSubview(confirm);
                }
            }
        }
    }

    private void OnCancelClick()
    {
        isEnableExit = true;
    }

    private void OnExitConfirmClick()
    {
        Application.Quit();
    }

    private void OnMainMenuConfirmClick()
    {
        // The level is ended before the Escape prompt is enabled again.
        GameController.Instance.EndLevelByBackButton();
        isEnableExit = true;
    }

    public void ShowAd()
    {
        // The default placement is shown only if it is ready; otherwise nothing happens and there
        // is no retry.
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }
    
    public bool IsRewardedAdReady()
    {
        return Advertisement.IsReady("rewardedVideoZone");
    }

    public void ShowRewardedAd()
    {
        // The result callback alone decides the reward; readiness is checked separately through
        // IsRewardedAdReady.
        var options = new ShowOptions { resultCallback = HandleShowResult };

        Advertisement.Show("rewardedVideoZone", options);
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                // The reward is 15 points on the saved total: a stored 40 becomes 55, and the
                // label shows the new total at once.
                var score = PlayerPrefs.GetInt("score") + 15;
                PlayerPrefs.SetInt("score", score);
                GameController.Instance.gameUI.scoreLabel.SetText(score.ToString());
                GameController.Instance.gameUI.scoreLabel.AnimationManager.PlayAnimation();

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                
                break;
        }
    }

    private bool isMainMenu()
    {
        return GameController.Instance.gameUI.mainBtnConroller.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Runs as a coroutine, so startup doesn't wait on the download. Any failure is swallowed
    /// and no prompt appears.
    /// </summary>
    private System.Collections.IEnumerator CheckActualVersion()
    {
        using (var webClient = new WebClient())
        {
            var download = webClient.DownloadStringTaskAsync(versionUrl);
            // Polls the download task once per frame instead of blocking, so frames keep rendering
            // while it runs.
            while (!download.IsCompleted)
            {
                yield return null;
            }
            try
            {
                var appInfo = JsonUtility.FromJson<AppInfo>(download.Result);
                // The dots are stripped to make an integer. Version "1.0.5" becomes 105, so a
                // server Version of 106 shows the prompt and 105 does not.
                var version = int.Parse(Application.version.Replace(".", string.Empty));

                if (appInfo.Version > version)
                {
                    var confirm = ViewDelegate.Instance.GetWindow(View.Window.Confirm);

                    confirm.SetArgs("News", "New version available on market", "Cancel", "Update", OnCancelUpdateClick, OnUpdateAppClick);
                    ViewDelegate.Instance.AddSubview(confirm);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }

    private void OnCancelUpdateClick()
    {}

    private void OnUpdateAppClick()
    {
        Application.OpenURL("market://details?id=com.BrivaVik.FortuneMemory");
    }

    public class AppInfo
    {
        /// <summary>
        /// JsonUtility fills this from a JSON field of the same name; if that field is absent, it
        /// stays 0 and no prompt appears.
        /// </summary>
        public int Version;
    }
}
