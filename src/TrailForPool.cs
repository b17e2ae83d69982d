/*
 * Pooled trail renderer that follows an anchor and returns itself to its ComponentPool. Init binds
 * the trail to an anchor. CastOffTrail detaches it, and once lifetime passes deleteTime, Update
 * sets the trail time to zero and returns the trail to the pool. While enabled, the end of the
 * Result state also returns it, and the start of the Game state sets its trail time to 5.
 */
using System;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(TrailRenderer))]
public class TrailForPool : MonoBehaviour {
    private ComponentPool<TrailForPool> pool;
    private TrailRenderer trail;
    private Transform target;
    private float lifetime;
    private float deleteTime;
    private bool isFirstStart = true;
    private IDisposable onResultEnd;
    private IDisposable onGameStart;
    public float startWidth {
        get { return trail.startWidth; }
        set { trail.startWidth = value; }
    }
    public float time {
        get {
            return trail.time;
        }
        set {
            trail.time = value;
        }
    }
    private void OnEnable() {
        isFirstStart = false;
        trail = GetComponent<TrailRenderer>();
        onResultEnd = StateManager.Result.OnEnd.Subscribe(_ => {
            trail.time = 0;
            if(pool != null) {
                pool.Return(this);
            }
        });
        onGameStart = StateManager.Game.OnStart.Subscribe(_ => {
            trail.time = 5;
        });
    }
    // Each rent subscribes anew, so a trail put back in the pool (or destroyed) drops its own.
    private void OnDisable() {
        onResultEnd.Dispose();
        onGameStart.Dispose();
    }
    private void Update() {
        // Init sets deleteTime very high, so the trail is not returned before CastOffTrail.
        // CastOffTrail(2) returns it about two seconds later.
        if(lifetime > deleteTime) {
            trail.time = 0;
            if(pool != null) {
                pool.Return(this);
            }
        }
        lifetime += Time.deltaTime;
        if(target != null) {
            transform.position = target.transform.position;
        }
    }
    public void Init(float lifetime, Transform anchor, ComponentPool<TrailForPool> pool) {
        // Init can run before OnEnable, so the renderer is fetched here when it is missing.
        if(trail == null) {
            trail = GetComponent<TrailRenderer>();
        }
        deleteTime = 100000000;
        trail.time = lifetime;
        this.lifetime = 0;
        this.pool = pool;
        target = anchor;
    }
    public void CastOffTrail(float deletetime) {
        target = null;
        deleteTime = deletetime;
        lifetime = 0;
    }
}
