using DG.Tweening;
using UnityEngine;

/// <summary>
/// The burst on a fighter knocked back by a snowball: it follows the fighter and goes back to its pool in time.
/// </summary>
public class BlowEffect : MonoBehaviour
{
    private Transform anchor;

    public void Play(float duration, ComponentPool<BlowEffect> pool, Transform anchor)
    {
        this.anchor = anchor;
        Update();
        DOVirtual.DelayedCall(duration, () => pool.Return(this));
    }

    private void Update()
    {
        if (anchor != null) transform.position = anchor.position;
    }
}
