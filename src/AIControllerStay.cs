/*
 * Overrides the per-frame update to hold the direction at zero, skipping timed decisions and edge
 * checks.
 */
using UnityEngine;

public class AIControllerStay : AIControllerRandomWalk
{
    public override void Update()
    {
        input.Direction = Vector2.zero;
    }
}
