using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A name tag that follows its fighter on screen: the name, the rank icon and, for bots, a flag.
/// Hidden once the fighter is dead.
/// </summary>
public class NameAnchor : MonoBehaviour
{
    public Camera Camera;
    [SerializeField] private Text nameText;
    [SerializeField] private Image rankIcon;
    [SerializeField] private Image flag;
    /// <summary>
    /// World offset from the fighter's feet to where the tag sits.
    /// </summary>
    [SerializeField] private Vector3 offset = new Vector3(0, 2, 0);

    private BallHolderController target;

    public void SetPlayer(BallHolderController target, bool isPlayer = true)
    {
        this.target = target;
        nameText.text = target.PlayerName;
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(target.Rank);
        flag.gameObject.SetActive(!isPlayer);
        if (!isPlayer)
        {
            flag.sprite = RankIcons.Instance.GetFlags();
        }
        gameObject.SetActive(true);
        UpdatePosition();
    }

    private void Update()
    {
        // A tag with no living fighter (unused this match, or its fighter removed) stays hidden.
        if (target == null || target.isDead)
        {
            gameObject.SetActive(false);
            return;
        }
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        transform.position = Camera.WorldToScreenPoint(target.transform.position + offset);
    }
}
