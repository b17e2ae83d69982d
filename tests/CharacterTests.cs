/*
 * Drives a loaded game scene frame by frame through EngineHost and checks characters, skins, the
 * shop and the tournament against values kept in PlayerPrefs. Each test clicks buttons and reads
 * UI state through the helpers; S follows the scene of the latest Reload, so a test can reload
 * midway and keep asserting on the new run. Until runs frames up to a state. Play and Back carry a
 * started match through its result and back to the title. Press holds a LongPressTrigger for a
 * given span of engine time.
 */
using System;
using System.Linq;
using HyperCasual.UI;
using HyperCasual.User.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kit = HyperCasual.User.SkinManager;

public class CharacterTests : SceneTest
{
    /// <summary>
    /// Null until Reload; afterwards it replaces the base class's Scene for every helper.
    /// </summary>
    private GameScene s;
    private GameScene S => s ?? Scene;
    private CharacterUnlock C(int i) => S.Characters.characterUnlocks[i];
    private ItemSkin Card(int i) => S.CharacterCards.GetChild(i).GetComponent<ItemSkin>();
    /// <summary>
    /// The name of the object holding myAni, which is the worn model's clone, such as
    /// "Snowman(Clone)".
    /// </summary>
    private static string Worn(BallHolderController f) => f.myAni.transform.parent.name;
    private Transform Shop(string path) => S.Shop.transform.Find(path);
    /// <summary>
    /// A step reads as done when its Image shows state[0], else open, so three steps with only the
    /// first won give "done open open".
    /// </summary>
    private string Steps => string.Join(" ", S.Tournament.tourStep.Select(g => g.transform.Find("Image").GetComponent<Image>().sprite == S.Tournament.state[0] ? "done" : "open"));

    // A new run on the same saved data.
    private void Reload()
    {
        // PlayerPrefs are not cleared, so the new scene starts from the same saved values; one
        // frame runs before the caller asserts.
        s = GameScene.Load();
        EngineHost.Frame();
    }

    private void Until(StateManager.State state)
    {
        // Gives up after 3000 frames, so a state that is never reached fails the assert instead of
        // hanging the test.
        for (var i = 0; i < 3000 && !Now(state); i++) EngineHost.Frame();
        Assert.True(Now(state));
    }

    // Plays the started match to its result: the player knocks out every bot, or falls.
    private void Play(bool win)
    {
        Until(StateManager.Game);
        if (!win) S.Player.Die();
        else foreach (var bot in S.Rule.ActiveEnemies.ToArray()) { bot.GetHit(S.Player); bot.Die(); }
        Until(StateManager.Result);
    }

    private static void Press(Transform item, float seconds)
    {
        var trigger = item.GetComponent<LongPressTrigger>();
        // The handlers get null for the event data; the span between down and up is engine time
        // run by EngineHost.Run.
        trigger.OnPointerDown(null);
        EngineHost.Run(seconds);
        trigger.OnPointerUp(null);
    }

    private void Back()
    {
        // Six seconds pass on the result screen before ContinueButton is clicked.
        EngineHost.Run(6);
        Click(S.ContinueButton);
        Until(StateManager.Title);
    }

    [Fact]
    public void CharacterScreenSelectsAnUnlockedCharacterForPlayerAndViewerKeptAcrossRuns()
    {
        PlayerPrefs.SetInt("coin", 300);
        Click(S.CharactersButton);
        Assert.True(Now(StateManager.SkinUI) && S.CharacterScreen.activeSelf);
        Assert.Equal(6, S.CharacterCards.childCount);
        // With 300 coins, only card 4 can be bought; the others need an unlock first.
        Assert.Equal(new[] { "SELECTED", "LOCKED", "LOCKED", "LOCKED", "BUY", "LOCKED" }, Enumerable.Range(0, 6).Select(i => Card(i).SelectLabel.text));
        // A BUY card's first click pays and turns it to SELECT; the second click selects it.
        Click(Card(4).Selected);
        Assert.Equal("SELECT", Card(4).SelectLabel.text);
        Click(Card(4).Selected);
        // The worn model is checked only after half a second of engine time has run.
        EngineHost.Run(0.5f);
        Assert.Equal("Snowman(Clone)", Worn(S.Player));
        // The old model is gone rather than kept beside the new one, and the title viewer holds
        // just one model.
        Assert.Single(S.Player.GetComponentsInChildren<Model>());
        Assert.StartsWith("Snowman", S.TitleSkinViewer.GetChild(0).name);
        Assert.Equal(1, S.TitleSkinViewer.childCount);
        Assert.Equal("SELECT", Card(0).SelectLabel.text);
        Click(S.CharacterBackButton);
        Assert.True(Now(StateManager.Title) && !S.CharacterScreen.activeSelf);

        Reload();
        Assert.Equal("Snowman(Clone)", Worn(S.Player));
        Click(S.CharactersButton);
        Assert.Equal("SELECTED", Card(4).SelectLabel.text);
        Assert.Equal("SELECT", Card(0).SelectLabel.text);
    }

