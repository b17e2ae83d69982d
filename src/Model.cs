using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a character's model prefab; its Animator is on a child. It has a body colour and trails that follow
/// its trail anchors (kept under the model, so they go with it).
/// </summary>
public class Model : MonoBehaviour
{
    public Sprite gemIcon;
    [SerializeField] private Color color = Color.white;
    [SerializeField] private Renderer[] coloredRenderers = new Renderer[0];
    [SerializeField] private TrailForPool trailPrefab;
    [SerializeField] private Transform[] trailAnchors = new Transform[0];

    private ComponentPool<TrailForPool> trailPool;
    private readonly List<TrailForPool> trails = new List<TrailForPool>();

    public void SetColor(Color color)
    {
        this.color = color;
        foreach (var r in coloredRenderers)
            r.material.color = color;
    }

    public Color GetColor()
    {
        return color;
    }

    /// <summary>
    /// The old trails are left to fade and fresh ones follow the anchors (they show from the next Game).
    /// </summary>
    public void UpdateTrails()
    {
        foreach (var trail in trails)
            trail.CastOffTrail(1f);
        trails.Clear();
        if (trailPrefab == null) return;
        if (trailPool == null) trailPool = new ComponentPool<TrailForPool>(trailPrefab, transform);
        foreach (var anchor in trailAnchors)
        {
            var trail = trailPool.Rent();
            trail.Init(0, anchor, trailPool);
            trails.Add(trail);
        }
    }
}
