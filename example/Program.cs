using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one match of the game's scene, from the title through the result and back, running the player loop as
/// Unity would and giving the player's input by frames (press, drag, release); prints what happens.
/// </summary>
public static class Program
{
    private const float MatchLimit = 300f;

    private static GameScene scene;

    public static int Main()
    {
        scene = GameScene.Load();
        foreach (var state in new[] { StateManager.Title, StateManager.Matching, StateManager.CountDown, StateManager.Game,
            StateManager.LosePlayer, StateManager.Success, StateManager.Result, StateManager.RouletteUI, StateManager.Back })
            state.OnStart.Subscribe(_ => Log("-- " + state.Name));
        StateManager.CountDown.OnStart.Subscribe(_ => Log("   fighters: " + string.Join(", ",
            scene.Rule.ActiveEnemies.Prepend(scene.Player).Select(f => string.Format("{0} (rank {1})", f.PlayerName, f.Rank)))));
        // Each fighter as it leaves the match, the winner last.
        scene.Score.OnAddPlayerName += f => Log(string.Format("   {0} {1}, {2} kill(s)", f.PlayerName, !f.isDead ? "is still standing"
            : (f.transform.position.y < 0 ? "fell off" : "went down") + (f.lastBlowPlayer != null ? ", knocked out by " + f.lastBlowPlayer.PlayerName : ""),
            f.killCount));

        EngineHost.Run(1f);
        Log(string.Format("Title: rank {0}, exp {1}; pressing Play", scene.Score.Rank, scene.Score.Exp));
        Click(scene.PlayButton);
        EngineHost.Run(0.5f);

        while (!StateManager.Instance.NowStateIs(StateManager.Game) && Time.time < MatchLimit) EngineHost.Frame();
        while (StateManager.Instance.NowStateIs(StateManager.Game) && Time.time < MatchLimit) Swipe();
        EngineHost.SetMouse(false, Center);
        if (!StateManager.Instance.NowStateIs(StateManager.LosePlayer) && !StateManager.Instance.NowStateIs(StateManager.Success))
        {
            Console.WriteLine("The match did not end within {0} s.", MatchLimit);
            return 1;
        }

        EngineHost.Run(5f);
        Log("Result:");
        foreach (Transform row in scene.ResultRows)
            Console.WriteLine("   " + string.Join("  ", row.GetComponentsInChildren<Text>().Select(t => t.text))
                + (row.Find("PlayerMark").gameObject.activeSelf ? "  <- you" : ""));
        var score = scene.Score;
        Console.WriteLine("   this match: place {0}, kills {1}, exp +{2}; total exp {3}, rank {4}",
            score.playerOrder, score.KillPerOneGame, score.currentExp, score.Exp, score.Rank);

        Click(scene.ContinueButton);
        EngineHost.Run(2f);
        var back = StateManager.Instance.NowStateIs(StateManager.Title);
        Console.WriteLine("{0} in place {1} of {2}; rank {3}{4}, exp {5}; {6}.", score.playerOrder == 1 ? "Won" : "Lost",
            score.playerOrder, scene.Rule.PlayerNum, score.Rank, scene.RankUp.gameObject.activeSelf ? " (rank up)" : "", score.Exp,
            back ? "back on the title" : "NOT back on the title");
        return back ? 0 : 1;
    }

    private static Vector3 Center => new Vector3(Screen.width, Screen.height, 0) * 0.5f;

    /// <summary>
    /// One swipe: press mid-screen and drag around the middle, away from the nearest bot, which rolls the ball
    /// bigger; once it is big (or after 3 s), turn toward the nearest bot for a quarter second and release, which
    /// throws it.
    /// </summary>
    private static void Swipe()
    {
        var start = Time.time;
        EngineHost.SetMouse(true, Center);
        EngineHost.Frame();
        for (var aim = 0; aim < 15 && StateManager.Instance.NowStateIs(StateManager.Game); )
        {
            var me = scene.Player.transform.position;
            var target = scene.Rule.ActiveEnemies.OrderBy(e => (e.transform.position - me).magnitude).FirstOrDefault();
            var away = target != null ? me - target.transform.position : Vector3.zero;
            var ball = scene.Player.heldBall;
            if (aim > 0 || ball != null && ball.Size >= 1.5f || Time.time > start + 3) aim++;
            Drag(aim > 0 ? -away : away.normalized * 2 + Vector3.Cross(Vector3.up, me).normalized - me * (me.magnitude > 6 ? 0.6f : 0.1f));
        }
        EngineHost.SetMouse(false, Center);
        EngineHost.Run(0.3f);
    }

    /// <summary>
    /// Holds the press dragged toward a world direction, as seen by the camera (up the screen is away from it).
    /// </summary>
    private static void Drag(Vector3 direction)
    {
        direction.y = 0;
        direction = direction.normalized * 90;
        EngineHost.SetMouse(true, Center + new Vector3(direction.x, direction.z, 0));
        EngineHost.Frame();
    }

    /// <summary>
    /// A click as the event system sends it: only an active, interactable button runs its calls.
    /// </summary>
    private static void Click(Button button)
    {
        button.OnPointerClick(null);
    }

    private static void Log(string text)
    {
        Console.WriteLine("[{0,5:0.0}s] {1}", Time.time, text);
    }
}
