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
    private const float MatchLimit = 120f;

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
        scene.Score.OnAddPlayerName += f => Log(!f.isDead ? string.Format("   {0} is still standing, {1} kill(s)", f.PlayerName, f.killCount)
            : string.Format("   {0} is out, {1}, after {2} kill(s)", f.PlayerName,
                f.lastBlowPlayer != null ? "knocked out by " + f.lastBlowPlayer.PlayerName : "fell off", f.killCount));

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
            Console.WriteLine("   " + string.Join("  ", row.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "")));
        var score = scene.Score;
        Console.WriteLine("   this match: place {0}, kills {1}, exp +{2}; total exp {3}, rank {4}",
            score.playerOrder, score.KillPerOneGame, score.currentExp, score.Exp, score.Rank);

        Click(scene.ContinueButton);
        EngineHost.Run(2f);
        var back = StateManager.Instance.NowStateIs(StateManager.Title);
        Console.WriteLine("{0} in place {1} of {2}; rank {3}, exp {4}; {5}.", score.playerOrder == 1 ? "Won" : "Lost",
            score.playerOrder, scene.Rule.PlayerNum, score.Rank, score.Exp, back ? "back on the title" : "NOT back on the title");
        return back ? 0 : 1;
    }

    private static Vector3 Center => new Vector3(Screen.width, Screen.height, 0) * 0.5f;

    /// <summary>
    /// One swipe: press mid-screen, drag toward the nearest bot (or back to the middle near the edge) for a second,
    /// which rolls the ball bigger, then release, which throws it.
    /// </summary>
    private static void Swipe()
    {
        EngineHost.SetMouse(true, Center);
        EngineHost.Frame();
        for (var i = 0; i < 60 && StateManager.Instance.NowStateIs(StateManager.Game); i++)
        {
            var me = scene.Player.transform.position;
            var target = scene.Rule.ActiveEnemies.OrderBy(e => (e.transform.position - me).magnitude).FirstOrDefault();
            var to = Mathf.Max(Mathf.Abs(me.x), Mathf.Abs(me.z)) > 7 || target == null ? -me : target.transform.position - me;
            to.y = 0;
            to = to.normalized * 90;
            EngineHost.SetMouse(true, Center + new Vector3(to.x, to.z, 0));
            EngineHost.Frame();
        }
        EngineHost.SetMouse(false, Center);
        EngineHost.Run(0.3f);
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
