using UnityEngine;

/// <summary>
/// Sits beside a model's Animator: the slash effect of its attacks (its DisableAuto lists the hit effects) and the
/// point where hits on this model show.
/// </summary>
public class EffectAttack : MonoBehaviour
{
    public GameObject effectSlash;
    public GameObject pointHit;
}
