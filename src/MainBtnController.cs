/*
 * Drives the main menu panel. Awake wires each button to its handler and shows the saved score,
 * and OnDestroy unwires the same set. Play hides the panel and starts a round through
 * GameController, Location opens a location selector, and ComeFromLevel or OnLocationBack bring
 * the panel back. Achievements and leaderboard open the Play Games screens when the player is
 * signed in. The no-ads button either confirms that ads are off or starts a purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainBtnController : MonoBehaviour
{
    [SerializeField]
    private GameUIController gameUI;

    [Header("Buttons")]
    [Space(10)]
    [SerializeField]
    private Button playBtn;

    [SerializeField]
    private Button achievementsBtn;

    [SerializeField]
    private Button noAdBtn;

    [SerializeField]
    private Button rateBtn;

    [SerializeField]
    private Button tutorialBtn;

    [SerializeField]
    private Button leaderboardBtn;

    [SerializeField]
    private Button locationBtn;

    [SerializeField]
    private RectTransform locationSelector;

    [SerializeField]
    private AudioSource buttonSound;

    private void Awake()
    {
        achievementsBtn.onClick.AddListener(OnAchievementsClick);
        noAdBtn.onClick.AddListener(OnNoAdBtnClick);
        rateBtn.onClick.AddListener(OnRateClick);
        tutorialBtn.onClick.AddListener(OnTutorialClick);
        leaderboardBtn.onClick.AddListener(OnLeaderboardClick);
        playBtn.onClick.AddListener(OnPlayClick);
        locationBtn.onClick.AddListener(OnLocationClick);

        // The label starts from the total saved in PlayerPrefs under "score", or 0 if none is
        // saved.
        gameUI.scoreLabel.SetText(PlayerPrefs.GetInt("score").ToString());
        gameUI.scoreLabel.AnimationManager.PlayAnimation();
    }

    private void OnDestroy()
    {
        // Removes exactly the listeners Awake added, one for one.
        achievementsBtn.onClick.RemoveListener(OnAchievementsClick);
        noAdBtn.onClick.RemoveListener(OnNoAdBtnClick);
        rateBtn.onClick.RemoveListener(OnRateClick);
        tutorialBtn.onClick.RemoveListener(OnTutorialClick);
        leaderboardBtn.onClick.RemoveListener(OnLeaderboardClick);
        playBtn.onClick.RemoveListener(OnPlayClick);
        locationBtn.onClick.RemoveListener(OnLocationClick);
    }

    private void OnRateClick()
    {
        buttonSound.Play();
        Application.OpenURL("market://details?id=com.BrivaVik.FortuneMemory");
    }

    private void OnAchievementsClick()
    {
        buttonSound.Play();
        // Without a signed-in user, a localized alert built from the sheet data is shown instead
        // of the Play Games screen.
        if (Social.localUser.authenticated)
        {
            Main.Instance.googlePlayController.ShowAchievements();
        }
        else
        {
            var alert = ViewDelegate.Instance.GetWindow(View.Window.Alert);
            alert.SetArgs(
                Main.Instance.googleSheetController.SheetData.GetLocValue("alert_window_title"),
                Main.Instance.googleSheetController.SheetData.GetLocValue("alert_window_description"));

            ViewDelegate.Instance.AddSubview(alert);
        }
    }

    private void OnNoAdBtnClick()
    {
        // The confirmation is built before the checks but is shown only once ads are known to be
        // off.
        var confirm = ViewDelegate.Instance.GetWindow(View.Window.Confirm);
        var okAction = new System.Action(OnOkAdsClick);

        confirm.SetArgs("Ads", "Ads already disabled, let's play", "OK", string.Empty, okAction, null);

        // The saved flag is checked first; PurchaserController also sets it when it processes a
        // purchase.
        if (PlayerPrefs.GetInt("no_ads") == 1)
        {
            ViewDelegate.Instance.AddSubview(confirm);
        }
        else
        {
            // If the store reports the product owned while the flag is unset, the flag is restored
            // without a new purchase.
            if (Main.Instance.PurchaseController.IsProductPurchased("no_ads"))
            {
                PlayerPrefs.SetInt("no_ads", 1);
                ViewDelegate.Instance.AddSubview(confirm);
            }
            else
            {
                // Otherwise a purchase starts. Success sets the flag later, in
                // PurchaserController.ProcessPurchase, not here.
                Main.Instance.PurchaseController.BuyNonConsumable();
            }
        }
    }

    private void OnOkAdsClick()
    {}

    private void OnTutorialClick()
    {
        buttonSound.Play();
        // Starts play first, then overlays the tutorial on the running round.
        OnPlayClick();
        gameUI.tutorialController.Show();
    }

    private void OnLeaderboardClick()
    {
        buttonSound.Play();
        if (Social.localUser.authenticated)
        {
            Main.Instance.googlePlayController.ShowLeaderboard();
        }
        else
        {
            var alert = ViewDelegate.Instance.GetWindow(View.Window.Alert);
            alert.SetArgs(
                Main.Instance.googleSheetController.SheetData.GetLocValue("alert_window_title"),
                Main.Instance.googleSheetController.SheetData.GetLocValue("alert_window_description"));

            ViewDelegate.Instance.AddSubview(alert);
        }
    }

    private void OnPlayClick()
    {
        buttonSound.Play();
        // The first play takes the tutorial path. The flag is saved before OnTutorialClick, so
        // that method's own OnPlayClick call takes the else branch and starts the game, and the
        // recursion stops after one pass. On that first click the button sound plays three times.
        if (PlayerPrefs.GetInt("tutorialCompleted") == 0)
        {
            PlayerPrefs.SetInt("tutorialCompleted", 1);
            OnTutorialClick();
        }
        else
        {
            // Hiding this panel also makes Main treat Escape as pressed outside the main menu.
            playBtn.gameObject.SetActive(false);
            HidePanel();
            // A new round shows 0, while the saved total stays in PlayerPrefs.
            gameUI.scoreLabel.SetText("0");
            gameUI.scoreLabel.AnimationManager.PlayAnimation();
            GameController.Instance.StartGame();
            
            UnityEngine.Analytics.Analytics.CustomEvent("play_screen");
        }
    }

    private void OnLocationClick()
    {
        buttonSound.Play();
        playBtn.gameObject.SetActive(false);
        HidePanel();
        // The selector opens with the saved total on the label rather than a round score.
        locationSelector.gameObject.SetActive(true);
		gameUI.scoreLabel.SetText(PlayerPrefs.GetInt("score").ToString());
		gameUI.scoreLabel.AnimationManager.PlayAnimation();
        
        UnityEngine.Analytics.Analytics.CustomEvent("location_screen");
    }
    
    public void ComeFromLevel()
    {
      playBtn.gameObject.SetActive(true);
      ShowPanel();
    }
    
    public void OnLocationBack()
    {
      locationSelector.gameObject.SetActive(false);
      playBtn.gameObject.SetActive(true);
      ShowPanel();
      
      UnityEngine.Analytics.Analytics.CustomEvent("back_from_unlocker");
    }
    
    private void HidePanel()
    {
        // Deactivates this component's own GameObject.
        gameObject.SetActive(false);
    }
    
    private void ShowPanel()
    {
        gameObject.SetActive(true);
    }
}
