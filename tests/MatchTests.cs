/*
 * Tests a match: swipe movement and the camera, snowball growth, throws and knockback, contact
 * hits, power-ups, the dead area, leaving the app, bot AI, the HUD and pooled trails. Play presses
 * the play button and steps frames until the Game state, then by default sets every bot to the
 * Stay AI so only the test moves them. Drag presses at the screen point Mid, moves 90 pixels right
 * on the next frame and holds for the given time, giving a swipe toward +x. Private fields and
 * methods are reached through reflection so tests can read or set state that the public members do
 * not expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using AI = AIInputWrapper.AiType;

public class MatchTests : SceneTest
{
    private BallHolderController P => Scene.Player;
    /// <summary>
    /// The live list of bots still in the match; a dead bot leaves it, which shifts the indexes of
    /// the others.
    /// </summary>
    private List<BallHolderController> Bots => Scene.Rule.ActiveEnemies;
    private static Vector3 Mid => new Vector3(540, 960, 0);

    private void Play(bool stay = true)
    {
        Click(Scene.PlayButton);
        while (!Now(StateManager.Game)) EngineHost.Frame();
        if (stay) foreach (var b in Bots) b.GetComponent<AIInputWrapper>().ChangeAI(AI.Stay);
    }

    private static void Drag(float seconds)
    {
        EngineHost.SetMouse(true, Mid);
        EngineHost.Frame();
        // The press frame comes first, so the move that follows reads as a swipe to the right.
        EngineHost.SetMouse(true, Mid + Vector3.right * 90);
        EngineHost.Run(seconds);
    }

    private const BindingFlags NP = BindingFlags.Instance | BindingFlags.NonPublic;
    private static FieldInfo F(Type t, string name) => t.GetField(name, NP);
    /// <summary>
    /// Reads a private instance field of the object's runtime type and casts it to T.
    /// </summary>
    private static T Get<T>(object o, string name) => (T)F(o.GetType(), name).GetValue(o);
    private string Text(Component under, string child) => under.transform.Find(child).GetComponent<Text>().text;

    [Fact]
    public void ASwipeMovesThePlayerTheFacingFollowsAndTheCameraPullsBack()
    {
        Play();
        var cam = Scene.Camera.transform;
        var start = P.transform.position;
        var offset = cam.position - start;
        // At scale 1 the camera keeps the distance it was placed at, (0, 12, -10) from the player.
        Assert.Equal(new Vector3(0, 12, -10).magnitude, offset.magnitude, 2);
        var director = P.GetComponentInChildren<InputDirector>().transform;
        Drag(0.05f);
        // After 0.05 s the input director already faces +x while the body is still turning, so the
        // body follows the director over time.
        Assert.True(Vector3.Dot(director.forward, Vector3.right) > 0.99f && Vector3.Dot(P.transform.forward, Vector3.right) < 0.95f);
        EngineHost.Run(0.5f);
        var moved = P.transform.position - start;
        // The player has moved over a unit, mostly along x.
        Assert.True(moved.x > 1 && Mathf.Abs(moved.z) < moved.x / 2);
        // While following, the camera keeps the same offset from the player.
        Assert.True((cam.position - P.transform.position - offset).magnitude < 1e-3f);
        P.transform.localScale = Vector3.one * 2;
        EngineHost.Frame();
        // At scale 2 the camera sits 4/3 as far away, so it pulls back as the fighter grows.
        Assert.Equal(offset.magnitude * 4 / 3, (cam.position - P.transform.position).magnitude, 3);
        StateManager.Instance.ShiftTo(StateManager.Title);
        // On the title the director is turned to a 135° yaw.
        Assert.True(Vector3.Dot(director.forward, Quaternion.Euler(0, 135, 0) * Vector3.forward) > 0.999f);
    }

    [Fact]
    public void SnowballsGrowAreThrownRollAndKnockAFighterBack()
    {
        Play();
        var ball = P.heldBall;
        // A new held ball starts at size 0.6 and grows while the player drags.
        Assert.Equal(0.6f, ball.Size, 3);
        Drag(0.3f);
        Assert.True(ball.Size > 0.7f);
        var bot = Bots[0];
        var botBall = bot.heldBall;
        // The bot is put 4 units ahead along the throw, facing the same way.
        bot.transform.position = P.transform.position + Vector3.right * 4;
        bot.transform.rotation = P.transform.rotation;
        // Releasing the press throws the held ball, which loses both its holder and its anchor.
        EngineHost.SetMouse(false, Mid);
        EngineHost.Frame();
        Assert.Null(P.heldBall);
        Assert.Null(ball.HolderAnchor);
        var (x, size) = (ball.transform.position.x, ball.Size);
        EngineHost.Run(0.1f);
        // After release the ball rolls on toward +x and keeps growing.
        Assert.True(ball.transform.position.x > x && ball.Size > size);
        var botX = bot.transform.position.x;
        // At most 90 frames, so a ball that misses makes the next assert fail rather than loop
        // forever.
        for (var i = 0; i < 90 && ball.gameObject.activeSelf; i++) EngineHost.Frame();
        Assert.False(ball.gameObject.activeSelf);
        // The hit credits the thrower and destroys the ball the bot was holding.
        Assert.Same(P, bot.lastBlowPlayer);
        Assert.False(botBall.gameObject.activeSelf);
        Assert.Null(bot.heldBall);
        EngineHost.Run(0.2f);
        // The knockback carries the bot more than 0.3 units along the throw.
        Assert.True(bot.transform.position.x > botX + 0.3f);
        Func<int> blows = () => Scene.Pools.GetComponentsInChildren<BlowEffect>().Length;
        // One blow effect is taken from the pool; it has returned within 1.6 s, and both fighters
        // hold new balls.
        Assert.Equal(1, blows());
        EngineHost.Run(1.6f);
        Assert.Equal(0, blows());
        Assert.True(bot.heldBall && P.heldBall);
    }

    [Fact]
    public void ABallUnderPointFourOfTheScaleDoesNotKnockBack()
    {
        Play();
        var bot = Bots[0];
        bot.transform.localScale = Vector3.one * 2;
        // At scale 2 the threshold is 0.4 × 2 = 0.8, so 0.79 does nothing and 0.8 knocks the bot
        // back and takes its ball.
        bot.OnHitBySnowBall(Vector3.right * 100, 0.79f, P, null);
        Assert.NotNull(bot.heldBall);
        Assert.Null(bot.lastBlowPlayer);
        bot.OnHitBySnowBall(Vector3.right * 100, 0.8f, P, null);
        Assert.Null(bot.heldBall);
        Assert.Same(P, bot.lastBlowPlayer);
    }

    [Fact]
    public void ABiggerBallSlowsItsHolder()
    {
        Play();
        Drag(0.3f);
        // Distance the player covers in 0.2 s of the held drag; after the ball grows to 50 it must
        // be under 90% of the earlier step.
        Func<float> step = () => { var at = P.transform.position; EngineHost.Run(0.2f); return (P.transform.position - at).magnitude; };
        var small = step();
        P.heldBall.UpdateSize(50);
        Assert.True(step() < small * 0.9f);
    }

    [Fact]
    public void AFighterWithoutABallGetsOneOnLanding()
    {
        Play();
        P.Shoot();
        // Only the landing may make the next ball.
        P.StopAllCoroutines();
        EngineHost.Run(1);
        Assert.Null(P.heldBall);
        // Lifted 2 units, the fighter falls and lands within 1.5 s, and the landing hands it a
        // ball.
        P.transform.position += Vector3.up * 2;
        EngineHost.Run(1.5f);
        Assert.NotNull(P.heldBall);
    }

    [Fact]
    public void TouchingAFighterHitsItLaterAndAKillEarnsAPowerUp()
    {
        Play();
        var bot = Bots[0];
        // Half a unit away the fighters touch; the hit lands between 0.2 and 0.3 s later and
        // credits the player.
        bot.transform.position = P.transform.position + Vector3.right * 0.5f;
        EngineHost.Run(0.2f);
        Assert.Equal(1, bot.uiHealth.fillAmount);
        EngineHost.Run(0.1f);
        Assert.True(bot.uiHealth.fillAmount < 1);
        Assert.Same(P, bot.lastBlowPlayer);
        // effectSkill stays null until a kill gives the power-up.
        Assert.Null(Get<GameObject>(P, "effectSkill"));
        bot.Die();
        Assert.Equal(1, P.killCount);
        Assert.NotNull(Get<GameObject>(P, "effectSkill"));
    }

    [Fact]
    public void PowerUpsDoubleHitsBlockThemOrHeal()
    {
        Play();
        var bot = Bots[0];
        bot.damage = true;
        // With the attacker's damage power-up a hit leaves 28 of 30.
        P.GetHit(bot);
        Assert.Equal(28 / 30f, P.uiHealth.fillAmount, 4);
        // The shield blocks the next hit, so health does not change.
        P.shield = true;
        P.GetHit(bot);
        Assert.Equal(28 / 30f, P.uiHealth.fillAmount, 4);
        var seen = new HashSet<string>();
        // Each round takes a hit and opens a gift box, which gives either a shield or a heal to
        // full and never both; 64 draws are expected to see each kind.
        for (var i = 0; i < 64; i++)
        {
            P.shield = false;
            P.GetHit(bot);
            P.ActiveGiftBox();
            Assert.True(P.shield ^ P.uiHealth.fillAmount == 1);
            Assert.False(P.damage);
            seen.Add(P.shield ? "shield" : "heal");
        }
        Assert.Equal(2, seen.Count);
    }

    [Fact]
    public void TheDeadAreaSpendsASpareLifeOnARescueOrKills()
    {
        Play();
        var arm = P.GetComponentInChildren<RescueArm>(true).gameObject;
        P.LifeCount = 1;
        // A point inside the dead area.
        P.transform.position = new Vector3(3, -4, 3);
        EngineHost.Run(0.1f);
        // With a spare life the fall spends it and shows the rescue arm instead of killing.
        Assert.Equal(0, P.LifeCount);
        Assert.True(arm.activeSelf);
        EngineHost.Run(2.3f);
        Assert.False(P.isDead);
        // About 2.3 s later the player is alive again at (0, 4, 0), and the arm hides after a
        // further 1.1 s.
        Assert.True((P.transform.position - new Vector3(0, 4, 0)).magnitude < 0.1f);
        EngineHost.Run(1.1f);
        Assert.False(arm.activeSelf);
        var bot = Bots[0];
        bot.transform.position = new Vector3(3, -4, 3);
        EngineHost.Run(0.1f);
        // The dead area kills the bot and removes it from the active list.
        Assert.True(bot.isDead);
        Assert.DoesNotContain(bot, Bots);
    }

    [Fact]
    public void LeavingTheAppForOverTenSecondsKillsThePlayer()
    {
        Play();
        EngineHost.PauseApplication(true);
        // A pause and resume with no time between does nothing.
        EngineHost.PauseApplication(false);
        Assert.False(P.isDead);
        EngineHost.PauseApplication(true);
        // Left 11 s ago, without waiting.
        F(typeof(BallHolderController), "timeLeave").SetValue(P, DateTime.Now.AddSeconds(-11));
        EngineHost.PauseApplication(false);
        Assert.True(P.isDead);
        // The death is credited to one of the bots, and the game moves to the losing state.
        Assert.Contains(P.lastBlowPlayer, Bots);
        Assert.True(Now(StateManager.LosePlayer));
    }

    [Fact]
    public void BotsGetAWalkingAiSteerAndStayWhenAsked()
    {
        // Bots keep the AIs they were given: each has random walk or attack-player, and all have
        // moved after 3 s.
        Play(false);
        var ws = Bots.Select(b => b.GetComponent<AIInputWrapper>()).ToArray();
        var at = ws.Select(w => w.transform.position).ToArray();
        Assert.All(ws, w => Assert.Contains(Get<object>(w, "ai").GetType(), new[] { typeof(AIControllerRandomWalk), typeof(AIControllerAttackPlayer) }));
        EngineHost.Run(3);
        Assert.All(ws.Zip(at), p => Assert.NotEqual(p.Second, p.First.transform.position));
        ws[0].ChangeAI(AI.Stay);
        EngineHost.Frame();
        // One frame after switching to Stay the heading is zero.
        Assert.Equal(Vector3.zero, ws[0].Direction);
        // A "Player" on the layer the walker searches draws its heading.
        P.gameObject.layer = LayerMask.NameToLayer("FieldCollider");
        ws[1].ChangeAI(AI.RandomWalk);
        // Calls the private status update directly to get a fresh heading instead of waiting for
        // it.
        typeof(AIControllerRandomWalk).GetMethod("UpdateAiStatus", NP).Invoke(Get<object>(ws[1], "ai"), null);
        // The heading is the unit vector from the bot to the player, within 1e-4.
        Assert.True(Vector3.Distance((P.transform.position - ws[1].transform.position).normalized, ws[1].Direction) < 1e-4f);
    }

    [Fact]
    public void ABotTurnsAwayFromADrop()
    {
        Play();
        var w = Bots[0].GetComponent<AIInputWrapper>();
        w.ChangeAI(AI.RandomWalk);
        // Put at z = 11 heading straight along +z toward the drop; one frame later the heading has
        // turned nearly sideways, |z| < 0.2.
        w.transform.position = new Vector3(0, 0, 11);
        w.transform.rotation = Quaternion.identity;
        w.Direction = Vector3.forward;
        EngineHost.Frame();
        Assert.True(Mathf.Abs(w.Direction.z) < 0.2f);
    }

    [Fact]
    public void BotsThrowOnlyBigEnoughBallsAndTheChaserOnlyWhenFacingThePlayer()
    {
        Play();
        var bot = Bots[0];
        var w = bot.GetComponent<AIInputWrapper>();
        // Runs the private shooting decision directly for a chosen AI, so one call decides whether
        // to throw.
        var think = typeof(AIControllerRandomWalk).GetMethod("ThoughtShooting", NP);
        Action<AI> shoot = t => { w.ChangeAI(t); think.Invoke(Get<object>(w, "ai"), null); };
        shoot(AI.RandomWalk);
        // The new ball is still too small for random walk to throw.
        Assert.NotNull(bot.heldBall);
        bot.heldBall.UpdateSize(20);
        // LookRotation of the bot's position minus the player's makes the bot face away from the
        // player.
        bot.transform.rotation = Quaternion.LookRotation(bot.transform.position - P.transform.position);
        shoot(AI.AttackPlayer);
        // Facing away, the chaser keeps its ball, while random walk throws it.
        Assert.NotNull(bot.heldBall);
        shoot(AI.RandomWalk);
        Assert.Null(bot.heldBall);
        // 0.6 s is enough for the bot to hold a new ball, which is grown and aimed at the player,
        // so the chaser throws.
        EngineHost.Run(0.6f);
        bot.heldBall.UpdateSize(20);
        bot.transform.rotation = Quaternion.LookRotation(P.transform.position - bot.transform.position);
        shoot(AI.AttackPlayer);
        Assert.Null(bot.heldBall);
    }

    [Fact]
    public void TheHudTagsFightersPointsAtBotsCountsKillsAndHidesOnSuccess()
    {
        Play();
        var hud = Scene.Hud;
        // Every fighter has a name tag, the player's reading "You"; names are sorted so the order
        // of tags does not matter.
        Assert.Equal(Bots.Select(b => b.PlayerName).Prepend("You").OrderBy(n => n),
            hud.GetComponentsInChildren<NameAnchor>().Select(t => Text(t, "Name")).OrderBy(n => n));
        var guides = hud.GetComponentsInChildren<DirectionGuide>(true);
        // Direction guides target the bots in the same order as the active list.
        Assert.Equal(Bots, guides.Select(g => Get<BallHolderController>(g, "target")));
        var bot = Bots[0];
        while (!bot.isDead) bot.GetHit(P);
        Assert.Equal("+1", Text(hud, "ScaleUpText"));
        Assert.Equal("Kill:1", Scene.KillCountText.text);
        var msg = hud.transform.Find("KillMessage");
        Assert.True(msg.gameObject.activeSelf);
        Assert.Equal(new[] { "You", bot.PlayerName }, new[] { Text(msg, "KillerName"), Text(msg, "VictimName") });
        EngineHost.Frame();
        // After one frame the dead bot's tag is gone, leaving 5 of the 6.
        Assert.Equal(5, hud.GetComponentsInChildren<NameAnchor>().Length);
        // With the first bot dead, the new Bots[0] was the second bot, which is why guides[1] is
        // checked; sent to x = 60, its guide is shown and held at screen x 1020.
        Bots[0].transform.position = new Vector3(60, 0, 0);
        EngineHost.Frame();
        Assert.True(guides[1].gameObject.activeSelf);
        Assert.Equal(1020, guides[1].transform.position.x, 2);
        foreach (var b in Bots.ToArray()) b.Die();
        // Killing every bot wins the match and hides the HUD.
        Assert.True(Now(StateManager.Success));
        Assert.False(hud.gameObject.activeSelf);
    }

    [Fact]
    public void TheHudIsHiddenOnTheTitleAndWhenThePlayerLosesAndTheTitlesButtonsShowOnlyOnTheTitle()
    {
        var hud = Scene.Hud.gameObject;
        Assert.False(hud.activeSelf);
        Assert.True(Scene.Title.activeSelf);
        foreach (var end in new[] { StateManager.Title, StateManager.LosePlayer })
        {
            StateManager.Instance.ShiftTo(StateManager.CountDown);
            // The countdown shows the HUD and hides the title, whichever state ends the match
            // next.
            Assert.True(hud.activeSelf && !Scene.Title.activeSelf);
            StateManager.Instance.ShiftTo(end);
            Assert.False(hud.activeSelf);
            // The title returns only on the Title state, not when the player loses.
            Assert.Equal(end == StateManager.Title, Scene.Title.activeSelf);
        }
    }

    [Fact]
    public void TrailsAreRentedForTheAnchorsCastOffAndReturned()
    {
        Play();
        // The Model sits on the parent of the animator's object and has two trails, each following
        // a target.
        var model = P.myAni.transform.parent.GetComponent<Model>();
        var old = model.GetComponentsInChildren<TrailForPool>();
        Assert.Equal(2, old.Length);
        Assert.All(old, t => Assert.NotNull(Get<Transform>(t, "target")));
        // UpdateTrails lets go of the old trails' targets, and the trails go inactive within 1.1
        // s.
        model.UpdateTrails();
        Assert.All(old, t => Assert.Null(Get<Transform>(t, "target")));
        EngineHost.Run(1.1f);
        Assert.All(old, t => Assert.False(t.gameObject.activeSelf));
        // Put back in the pool, they no longer follow the states.
        StateManager.Instance.ShiftTo(StateManager.Game);
        // Back in the pool, a shift to Game does not bring them back; their time reads 0.
        Assert.All(old, t => Assert.Equal(0, t.time));
        model.UpdateTrails();
        // The next UpdateTrails hands out the same pooled objects again, active.
        Assert.All(old, t => Assert.True(t.gameObject.activeSelf));
    }
}
