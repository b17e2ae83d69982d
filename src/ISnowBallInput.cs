/*
 * Holds a movement direction whose length is capped at 1; subclasses set it through the protected
 * setter.
 */
using UnityEngine;

public class ISnowBallInput : MonoBehaviour
{
    Vector3 direction;
    public Vector3 Direction
    {
        get { return direction; }
        protected set
        {
            direction = value;
            // Longer vectors are normalized, for example (3,0,4) becomes (0.6,0,0.8). Shorter
            // vectors, including zero, are stored as given.
            if (direction.magnitude > 1)
            {
                direction = direction.normalized;
            }
        }
    }
}
