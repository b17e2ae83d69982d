/*
 * Feeds the snowball input from an AI. On start it finds the character and the field layer, then
 * picks an AI. Each frame it forwards Update to that AI, which writes Direction back through this
 * wrapper.
 */
using UnityEngine;

public class AIInputWrapper : ISnowBallInput
{
    public new Vector3 Direction { get => base.Direction; set => base.Direction = value; }

    private int layerMask= 0;

    private AIControllerRandomWalk ai;

    private BallHolderController character;

    private void Start()
    {
        character = this.GetComponent<BallHolderController>();

		layerMask = LayerMask.GetMask("FieldCollider");
		// Runs last because Init copies the character and layer mask set just above.
		ChangeAI();
	}

	private void Update()
    {
        ai.Update();
    }

    public void ChangeAI(AiType type = AiType.Random)
    {
        if (type == AiType.Random)
        {
            // The integer Random.Range excludes its upper bound, hence +1. Only 2 or 3 can result,
            // so Stay is never picked at random.
            type = (AiType)Random.Range((int)AiType.RandomWalk, (int)AiType.AttackPlayer + 1);
        }

        switch (type)
        {
            case AiType.RandomWalk:
                ai = new AIControllerRandomWalk();
                break;
            case AiType.AttackPlayer:
                ai = new AIControllerAttackPlayer();
                break;
            case AiType.Stay:
                ai = new AIControllerStay();
                break;
        }

        // The AI gets this wrapper as its input, so its Direction writes steer this character.
        ai.Init(this, character, layerMask);
    }

    public enum AiType
    {
        Random = 0,
        Stay = 1,
        RandomWalk = 2,
        AttackPlayer = 3,
    }
}
