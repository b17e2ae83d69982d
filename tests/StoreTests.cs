/*
 * Drives the scene's settings, rating and store UI with clicks and pointer events, then checks
 * what is kept in PlayerPrefs and what comes back after a scene reload. The tests share
 * process-wide state, so Dispose clears purchase data and restores platform, reachability and
 * audio pause before the base cleanup. With StandardPurchasingModule.TestPays unset, a purchase
 * click is reported as UserCancelled; setting it lets purchases complete. The rate dialog is shown
 * on every fifth finished match, counted in the countRate preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.Store.Purchase;
using HyperCasual.Store.Rate;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using State = HyperCasual.Store.Purchase.PurchaseButton.ButtonState;

public class StoreTests : SceneTest, IDisposable
{
    /// <summary>
    /// Subclass that gives tests a setter for the inherited unityProductId, so a button can point
    /// at any product id after it is created.
    /// </summary>
    private class IdButton : PurchaseButton
    {
        public string Id { set => unityProductId = value; }
    }

    private static PurchaseManager Purchases => SettingsObject<PurchaseManager>.Instance;

    /// <summary>
    /// Runs after every test, so purchases, platform, reachability and audio pause set by one test
    /// do not leak into the next.
    /// </summary>
    void IDisposable.Dispose()
    {
        Purchases.ResetData();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        AudioListener.pause = false;
        Dispose();
    }

    /// <summary>
    /// Loads a new GameScene and runs one frame, so its start-up code has run before the caller
    /// inspects it.
    /// </summary>
    private static GameScene Reload()
    {
        var scene = GameScene.Load();
        EngineHost.Frame();
        return scene;
    }

    /// <summary>
    /// Opens the settings panel and runs a frame; the first store test shows the supporter button
    /// passing through Initializing and then Unpurchased here.
    /// </summary>
    private static void Open(GameScene scene)
    {
        Click(scene.SettingsButton);
        EngineHost.Frame();
    }

    /// <summary>
    /// A toggle counts as on when its child named On is active; a toggle without that child makes
    /// Find return null and this throw.
    /// </summary>
    private static bool On(Component toggle) => toggle.transform.Find("On").gameObject.activeSelf;

    private static Button Btn(Component c) => c.GetComponent<Button>();

    /// <summary>
    /// Shifts to Back as if a match ended, runs a frame, and returns the rate dialog if one was
    /// spawned, otherwise null.
    /// </summary>
    private static RateDialog FinishMatch()
    {
        StateManager.Instance.ShiftTo(StateManager.Back);
        EngineHost.Frame();
        return UnityEngine.Object.FindObjectOfType<RateDialog>();
    }

    /// <summary>
    /// Renders each star as '*' when its image's red channel exceeds 0.5, else '-', so two lit
    /// stars of five read "**---".
    /// </summary>
    private static string Lit(RateDialog d) =>
        string.Concat(d.GetComponentsInChildren<RateStar>().Select(s => s.GetComponentInChildren<Image>().color.r > 0.5f ? '*' : '-'));

    /// <summary>
    /// Adds a purchase button with the Image and Button it needs under the settings panel; the
    /// caller must run a frame before it settles into a state.
    /// </summary>
    private PurchaseButton Product(string id)
    {
        var go = new GameObject(id, typeof(Image), typeof(Button));
        go.transform.SetParent(Scene.SettingPanel.transform, false);
        var button = go.AddComponent<IdButton>();
        button.Id = id;
        return button;
    }

    [Fact]
    public void SettingsKeepAudioVibrationAndQualityUntilDeleted()
    {
        Click(Scene.SettingsButton);
        Assert.True(Now(StateManager.SettingUI) && Scene.SettingPanel.gameObject.activeSelf && On(Scene.VibrationButton));
        Scene.AudioToggle.OnPointerClick(null);
        Click(Btn(Scene.VibrationButton));
        Click(Btn(Scene.QualityTabs[2]));
        Assert.True(AudioListener.pause);
        Assert.False(Scene.Vibrations.usingVibarte || On(Scene.VibrationButton));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Click(Scene.SettingBackButton);
        Assert.True(Now(StateManager.Title) && !Scene.SettingPanel.gameObject.activeSelf);

        // Resets the live values so the checks after reload can pass only if the scene restores
        // them from saved settings.
        AudioListener.pause = false;
        QualitySettings.SetQualityLevel(0);
        var s = Reload();
        Assert.True(AudioListener.pause && !s.AudioToggle.isOn);
        Assert.False(s.Settings.RPEnableVibration.Value || s.Vibrations.usingVibarte || On(s.VibrationButton));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(new[] { false, false, true }, s.QualityTabs.Select(On));

        // Once saved settings are deleted, a reload falls back to the defaults: vibration on and
        // quality level 0, with the first tab marked.
        s.Settings.DeleteSetting();
        s = Reload();
        Assert.True(s.Settings.RPEnableVibration.Value && s.Vibrations.usingVibarte && On(s.VibrationButton));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(new[] { true, false, false }, s.QualityTabs.Select(On));
    }

    [Fact]
    public void EveryFifthFinishedMatchShowsTheRateDialogUntilRatedHigh()
    {
        // Matches one to four only raise countRate; the fifth shows the dialog.
        for (var i = 1; i < 5; i++) Assert.True(FinishMatch() == null);
        Assert.Equal(4, PlayerPrefs.GetInt("countRate"));
        var d = FinishMatch();
        Assert.Equal("Like our game?", d.transform.Find("Title").GetComponent<Text>().text);
        var stars = d.GetComponentsInChildren<RateStar>();
        // Pressing the second star lights two; hovering the fifth while still pressed extends the
        // lit run to five.
        stars[1].OnPointerDown(null);
        Assert.Equal("**---", Lit(d));
        stars[4].OnPointerEnter(null);
        Assert.Equal("*****", Lit(d));
        // Releasing with a high rating opens the store page, and the dialog is destroyed by the
        // next frame, which Unity's == reports as null.
        stars[1].OnPointerUp(null);
        Assert.StartsWith("market://details?id=com.DefaultCompany.Game", Application.lastOpenedURL);
        EngineHost.Frame();
        Assert.True(d == null);
        // After a high rating no later match shows the dialog, not even at counts 10 and 15.
        for (var i = 6; i <= 15; i++) Assert.True(FinishMatch() == null);
        // On iPhone the same rating opens the App Store link instead.
        Application.platform = RuntimePlatform.IPhonePlayer;
        RateManager.Instance.Rate(5);
        Assert.Equal("itms-apps://itunes.apple.com/app/id1234567890", Application.lastOpenedURL);
    }

    // Stars follow the press only; a low rating mails feedback and keeps the dialog away for a year, "Remind me later" for 12 hours.
    [Fact]
    public void LowRatingMailsFeedbackAndRemindMeLaterCloses()
    {
        // A timestamp 13 hours back, written to RateData, means the 12 hour delay has already
        // passed.
        var hoursAgo = "{\"changedStateDateTime\":\"" + DateTime.Now.AddHours(-13) + "\"}";
        PlayerPrefs.SetInt("countRate", 4);
        var d = FinishMatch();
        // Dismissing through the background closes the dialog, and at count 10 it stays away
        // because the delay has not passed yet.
        Click(d.transform.Find("Background").GetComponent<Button>());
        EngineHost.Frame();
        Assert.True(d == null);
        PlayerPrefs.SetInt("countRate", 9);
        Assert.True(FinishMatch() == null);
        PlayerPrefs.SetString("RateData", hoursAgo);
        PlayerPrefs.SetInt("countRate", 14);
        d = FinishMatch();
        var stars = d.GetComponentsInChildren<RateStar>();
        Assert.Equal("*----", Lit(d));
        // The dialog opens with one star lit, and hovering without a press changes nothing.
        stars[3].OnPointerEnter(null);
        Assert.Equal("*----", Lit(d));
        stars[3].OnPointerDown(null);
        stars[2].OnPointerEnter(null);
        Assert.Equal("***--", Lit(d));
        // A release at three stars counts as low and opens the feedback mail; after that the stars
        // no longer react to a press.
        stars[3].OnPointerUp(null);
        Assert.StartsWith("mailto:feedback@studio.example?subject=Game%281.0%29%20Feedback", Application.lastOpenedURL);
        stars[0].OnPointerDown(null);
        Assert.Equal("***--", Lit(d));

        // Even with RateData backdated again, the low rating keeps the dialog away at count 20.
        PlayerPrefs.SetString("RateData", hoursAgo);
        PlayerPrefs.SetInt("countRate", 19);
        Assert.True(FinishMatch() == null);
    }

    [Fact]
    public void SupporterPackShowsTheStoreItemFailsUnpaidAndKeepsWhatIsPaid()
    {
        // Records every state the supporter button goes through from the moment settings open.
        var states = new List<State>();
        Scene.SupporterButton.onChangeButtonState.AddListener(states.Add);
        Open(Scene);
        Assert.Equal(new[] { State.Initializing, State.Unpurchased }, states);
        // The button's texts in child order: title, description and price.
        Assert.Equal("Supporter Pack|A thank-you to the developers. It changes nothing in the game.|$1.99",
            string.Join("|", Scene.SupporterButton.GetComponentsInChildren<Text>().Select(t => t.text)));

        var failures = new List<PurchaseManager.Error>();
        Scene.SupporterButton.onPurchaseFailed.AddListener((p, e) => failures.Add(e));
        Click(Btn(Scene.SupporterButton));
        Assert.Equal(new[] { PurchaseManager.Error.UserCancelled }, failures);
        Assert.True(Scene.SupporterButton.State == State.Unpurchased && Btn(Scene.SupporterButton).interactable);

        // With TestPays set the purchase completes, and a purchased pack disables its button.
        StandardPurchasingModule.TestPays = true;
        Click(Btn(Scene.SupporterButton));
        Assert.True(Scene.SupporterButton.State == State.Purchased && !Btn(Scene.SupporterButton).interactable);
        // The saved record is non-empty but does not hold the product id as plain text, yet a
        // freshly loaded manager finds the product after Init.
        var saved = PlayerPrefs.GetString("PurchaseDataKey");
        Assert.True(saved.Length > 0 && !saved.Contains("supporter_pack"));
        var reloaded = SettingsObject<PurchaseManager>.Load();
        reloaded.Init();
        Assert.True(reloaded.HasProduct("supporter_pack"));
    }

    [Fact]
    public void AConsumableSellsAgainAndAnIdMissingFromTheCatalogShowsError()
    {
        Open(Scene);
        // An id absent from the catalog puts its button in Error and disables it after one frame.
        var tip = Product("tip");
        var missing = Product("gems_999");
        EngineHost.Frame();
        Assert.True(missing.State == State.Error && !Btn(missing).interactable);

        var failures = new List<PurchaseManager.Error>();
        tip.onPurchaseFailed.AddListener((p, e) => failures.Add(e));
        // Without a network the purchase fails as NetworkUnavailable, and both store buttons stay
        // usable.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click(Btn(tip));
        Assert.Equal(new[] { PurchaseManager.Error.NetworkUnavailable }, failures);
        Assert.True(Btn(tip).interactable && Btn(Scene.SupporterButton).interactable);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StandardPurchasingModule.TestPays = true;
        var bought = 0;
        tip.onPurchaseComplete.AddListener(p => bought++);
        // Each purchase of a consumable completes and returns the button to Unpurchased, so it
        // sells twice; it is never recorded as owned, and the supporter pack is untouched.
        Click(Btn(tip));
        Click(Btn(tip));
        Assert.Equal(2, bought);
        Assert.True(tip.State == State.Unpurchased && Btn(tip).interactable && !Purchases.HasProduct("tip"));
        Assert.Equal(State.Unpurchased, Scene.SupporterButton.State);
    }

    [Fact]
    public void RestoreIsHiddenWithoutSupportAndOnIPhoneBringsBackWhatWasPaid()
    {
        // Off iPhone the restore button is hidden, and RestorePurchases reports NotSupported.
        Assert.False(Scene.RestoreButton.gameObject.activeSelf);
        var errors = new List<PurchaseManager.Error>();
        Purchases.RestorePurchases(() => { }, errors.Add);
        Assert.Equal(new[] { PurchaseManager.Error.NotSupported }, errors);

        // On iPhone, buys the pack and then wipes local purchase data, so the button reads
        // Unpurchased before the restore.
        Application.platform = RuntimePlatform.IPhonePlayer;
        var s = Reload();
        Open(s);
        StandardPurchasingModule.TestPays = true;
        Click(Btn(s.SupporterButton));
        Purchases.ResetData();
        s.SupporterButton.UpdateButton();
        Assert.Equal(State.Unpurchased, s.SupporterButton.State);

        // Captures the restore button's interactable flag at the moment the pack changes state: it
        // is false during the restore and true again afterwards.
        var during = true;
        s.SupporterButton.onChangeButtonState.AddListener(_ => during = Btn(s.RestoreButton).interactable);
        Click(Btn(s.RestoreButton));
        Assert.True(s.SupporterButton.State == State.Purchased && Purchases.HasProduct("supporter_pack"));
        Assert.False(during);
        Assert.True(Btn(s.RestoreButton).interactable);
    }
}
