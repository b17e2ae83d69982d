/*
 * Drives an enemy toward the player within 15 units, steering it slightly away with jitter when
 * under 0.5 units, and otherwise falling back to the random walk. It shoots only when holding a
 * large enough ball while facing the player.
 */
using UnityEngine;

public class AIControllerAttackPlayer : AIControllerRandomWalk
{
    protected override void UpdateAiStatus()
    {
        UpdateIntervalTime = Random.Range(0.1f, 0.7f);

        // Points from the player to this character, so the close-range branch steers away from the
        // player.
        Vector3 dir = (input.transform.position - GameRuleController.Instance.Player.transform.position);

        if (dir.magnitude < 0.5f)
        {
            // The jitter is up to 0.3 on x and z, and the result is not normalized, so the speed
            // stays small.
            input.Direction = dir + new Vector3(Random.Range(-0.3f, 0.3f), 0, Random.Range(-0.3f, 0.3f));
        }
        else if (Vector3.Distance(input.transform.position, GameRuleController.Instance.Player.transform.position) <= 15)
        {
            UpdateIntervalTime = Random.Range(0.1f, 0.7f);

            // Reversed to point toward the player, then flattened and normalized so the chase is
            // level at unit length.
            dir = (GameRuleController.Instance.Player.transform.position - input.transform.position);
            dir.y = 0;
            dir = dir.normalized;

            input.Direction = dir;
        }
        else
        {
            base.UpdateAiStatus();
        }
    }

    protected override void ThoughtShooting()
    {
        if ((character != null ? character.heldBall : null) == null)
        {
            return;
        }

        // The threshold is drawn fresh each call, so a ball of size 2 passes about half the time.
        if (character.heldBall.Size < Random.Range(1.5f, 2.5f))
        {
            return;
        }

        var inputDirection = (GameRuleController.Instance.Player.transform.position - input.transform.position).normalized;

        // A dot product above 0.95 means roughly within 18 degrees of facing the player.
        if (Vector3.Dot(inputDirection, input.transform.forward) > 0.95f)
        {
            character.Shoot();
        }

        // This runs whenever the size check passed, even if no shot was fired.
        UpdateIntervalTime = Random.Range(1f, 2.5f);
    }
}
