/*
 * Tests scoring and what follows a match: the score manager's events, exp and rank, the result
 * screen's rows, stars and buttons, continuing with its interstitial, doubling exp through a
 * rewarded video, the rank gauge and the roulette. G holds the scene in use; Reload replaces it
 * with a freshly loaded one and steps a frame, so saved exp and rank are read back. Play clicks
 * play and waits 5.2 s for the countdown to end. Kill can land a hit first so the death has a
 * killer; Win kills every bot and credits the first few to the player. ToResult waits out the 2 s
 * before the result plus the given extra time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.Conditions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests : SceneTest
{
    /// <summary>
    /// Replaced by Reload, so tests reach the scene through G and not through Scene.
    /// </summary>
    private GameScene G;

    public ResultTests() { G = Scene; }

    private static ScoreManager S => ScoreManager.Instance;

    private void Reload() { G = GameScene.Load(); EngineHost.Frame(); }

    private void Play() { Click(G.PlayButton); EngineHost.Run(5.2f); Assert.True(Now(StateManager.Game)); }

    private static void Kill(BallHolderController victim, BallHolderController by = null)
    {
        // The hit records the attacker as the one who dealt the last blow; a death without it has
        // no killer.
        if (by != null) victim.GetHit(by);
        victim.Die();
    }

    private void Win(int kills)
    {
        var bots = G.Rule.ActiveEnemies.ToArray();
        // Bots die in array order, and only the first `kills` of them are credited to the player;
        // once all are dead the player has won.
        for (var i = 0; i < bots.Length; i++) Kill(bots[i], i < kills ? G.Player : null);
    }

    // Result comes 2 s after the match is decided, its screen a frame later.
    private static void ToResult(float after) { EngineHost.Run(2.05f + after); Assert.True(Now(StateManager.Result)); }

    private static Text Txt(Component c, string name) => c.transform.Find(name).GetComponent<Text>();

    private static Image Img(Component c, string name) => c.transform.Find(name).GetComponent<Image>();

    /// <summary>
    /// True when the last rewarded-video success, or the last interstitial, was at most 60 s ago,
    /// which shows whether one just ran.
    /// </summary>
    private static IntervalCondition Within(bool reward) => reward
        ? new IntervalFromLastRewardAdSuccessCondition(UnityTimeSpan.CreateFromTotalSeconds(60), Calculator.CompareOperation.LessThanOrEqualTo)
        : new IntervalFromLastInterstitialAdCondition(UnityTimeSpan.CreateFromTotalSeconds(60), Calculator.CompareOperation.LessThanOrEqualTo);

    [Fact]
    public void ScoreReportsEachFighterTheWinnerLastAndKeepsExpAndRankAcrossRuns()
    {
        var left = new List<BallHolderController>();
        var ranks = new List<int>();
        S.OnAddPlayerName += left.Add;
        S.OnUpdateRank.Subscribe(ranks.Add);
        Play();
        var bots = G.Rule.ActiveEnemies.ToArray();
        Kill(bots[0], G.Player);
        Kill(bots[1], G.Player);
        Kill(G.Player, bots[2]);
        // Each fighter is reported as it leaves the match and the winner last, 6 in all; here the
        // player is the third to leave, so it places 4th.
        Assert.Equal(new[] { bots[0], bots[1], G.Player }, left.Take(3));
        Assert.Equal((6, bots[2]), (left.Count, left.Last()));
        // Two kills give 10 exp this match at rank 1.
        Assert.Equal((4, 2, 10, 10, 1), (S.playerOrder, S.KillPerOneGame, S.currentExp, S.Exp, S.Rank));
        // A kill after the match is decided is not this match's.
        Kill(bots[3], G.Player);
        Assert.Equal((2, 6), (S.KillPerOneGame, left.Count));
        S.AddExtExp(3);
        // AddExtExp(3) turns this match's 10 into 30, which reaches rank 2.
        Assert.Equal((30, 30, 2), (S.currentExp, S.Exp, S.Rank));
        // The rank stream delivered 1 first and then 2 on the rank-up.
        Assert.Equal(new[] { 1, 2 }, ranks);
        Reload();
        // A reloaded scene keeps the exp and rank.
        Assert.Equal((30, 2), (S.Exp, S.Rank));
    }

    [Fact]
    public void ResultFillsRowsFromTheBottomMarksThePlayerAndShowsPlaceExpKillerStarsAndButtons()
    {
        // The scene's start plays no result sound.
        var audio = G.Result.GetComponent<AudioSource>();
        Assert.Null(audio.clip);
        Play();
        var bots = G.Rule.ActiveEnemies.ToArray();
        Kill(bots[0], G.Player);
        Kill(G.Player, bots[1]);
        ToResult(0);
        // When the player does not win, the result plays the audioOther clip.
        Assert.Same(G.Result.audioOther, audio.clip);
        var rows = G.ResultRows.Cast<Transform>().ToArray();
        string Col(string name) => string.Join(" ", rows.Select(r => r.Find(name).GetComponent<Text>().text));
        Assert.Equal("1st 2nd 3rd 4th 5th 6th", Col("Order"));
        // The exp column per place; the player's 5th place earns +5.
        Assert.Equal("+13 +8 +6 +4 +5 +1", Col("Exp"));
        // Rows fill from the bottom in leaving order: bots[0] died first and sits in the last row,
        // the player in the row above, and the winner bots[1] in the first.
        Assert.Equal($"{bots[1].PlayerName} You {bots[0].PlayerName}", string.Join(" ", new[] { 0, 4, 5 }.Select(i => rows[i].Find("Name").GetComponent<Text>().text)));
        Assert.Equal(new[] { false, false, false, false, true, false }, rows.Select(r => r.Find("PlayerMark").gameObject.activeSelf));
        var r = G.Result;
        // A place other than first shows a gray header.
        Assert.Equal(("5th", Color.gray), (Txt(r, "OrderHeaderText").text, Img(r, "OrderHeader").color));
        Assert.Equal(("+5", "kill : 1", $"killed by {bots[1].PlayerName}"), (Txt(r, "Exp").text, Txt(r, "KillCount").text, Txt(r, "UIforUnder2/KilledBy").text));
        Assert.True(Txt(r, "UIforUnder2/KilledBy").gameObject.activeInHierarchy);
        // One star per exp point from 0.6 s, into the gauge, which then shows the new total.
        EngineHost.Run(0.75f);
        Assert.Equal(5, r.GetComponentsInChildren<StarAnimation>().Length);
        Assert.False(G.RouletteButton.gameObject.activeSelf);
        EngineHost.Run(1f);
        // The roulette button comes about 1.75 s into the result, and the continue button a second
        // later at full scale.
        Assert.Equal((true, false), (G.RouletteButton.gameObject.activeSelf, G.ContinueButton.gameObject.activeSelf));
        EngineHost.Run(1f);
        Assert.Equal((true, Vector3.one), (G.ContinueButton.gameObject.activeSelf, G.ContinueButton.transform.localScale));
        Assert.Empty(r.GetComponentsInChildren<StarAnimation>());
        // After the stars land the gauge shows 5, filled about halfway.
        Assert.Equal("5", Txt(G.Gauge, "NowExp").text);
        Assert.InRange(Img(G.Gauge, "Gauge").fillAmount, 0.49f, 0.51f);
    }

    [Fact]
    public void ContinueGoesBackToTheTitleAndEveryThirdContinueFirstShowsAnInterstitial()
    {
        // Three matches in a row; only the third continue is to have shown the interstitial.
        for (var i = 1; i <= 3; i++)
        {
            Play();
            // A winner who was hit is told of no killer.
            G.Player.GetHit(G.Rule.ActiveEnemies[0]);
            Win(0);
            ToResult(2.5f);
            Assert.Equal(("1st", Color.yellow, false), (Txt(G.Result, "OrderHeaderText").text, Img(G.Result, "OrderHeader").color,
                Txt(G.Result, "UIforUnder2/KilledBy").gameObject.activeInHierarchy));
            Click(G.ContinueButton);
            EngineHost.Run(0.05f);
            Assert.True(Now(StateManager.Title));
            Assert.Empty(G.Rule.ActiveEnemies);
            // Continuing empties the enemy list and goes to the title after 0.05 s.
            Assert.Equal(i == 3, Within(false).IsSatisfied());
        }
    }

    [Fact]
    public void DoubleExpCountsTheMatchTwiceOnceOnlyWhenTheRewardedVideoPaysAndMovesTheGauge()
    {
        // Offline first, so the first double-exp click cannot load the video.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Reload();
            Play();
            Win(0);
            // The star has brought this match's 10 exp into the gauge.
            ToResult(4f);
            // Rank 1 with 10 exp shows 0 of 20 on the gauge.
            Assert.Equal(("0", "20"), (Txt(G.Gauge, "NowExp").text, Txt(G.Gauge, "RequireExp").text));
            // Offline the video cannot load: nothing is paid.
            Click(G.DoubleExpButton);
            Assert.Equal((10, 10, false), (S.currentExp, S.Exp, Within(true).IsSatisfied()));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Click(G.DoubleExpButton);
            // Online, the video pays: this match counts twice, 10 becomes 20, and the label
            // changes.
            Assert.Equal((20, 20, true, "+20exp"), (S.currentExp, S.Exp, Within(true).IsSatisfied(), Txt(G.Result, "Exp").text));
            Click(G.DoubleExpButton);
            // A second click after the pay adds nothing more.
            Assert.Equal((20, 20, "+20exp"), (S.currentExp, S.Exp, Txt(G.Result, "Exp").text));
            EngineHost.Run(2f);
            Assert.Equal(("10", "20"), (Txt(G.Gauge, "NowExp").text, Txt(G.Gauge, "RequireExp").text));
        }
        finally
        {
            // Restores reachability even if an assert fails, so later tests are not left offline.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void GaugeStepsThroughEachRankPassedUnlockingRankCharactersAndRankUpShowsOnTheNextTitle()
    {
        // Stored before Reload so the new scene's manager reads them: 25 exp at rank 1 shows 15 of
        // 20.
        PlayerPrefs.SetInt("Exp", 25);
        PlayerPrefs.SetInt("Rank", 1);
        Reload();
        var bear = G.Characters.characterUnlocks[3];
        Assert.Equal(("15", "20"), (Txt(G.Gauge, "NowExp").text, Txt(G.Gauge, "RequireExp").text));
        Play();
        Win(5);
        ToResult(0.1f);
        Click(G.DoubleExpButton);
        // Five kills, doubled, take exp to 75 and rank to 3, but characterUnlocks[3] only unlocks
        // once the gauge animation has passed that rank.
        Assert.Equal((75, 3, false), (S.Exp, S.Rank, bear.Unlocked));
        EngineHost.Run(6f);
        // After 6 s the gauge shows rank 3's 15 of 40 and that rank's icon.
        Assert.Equal(("15", "40", true), (Txt(G.Gauge, "NowExp").text, Txt(G.Gauge, "RequireExp").text, bear.Unlocked));
        Assert.Same(G.Icons.GetImageFromIdx(3), Img(G.Gauge, "RankIcon").sprite);
        Assert.False(G.RankUp.gameObject.activeSelf);
        Click(G.ContinueButton);
        EngineHost.Run(2f);
        // The rank-up panel stays hidden on the result and appears on the title after Continue.
        Assert.True(G.RankUp.gameObject.activeSelf);
        Assert.Same(G.Icons.GetImageFromIdx(3), Img(G.RankUp, "RankIcon").sprite);
        Click(G.RankUpCloseButton);
        EngineHost.Run(0.6f);
        Assert.False(G.RankUp.gameObject.activeSelf);
        StateManager.Instance.ShiftTo(StateManager.Title);
        EngineHost.Frame();
        // Closed once, it does not come back on a later title.
        Assert.False(G.RankUp.gameObject.activeSelf);
    }

    [Fact]
    public void RouletteFromTheResultSpinsToADrawnRewardGivesItAndGoesBack()
    {
        Play();
        Win(0);
        ToResult(2f);
        Click(G.RouletteButton);
        Assert.True(Now(StateManager.RouletteUI));
        var wheel = G.Roulette.transform.Find("Wheel");
        var parts = wheel.GetComponentsInChildren<RoulettePart>();
        // share is each slice's fill and from is where it starts, as fractions of a turn; coins
        // and times are its rewards.
        float[] share = { .3f, .2f, .1f, .2f, .2f }, from = { 0, .3f, .5f, .6f, .8f };
        int[] coins = { 50, 0, 200, 0, 0 }, times = { 1, 2, 1, 1, 3 };
        Assert.Equal(share, parts.Select(p => Img(p, "Base").fillAmount));
        // IEEERemainder maps the sum into [-180, 180], so a value near 0 means slice i is turned
        // back by from × 360; for example, from .3 needs 252°.
        for (var i = 0; i < 5; i++) Assert.InRange(Math.Abs(Math.IEEERemainder(Turn(Img(parts[i], "Base").transform) + from[i] * 360, 360)), 0, 0.01);
        EngineHost.Run(3.1f);
        // The wheel stops with the drawn point of its slice under the pointer.
        var k = Array.FindLastIndex(from, f => f <= Turn(wheel) / 360);
        // A slice's times multiplies the match's 10 exp.
        Assert.Equal((coins[k], 10 * times[k], 10 * times[k]), (PlayerPrefs.GetInt("coin", 0), S.currentExp, S.Exp));
        EngineHost.Run(1.1f);
        Assert.True(Now(StateManager.Title));
        // 1.1 s after the reward the game is back on the title with the roulette hidden, and
        // countRate has become 1.
        Assert.Equal((false, 1), (G.Roulette.gameObject.activeSelf, PlayerPrefs.GetInt("countRate", 0)));
        // The gauge runs on to the total the reward made.
        EngineHost.Run(2f);
        // The gauge shows the exp above the total required for the current rank.
        Assert.Equal((S.Exp - ScoreManager.totalRequireExp[S.Rank - 1]).ToString(), Txt(G.Gauge, "NowExp").text);
    }

    private static float Turn(Transform t)
    {
        // The wheel turns about z; for a turn of θ, up is (−sin θ, cos θ).
        var up = t.localRotation * Vector3.up;
        // atan2(sin θ, cos θ) gives back θ in degrees, moved into [0, 360); for example, up = (−1,
        // 0) gives 90.
        return (float)((Math.Atan2(-up.x, up.y) * 180 / Math.PI + 360) % 360);
    }
}
