using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the result list: place, name, rank icon and exp of one fighter.
/// </summary>
public class Order : MonoBehaviour
{
    [SerializeField] private Image orderBase;
    [SerializeField] private Text orderText;
    [SerializeField] private Text nameText;
    [SerializeField] private Image rankIcon;
    [SerializeField] private Text expText;
    [SerializeField] private GameObject playerMark;
    /// <summary>
    /// Where the exp stars start, a child of this row.
    /// </summary>
    [SerializeField] private Transform starAnchor;

    /// <summary>
    /// The star anchor in the row list's space: this row's local position plus the anchor's.
    /// </summary>
    public Vector3 StarPos => transform.localPosition + starAnchor.localPosition;

    public void SetOrder(int order, Color color)
    {
        orderText.text = ResultUI.NumToOrderText(order);
        orderBase.color = color;
    }

    public void SetName(string name)
    {
        nameText.text = name;
    }

    public void SetIcon(int rank)
    {
        rankIcon.sprite = RankIcons.Instance.GetImageFromIdx(rank);
        rankIcon.gameObject.SetActive(true);
    }

    public void SetExp(int exp)
    {
        expText.text = string.Format("+{0}", exp);
    }

    public void SetIsPlayer()
    {
        playerMark.SetActive(true);
    }

    /// <summary>
    /// Empties the row for the next match; the place and its color stay.
    /// </summary>
    public void Reset()
    {
        nameText.text = string.Empty;
        expText.text = string.Empty;
        rankIcon.gameObject.SetActive(false);
        playerMark.SetActive(false);
    }
}
