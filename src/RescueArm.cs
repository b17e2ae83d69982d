/*
 * Drops a two-part rescue arm onto the player and later lifts it away using DOTween moves. Rescue
 * shows the object, turns on the position constraint and opens the arms. It then drops from local
 * height 10 to 2 in 0.1 s and closes the arms to the grip angle on arrival. Bye releases the
 * constraint, reopens the arms and rises to 15 over one second before hiding the object.
 */
using UnityEngine;
using DG.Tweening;

public class RescueArm : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private UnityEngine.Animations.PositionConstraint playerConstraint;
    [SerializeField] private Transform arm1;
    [SerializeField] private Transform arm2;
    /// <summary>
    /// The arms mirror each other: arm1 turns by +angle around Z and arm2 by −angle.
    /// </summary>
    [SerializeField] private float openAngle=40;
    [SerializeField] private float handleAngle=20;

    private void Start()
    {
        // Hidden until Rescue is called.
        this.gameObject.SetActive(false);
    }

    [ContextMenu("rescueAnimation")]
    public void Rescue()
    {
        // A Bye still rising would hide the arm when it ends.
        this.transform.DOKill();
        this.gameObject.SetActive(true);
        playerConstraint.constraintActive = true;
        arm1.localRotation=Quaternion.Euler(0,0,openAngle);
        arm2.localRotation=Quaternion.Euler(0,0,-openAngle);
        // Set directly, so each rescue starts from the same height even if the last Bye was cut
        // short.
        this.transform.localPosition=Vector3.up*10;
        this.transform.DOLocalMoveY(2,0.1f).OnComplete(()=>{
            arm1.localRotation=Quaternion.Euler(0,0,handleAngle);
            arm2.localRotation=Quaternion.Euler(0,0,-handleAngle);
        });
    }
    [ContextMenu("Bye")]
    public void Bye()
    {
        playerConstraint.constraintActive = false;
        arm1.localRotation=Quaternion.Euler(0,0,openAngle);
        arm2.localRotation=Quaternion.Euler(0,0,-openAngle);
        // InCubic starts slowly and speeds up as the arm leaves.
        this.transform.DOLocalMoveY(15,1).SetEase(Ease.InCubic).OnComplete(()=>{
            this.gameObject.SetActive(false);
        });
    }
}
