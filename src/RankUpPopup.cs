/*
 * Plays a rank-up animation on the title screen after the player has gone up in rank.
 * ScoreManager.OnUpdateRank stores the new rank as pending, and the next Title start shows the
 * popup and runs the animation once. The animation fades in a blind, pops the panel open, slides
 * the old icon out, flashes each rank in between, and ends on the new rank with a bounce. The
 * close handler shrinks the panel toward RankGauge and hides it when the fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HyperCasual;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

public class RankUpPopup : SingletonMonoBehaviour<RankUpPopup>
{
    public AudioSource newRank;

    [SerializeField]
    private CanvasGroup BlindForRankUpView;
    [SerializeField]
    private Image RankIconOfRankUp;

    /// <summary>
    /// Zero means nothing pending; otherwise it holds the rank to animate up to.
    /// </summary>
    private int rankUpFlag;

    // Start is called before the first frame update
    void Start()
    {
        // Hidden until a pending rank-up is played.
        this.gameObject.SetActive(false);
        BlindForRankUpView.gameObject.SetActive(false);

        StateManager.Title.OnStart.Subscribe((_) => 
        {
            if(rankUpFlag > 0)
            {
                this.gameObject.SetActive(true);
                StartCoroutine(RankUpAnimation(rankUpFlag));

                // Cleared after starting, so the animation plays once for each recorded rank-up.
                rankUpFlag = 0;
            }
                
        });

        ScoreManager.Instance.OnUpdateRank.Subscribe(SetRankUpView);

        rankUpFlag = 0;
    }

    public void SetRankUpView(int nextRank)
    {
        rankUpFlag = nextRank;
    }

    IEnumerator RankUpAnimation(int nextRank)
    {
        // Horizontal slide distance in world units for the icon moves.
        int leftDistance = 2;
        int prevRank = ScoreManager.Instance.prevRank;

        BlindForRankUpView.gameObject.SetActive(true);
        BlindForRankUpView.alpha = 0;
        BlindForRankUpView.DOFade(1f, 0.5f);


        this.transform.localScale = Vector3.one * 0.2f;
        this.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBack);
        this.transform.position = this.transform.parent.position;


        RankIconOfRankUp.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(prevRank);
        yield return new WaitForSeconds(0.5f);

        Vector3 iconDefPos = RankIconOfRankUp.transform.position;
        
        // SetRelative moves the icon left by leftDistance from its current spot rather than to x =
        // -2.
        RankIconOfRankUp.transform.DOMoveX(-leftDistance, 0.25f).SetRelative().SetEase(Ease.InExpo);
        
        //昇級の数だけ繰り返す
        yield return new WaitForSeconds(0.5f);
        // Shows only ranks between the old and new ones; example: from 2 to 5 it flashes 3 and 4,
        // and 5 is set after the loop.
        for(int i = 1; i < nextRank - prevRank; i++)
        {
            // Each slide gets shorter, 0.29 then 0.26 seconds and so on, down to a 0.1-second
            // floor reached at the eighth step.
            float time = Mathf.Max(0.32f - 0.03f * i, 0.1f);
            
            RankIconOfRankUp.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(i + prevRank);
            // Jumps right by two slide distances, then slides back left by the same amount, so
            // each icon enters from the right.
            RankIconOfRankUp.transform.position += Vector3.right * leftDistance * 2;

            RankIconOfRankUp.transform.DOMoveX(-leftDistance * 2, time).SetRelative();

            newRank.Play();
            // The wait stays at 0.32 seconds even as the slides get shorter.
            yield return new WaitForSeconds(0.32f);
        }


        yield return new WaitForSeconds(0.2f);

        RankIconOfRankUp.sprite = SingletonMonoBehaviour<RankIcons>.Instance.GetImageFromIdx(nextRank);
        // Restores the position captured before the slides, so the final icon lands where the
        // first one started.
        RankIconOfRankUp.transform.position = iconDefPos;
        RankIconOfRankUp.transform.localScale = Vector3.one * 1.5f;
        RankIconOfRankUp.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);

    }


    public void OnClickCloseRankUp() 
    {
        transform.DOScale(0.2f, 0.5f).SetEase(Ease.InBack);
        transform.DOMove(RankGauge.Instance.transform.position, 0.5f).SetEase(Ease.InQuint);

        // The blind fades out, then hides once the tween completes.
        BlindForRankUpView.DOFade(0f, 0.5f).OnComplete(
            () =>
            {
                BlindForRankUpView.gameObject.SetActive(false);
                this.gameObject.SetActive(false);
            });

    }
}