    // The BUY listener pays, the gem is the card's own, "Kill 0" unlocks.
    [Fact]
    public void CardBuysWithEnoughCoinsShowsItsOwnGemAndUnlocksAtExactKills()
    {
        PlayerPrefs.SetInt("coin", 299);
        PlayerPrefs.SetInt("killEnemy", 9);
        Click(S.CharactersButton);
        // Card i shows the gem icon of character i's model, so cards pair with characterUnlocks by
        // index.
        for (var i = 0; i < 6; i++) Assert.Same(C(i).FBX.GetComponent<Model>().gemIcon, Card(i).iconGem.sprite);
        // With 9 kept kills against the 10 needed, the card asks for 10 - 9 = 1 more.
        Assert.Equal("Kill 1 enemy(s)", Card(1).Require.text);
        Assert.False(Card(1).Selected.interactable);
        // 299 is one coin short: the click spends nothing and the card stays BUY.
        Click(Card(4).Selected);
        Assert.Equal(299, PlayerPrefs.GetInt("coin"));
        Assert.Equal("BUY", Card(4).SelectLabel.text);
        Assert.False(C(4).Unlocked);

        PlayerPrefs.SetInt("coin", 350);
        PlayerPrefs.SetInt("killEnemy", 10);
        Click(Card(4).Selected);
        // 350 - 300 leaves 50, so the price of card 4 is 300.
        Assert.Equal(50, PlayerPrefs.GetInt("coin"));
        Assert.True(C(4).Unlocked && C(1).Unlocked);
        Assert.Equal("SELECT", Card(4).SelectLabel.text);
        Assert.Equal("SELECT", Card(1).SelectLabel.text);
        Assert.True(Card(1).Selected.interactable);
        // Unlocked by the kept kills as the card was filled, it selects on its first click.
        Click(Card(1).Selected);
        Assert.Equal(("SELECTED", 1), (Card(1).SelectLabel.text, S.Characters.selectedCharacter));
    }

    // The kept counts as a match raises them: kills, the win, the rank reached.
    [Fact]
    public void AWonMatchUnlocksByKeptKillsWinsAndRankReached()
    {
        PlayerPrefs.SetInt("killEnemy", 6);
        PlayerPrefs.SetInt("winTime", 2);
        PlayerPrefs.SetInt("Exp", 58);
        PlayerPrefs.SetInt("Rank", 2);
        Reload();
        Click(S.PlayButton);
        Play(true);
        // 6 kept kills plus the match's 5 give 11, enough for C(1); the win raises winTime to 3,
        // enough for C(2).
        Assert.Equal(11, PlayerPrefs.GetInt("killEnemy"));
        Assert.True(C(1).Unlocked && C(2).Unlocked);
        // C(3) waits on rank; it unlocks only after eight more seconds have run on the result
        // screen.
        Assert.False(C(3).Unlocked);
        EngineHost.Run(8);
        Assert.True(C(3).Unlocked);
    }

    [Fact]
    public void UnlockingNeedsTheFullAmountAndLeavesPrizeAndLevelCharactersLocked()
    {
        var u = S.Characters;
        PlayerPrefs.SetInt("killEnemy", 9);
        PlayerPrefs.SetInt("winTime", 2);
        // Each call checks the counts now kept: 9 kills and 2 wins each fall one short, as does
        // rank 2.
        u.UpdateUnlockingState(RequireUnlock.KillEnemy);
        u.UpdateUnlockingState(RequireUnlock.Win);
        u.UpdateUnlockingState(RequireUnlock.Rank, 2);
        Assert.False(C(1).Unlocked || C(2).Unlocked || C(3).Unlocked);
        u.UpdateUnlockingState(RequireUnlock.Rank, 3);
        Assert.True(C(3).Unlocked);
        // Prize and level characters are not unlocked by these calls, even with 9 passed in.
        u.UpdateUnlockingState(RequireUnlock.CompleteTuornament, 9);
        Assert.False(C(5).Unlocked);
        // C(2) becomes a level character for the rest of the test; its card then asks for LVL 3
        // and stays LOCKED.
        C(2).requireUnlock = RequireUnlock.Level;
        u.UpdateUnlockingState(RequireUnlock.Level, 9);
        Assert.False(C(2).Unlocked);
        Click(S.CharactersButton);
        Assert.Equal("Require LVL 3", Card(2).Require.text);
        Assert.Equal("LOCKED", Card(2).SelectLabel.text);
    }

