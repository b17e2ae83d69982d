using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HyperCasual;
using HyperCasual.Store.Rate;
using UniRx;
using UnityEngine;

/// <summary>
/// Runs a match. Matching fills it with bots; CountDown puts every fighter in its place with its first ball; Game
/// drives the living fighters each fixed step and takes the dead out, until the player falls (LosePlayer) or is the
/// last one standing (Success), then Result. Back removes the bots, resets the player and returns to the title.
/// </summary>
public class GameRuleController : SingletonMonoBehaviour<GameRuleController>
{
    [SerializeField] private BallHolderController player;
    [SerializeField] private BallHolderController botPrefab;
    [SerializeField] private int playerNum = 6;
    [SerializeField] private string playerName = "You";
    [SerializeField] private string[] botNames = { "Yuki", "Frost", "Blizzard", "Flake", "Hail", "Icicle", "Sleet", "Polar" };
    [SerializeField] private float spawnRadius = 8f;
    [SerializeField] private float matchingTime = 2f;
    [SerializeField] private float countDownTime = 3f;
    [SerializeField] private float resultDelay = 2f;

    private readonly List<BallHolderController> bots = new List<BallHolderController>();

    public BallHolderController Player => player;

    /// <summary>
    /// The bots still standing.
    /// </summary>
    public List<BallHolderController> ActiveEnemies { get; } = new List<BallHolderController>();

    /// <summary>
    /// Fighters in a match, the player included.
    /// </summary>
    public int PlayerNum => playerNum;

    private void Start()
    {
        player.PlayerName = playerName;
        player.OnDead += () => OnDead(player);

        StateManager.Matching.OnStart.Subscribe(_ =>
        {
            // StartTourament sets it again after shifting here, so only a tournament match keeps it.
            TournamentUI.Instance.lastTourament = false;
            player.Rank = ScoreManager.Instance.Rank;
            var firstName = Random.Range(0, botNames.Length);
            for (var i = 1; i < playerNum; i++)
            {
                var bot = Instantiate(botPrefab);
                bot.PlayerName = botNames[(firstName + i) % botNames.Length];
                bot.Rank = Mathf.Clamp(player.Rank + Random.Range(-1, 2), 0, ScoreManager.totalRequireExp.Length - 1);
                bot.GetComponent<PlayerStateController>().ChangeSkin(SkinManager.Instance.GetRandomSkin(bot.Rank));
                bot.OnDead += () => OnDead(bot);
                Place(bot, i);
                bots.Add(bot);
                ActiveEnemies.Add(bot);
            }
            StartCoroutine(ShiftLater(StateManager.CountDown, matchingTime));
        });

        StateManager.CountDown.OnStart.Subscribe(_ =>
        {
            Place(player, 0);
            player.SetSnowBall();
            for (var i = 0; i < bots.Count; i++)
            {
                Place(bots[i], i + 1);
                bots[i].SetSnowBall();
            }
            StartCoroutine(ShiftLater(StateManager.Game, countDownTime));
        });

        StateManager.Game.OnFixedUpdate.Subscribe(_ =>
        {
            player._FixedUpdate();
            foreach (var enemy in ActiveEnemies.ToArray())
                enemy._FixedUpdate();
        });

        StateManager.Back.OnStart.Subscribe(_ =>
        {
            foreach (var bot in bots)
                bot.Destroy();
            bots.Clear();
            ActiveEnemies.Clear();
            player.initAttitude();
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            // Every finished match counts toward the rate dialog (RateManager shows it on every fifth).
            PlayerPrefs.SetInt("countRate", PlayerPrefs.GetInt("countRate", 0) + 1);
            PlayerPrefs.Save();
        });

        // Back lasts a frame, then the title, where the finished match may bring the rate dialog.
        StateManager.Back.OnUpdate.Subscribe(_ =>
        {
            StateManager.Instance.ShiftTo(StateManager.Title);
            RateManager.Instance.ShowRateDialog();
        });
    }

    /// <summary>
    /// Fighters stand on a circle around the field's centre, facing it; the player at index 0.
    /// </summary>
    private void Place(BallHolderController fighter, int index)
    {
        var angle = 2 * Mathf.PI * index / playerNum;
        var position = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * spawnRadius;
        fighter.transform.position = position;
        fighter.transform.rotation = Quaternion.LookRotation(-position);
        fighter.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    private void OnDead(BallHolderController fighter)
    {
        // Only deaths in play count; a fall after the match is decided changes nothing.
        if (!StateManager.Instance.NowStateIs(StateManager.Game)) return;

        ActiveEnemies.Remove(fighter);
        ScoreManager.Instance.AddPlayerName(fighter);
        if (fighter == player)
        {
            TournamentUI.Instance.BackBeginer();
            Finish(StateManager.LosePlayer);
        }
        else if (ActiveEnemies.Count == 0)
        {
            PlayerPrefs.SetInt("winTime", PlayerPrefs.GetInt("winTime", 0) + 1);
            PlayerPrefs.Save();
            TournamentUI.Instance.Success();
            Finish(StateManager.Success);
        }
    }

    /// <summary>
    /// Reports the fighters still standing, fewest kills first and the player last, so every place is filled.
    /// </summary>
    private void Finish(StateManager.State end)
    {
        foreach (var enemy in ActiveEnemies.OrderBy(e => e.killCount).ToArray())
            ScoreManager.Instance.AddPlayerName(enemy);
        if (!player.isDead)
            ScoreManager.Instance.AddPlayerName(player);
        StateManager.Instance.ShiftTo(end);
        StartCoroutine(ShiftLater(StateManager.Result, resultDelay));
    }

    private IEnumerator ShiftLater(StateManager.State next, float delay)
    {
        yield return new WaitForSeconds(delay);
        StateManager.Instance.ShiftTo(next);
    }
}
