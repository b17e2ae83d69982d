/*
 * Holds the rank and flag sprite arrays; rank lookups are clamped into range, and GetFlags returns
 * a random flag only for the "random" argument.
 */
using UnityEngine;
using HyperCasual;
using UnityEngine.UI;

public class RankIcons : SingletonMonoBehaviour<RankIcons>
{
    /// <summary>
    /// ランクのアイコンを管理。
    /// </summary>

    public static RankIcons Instance;

    [SerializeField] Sprite[] rankIcons;
    [SerializeField] Sprite[] flagIcons;

    void Awake()
    {
        Instance = this;
    }

    public Sprite GetImageFromIdx(int rank)
    {
        // Example: with 10 icons, rank 12 returns the last icon and a negative rank returns the
        // first.
        return rankIcons[Mathf.Clamp(rank, 0, rankIcons.Length - 1)];
    }

    public Sprite GetFlags(string str = "random")
    {
        if(str == "random")
        {
            // Random.Range with int arguments excludes the upper bound, so every index stays
            // valid.
            return flagIcons[Random.Range(0, flagIcons.Length)];
        }

        return null;
    }

}
