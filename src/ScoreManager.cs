using System;
using HyperCasual;
using UniRx;
using UnityEngine;

/// <summary>
/// The player's score. The fighters of a match are reported as they leave it, the winner last, which gives their
/// places; the player's place and kills make this match's exp, added to the total and rank kept in PlayerPrefs.
/// </summary>
public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    /// <summary>
    /// Total exp needed to leave each rank.
    /// </summary>
    public static int[] totalRequireExp = { 10, 30, 60, 100, 150, 210, 280, 360, 450, 550, 660, 780, 910, 1050, 1200 };

    private readonly ReactiveProperty<int> killPerOneGame = new ReactiveProperty<int>();
    private readonly Subject<int> onUpdateRank = new Subject<int>();
    private int unreportedCount;

    /// <summary>
    /// Each fighter as it leaves the match, the winner last.
    /// </summary>
    public event Action<BallHolderController> OnAddPlayerName;

    /// <summary>
    /// The new rank, when a match raises it.
    /// </summary>
    public IObservable<int> OnUpdateRank => onUpdateRank;
    public IObservable<int> OnUpdateKillPerOneGame => killPerOneGame;
    public int KillPerOneGame => killPerOneGame.Value;

    public int Exp
    {
        get { return PlayerPrefs.GetInt("Exp", 0); }
        private set { PlayerPrefs.SetInt("Exp", value); }
    }

    public int Rank
    {
        get { return PlayerPrefs.GetInt("Rank", 0); }
        private set { PlayerPrefs.SetInt("Rank", value); }
    }

    /// <summary>
    /// The rank before the last match.
    /// </summary>
    public int prevRank { get; private set; }

    /// <summary>
    /// This match's exp.
    /// </summary>
    public int currentExp { get; private set; }

    /// <summary>
    /// The player's place in the last match, 1 for the winner.
    /// </summary>
    public int playerOrder { get; private set; }

    /// <summary>
    /// Exp for a place (1 = winner) and kills: 10 for the winner, 2 less a place down to 1, and 3 a kill.
    /// </summary>
    public static int CalcExp(int killCount, int order)
    {
        return Mathf.Max(1, 12 - 2 * order) + 3 * killCount;
    }

    private void Start()
    {
        prevRank = Rank;

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            unreportedCount = GameRuleController.Instance.PlayerNum;
            killPerOneGame.Value = 0;
        });

        GameRuleController.Instance.Player.OnKillPlayer += _ =>
        {
            // A kill after the match is decided is not this match's.
            if (StateManager.Instance.NowStateIs(StateManager.Game)) killPerOneGame.Value++;
        };
    }

    /// <summary>
    /// A fighter leaves the match and takes the last place not yet given.
    /// </summary>
    public void AddPlayerName(BallHolderController fighter)
    {
        var order = unreportedCount--;
        if (fighter.isPlayer)
        {
            playerOrder = order;
            prevRank = Rank;
            currentExp = CalcExp(fighter.killCount, order);
            AddExp(currentExp);
        }
        OnAddPlayerName?.Invoke(fighter);
    }

    /// <summary>
    /// This match's exp counts multiplier times (the result's double exp).
    /// </summary>
    public void AddExtExp(int multiplier)
    {
        AddExp(currentExp * (multiplier - 1));
        currentExp *= multiplier;
        RankGauge.Instance.OnUpdateView(Exp);
    }

    private void AddExp(int exp)
    {
        Exp += exp;
        var rank = 0;
        while (rank < totalRequireExp.Length - 1 && Exp >= totalRequireExp[rank])
            rank++;
        if (rank > Rank)
        {
            Rank = rank;
            onUpdateRank.OnNext(rank);
        }
        PlayerPrefs.Save();
    }
}
