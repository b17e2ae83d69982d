using HyperCasual;
using UnityEngine;

/// <summary>
/// The scene's pools: snowballs and the blow effect shown on a knocked-back fighter. Pooled objects live under it.
/// </summary>
public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    [SerializeField] private SnowBall snowBallPrefab;
    [SerializeField] private BlowEffect blowEffectPrefab;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<BlowEffect> blowEffectPool { get; private set; }

    protected override void AwakeValidly()
    {
        snowballPool = new ComponentPool<SnowBall>(snowBallPrefab, transform);
        blowEffectPool = new ComponentPool<BlowEffect>(blowEffectPrefab, transform);
    }
}
