/*
 * Shows the player's rank icon and progress toward the next rank, using cumulative experience
 * thresholds from ScoreManager.totalRequireExp. Start draws the gauge once from ScoreManager's Exp
 * and Rank, and it subscribes to state events so the gauge hides at countdown and shows at the
 * result screen. OnUpdateView animates the value toward a new total, moving up ranks as thresholds
 * are crossed and telling CharacterUnlocking about each new rank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HyperCasual;
using UnityEngine.UI;
using UniRx;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    /// <summary>
    /// ランクゲージの表示を変更するのはここ
    /// </summary>

    [SerializeField]
    private Image rankIcon;
    [SerializeField]
    private Image gauge;
    [SerializeField]
    private Text nowExpText;
    [SerializeField]
    private Text requreExpText;

    /// <summary>
    /// currentExp is fractional and kept between calls, so a later animation resumes from where the
    /// previous one stopped.
    /// </summary>
    private int rank;
    private float currentExp;

    // Start is called before the first frame update
    void Start()
    {
        currentExp = ScoreManager.Instance.Exp;

        Init();

        //出現条件判定
        StateManager.CountDown.OnStart.Subscribe((_) => { this.gameObject.SetActive(false); });
        StateManager.Result.OnStart.Subscribe((_) => { this.gameObject.SetActive(true); });
    }

    private void Init()
    {
        //現在のランクの取得
        rank = ScoreManager.Instance.Rank;

        //プログレスバーを取得し、次のランクの進み具合を取り出す
        int require = ScoreManager.totalRequireExp[rank];
        // Rank 0 measures from zero, as there is no earlier threshold.
        int prevRequre = rank - 1 >= 0 ? ScoreManager.totalRequireExp[rank - 1] : 0;

        // Example: thresholds 100 and 250, rank 1 and 175 exp give now 75, span 150 and a
        // half-filled gauge.
        int now = (int)currentExp - prevRequre;
        float ratio = (float)now / (require - prevRequre);

        //テキストの更新
        nowExpText.text = now.ToString();
        requreExpText.text = (require - prevRequre).ToString();
        //ゲージの更新
        gauge.fillAmount = ratio;

        //ランクアイコンを表示
        rankIcon.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(rank);
    }

    /// <summary>
    /// ゲージの表示を更新する関数
    /// </summary>
    /// <param name="next">現在の経験値(合計)</param>
    public void OnUpdateView(int next) 
    {
        // One run at a time: a new total takes over from where the running one stands.
        StopAllCoroutines();
        StartCoroutine(UpdateGauge(next));
    }

    private IEnumerator UpdateGauge(int nextExp)
    {
        // Bounds of the current rank, measured as cumulative totals.
        int req = ScoreManager.totalRequireExp[rank];
        int prevReq = rank - 1 >= 0 ? ScoreManager.totalRequireExp[rank - 1] : 0;

        while (currentExp < nextExp)
        {
            // Fills 40% of the current rank's span per second, so any single rank takes about 2.5
            // seconds.
            currentExp += Time.deltaTime * (req - prevReq) * 0.4f;
            
            // At most one rank-up per frame; the bounds move to the new rank and the unlock state
            // is updated with it.
            if(currentExp >= req)
            {
                rank++;
                req = ScoreManager.totalRequireExp[rank];
                prevReq = ScoreManager.totalRequireExp[rank - 1];

                CharacterUnlocking.Instance.UpdateUnlockingState(RequireUnlock.Rank, rank);
            }

            int now = (int)currentExp - prevReq;
            nowExpText.text = now.ToString();
            requreExpText.text = (req - prevReq).ToString();

            float ratio = (currentExp - prevReq) / (req - prevReq);
            gauge.fillAmount = ratio;

            rankIcon.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(rank);

            yield return null;
        }

        // Snaps to the exact total, removing the overshoot from the last frame's step.
        currentExp = nextExp;
    }
}
