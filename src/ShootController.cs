/*
 * Fires the player's ball each time the left mouse button is released, but only while the Game
 * state is updating.
 */
using System;
using UniRx;
using UnityEngine;

[RequireComponent(typeof(BallHolderController))]
public class ShootController : MonoBehaviour
{
    [SerializeField]
    private BallHolderController player;

    private void Start() {
        // Replaces the serialized reference with the sibling component that RequireComponent
        // guarantees.
        player = GetComponent<BallHolderController>();

        // ゲームの入力処理
        StateManager.Game.OnUpdate.Subscribe(_ => {
            if (Input.GetMouseButtonUp(0)) {
                player.Shoot();
            }
        });
    }
}
