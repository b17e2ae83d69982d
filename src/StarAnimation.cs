using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// An exp star that flies along a curve from start to goal (local positions), raises OnComplete
/// and goes away.
/// </summary>
public class StarAnimation : MonoBehaviour
{
    [SerializeField] private float duration = 0.6f;
    /// <summary>
    /// Largest sideways bend of the curve, so stars played together spread out.
    /// </summary>
    [SerializeField] private float spread = 150f;

    public event Action OnComplete;

    public void PlayLocal(Vector3 start, Vector3 goal)
    {
        transform.localPosition = start;
        StartCoroutine(Fly(start, goal));
    }

    private IEnumerator Fly(Vector3 start, Vector3 goal)
    {
        var control = (start + goal) * 0.5f + new Vector3(UnityEngine.Random.Range(-spread, spread), UnityEngine.Random.Range(-spread, spread), 0);
        for (var t = 0f; t < 1f; t += Time.deltaTime / duration)
        {
            // Quadratic Bezier bent toward the random control point.
            var u = 1f - t;
            transform.localPosition = start * (u * u) + control * (2f * u * t) + goal * (t * t);
            yield return null;
        }
        transform.localPosition = goal;
        OnComplete?.Invoke();
        Destroy(gameObject);
    }
}