    [Fact]
    public void SavedColourIsWornOnTheNextRunElseTheModelsOwn()
    {
        var skins = S.Skins;
        // With nothing saved, the colour passed in comes back.
        Assert.Equal(Color.gray, skins.GetSelectedColor(Color.gray));
        skins.SelectSkin(Kit.Instance.GetSkinGroups()[0].Skins[1], Color.red);
        Assert.Equal(Color.red, skins.GetSelectedColor(Color.gray));
        Reload();
        // The player's model in the next run wears the saved red.
        Assert.Equal(Color.red, S.Player.GetComponentInChildren<Model>().GetColor());
    }

    [Fact]
    public void BotsWearRandomCharactersTheirRankAllows()
    {
        Click(S.PlayButton);
        Until(StateManager.CountDown);
        // No bot wears Polar Bear, and every bot wears Colors[5].
        Assert.All(S.Rule.ActiveEnemies, b => Assert.NotEqual("Polar Bear(Clone)", Worn(b)));
        Assert.All(S.Rule.ActiveEnemies, b => Assert.Equal(S.Skins.Colors[5], b.GetComponentInChildren<Model>().GetColor()));
        // Over 100 draws each, rank 2 never yields Polar Bear, and rank 3 yields it at least once.
        var low = Enumerable.Range(0, 100).Select(_ => S.Skins.GetRandomSkin(2).name).ToList();
        var high = Enumerable.Range(0, 100).Select(_ => S.Skins.GetRandomSkin(3).name).ToList();
        Assert.DoesNotContain("Polar Bear(Clone)", low);
        Assert.Contains("Polar Bear(Clone)", high);
    }

    [Fact]
    public void ShopListsGroupsSelectsUnlockedSkinsAndShowsLockedOnesInItsDialog()
    {
        Click(S.ShopButton);
        var groups = Shop("Groups");
        var skins = Shop("Skins");
        var dialog = Shop("Dialog").gameObject;
        Assert.Equal(new[] { "Hat", "Scarf" }, groups.Cast<Transform>().Select(g => g.GetComponentInChildren<Text>().text));
        Click(groups.GetChild(1).GetComponent<Button>());
        EngineHost.Frame();
        Assert.Equal(3, skins.childCount);
        // Scarf's three skins read 1/3; Hat's four read 2/4 below.
        Assert.Equal("1/3", Shop("Gauge/Label").GetComponent<Text>().text);
        Click(groups.GetChild(0).GetComponent<Button>());
        EngineHost.Frame();
        Assert.Equal(4, skins.childCount);
        Assert.Equal("2/4", Shop("Gauge/Label").GetComponent<Text>().text);
        // The fill matches the label: 2 / 4 = 0.5.
        Assert.Equal(0.5f, Shop("Gauge/Fill").GetComponent<Image>().fillAmount);

        // A tap is a click: it selects and opens no dialog.
        Press(skins.GetChild(1), 0.1f);
        Click(skins.GetChild(1).GetComponent<Button>());
        EngineHost.Run(1f);
        Assert.Equal(new[] { false, true, false, false }, skins.Cast<Transform>().Select(i => i.Find("Selected").gameObject.activeSelf));
        // A freshly loaded kit reads the saved selection.
        var next = Kit.Load();
        next.Init();
        Assert.True(next.GetSkinGroups()[0].Skins[1].IsSelected);
        Assert.False(dialog.activeSelf);

        // Skin 2 is locked: its click opens the dialog and leaves skin 1 selected.
        Click(skins.GetChild(2).GetComponent<Button>());
        Assert.True(dialog.activeSelf);
        Assert.Equal("Kill 10 enemies", dialog.transform.Find("Label").GetComponent<Text>().text);
        // No kills are kept in this test, so the gauge reads 0/10.
        Assert.Equal("0/10", dialog.transform.Find("Gauge/Label").GetComponent<Text>().text);
        Assert.Equal("Kill 10 enemies", Shop("Achievement").GetComponent<Text>().text);
        Assert.True(next.GetSkinGroups()[0].Skins[1].IsSelected);

        // Held, even an unlocked skin shows its dialog.
        Press(skins.GetChild(0), 0.6f);
        Assert.Equal("Free", dialog.transform.Find("Label").GetComponent<Text>().text);
        Assert.False(dialog.transform.Find("Gauge").gameObject.activeSelf);
        // A vertical list, whose top is 1, scrolls down to the selected skin.
        var scroll = Shop("Scroll").GetComponent<ScrollRect>();
        scroll.horizontal = false;
        Click(S.ShopButton);
        // Reopening the shop scrolls again: index 1 of 4 skins, with the top at 1, gives 1 - 1 /
        // (4 - 1) = 2/3.
        Assert.Equal(2f / 3, scroll.normalizedPosition.y, 4);
        Click(S.ShopReturnButton);
        Assert.False(S.Shop.gameObject.activeSelf);
    }

