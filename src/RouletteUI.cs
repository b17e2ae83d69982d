using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The roulette screen of the RouletteUI state: one RoulettePart per reward, a spin that lands
/// on a reward drawn by probability, the reward, then back to the title as Continue does.
/// </summary>
public class RouletteUI : MonoBehaviour
{
    [Serializable]
    public class RewardData
    {
        /// <summary>
        /// Share of a full turn, also the chance of the reward.
        /// </summary>
        public float probability;
        /// <summary>
        /// Sum of the shares of the rewards before this one; filled when the wheel is built.
        /// </summary>
        public float accumulationProb;
        public Color baseColor;
        public Color textColor;
        public Sprite icon;
        public string text;
        public string subText;
        /// <summary>
        /// Coin adds amount coins; EXP counts this match's exp amount times; None and Hint give
        /// nothing.
        /// </summary>
        public Modification modification;
        public int amount;
    }

    [SerializeField] private List<RewardData> rewards = new List<RewardData>();
    [SerializeField] private RoulettePart partPrefab;
    /// <summary>
    /// The wheel that turns, parent of the parts. The pointer is at its top (angle 0).
    /// </summary>
    [SerializeField] private Transform wheel;
    [SerializeField] private float spinTime = 3f;
    [SerializeField] private int spinTurns = 5;
    [SerializeField] private float waitAfterSpin = 1f;

    private void Start()
    {
        gameObject.SetActive(false);

        var accumulation = 0f;
        foreach (var reward in rewards)
        {
            reward.accumulationProb = accumulation;
            accumulation += reward.probability;
            Instantiate(partPrefab, wheel).Set(reward);
        }

        StateManager.RouletteUI.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
            StartCoroutine(Spin());
        });
        StateManager.RouletteUI.OnEnd.Subscribe(_ => { gameObject.SetActive(false); });
    }

    private IEnumerator Spin()
    {
        // A value in [0, 1) picks the reward whose share holds it; turning the wheel by the same
        // fraction of a turn brings that point of the slice under the pointer.
        var draw = UnityEngine.Random.value;
        var reward = rewards[rewards.Count - 1];
        foreach (var r in rewards)
        {
            if (draw < r.accumulationProb + r.probability)
            {
                reward = r;
                break;
            }
        }

        var goal = (spinTurns + draw) * 360f;
        for (var t = 0f; t < 1f; t += Time.deltaTime / spinTime)
        {
            // Cubic ease-out: fast at first, slowing to a stop.
            var eased = 1f - (1f - t) * (1f - t) * (1f - t);
            wheel.localRotation = Quaternion.Euler(0, 0, goal * eased);
            yield return null;
        }
        wheel.localRotation = Quaternion.Euler(0, 0, goal);

        Give(reward);
        yield return new WaitForSeconds(waitAfterSpin);

        StateManager.Instance.ShiftTo(StateManager.Back);
        TournamentUI.Instance.tourUI.SetActive(TournamentUI.Instance.lastTourament);
    }

    private void Give(RewardData reward)
    {
        switch (reward.modification)
        {
            case Modification.Coin:
                PlayerPrefs.SetInt("coin", PlayerPrefs.GetInt("coin", 0) + reward.amount);
                PlayerPrefs.Save();
                break;
            case Modification.EXP:
                ScoreManager.Instance.AddExtExp(reward.amount);
                break;
        }
    }
}
