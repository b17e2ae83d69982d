/*
 * Result screen, shown one frame after the Result state starts and hidden again when it ends. At
 * Start it builds one order row per player. Rows fill from last place upward as ScoreManager
 * reports each finishing player, and the row holding the local player is marked. When shown, it
 * sets the header from the player's place and shows either the top panel or the kill-camera panel.
 * It also flies experience stars into the rank gauge and pops in the roulette and continue
 * buttons. A reward video opens the roulette or doubles the experience; continue returns to the
 * title and sometimes shows an interstitial.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual;

public class ResultUI : MonoBehaviour
{
    [SerializeField] BallHolderController player;
    [SerializeField] GameObject UIforTop;
    [SerializeField] GameObject UIforUnder2;
    [SerializeField] Transform orderListBase;
    [SerializeField] Order orderItemPrefab;
    [SerializeField] Image OrderHeaderBase;
    [SerializeField] Text OrderHeaderText;
    [SerializeField] Text ExpText;
    [SerializeField] Text KillCount;
    [SerializeField] Text PlayerKillerName;
    [SerializeField] Sprite HeaderImageTop3;
    [SerializeField] Sprite HeaderImageUnder4;
    [SerializeField] StarAnimation ExpStarPrefab;
    [SerializeField] Button RewardRouletteButton;
    [SerializeField] Button ContinueButton;
    [SerializeField] Transform RouletteButotnIcon;
    [SerializeField] Color[] orderColor;
    public AudioClip audio1st;
    public AudioClip audioOther;
    /// <summary>
    /// Continue clicks left before the next interstitial; reset to a random 5–9 after one is shown.
    /// </summary>
    int counter=2;
    Order playersElement;
    List<Order> orders = new List<Order>();
    /// <summary>
    /// One above the next free row index; counts down from PlayerNum as finishers are reported and
    /// is reset when the result ends.
    /// </summary>
    int confirmedTopOrder;
    /// <summary>
    /// True once a double-experience video has paid for this result; cleared when Result ends.
    /// </summary>
    bool watchReward;

    /// <summary>
    /// The kill-camera layout applies when the setting is on and the player finished 2nd or lower.
    /// </summary>
    bool isKillCamMode => SettingManager.Instance.EnableKillCameraResult && ScoreManager.Instance.playerOrder >= 2;


    private void Start()
    {
        // Hidden until the Result state starts; the setup below still runs while the object is
        // inactive.
        gameObject.SetActive(false);
        confirmedTopOrder = GameRuleController.Instance.PlayerNum;
        RewardRouletteButton.gameObject.SetActive(false);
        ContinueButton.gameObject.SetActive(false);

        StateManager.Result.OnStart.DelayFrame(1, FrameCountType.Update).Subscribe(_ => {
            var iskillCamMode = isKillCamMode;
            UIforTop.SetActive(!iskillCamMode);
            UIforUnder2.SetActive(iskillCamMode);
            SetHeaderImage();
            gameObject.SetActive(true);
            StartCoroutine(ShowButtonAnimation());
            StartCoroutine(CollectingStarsAnimation());
            ExpText.text = string.Format("+{0}", ScoreManager.Instance.currentExp);
            KillCount.text = string.Format("kill : {0}", ScoreManager.Instance.KillPerOneGame);
            // Empty when no one landed the last blow.
            PlayerKillerName.text = player.lastBlowPlayer != null ? string.Format("killed by {0}", player.lastBlowPlayer.PlayerName) : string.Empty;
        });

        StateManager.Result.OnEnd.Subscribe(_ => {
            watchReward = false;
            gameObject.SetActive(false);
            RewardRouletteButton.gameObject.SetActive(false);
            ContinueButton.gameObject.SetActive(false);
            confirmedTopOrder = GameRuleController.Instance.PlayerNum;
            foreach (var order in orders)
                order.Reset();
        });

        // Finishers arrive one at a time and each call takes the next row up. For the local
        // player, confirmedTopOrder has already been decremented, so it holds that player's row
        // index.
        ScoreManager.Instance.OnAddPlayerName += (player) => {
            SetComfirmedOrderData(player);
            if (player.PlayerName == this.player.PlayerName)
            {
                playersElement = orders[Mathf.Clamp(confirmedTopOrder, 0, orders.Count)];
                playersElement.SetIsPlayer();
            }
        };

        for (var i = 0; i < GameRuleController.Instance.PlayerNum; i++) {
            var order = Instantiate(orderItemPrefab, orderListBase);
            orders.Add(order);
            // Places beyond 4th reuse the fourth colour.
            order.SetOrder(i + 1, orderColor[Mathf.Min(i, 3)]);
        }

        RewardRouletteButton.onClick.AddListener(() => {
            // Only a successful video (st true) opens the roulette; otherwise the result screen
            // stays as it is.
            ADSController.Instance.RequestRewardBasedVideo(true , (bool st, string sr) => {
                if (st == true)
                {
                    StateManager.Instance.ShiftTo(StateManager.RouletteUI);
                }
            });
        });
        StateManager.Result.OnUpdate.Subscribe(_ => {
            // Spins the roulette icon half a turn per second while the result screen runs.
            RouletteButotnIcon.Rotate(0, 0, 180 * Time.deltaTime);
        });

        foreach (var order in orders)
        {
            order.Reset();
        }
    }

    /// <summary>
    /// Runs each time the result screen is shown: a win sound for first place, another sound for
    /// the rest. The scene's first enable, before Start hides the panel, plays nothing.
    /// </summary>
    private void OnEnable()
    {
        if (!StateManager.Instance.NowStateIs(StateManager.Result)) return;
        int playerOrder = ScoreManager.Instance.playerOrder;
        print(playerOrder);
        if(playerOrder==1){
            gameObject.transform.GetComponent<AudioSource>().clip=audio1st;
        } else {
            gameObject.transform.GetComponent<AudioSource>().clip=audioOther;
        }
        gameObject.transform.GetComponent<AudioSource>().Play();
    }
    IEnumerator ShowButtonAnimation()
    {
        // Timeline: the roulette button pops in at 1.7 s and the continue button at 2.3 s, each
        // scaling up from zero over 0.4 s.
        yield return new WaitForSeconds(1.7f);
        RewardRouletteButton.gameObject.SetActive(true);
        RewardRouletteButton.transform.localScale = Vector3.zero;
        RewardRouletteButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.6f);
        ContinueButton.transform.localScale = Vector3.zero;
        ContinueButton.transform.DOScale(Vector3.one, 0.4f);
        ContinueButton.gameObject.SetActive(true);
        yield break;


    }

    /// <summary>
    /// Example with 4 players: the first finisher reported fills index 3 (4th place), and its exp
    /// is computed for place 4. Reports beyond PlayerNum push the counter below zero and are
    /// ignored.
    /// </summary>
    void SetComfirmedOrderData(BallHolderController player)
    {
        confirmedTopOrder--;
        if (confirmedTopOrder < 0) return;
        var e = orders[confirmedTopOrder];
        e.SetName(player.PlayerName);
        e.SetIcon(player.Rank);
        e.SetExp(ScoreManager.CalcExp(player.killCount, confirmedTopOrder + 1));
    }

    void SetHeaderImage()
    {
        int playerOrder = ScoreManager.Instance.playerOrder;
        OrderHeaderText.text = NumToOrderText(playerOrder);
        // The clamp maps places 1–4 to colours 0–3. 5th and lower use the fourth colour; places 4
        // and lower use the under-4 sprite.
        OrderHeaderBase.color = orderColor[Mathf.Clamp(playerOrder - 1, 0, 3)];
        OrderHeaderBase.sprite = playerOrder >= 4 ? HeaderImageUnder4 : HeaderImageTop3;
    }

    void backToTitle()
    {
        StateManager.Instance.ShiftTo(StateManager.Back);
        // Restores the tournament panel according to the tournament UI's lastTourament flag.
        TournamentUI.Instance.tourUI.SetActive(TournamentUI.Instance.lastTourament);
    }

    IEnumerator CollectingStarsAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        var star = Instantiate(ExpStarPrefab, transform);
        star.gameObject.SetActive(true);
        // In kill-camera mode the star starts from its prefab position; otherwise it starts from
        // the player's row star, offset by the list's position.
        var startPos = isKillCamMode ? star.transform.localPosition : playersElement.StarPos + orderListBase.localPosition;
        var goalPos = RankGauge.Instance.transform.localPosition;
        // One main star plus up to 30 extras: exp 10 gives 9 extras, and exp 0 or 1 gives none.
        var starNum = Mathf.Clamp(ScoreManager.Instance.currentExp - 1, 0, 30);
        star.PlayLocal(startPos, goalPos);
        star.OnComplete += () =>
        {
            // Only the main star's arrival updates the gauge, using the total Exp.
            RankGauge.Instance.OnUpdateView(ScoreManager.Instance.Exp);
        };
        StartCoroutine(AddExternalStar(starNum, startPos, goalPos));
        yield break;
    }

    /// <summary>
    /// Spawns one extra star per frame along the same path as the main star.
    /// </summary>
    IEnumerator AddExternalStar(int count, Vector3 start, Vector3 goal)
    {
        while (count > 0)
        {
            count--;
            var star = Instantiate(ExpStarPrefab, transform);
            star.gameObject.SetActive(true);
            star.PlayLocal(start, goal);
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Only 1, 2 and 3 get special suffixes; every other number gets "th", for example 4 gives
    /// "4th".
    /// </summary>
    public static string NumToOrderText(int order)
    {
        switch (order)
        {
            case 1: return "1st";
            case 2: return "2nd";
            case 3: return "3rd";
        }
        return string.Format("{0}th", order);
    }

    public void OnClickContinueButton(){
        backToTitle();
        // With the starting value 2, the third continue click shows the first interstitial.
        if(counter <= 0){
            ADSController.Instance.RequestInterstitial(true);
            counter = UnityEngine.Random.Range(5,10);
        }else{
            counter -= 1;
        }
    }

    public void OnClickDoubleExpButton()
    {
        // The bonus is taken once per result: once a video has paid, a click does nothing.
        if (watchReward) return;
        ExpText.text = string.Format("+{0}exp", ScoreManager.Instance.currentExp * 2);
        // AddExtExp(2) runs only when the video reports success, and only then is watchReward set.
        ADSController.Instance.RequestRewardBasedVideo(true , (bool st , string sr) => {
            if (st == true)
            {
                watchReward = true;
                ScoreManager.Instance.AddExtExp(2);
            }
        });
    }
}
