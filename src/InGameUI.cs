/*
 * Drives the in-game HUD through StateManager state events. The HUD is shown during CountDown and
 * hidden on Title, LosePlayer and Success. On Start it creates PlayerNum name anchors and
 * PlayerNum - 1 direction guides. One frame after CountDown begins, it binds anchor 0 to the
 * player and the remaining anchors and guides to active enemies, and both countdown and game fixed
 * updates move the guides. It also plays a rising "+N" popup on each player kill, shows the
 * per-game kill count, and exposes ShowKillMessage.
 */
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using HyperCasual.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : SingletonMonoBehaviour<InGameUI>
{
    [SerializeField] NameAnchor nameAnchorPrefab = default;
    [SerializeField] DirectionGuide directionGuidePrefab = default;
    [SerializeField] BallHolderController player = default;
    [SerializeField] Camera Camera = default;
    [SerializeField] Text scaleUpText = default;
    [SerializeField] Text killCountText = default;
    Vector3 scaleupTextDefPos;
    [SerializeField] Transform mesKillEnemy = default;
    Text txtMyName;
    Text txtEnemyName;
    List<NameAnchor> enemyNameList = new List<NameAnchor>();
    List<DirectionGuide> dirGuideList = new List<DirectionGuide>();
    private void Start()
    {
        // The HUD starts hidden until CountDown starts. The subscriptions below are made here and
        // are not disposed when the object is deactivated.
        gameObject.SetActive(false);
        scaleupTextDefPos = scaleUpText.transform.position;

        StateManager.Title.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

        StateManager.CountDown.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(true);
            });

        // The one-frame delay lets this run after the undelayed CountDown start handlers,
        // including the one that activates the HUD.
        StateManager.CountDown.OnStart
            .DelayFrame(1)
            .Subscribe(_ =>
            {
                int idx = 0;
                enemyNameList[idx].Camera = Camera;
                enemyNameList[idx].SetPlayer(player);
                idx++;
                // Enemy i gets anchor i+1 and guide i. The indexes stay in range only while
                // ActiveEnemies has at most PlayerNum - 1 entries.
                foreach (var enemy in GameRuleController.Instance.ActiveEnemies)
                {
                    enemyNameList[idx].SetPlayer(enemy, false);
                    dirGuideList[idx - 1].Init(enemy, Random.ColorHSV());
                    idx++;
                }
            });

        StateManager.CountDown.OnFixedUpdate
            .Subscribe(_ =>
            {
                foreach (var d in dirGuideList)
                {
                    d.UpdatePosition();
                }
            });

        StateManager.Game.OnFixedUpdate
            .Subscribe(_ =>
            {
                foreach (var d in dirGuideList)
                {
                    d.UpdatePosition();
                }
            });

        StateManager.LosePlayer.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });

        StateManager.Success.OnStart
            .Subscribe(_ =>
            {
                gameObject.SetActive(false);
            });


        // One anchor per participant: the player plus each enemy.
        for (var i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            var anchor = Instantiate(nameAnchorPrefab, transform);
            anchor.Camera = Camera;
            enemyNameList.Add(anchor);
        }

        // Guides are for enemies only, so there is one fewer than the number of anchors.
        for (var i = 0; i < GameRuleController.Instance.PlayerNum - 1; i++)
        {
            var guide = Instantiate(directionGuidePrefab, transform);
            guide.camera = Camera;
            dirGuideList.Add(guide);
        }

        player.OnKillPlayer += (count) =>
        {
            // Position is reset first so a kill during a running tween restarts the popup from its
            // base; the earlier rise and its pending hide are stopped.
            scaleUpText.transform.DOKill();
            scaleUpText.transform.position = scaleupTextDefPos;
            scaleUpText.gameObject.SetActive(true);
            scaleUpText.text = string.Format("+{0}", (count + 1));
            // The popup rises 30 units over 0.2 s, then hides after another second. For example,
            // count 2 shows "+3".
            scaleUpText.transform.DOMoveY(scaleupTextDefPos.y + 30, 0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                DOVirtual.DelayedCall(1f, () =>
                {
                    scaleUpText.transform.position = scaleupTextDefPos;
                    scaleUpText.gameObject.SetActive(false);
                }).SetTarget(scaleUpText.transform);
            });
        };

        ScoreManager.Instance.OnUpdateKillPerOneGame.Subscribe((count) =>
        {
            killCountText.text = string.Format("Kill:{0}", count);
            CharacterUnlocking.Instance.UpdateUnlockingState(RequireUnlock.KillEnemy);
        });

        // Children 0 and 2 of mesKillEnemy must carry Text components for the killer's and
        // victim's names.
        txtMyName = mesKillEnemy.GetChild(0).GetComponent<Text>();
        txtEnemyName = mesKillEnemy.GetChild(2).GetComponent<Text>();
    }

    public void ShowKillMessage(string myName, string enemyName)
    {
        txtMyName.text = myName;
        txtEnemyName.text = enemyName;
        mesKillEnemy.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Each time the HUD is reactivated, the kill message from the previous round is hidden.
        mesKillEnemy.gameObject.SetActive(false);
    }
}
