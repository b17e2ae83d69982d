using UnityEngine;

/// <summary>
/// Dresses a fighter: ChangeSkin puts a character model on it in place of the old one and points the fighter's
/// animator at the new model's. It sits beside the fighter's BallHolderController.
/// </summary>
public class PlayerStateController : MonoBehaviour
{
    public void ChangeSkin(Model model)
    {
        var fighter = GetComponent<BallHolderController>();
        // The Animator sits on a child of the Model, so its parent is the model worn now.
        if (fighter.myAni != null) Destroy(fighter.myAni.transform.parent.gameObject);
        model.transform.SetParent(transform, false);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        fighter.myAni = model.GetComponentInChildren<Animator>();
    }
}
