/*
 * Turns this object to face the current swipe direction on every update during CountDown and Game.
 * On Title it resets the facing to a fixed 135° yaw.
 */
using HyperCasual;
using UniRx;
using UnityEngine;

public class InputDirector : MonoBehaviour
{
    [SerializeField] Transform target = null;

    [SerializeField] SwipeController input = null;

    void Start()
    {
        StateManager.Title.OnStart
            .Subscribe(_ =>
            {
                transform.rotation = Quaternion.Euler(0, 135, 0);
            });

        Observable.Merge
        (
            StateManager.CountDown.OnUpdate,
            StateManager.Game.OnUpdate
        )
            .Subscribe(_ =>
            {
                // LookAt aims at a point offset from the current position by input.Direction, so
                // only that vector's heading matters.
                transform.LookAt(transform.position + input.Direction);
            });
    }
}
