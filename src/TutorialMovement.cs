/*
 * Moves the finger on a figure-eight loop. t grows by animationSpeed each frame and wraps at 2π. x
 * is sin(t)·|sin(t)|·width, which makes the finger linger at the sides, and y is sin(2t)·height.
 */
using UnityEngine;

public class TutorialMovement : MonoBehaviour
{
    [SerializeField] private RectTransform Finger;
    private float t;
    [SerializeField]
    private float animationSpeed = .01f;
    [SerializeField] private float width = 180f;
    [SerializeField] private float height = 80f;

    void Update()
    {
        t += animationSpeed;
        if (t > 2 * Mathf.PI) {
            t -= 2 * Mathf.PI;
        }
        float x = Mathf.Sin(t);
        x *= Mathf.Abs(x);
        Finger.localPosition = new Vector3(x * width, Mathf.Sin(2 * t) * height, 0f);
    }
}