    [Fact]
    public void TournamentPrizeIsALockedCharacterKeptUntilUnlocked()
    {
        var prize = S.Tournament.indexRewardUnlock;
        // The prize is one of characters 1 to 5, never character 0.
        Assert.InRange(prize, 1, 5);
        Assert.Equal("PRIZE: " + C(prize).Name, S.Tournament.textPrize.text);
        Reload();
        Assert.Equal(prize, S.Tournament.indexRewardUnlock);
        C(prize).Unlocked = true;
        Reload();
        // Once the kept prize is unlocked, the next run draws a different one that is still
        // locked.
        Assert.NotEqual(prize, S.Tournament.indexRewardUnlock);
        Assert.False(C(S.Tournament.indexRewardUnlock).Unlocked);
    }

    // Each won tournament match marks a step and needs no wait; the last one gives the prize and draws another.
    [Fact]
    public void WinningEveryTournamentStepUnlocksThePrize()
    {
        var prize = S.Tournament.indexRewardUnlock;
        for (var step = 0; step < 3; step++)
        {
            Click(S.TournamentButton);
            Click(S.TournamentStartButton);
            // A tournament start sets lastTourament and goes straight to Matching.
            Assert.True(Now(StateManager.Matching) && S.Tournament.lastTourament);
            Play(true);
            // A won step leaves the next one Ready, with no wait.
            if (step < 2) Assert.Equal("Ready", S.Tournament.times[0].text);
            Back();
            // tourUI shows again after the first two steps but not after the third.
            Assert.Equal(step < 2, S.Tournament.tourUI.activeSelf);
            if (step < 2) Assert.Equal(step == 0 ? "done open open" : "done done open", Steps);
        }
        Assert.True(C(prize).Unlocked);
        Assert.NotEqual(prize, S.Tournament.indexRewardUnlock);
        Assert.Equal("open open open", Steps);
    }

    // A lost tournament match starts the steps over; the wait counts down from the kept start time; a video skips it.
    [Fact]
    public void LosingStartsOverAndTheWaitEndsOnTimeOrAfterAVideo()
    {
        Click(S.TournamentButton);
        Click(S.TournamentStartButton);
        Play(true);
        Back();
        Click(S.TournamentStartButton);
        // Starting the second match shows a five-hour wait less one second and hides the start
        // button.
        Assert.Equal("Next: 04:59:59", S.Tournament.times[0].text);
        Assert.False(S.TournamentStartButton.gameObject.activeSelf);
        Play(false);
        // The loss resets all three steps.
        Assert.Equal("open open open", Steps);
        Back();
        // The ad button starts a tournament match without the wait.
        Click(S.TournamentAdButton);
        Assert.True(Now(StateManager.Matching) && S.Tournament.lastTourament);

        // The saved start time, stored as DateTime.ToBinary text, leaves 2.9 s of the 18000 s
        // wait.
        PlayerPrefs.SetString("lastStarTime", DateTime.Now.AddSeconds(2.9 - 18000).ToBinary().ToString());
        Reload();
        // 2.9 s shows as 00:00:02; after 2.2 s, 0.7 s remain and show 00:00:00; one more second
        // ends the wait.
        Assert.Equal("00:00:02", S.Tournament.times[1].text);
        EngineHost.Run(2.2f);
        Assert.Equal("00:00:00", S.Tournament.times[1].text);
        EngineHost.Run(1);
        Assert.Equal("Ready", S.Tournament.times[1].text);
        Assert.True(S.TournamentStartButton.gameObject.activeSelf);
    }
}
