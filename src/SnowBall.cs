using UnityEngine;

/// <summary>
/// A snowball. Held (HolderAnchor set), it sits in front of its holder and grows as the holder moves. Thrown (anchor
/// cleared, gravity on), it rolls along AccelDirection and keeps growing, until it hits a fighter or another ball or
/// falls into the dead area; then it crashes back into the pool.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class SnowBall : MonoBehaviour
{
    [SerializeField] private float rollAcceleration = 40f;
    [SerializeField] private float hitForce = 400f;

    private BallHolderController holder;
    private Rigidbody rigid;
    private Vector3 lastPosition;

    /// <summary>
    /// The diameter; the ball's scale.
    /// </summary>
    public float Size { get; private set; }
    public float SizeUpRatio { get; set; }
    public Vector3 AccelDirection { get; set; }
    public Transform HolderAnchor { get; set; }

    public void Init(BallHolderController holder, Transform anchor, float size)
    {
        this.holder = holder;
        HolderAnchor = anchor;
        rigid = GetComponent<Rigidbody>();
        rigid.useGravity = false;
        rigid.velocity = Vector3.zero;
        Size = size;
        UpdateSize(0);
        FixedUpdate();
    }

    public void UpdateSize(float movedDistance)
    {
        var growth = movedDistance * SizeUpRatio;
        Size += growth;
        transform.localScale = Vector3.one * Size;
        // It grows from where it rests: the centre rises by the radius gained.
        transform.position += Vector3.up * growth * 0.5f;
    }

    private void FixedUpdate()
    {
        if (HolderAnchor != null)
        {
            // Resting on the ground just in front of the anchor, whatever its size.
            transform.position = HolderAnchor.position + (HolderAnchor.forward + Vector3.up) * Size * 0.5f;
        }
        else
        {
            rigid.AddForce(AccelDirection * rollAcceleration, ForceMode.Acceleration);
            var moved = transform.position - lastPosition;
            moved.y = 0;
            UpdateSize(moved.magnitude);
        }
        lastPosition = transform.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (HolderAnchor != null || !gameObject.activeSelf) return;

        if (!other.gameObject.CompareTag("DeadArea"))
        {
            var fighter = other.GetComponent<BallHolderController>();
            var ball = other.GetComponent<SnowBall>();
            if (fighter != null && fighter != holder && !fighter.isDead)
            {
                // A bigger ball knocks harder.
                fighter.OnHitBySnowBall(AccelDirection * hitForce * Size, Size, holder, transform);
                holder.HitSnowballToEnemy();
            }
            else if (ball != null && ball.holder != holder)
            {
                holder.HitSnowballToSnowball();
            }
            else return;
        }
        Crash();
    }

    public void Crash()
    {
        PoolManager.Instance.snowballPool.Return(this);
        holder.OnDestroyOwnsBall(this);
    }
}
