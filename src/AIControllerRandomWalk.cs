/*
 * Steers an AI character by writing a direction to its input wrapper, which calls Update by hand
 * each frame. Init must run first, since every step uses the input, character and layer mask.
 * Every UpdateIntervalTime seconds it picks a new heading and, half the time, considers a shot.
 * Every frame it probes the ground ahead and to the sides with downward raycasts and turns away
 * from edges. Subclasses override the heading and shooting decisions, which also reset the
 * interval.
 */
using UnityEngine;

public class AIControllerRandomWalk : MonoBehaviour
{

    /// <summary>
    /// Init replaces this default with a random 1 to 2.5 seconds.
    /// </summary>
    public float UpdateIntervalTime { get; set; } = 2f;

    protected AIInputWrapper input;
    protected float timer = 0;
    protected BallHolderController character;
    private int layerMask;

    /// <summary>
    /// A yaw of plus or minus 5 degrees, used to nudge the heading toward the side that still has
    /// ground.
    /// </summary>
    private readonly Quaternion leftTurn = Quaternion.Euler(0f, -5f, 0f);
    private Quaternion rightTurn = Quaternion.Euler(0f, 5f, 0f);

    public virtual void Init(AIInputWrapper input, BallHolderController character, int layerMask)
    {
        this.input = input;
        this.character = character;
        this.layerMask = layerMask;

        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }

    public virtual void Update()
    {
        timer += Time.deltaTime;

        if (timer >= UpdateIntervalTime)
        {
            // Subtracting keeps the overshoot, so with a timer of 2.1 and an interval of 2, the
            // timer carries 0.1 forward.
            timer -= UpdateIntervalTime;

            UpdateAiStatus();

            if (Random.value <= 0.5f)
            {
                ThoughtShooting();
            }
        }

        AvoidFalling();
    }

    protected virtual void UpdateAiStatus()
    {
        UpdateIntervalTime = Random.Range(0.7f, 1f);

        // A random level heading with a length of 0.2 to 1, which varies the speed.
        input.Direction = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized * Random.Range(0.2f, 1f);

        try
        {
            // The first collider tagged Player within 50 units replaces the random heading with a
            // unit vector toward it.
            Collider[] hitColliders = Physics.OverlapSphere(input.transform.position, 50, layerMask);

            if (hitColliders.Length > 0)
            {
                foreach (var hitCollider in hitColliders)
                {
                    if (hitCollider.tag == "Player")
                    {
                        Vector3 v = (hitCollider.transform.position - input.transform.position);
                        input.Direction = v / v.magnitude;
                        break;
                    }
                }
            }
        }
        catch { }
    }

    protected void AvoidFalling()
    {
        if (input.Direction.magnitude <= 0f)
        {
            return;
        }

        // The probe origin is 0.5 units up and 2 ahead. The short rays are 1 unit long and start 3
        // further ahead and 3 to each side of the character's own right axis.
        var forward = input.Direction.normalized;
        var vector = input.transform.position + Vector3.up * 0.5f + forward * 2f;
        RaycastHit hit;
        bool isDirHit = Physics.Raycast(vector + forward * 3f, Vector3.down, out hit, 1f, layerMask);
        bool isLeftHit = Physics.Raycast(vector - input.transform.right * 3f, Vector3.down, out hit, 1f, layerMask);
        bool isRightHit = Physics.Raycast(vector + input.transform.right * 3f, Vector3.down, out hit, 1f, layerMask);

        // With no ground in any short probe, it looks farther: the origin moves 5 further ahead,
        // and 10-unit rays go 3 ahead and 6 to each side.
        if (!isDirHit && !isLeftHit && !isRightHit)
        {
            vector = vector + forward * 5f;

            bool isLongDirHit = Physics.Raycast(vector + forward * 3f, Vector3.down, out hit, 10f, layerMask);
            bool isLongLeftHit = Physics.Raycast(vector - input.transform.right * 6f, Vector3.down, out hit, 10f, layerMask);
            bool isLongRightHit = Physics.Raycast(vector + input.transform.right * 6f, Vector3.down, out hit, 10f, layerMask);

            if (!isLongDirHit && !isLongLeftHit && !isLongRightHit)
            {
                // With no ground anywhere, it turns 90 degrees about the vertical axis.
                input.Direction = Quaternion.Euler(0f, 90f, 0f) * input.Direction;
            }
            else if (isLongLeftHit ^ isLongRightHit)
            {
                if (isLongLeftHit)
                {
                    input.Direction = leftTurn * input.Direction;
                }
                if (isLongRightHit)
                {
                    input.Direction = rightTurn * input.Direction;
                }
            }
        }
        else
        {
            // With ground to a side but none ahead, it turns 90 degrees at random, (x,z) to (-z,x)
            // or (z,-x). The timer reset keeps the new heading for a full interval.
            if (!isDirHit)
            {
                var isRightOrLeft = Random.value < 0.5f;
                var v = input.Direction;
                var x = v.x;
                v.x = (isRightOrLeft ? -1 : 1) * v.z;
                v.z = (isRightOrLeft ? 1 : -1) * x;
                input.Direction = v;

                timer = 0;
            }

            // With exactly one side on ground, it turns 5 degrees toward that side.
            if (isRightHit ^ isLeftHit)
            {
                if (!isRightHit)
                {
                    input.Direction = leftTurn * input.Direction;
                }
                else
                {
                    input.Direction = rightTurn * input.Direction;
                }
            }
        }

        Debug.DrawLine(vector + forward * 3f, vector + forward * 3f + Vector3.down, Color.red);
        Debug.DrawLine(vector - input.transform.right * 3f, vector - input.transform.right * 3f + Vector3.down, Color.red);
        Debug.DrawLine(vector + input.transform.right * 3f, vector + input.transform.right * 3f + Vector3.down, Color.red);
    }

    protected virtual void ThoughtShooting()
    {
        var snowBall = character.heldBall;

        if (snowBall == null)
        {
            return;
        }

        // Bigger balls are more likely to be thrown. Any size over 2.5 always is.
        var isShooting = snowBall.Size > Random.Range(1f, 2.5f);

        if (isShooting)
        {
            character.Shoot();
        }
    }
}
